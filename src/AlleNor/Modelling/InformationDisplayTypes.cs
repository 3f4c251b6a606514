namespace AlleNor.Modelling
{
	/// <summary>
	/// The kind of view a piece of markup is written for. Templates name it in their DisplayType
	/// attribute (read back with Enum.Parse), where Unknown marks a template for any view.
	/// </summary>
	public enum InformationDisplayTypes
	{
		Unknown = 0,
		None,
		View,
		Edit,
		Add,
		Delete,
		Detail,
		DetailedView,
		DetailsView,
		FormsView,
		InsertView,
		UpdateView,
		ItemView,
		ItemListView,
		SearchResult,
		SimpleWithValue,
		SimpleWithoutValue,
		XML
	}
}
