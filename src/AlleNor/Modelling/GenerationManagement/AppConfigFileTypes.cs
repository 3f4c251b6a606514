/*
 * Distinguishes web and application configuration files; Unknown, the first member, is the default
 * zero value.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public enum AppConfigFileTypes
	{
		Unknown,
		WebConfig,
		AppConfig
	}
}
