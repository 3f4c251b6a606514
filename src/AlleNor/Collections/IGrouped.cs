using System.Collections.Generic;

namespace AlleNor.Collections
{
	/// <summary>
	/// Something that keeps values in named groups (e.g. per generator) and text documents by
	/// name as its context.
	/// </summary>
	public interface IGrouped<T>
	{
		void SetGroup(string groupName, string key, T value);

		void SetContext(List<KeyValuePair<string, string>> contextDocuments);
	}
}
