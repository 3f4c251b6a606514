/*
 * Names the UI control generation modes and layouts; Unknown is the zero default value.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public enum UIControlsGenerationModes
	{
		Unknown,
		Portlets,
		GenericDataEntry,
		None,
		ClassLibraryOnly,
		MVC,
		IntroductionDisabled,
		Collapsible,
		UnCollapsible,
		UnOrderedListWithNoCDs,
		CollapsibleDivs,
		MultiviewTabs
	}
}
