/*
 * Attribute naming the three tables of a three-table relationship (data source, middle table and
 * input query) by two-part names, and deriving an entity name from each. Each two-part-name setter
 * stores the name and takes the part after the first dot as the entity. The entity properties are
 * XML-ignored and read-only, so XML serialization keeps only the two-part names. Assigning those
 * names rebuilds the entity names.
 */
using System;
namespace AlleNor.Modelling.MetaData {
    using System.Xml.Serialization;

    using AlleNor.Diagnostics;

	// ********************************************
	[Serializable]
	public class TertiaryEntityRelationshipResolutionInfo : Attribute {
		// ==================================================
		private string _DataSourceTableTwoPartName;
		private string _MiddleTableTwoPartName;
		private string _InputQueryTwoPartName;
		
		private string _InputQueryEntity;
		private string _MiddleEntity;
		private string _DataSourceEntity;

		// ==================================================
		[XmlIgnore]
		public string MiddleEntity {
			get{
				return _MiddleEntity;
			}
		}
		// --------------------------------------------------
		[XmlIgnore]
		public string InputQueryEntity {
			get{
				return _InputQueryEntity;
			}
		}
		// --------------------------------------------------
		[XmlIgnore]
		public string DataSourceEntity {
			get{
				return _DataSourceEntity;
			}
		}
		// --------------------------------------------------
		public string InputQueryTwoPartName {
			get {
				return _InputQueryTwoPartName;
			}
			set {
				_InputQueryTwoPartName = value;
				try{
					// "dbo.Orders" gives "Orders" and "a.b.c" gives "b"; a name with no dot has no
					// index 1, the throw is caught and the whole name is used; a null name leaves
					// the entity null.
					this._InputQueryEntity = _InputQueryTwoPartName.Split(new char[]{'.'})[1];
				}catch{
					this._InputQueryEntity = _InputQueryTwoPartName;
				}
			}
		}

		public string MiddleTableTwoPartName {
			get {
				return _MiddleTableTwoPartName;
			}
			set {
				_MiddleTableTwoPartName = value;
				try{
					// Uses the same rule as the input query: the second dot-separated part, or the
					// whole name when that part is missing.
					this._MiddleEntity = _MiddleTableTwoPartName.Split(new char[]{'.'})[1];
				}catch{
					this._MiddleEntity = _MiddleTableTwoPartName;
				}
			}
		}

		public string DataSourceTableTwoPartName {
			get {
				return _DataSourceTableTwoPartName;
			}
			set {
				_DataSourceTableTwoPartName = value;
				try{
					// Uses the same rule again: the second part after splitting on dots, or the
					// whole name when the split gives fewer parts.
					this._DataSourceEntity = _DataSourceTableTwoPartName.Split(new char[]{'.'})[1];
				}catch{
					this._DataSourceEntity = _DataSourceTableTwoPartName;
				}
			}
		}
		// ==================================================
		public TertiaryEntityRelationshipResolutionInfo(TableView dataSourceTable, TableView middleTable, TableView inputTable) {
			// All three tables are required and are checked before any name is assigned, so a null
			// argument leaves no field half-set.
			if (dataSourceTable == null) {
				throw new ArgumentNullException("dataSourceTable");
			}
			if (middleTable == null) {
				throw new ArgumentNullException("middleTable");
			}
			if (inputTable == null) {
				throw new ArgumentNullException("inputTable");
			}

			// Assigning through the properties rather than the fields makes the setters derive
			// each entity name.
			DataSourceTableTwoPartName = dataSourceTable.TwoPartName.ToString();
			MiddleTableTwoPartName = middleTable.TwoPartName.ToString();
			InputQueryTwoPartName = inputTable.TwoPartName.ToString();
		}
		// --------------------------------------------------
		public TertiaryEntityRelationshipResolutionInfo() {
		}
		// ==================================================
	}
	// ********************************************
}
