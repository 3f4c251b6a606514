/*
 * Kinds of activity message; only AddMessage can record InternalError.
 */
namespace AlleNor
{
	public enum ActivityMessageTypes
	{
		Error,
		Warning,
		InternalError,
		Information
	}
}
