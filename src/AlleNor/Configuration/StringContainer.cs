/*
 * XML-serializable wrapper for a single string, whose ToString returns the held value, or null if
 * it is unset.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.Configuration
{
	[Serializable()]
	[XmlRoot("Text")]
	public class StringContainer
	{
		override public string ToString()
		{
			return _Value;
		}

		private string _Value;
		[XmlElement()]
		public string Value
		{
			get {return _Value;}
			set {_Value = value;}
		}
	}
}
