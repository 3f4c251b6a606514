/*
 * Names the render modes for ASP output, with Unknown as the zero default value.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public enum ASPRenderModes
	{
		Unknown,
		UserControl,
		Inline,
		StandAlone,
		Source,
		Placeholder
	}
}
