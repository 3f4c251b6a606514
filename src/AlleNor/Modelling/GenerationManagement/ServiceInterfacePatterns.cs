/*
 * Choices of service interface pattern, with Unknown as the zero default.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public enum ServiceInterfacePatterns
	{
		Unknown,
		API,
		Messaging
	}
}
