namespace AlleNor.DBMS.MetaData
{
	/// <summary>
	/// Specifies the interface of a DataView; (connotes a representation of table/view definition)
	/// </summary>
	public interface IDataView
	{
		#region Members

		/// <summary>
		/// The schema of the table/view
		/// </summary>
		string Schema { get; set; }

		/// <summary>
		/// The name of the table/view
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// The database type (DBTable/DBView/VirtualView) of the DataView
		/// </summary>
		TableViewTypes Type { get; set; }

		/// <summary>
		/// Gets/sets if the DataView (table/view) supports updating the primary key
		/// </summary>
		bool IsPrimaryKeyUpdateable { get; set; }

		/// <summary>
		/// Gets / Sets whether the object is suitable for being cached
		/// </summary>
		bool EnableCaching { get; set; }

		/// <summary>
		/// Gets / Sets the parent entity name
		/// </summary>
		string ParentEntityName { get; set; }

		#endregion //Members
	}
}
