/*
 * Reads the activity-service section from the current system configuration handler once, in the
 * constructor, and hands out that section and its server, client-adapter and provider subsections.
 * Each subsection is looked up by its full dotted key, not a short name, every time its property
 * is read. A failed section lookup is rethrown with the section name, wrapping the original
 * exception.
 */
using System;
using AlleNor.Configuration.ConfigurationSectionHandlers;
using static AlleNor.Configuration.Sections;

namespace AlleNor.XMove.ActivityService
{
	/// <summary>
	/// Wraps the "AlleNor.XMove.ActivityService" section. Server, Client and Provider return its
	/// subsections by their full key.
	/// </summary>
	public class Configuration
	{
		private const string CONFIG_KEY_NOTIFICATIONSERVICES = "AlleNor.XMove.ActivityService";
		private const string CONFIG_KEY_SECTIONNAME_CLIENTADAPTER = "AlleNor.XMove.ActivityService.ClientAdapter";
		private const string CONFIG_KEY_SECTIONNAME_PROVIDER = "AlleNor.XMove.ActivityService.Provider";
		private const string CONFIG_KEY_SECTIONNAME_SERVER = "AlleNor.XMove.ActivityService.Server";
		/// <summary>
		/// Keys for values inside the section; this class defines them but does not read them.
		/// </summary>
		public const string CONFIG_KEY_GLOBALNOTIFICATIONUSAGEOPTION = "GlobalNotificationUsageOption";
		public const string CONFIG_KEY_PERSISTPUBLICATIONACTIVITY = "PersistPublicationActivity";
		public const string CONFIG_KEY_ISRECOVERABLE = "IsRecoverableService";


		private Section _AppConfig ;

		public Configuration()
		{
			try
			{
				_AppConfig = SysConfigSectionHandler.Current.Sections[CONFIG_KEY_NOTIFICATIONSERVICES];
			}
			catch(Exception ex)
			{
				throw new System.Exception("Error accessing the config section: " + CONFIG_KEY_NOTIFICATIONSERVICES,ex);
			}
		}

		public  Section AppConfig
		{
			get{return _AppConfig;}
		}

		public Section Server
		{
			get
			{ 
				return _AppConfig.SubSections[CONFIG_KEY_SECTIONNAME_SERVER];
			}
		}

		public Section Client
		{
			get
			{ 
				return _AppConfig.SubSections[CONFIG_KEY_SECTIONNAME_CLIENTADAPTER];
			}
			
		}

		public Section Provider
		{
			get
			{ 
				return _AppConfig.SubSections[CONFIG_KEY_SECTIONNAME_PROVIDER];
			}
		}

		/// <summary>
		/// Swallows any constructor failure and returns null, so callers must check the result.
		/// </summary>
		public static Configuration Get()
		{
			Configuration rt = null;
			try
			{
				rt = new Configuration();
			}
			catch{}
			return rt;
		}
	}
}
