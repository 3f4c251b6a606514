using System;
using System.Collections.Generic;
using System.Linq;
using AlleNor;
using System.Xml.Serialization;
using AlleNor.Modelling;
using AlleNor.Xml;
namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// This group represents selections from a SQL Server database
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(StoredProcedureInfo))]
	public class SelectionGroup
	{
		private Group<ObjectInfo> _Tables;
		private Group<ObjectInfo> _Views;
		private Group<ObjectInfo> _StoredProcedures;
		private Group<ObjectInfo> _VirtualViews;

		private bool _AllTables = false;
		private bool _AllViews = false;
		private bool _AllStoredProcedures = false;
		private bool _AllVirtualViews = false;

		/// <summary>
		/// Not serialized; it is rebuilt on demand from the VirtualizedTable of each selected view
		/// and stored procedure.
		/// </summary>
		private SortedList<IObjectInfo, ObjectName> _VirtualizedTableMap; 

		/// <summary>
		/// Gets or sets a map of stored procedures and/or views and their virtualized table names
		/// </summary>
		/// <remarks>
		/// Only views that are virtualized (meaning they are tied to a requested Table or StoredProcedure from the DBMS) will appear in this list
		/// </remarks>
		[XmlIgnore]
		public SortedList<IObjectInfo, ObjectName> VirtualizedTableMap
		{
			get
			{
				// The map is built from Views and StoredProcedures on first read only; it is not
				// rebuilt when those groups change later, so assign null here to force a rebuild.
				if(_VirtualizedTableMap == null)
					PopulateVirtualizedTableMap();
				return _VirtualizedTableMap;	
			}
			set { _VirtualizedTableMap = value; }
		}

		/// <summary>
		/// Indicates whether all virtual views are selected
		/// </summary>
		[XmlAttribute]
		public bool AllVirtualViews
		{
			get { return _AllVirtualViews;}
			set { _AllVirtualViews = value;}
		}

		/// <summary>
		/// Indicates whether all stored procedures are selected
		/// </summary>
		[XmlAttribute]
		public bool AllStoredProcedures
		{
			get { return _AllStoredProcedures;}
			set { _AllStoredProcedures = value;}
		}

		/// <summary>
		/// Indicates whether all views are selected
		/// </summary>
		[XmlAttribute]
		public bool AllViews
		{
			get { return _AllViews; }
			set { _AllViews = value;}
		}

		/// <summary>
		/// Indicates whether all tables are selected
		/// </summary>
		[XmlAttribute]
		public bool AllTables
		{
			get { return _AllTables;}
			set { _AllTables = value;}
		}

		/// <summary>
		/// Gets or sets the list of tables
		/// </summary>
		public Group<ObjectInfo> Tables
		{
			get { return _Tables; }
			set { _Tables = value; }
		}


		/// <summary>
		/// Gets or sets the list of views
		/// </summary>
		public Group<ObjectInfo> Views
		{
			get { return _Views; }
			set { _Views = value; }
		}


		/// <summary>
		/// Gets or sets the list of stored procedures
		/// </summary>
		public Group<ObjectInfo> StoredProcedures
		{
			get { return _StoredProcedures; }
			set { _StoredProcedures = value; }
		}

		/// <summary>
		/// Gets or sets the list of virtual views
		/// </summary>
		public Group<ObjectInfo> VirtualViews
		{
			get { return _VirtualViews; }
			set { _VirtualViews = value; }
		}

		/// <summary>
		/// Initializes a new instance of the AlleNor.DBMS.SqlServer.SelectionGroup class
		/// </summary>
		public SelectionGroup() { }

		/// <summary>
		/// Leaves all four groups null, so only the All flags describe the selection.
		/// </summary>
		public SelectionGroup(bool allTables, bool allViews, bool allStoredProcedures, bool allVirtualViews)
		{
			_AllTables = allTables;
			_AllViews = allViews;
			_AllStoredProcedures = allStoredProcedures;
			_AllVirtualViews = allVirtualViews;
		}
		/// <summary>
		/// Initializes a new instance of the AlleNor.DBMS.SqlServer.SelectionGroup class
		/// </summary>
		public SelectionGroup(Group<ObjectInfo> tables, Group<ObjectInfo> views, Group<ObjectInfo> storedProcedures, Group<ObjectInfo> virtualViews)
		{
			_Tables = tables;
			_Views = views;
			_StoredProcedures = storedProcedures;
			_VirtualViews = virtualViews;
		}

		/// <summary>
		/// Returns false as soon as one item matches both object name and schema by case-sensitive
		/// ordinal comparison, and true for an empty list.
		/// </summary>
		public static bool NotInList(string name, string schema, List<ObjectInfo> items)
		{
			bool is_in_list = true;
			foreach(ObjectInfo item in items)
			{
				if(item.Name.SchemaObject.Equals(name, StringComparison.Ordinal) && item.Name.Schema.Equals(schema, StringComparison.Ordinal))
				{
					is_in_list = false;
					break;
				}
			}
			return is_in_list;
		}

		/// <summary>
		/// Returns true only when an item matches both object name and schema by case-sensitive
		/// ordinal comparison; an empty list gives false.
		/// </summary>
		public static bool IsInList(string name, string schema, List<ObjectInfo> items)
		{
			bool is_in_list = false;
			foreach(ObjectInfo item in items)
			{
				if(item.Name.SchemaObject.Equals(name, StringComparison.Ordinal) && item.Name.Schema.Equals(schema, StringComparison.Ordinal))
				{
					is_in_list = true;
					break;
				}
			}
			return is_in_list;
		}

		/// <summary>
		/// A group counts as an exclusion list when its name is set and does not begin with 'I' in
		/// either case; a null or empty name gives false.
		/// </summary>
		public static bool IsExclusionList(Group<ObjectInfo> group)
		{
			bool is_exclusion_list = false;
			if(!String.IsNullOrEmpty(group.Name))
			{
				if(!char.ToUpper(group.Name[0]).Equals('I'))
					is_exclusion_list = true;
			}
			return is_exclusion_list;
		}

		/// <summary>
		/// Views are added before stored procedures. SortedList.Add throws when the same object
		/// appears twice, and it needs the keys to be comparable.
		/// </summary>
		private void PopulateVirtualizedTableMap()
		{
			_VirtualizedTableMap = new SortedList<IObjectInfo, ObjectName>();

			if(_Views != null && _Views.Items != null)
			{
				foreach(ObjectInfo view in _Views.Items)
				{
					// Objects without a virtualized table are left out, so the map holds only
					// views and procedures that stand in for a table.
					if(view.VirtualizedTable != null)
						_VirtualizedTableMap.Add(view, view.VirtualizedTable);
				}
			}

			if(_StoredProcedures != null && _StoredProcedures.Items != null)
			{
				foreach (ObjectInfo sp in _StoredProcedures.Items)
				{
					if (sp.VirtualizedTable != null)
						_VirtualizedTableMap.Add(sp, sp.VirtualizedTable);
				}
			}
		}
	}
}
