namespace AlleNor.DBMS.MetaData
{
	/// <summary>
	/// Specifies the type of entity; DBTable or DBView or VirtualView
	/// </summary>
	public enum TableViewTypes
	{
		/// <summary>
		/// None is 0, so an unset type reads as None.
		/// </summary>
		None,
		DBTable,
		DBView,
		VirtualView,
		UserDefinedType,
		JsonString,
		EnumCombo
	}
}
