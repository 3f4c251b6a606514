using System;
using System.Xml.Serialization;

namespace AlleNor.Modelling
{
	/// <summary>
	/// A named block of text, such as the body that replaces a generated stored procedure
	/// (Name is the procedure's full name); the text is the element's content.
	/// </summary>
	[Serializable]
	public class TextContainer : Attribute
	{
		[XmlText]
		public string Text { get; set; }

		public string GetTemplate()
		{
			return Text;
		}
	}
}
