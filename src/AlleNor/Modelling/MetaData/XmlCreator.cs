using System.Xml;
using AlleNor.Serialization;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
	public static class XmlCreator
	{
		#region Fields

		/// <summary>
		/// A single document is shared by every call and reloaded each time.
		/// </summary>
		private static XmlDocument _StringCreationHelper;

		#endregion

		static XmlCreator()
		{
			_StringCreationHelper = new XmlDocument();
		}

		/// <summary>
		/// Wraps the value in a one-item list and serializes it. The root element's inner XML is
		/// returned, which is the item's markup without the list wrapper element.
		/// </summary>
		public static string CreateXml<T>(T cp)
		{
			List<T> list = new List<T>(new T[] { cp });
			_StringCreationHelper.LoadXml(XmlSerializer.SerializeToUTF8(list));
			return _StringCreationHelper.DocumentElement.InnerXml;
		}
	}
}
