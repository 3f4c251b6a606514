namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// Specifies the SelectionCriteria that needs to be used to filter (include or exclude) objects
	/// </summary>
	public enum SelectionGroupTypes
	{
		/// <summary>
		/// None is 0, so an unset group type reads as None.
		/// </summary>
		None,
		Include,
		Exclude
	}
}
