/*
 * Root object of the SysConfig XML element, holding the one Sections tree that XML deserialization
 * fills in.
 */
using System;
using System.Xml;
using System.Configuration;
using AlleNor.Serialization.XML;
using System.Xml.Serialization;

namespace AlleNor.Configuration
{
	[Serializable()]
	[XmlRoot("SysConfig")]
	[XmlInclude(typeof(Sections))]
	public class ConfigurationBase
	{
		public ConfigurationBase() { }

		private Sections _Sections;
		[XmlElement()]
		public Sections Sections
		{
			get { return _Sections; }
			set { _Sections = value; }
		}
	}
}
