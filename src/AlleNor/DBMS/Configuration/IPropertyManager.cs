#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

#endregion //Using Directives

namespace AlleNor.DBMS.Configuration
{
	/// <summary>
	/// Unknown is 0, so an activity with no type set reads as Unknown.
	/// </summary>
	public enum ActivityTypes
	{
		Unknown,
		Save,
		Remove,
		Final
	}

	/// <summary>
	/// Specifies the methods available to manipulate a MetaCache using a PropertyManager
	/// </summary>
	public interface IPropertyManager
	{
		/// <summary>
		/// Executes the specified activities against the property manager
		/// </summary>
		/// <param name="activities"></param>
		/// <returns></returns>
		bool Save(IList<PropertyActivityInfo> activities);


		/// <summary>
		/// Gets/sets the store name of the MetaCache
		/// </summary>
		string ConfigurationName { get; set; }

		/// <summary>
		/// Gets/sets Location (e.g. Db Server address, Directory where the files will be saved) where data will be stored
		/// </summary>
		string StoreLocation { get; set; }

		/// <summary>
		/// Gets the status specifying whether there are any pending changes that have not been written to the Store
		/// </summary>
		bool HasPendingChanges { get; }

		/// <summary>
		/// Saves all pending changes to the Store
		/// </summary>
		/// <param name="errors"></param>
		/// <returns></returns>
		bool Flush(out List<Exception> errors);

		/// <summary>
		/// Loads the MetaData from its Store
		/// </summary>
		void Load();

		void Initialize();

		bool IsValid { get; }

		/// <summary>
		/// Overloads that take names address a property by server, catalog, object and sub-object
		/// names. Overloads that take an int address it by id.
		/// </summary>
		List<Property> GetProperties(string serverName, string catalogName, string objectName, string subObjectName);

		void RemoveProperties(int[] ids);

		Property RemoveProperty(int id);

		Property RemoveProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName);

		Property GetProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName);

		Property GetProperty(int membershipId);
		Property GetServerProperty(string serverName, string propertyName);

		Property GetCatalogProperty(string serverName, string catalogName, string propertyName);

		Property GetObjectProperty(string serverName, string catalogName, string objectName, string propertyName);

		Property SaveProperty(int id, string textValue, byte[] binaryValue, string description);

		/// <summary>
		/// Text and binary values are separate parameters, text first. The description comes before
		/// both.
		/// </summary>
		Property SaveProperty(
			string serverName,
			string catalogName,
			string objectName,
			string subObjectName,
			string propertyName,
			string propertyDescription,
			string propertyTextValue,
			byte[] propertyBinaryValue);
		
		Property SaveServerProperty(
			string serverName,
			string propertyName,
			string propertyDescription,
			string propertyTextValue,
			byte[] propertyBinaryValue);

		Property SaveCatalogProperty(
			string serverName,
			string catalogName,
			string propertyName,
			string propertyDescription,
			string propertyTextValue,
			byte[] propertyBinaryValue);

		Property SaveObjectProperty(
			string serverName,
			string catalogName,
			string objectName,
			string propertyName,
			string propertyDescription,
			string propertyTextValue,
			byte[] propertyBinaryValue);
	}

	public interface IPropertyManagerClient : IPropertyManager
	{
		/// <summary>
		/// The client side adds loading a named collection from text data.
		/// </summary>
		void Load(string collectionName, string data);
	}

	public interface IPropertyManagerServer : IPropertyManager
	{
		/// <summary>
		/// The server side adds reading object data by owner id and creating owners; both return
		/// strings.
		/// </summary>
		string Read(string objectName, string ownerId);

		string CreateOwner(string ownerName);
	}
}
