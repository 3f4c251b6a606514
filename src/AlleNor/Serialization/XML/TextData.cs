using System;
using System.Xml.Serialization;

namespace AlleNor.Serialization.XML
{
	/// <summary>
	/// A block of text kept as the text content of its element.
	/// </summary>
	[Serializable]
	public class TextData
	{
		private string _Value;

		public TextData()
		{
		}

		public TextData(string value)
		{
			_Value = value;
		}

		[XmlText]
		public string Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
	}
}
