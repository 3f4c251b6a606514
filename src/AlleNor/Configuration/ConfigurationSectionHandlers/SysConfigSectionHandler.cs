using System.Configuration;
using System.Xml;
using System.Xml.Serialization;

namespace AlleNor.Configuration.ConfigurationSectionHandlers
{
	/// <summary>
	/// This is an implementation of the IConfigurationSectionHandler for the SysConfig portion of the application configuration file
	/// </summary>
	public class SysConfigSectionHandler : ConfigurationBase, IConfigurationSectionHandler
	{
		public SysConfigSectionHandler() { }
		/// <summary>
		/// Null when the configuration file has no SysConfig section.
		/// </summary>
		public static ConfigurationBase Current 
		{
			get { return (ConfigurationBase) ConfigurationManager.GetSection(NAME_CONFIGSECTION); }
		}
		/// <summary>
		/// Deserializes the whole section element, including its SysConfig tag, as a
		/// ConfigurationBase. The parent and context are ignored.
		/// </summary>
		public virtual object Create(object parent, object configContext, XmlNode section)
		{
			return Deserialize(section.OuterXml);
		}
		private object Deserialize(string data)
		{
			return AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(ConfigurationBase));
		}
		private const string NAME_CONFIGSECTION = "SysConfig";
	}
}
