/*
 * Stored-procedure version of the info collection. The base constructor builds plain
 * SchemaObjectInfo items from the procedure dictionary. This constructor then replaces each one
 * with a StoredProcedureInfo that wraps it and carries the procedure's parameters converted to
 * DBParameter.
 */
using AlleNor.Modelling;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.MetaData;
using SD = System.Diagnostics;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Oracle
{
	[Serializable, XmlRoot, XmlInclude(typeof(AlleNor.DBMS.MetaData.StoredProcedureInfo))]
	public class StoredProcedureInfoCollection : ObjectInfoCollection<OracleStoredProcedure>
	{
		/// <summary>
		/// Overrides Items only to add the SPInfo element name, so XmlSerializer can write and read
		/// both item types in the same array.
		/// </summary>
		[XmlArray()]
		[XmlArrayItem(typeof(SchemaObjectInfo), ElementName = "ObjInfo")]
		[XmlArrayItem(typeof(AlleNor.DBMS.MetaData.StoredProcedureInfo), ElementName = "SPInfo")]
		public override List<SchemaObjectInfo> Items
		{
			get
			{
				return base.Items;
			}
			set
			{
				base.Items = value;
			}
		}

		#region Constructors

		public StoredProcedureInfoCollection()
			: base()
		{
		}

		public StoredProcedureInfoCollection(DatabaseObjects allDbObjects, ObjectDependencyResolver<OracleStoredProcedure>.DetermineVirtualizedTableDelegate baseTableDeterminationDelegate, 
            DependencyTypes dependencyType, params SelectionFilter[] selectionFilters)
				: base(allDbObjects, allDbObjects.StoredProcedures, baseTableDeterminationDelegate, dependencyType, selectionFilters)
		{
			if (Items != null)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					// The initializer runs before the assignment, so Items[i] still holds the base
					// item both when it is wrapped and when its Name selects the procedure. Each
					// OracleProcedureParameter is converted through its explicit DBParameter
					// operator.
					Items[i] = new AlleNor.DBMS.MetaData.StoredProcedureInfo(Items[i]) { Parameters = allDbObjects.StoredProcedures[Items[i].Name].Parameters.ConvertAll(p => (DBParameter)p) };
				}
			}
		}

		#endregion

		/// <summary>
		/// Always clears the virtualized table and marks the result read-only, whatever the base
		/// objects are.
		/// </summary>
		public static void DetermineVirtualizedTable(OracleStoredProcedure dbObj, ref ObjectName virtualizedTable, ref bool isReadOnly, DatabaseObjects dbObjects, List<ObjectName> baseObjects)
		{
			virtualizedTable = null;
			isReadOnly = true;
		}
	}
}
