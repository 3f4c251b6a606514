/*
 * Lists the tables, views, stored procedures and virtual views to process, each as a named group
 * of SchemaObjectInfo, plus "all" flags per category. Static helpers test whether a
 * schema-qualified name is present in a list, and whether a group is an exclusion list going by
 * the first letter of its name. A lazily built map links each view that has a virtualized table to
 * that table's name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor;
using AlleNor.Collections;
using AlleNor.Modelling;

namespace AlleNor.DBMS
{
    [Serializable]
    [XmlInclude(typeof(MetaData.ViewInfo))]
    [XmlInclude(typeof(MetaData.StoredProcedureInfo))]
    public class SelectionGroup
    {
        private NamedGroup<SchemaObjectInfo> _Tables;
        private NamedGroup<SchemaObjectInfo> _Views;
        private NamedGroup<SchemaObjectInfo> _StoredProcedures;
        private NamedGroup<SchemaObjectInfo> _VirtualViews;
        private bool _AllTables;
        private bool _AllViews;
        private bool _AllStoredProcedures;
        private bool _AllVirtualViews;

        /// <summary>
        /// Built on first read from Views and then cached. If Views changes afterwards, the map is
        /// not rebuilt unless it is first set to null. XmlIgnore keeps it out of serialized output.
        /// </summary>
        private SortedList<MetaData.ViewInfo, ObjectName> _VirtualizedTableMap;
        [XmlIgnore]
        public SortedList<MetaData.ViewInfo, ObjectName> VirtualizedTableMap
        {
            get
            {
                if(_VirtualizedTableMap == null)
                {
                    PopulateVirtualizedTableMap();
                }

                return _VirtualizedTableMap;
            }
            set { _VirtualizedTableMap = value; }
        }

        [XmlAttribute]
        public bool AllVirtualViews
        {
            get { return this._AllVirtualViews; }
            set { this._AllVirtualViews = value; }
        }

        [XmlAttribute]
        public bool AllStoredProcedures
        {
            get { return _AllStoredProcedures; }
            set { _AllStoredProcedures = value; }
        }

        [XmlAttribute]
        public bool AllViews
        {
            get { return _AllViews; }
            set { _AllViews = value; }
        }

        [XmlAttribute]
        public bool AllTables
        {
            get { return this._AllTables; }
            set { this._AllTables = value; }
        }

        public NamedGroup<SchemaObjectInfo> Tables
        {
            get { return this._Tables; }
            set { this._Tables = value; }
        }

        public NamedGroup<SchemaObjectInfo> Views
        {
            get { return _Views; }
            set { _Views = value; }
        }

        public NamedGroup<SchemaObjectInfo> StoredProcedures
        {
            get { return _StoredProcedures; }
            set { _StoredProcedures = value; }
        }

        public NamedGroup<SchemaObjectInfo> VirtualViews
        {
            get { return this._VirtualViews; }
            set { this._VirtualViews = value; }
        } 
        
        #region Constructors
        public SelectionGroup()
        {
        }

        /// <summary>
        /// The two constructors set disjoint state: this one sets only the "all" flags and leaves
        /// the groups null, and the next sets only the groups and leaves every flag false.
        /// </summary>
        public SelectionGroup(
            bool allTables,
            bool allViews,
            bool allStoredProcedures,
            bool allVirtualViews
            ) { _AllTables = allTables; _AllViews = allViews; _AllStoredProcedures = allStoredProcedures; _AllVirtualViews = allVirtualViews; }

        public SelectionGroup(
            NamedGroup<SchemaObjectInfo> tables, 
            NamedGroup<SchemaObjectInfo> views, 
            NamedGroup<SchemaObjectInfo> storedProcedures,
            NamedGroup<SchemaObjectInfo> virtualViews
            ) { _Tables = tables; _Views = views; _StoredProcedures = storedProcedures; _VirtualViews = virtualViews; }
	    #endregion

        #region Static Methods
        /// <summary>
        /// Exact, case-sensitive (ordinal) match on both object name and schema; it always returns
        /// the opposite of IsInList for the same arguments. items must not be null.
        /// </summary>
        public static bool NotInList(string name, string schema, List<SchemaObjectInfo> items)
        {
            bool notInList = true;
            foreach (SchemaObjectInfo item in items)
            {
                if (item.Name.SchemaObject.Equals(name, StringComparison.Ordinal) && item.Name.Schema.Equals(schema, StringComparison.Ordinal))
                {
                    notInList = false;
                    break;
                }
            }
            return notInList;
        }

        /// <summary>
        /// Stops at the first item whose SchemaObject and Schema both equal the arguments
        /// ordinally; an empty list gives false.
        /// </summary>
        public static bool IsInList(string name, string schema, List<SchemaObjectInfo> items)
        {
            bool inList = false;

            foreach (SchemaObjectInfo item in items)
            {
                if (item.Name.SchemaObject.Equals(name, StringComparison.Ordinal) && item.Name.Schema.Equals(schema, StringComparison.Ordinal))
                {
                    inList = true;
                    break;
                }
            }
            return inList;
        }

        /// <summary>
        /// A group is an exclusion list when its name is non-empty and does not start with 'I' or
        /// 'i'. For example "Include" gives false and "Exclude" gives true. A null or empty name
        /// gives false; group itself must not be null.
        /// </summary>
        public static bool IsExclusionList(NamedGroup<SchemaObjectInfo> group)
        {
            bool isExclusionList = false;
            if (!String.IsNullOrEmpty(group.Name))
            {
                char leadChar = Char.ToUpper(group.Name[0]);
                
                if (!leadChar.Equals('I'))
                {
                    isExclusionList = true;
                }
            }

            return isExclusionList;
        }
        #endregion

        /// <summary>
        /// Starts from a new empty map, so with no Views the cached map is empty, not null. Only
        /// ViewInfo items with a non-null VirtualizedTable are added. SortedList.Add throws on a
        /// duplicate key, and keys are ordered by the default comparer for ViewInfo.
        /// </summary>
        private void PopulateVirtualizedTableMap()
        {
            _VirtualizedTableMap = new SortedList<MetaData.ViewInfo, ObjectName>();

            if (_Views != null && _Views.Items != null)
            {
                MetaData.ViewInfo vi;

                foreach (SchemaObjectInfo soi in _Views.Items)
                {
                    // Items that are not ViewInfo give null from the as-cast and are skipped.
                    vi = soi as MetaData.ViewInfo;
                    if (vi != null)
                    {
                        if (vi.VirtualizedTable != null)
                        {
                            _VirtualizedTableMap.Add(vi, vi.VirtualizedTable);
                        }
                    }
                }
            }
        }
    }
}
