/*
 * Defines a unit of persisted output, a named text buffer in a container that writes itself to a
 * destination, and a provider that returns a list of such units with a message, its source of type
 * T, metadata and a location; keyword and capitalization enums follow.
 */
using System.Text;

using AlleNor.Data.Caching;

namespace AlleNor.Modelling
{
	public interface IPersistanceAttribute
	{
		StringBuilder Data { get; }
		StringBuilder PersistanceName {get;}
		string ContainerName { get; }
		void WriteData(string destinationFullName);
	}

	public interface IPersistanceAttributesProvider<T>
	{
		System.Collections.Generic.List<IPersistanceAttribute >GetPersistanceAttributes();
		IPersistanceAttribute Message { get; }
		T GetSource();
		string ProviderName { get; }
		string ProviderDescription { get; }
		string DefaultOutputName { get; }
		VirtualLocation StorageLocation { get; }

		//environment-dependent constants provider
		DynamicConstantsProvider ConstantsProvider { get; }
	}

	public enum KeywordReasons
	{
		Unknown,
		CS,
		CSC,
		NotKeyword,
		IllegalasIdentifier
	}

	public enum IdentifierCapitalizationStyles
	{
		Unknown,
		Pascal,
		Camel
	}
}
