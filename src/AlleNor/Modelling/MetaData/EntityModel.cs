/*
 * Holds the XML-serialized model that generators read: entities with their tables and classes,
 * data providers, business services, site nodes, paging parameters and named model attributes. The
 * constructor creates every list, so lookups and adds work on a new instance. Lookups are linear
 * scans. Table and class searches first try the entity whose name equals the searched name, then
 * fall back to every entity and return the first match. Named settings such as the UI namespace
 * live in the Attributes list and are read and written by matching the enum member's name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor;
using DBMS = AlleNor.DBMS;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// This is the class model (and Object Model). This model is the main entry point for the XML file.
	/// The class model describes the data model and the business model It also contains information
	/// that can be used by the generators, like list of user defined types among others
	/// </summary>
	[Serializable]
	[XmlRoot]
	public class EntityModel
	{
		#region consts

		/// <summary>
		/// The Id that GetBusinessPagingInfo looks for among BusinessServices.
		/// </summary>
		public const string ID_PAGINGINFO = "PagingInfo_87B_";
		public const string TYPEMARKER_INSTANCEBASED_COPY = "InstanceBasedCopy_87B_";
		#endregion

		private bool _CreateLogicalGroups;
		/// <summary>
		/// Serialized as an attribute named CLG on the root element rather than as a child element.
		/// </summary>
		[XmlAttribute("CLG")]
		public bool CreateLogicalGroups
		{
			get { return _CreateLogicalGroups; }
			set { _CreateLogicalGroups = value; }
		}

		private TextContainerGroup _StoredProcedureOverrides;
		private List<DBUserDefinedType> _UserDefinedTypes;
		private List<Attribute> _Attributes;
		private List<Entity> _Entities;
		private List<DataProviderBase> _DataProviders;
		private List<RuntimeClass> _BusinessServices;
		private List<TableViewIdentifier> _WatchedTableViews;
		private List<GeneratorActivity> _GeneratorActivities;
		private List<SiteNode> _SiteNodes;
		private List<DBParameter> _PagingDbParameters;
		private List<DataCentricOperationTypes> _OperationsThatRequireRefCursor;
		private List<DBParameter> _DirectPagingDbParameters;
		private List<WebTaskEntry> _InfoAndAdditionalTasks;

		/// <summary>
		/// Each item is written as an OperationType element inside the array element; the other
		/// list properties follow the same pattern with their own item names.
		/// </summary>
		[XmlArray]
		[XmlArrayItem(typeof(DataCentricOperationTypes), ElementName = "OperationType")]
		public List<DataCentricOperationTypes> OperationsThatRequireRefCursor
		{
			get { return _OperationsThatRequireRefCursor; }
			set { _OperationsThatRequireRefCursor = value; }
		}

		[XmlArray]
		[XmlArrayItem(typeof(DBParameter), ElementName = "DirectPagingDbParameter")]
		public List<DBParameter> DirectPagingDbParameters
		{
			get { return _DirectPagingDbParameters; }
			set { _DirectPagingDbParameters = value; }
		}

		[XmlArray]
		[XmlArrayItem(typeof(DBParameter), ElementName = "PagingDbParameter")]
		public List<DBParameter> PagingDbParameters
		{
			get { return _PagingDbParameters; }
			set { _PagingDbParameters = value; }
		}

		public TextContainerGroup StoredProcedureOverrides
		{
			get { return _StoredProcedureOverrides; }
			set { _StoredProcedureOverrides = value; }
		}

		[XmlArray]
		[XmlArrayItem("SiteNode", typeof(AlleNor.Modelling.MetaData.SiteNode))]
		public List<AlleNor.Modelling.MetaData.SiteNode> SiteNodes
		{
			get { return _SiteNodes; }
			set { _SiteNodes = value; }
		}

		[XmlArray,
		 XmlArrayItem("GeneratorActivity", typeof(GeneratorActivity))]
		public List<GeneratorActivity> GeneratorActivities
		{
			get { return _GeneratorActivities; }
			set { _GeneratorActivities = value; }
		}

		[XmlArray,
		 XmlArrayItem("TableView", typeof(TableViewIdentifier))]
		public List<TableViewIdentifier> WatchedTableViews
		{
			get { return _WatchedTableViews; }
			set { _WatchedTableViews = value; }
		}

		[XmlArray,
		 XmlArrayItem("Class", typeof(RuntimeClass))]
		public List<RuntimeClass> BusinessServices
		{
			get { return _BusinessServices; }
			set { _BusinessServices = value; }
		}

		[XmlArray,
		 XmlArrayItem("UserDefinedType", typeof(DBUserDefinedType))]
		public List<DBUserDefinedType> UserDefinedTypes
		{
			get { return _UserDefinedTypes; }
			set { _UserDefinedTypes = value; }
		}

		[XmlArray,
		 XmlArrayItem("Entity", typeof(Entity))]
		public List<Entity> Entities
		{
			get { return _Entities; }
			set { _Entities = value; }
		}

		[XmlArray,
		 XmlArrayItem("Attribute", typeof(Attribute))]
		public List<Attribute> Attributes
		{
			get { return _Attributes; }
			set { _Attributes = value; }
		}

		[XmlArray,
		 XmlArrayItem("DataProvider", typeof(DataProviderBase))]
		public List<DataProviderBase> DataProviders
		{
			get { return _DataProviders; }
			set { _DataProviders = value; }
		}

		[XmlArray,
		 XmlArrayItem("WebTaskEntry", typeof(WebTaskEntry))]
		public List<WebTaskEntry> InfoAndAdditionalTasks
		{
			get { return _InfoAndAdditionalTasks; }
			set { _InfoAndAdditionalTasks = value; }
		}

		/// <summary>
		/// Sets the UI namespace only when none is stored. A non-empty configured value wins;
		/// otherwise the business namespace is validated and suffixed with .UI, so Shop.Business
		/// becomes Shop.Business.UI. A stored value is never overwritten, even if configuredValue
		/// differs.
		/// </summary>
		public void EnsureUINamespace(string configuredValue)
		{
			if (string.IsNullOrEmpty(GetAttributeValue(WellKnownAttributes.UINamespace)))
			{
				if (string.IsNullOrEmpty(configuredValue))
				{
					string businessNamespace = GetAttributeValue(WellKnownAttributes.PrimaryBusinessNamespace);
					InputValidator.InvalidOperationIfNullOrEmptyCheck(businessNamespace, 
						"The business namespace was not set. The ASP components can't be generated");
					this.SetAttributeValue(WellKnownAttributes.UINamespace, DeriveUINamespace(businessNamespace));
				}
				else
				{
					this.SetAttributeValue(WellKnownAttributes.UINamespace, configuredValue);
				}
			}
		}

		/// <summary>
		/// Returns an empty string, not null, when no UI namespace attribute exists.
		/// </summary>
		public string GetUINamespace()
		{
			return GetAttributeValue(WellKnownAttributes.UINamespace);
		}

		private static string DeriveUINamespace(string businessNamespace)
		{
			return businessNamespace + ".UI";
		}

		/// <summary>
		/// For example, Customer gives CustomerModelView.
		/// </summary>
		public static string DeriveModelViewName(string businessClassName)
		{
			return businessClassName + "ModelView";
		}

		/// <summary>
		/// Name and schema must both match ordinally, so case matters. The first match wins with
		/// duplicates; when nothing matches, udt is null and the result is false.
		/// </summary>
		public bool GetUserDefinedType(string schemaName, string typeName, out DBUserDefinedType udt)
		{
            udt = _UserDefinedTypes.Find(
                 delegate(DBUserDefinedType o)
                 {
                     return o.Name.Equals(typeName, StringComparison.Ordinal) && o.Schema.Equals(schemaName, StringComparison.Ordinal);
                 }
             );
            return (udt != null);
        }

		/// <summary>
		/// A missing attribute reads as an empty string, so emptiness rather than null is the test
		/// for absence.
		/// </summary>
		public string GetAttributeValue(WellKnownAttributes knownAttribute)
		{
			string value = string.Empty;
			Attribute appAttribute = GetAttribute(knownAttribute);
			if (appAttribute != null)
			{
				value = appAttribute.Value;
			}

			return value;
		}

		/// <summary>
		/// When the attribute is absent, it is added through ModelAttribute.Create and then looked
		/// up again, so the stored instance is the one updated and returned. An existing attribute
		/// keeps its object and only its Value changes.
		/// </summary>
		public Attribute SetAttributeValue(WellKnownAttributes knownAttribute, string value)
		{
			Attribute appAttribute = GetAttribute(knownAttribute);
			if (appAttribute == null)
			{
				Attributes.Add(ModelAttribute.Create(knownAttribute, value));
				appAttribute = GetAttribute(knownAttribute);
			}

			appAttribute.Value = value;

			return GetAttribute(knownAttribute);
		}

		/// <summary>
		/// Matches by the enum member's name, so WellKnownAttributes.UINamespace matches an
		/// attribute named UINamespace. Returns the first match in list order, or null.
		/// </summary>
		private Attribute GetAttribute(WellKnownAttributes knownAttribute)
		{
            Attribute appAttribute = null;
            foreach (Attribute attr in this.Attributes)
            {
                if (attr.Name == knownAttribute.ToString())
                {
                    appAttribute = attr;
                    break;
                }
            }

			return appAttribute;
		}

		/// <summary>
		/// Find the tables or views that match the provided names. The result is a collection that contains all absolute matches.
		/// The provided collection may contain names that don't point to any objects. Those name don't produce any error or
		/// exception.
		/// </summary>
		/// <param name="names"></param>
		public List<TableView> FindTables(IList<DBMS.ObjectName> names, bool throwExceptionForMissingTables)
		{
			// Null names are skipped, and the result keeps input order and can be shorter than
			// names. When throwExceptionForMissingTables is set, the first missing table is passed
			// to Exceptions.ThrowInvalidOps with its name in the message.
			InputValidator.ArgumentNullCheck(names, "names");
			List<TableView> tableViews = new List<TableView>(names.Count);
			TableView tableView;
			foreach (DBMS.ObjectName objName in names)
			{
				if (objName != null)
				{
					tableView = FindTable(objName.SchemaObject, objName.Schema);
					if (tableView != null)
					{
						tableViews.Add(tableView);
					}
					else if (throwExceptionForMissingTables)
					{
						Exceptions.ThrowInvalidOps(string.Format(
							"A required TableView was not found. The missing object is: {0}", objName.ToString()));
					}
				}
			}

			return tableViews;
		}

		/// <summary>
		/// Two passes: first the tables of the entity whose name equals the table name, then every
		/// entity's tables in list order. Both passes compare name and schema with ==, so matching
		/// is exact and case-sensitive; the first hit is returned, or null.
		/// </summary>
		public TableView FindTable(string Name, string schema)
		{
			TableView tableView = null;
            // search in pimary tables
            Entity parentEntity = _Entities.Find(
                delegate(Entity e)
                {
                    return e.Name == Name;
                }
            );
            if (parentEntity != null)
            {
                tableView = parentEntity.Tables.Find(
                    delegate(TableView t)
                    {
                        return t.Name == Name && t.Schema == schema;
                    }
                );
            }

            // if not found, search in all tables
            if (tableView == null)
            {
                // The inner break only leaves the table loop; the check after it ends the entity
                // loop as well.
                foreach (Entity entity in _Entities)
                {
                    foreach (TableView tv in entity.Tables)
                    {
                        if (tv.Name == Name && tv.Schema == schema)
                        {
                            tableView = tv;
                            break;
                        }
                    }

                    if (tableView != null)
                    {
                        break;
                    }
                }
            }

            return tableView;  
        }

		public TableView FindTable(TableViewIdentifier tvId)
		{
			return FindTable(tvId.Name, tvId.Schema);
		}

		/// <summary>
		/// Uses the same two-pass search as FindTable, first the entity named like the class and
		/// then all entities. A class matches only when both its kind and its exact name agree.
		/// </summary>
		public RuntimeClass FindClass(string name, ClassTypes classtype)
		{
			RuntimeClass runtimeClass = null;
			Entity parentEntity = _Entities.Find(
				delegate(Entity e)
				{
					return e.Name.Equals(name, StringComparison.Ordinal);
				}
			);
			if (parentEntity != null)
			{
				runtimeClass = parentEntity.Classes.Find(
					delegate(RuntimeClass r)
					{
						return r.Type == classtype && r.Name.Equals(name, StringComparison.Ordinal);
					}
				);
			}

			if (runtimeClass == null)
			{
				foreach (Entity entity in _Entities)
				{
					foreach (RuntimeClass rc in entity.Classes)
					{
						if (rc.Type == classtype && rc.Name.Equals(name, StringComparison.Ordinal))
						{
							runtimeClass = rc;
							break;
						}
					}
					if (runtimeClass != null)
					{
						break;
					}
				}
			}
			return runtimeClass;
		}
		/// <summary>
		/// Gets a runtime class by name that befelongs to a specific namespace. The lookup is faster for entities
		/// that belong to the same namespace as the tagret entity.
		/// </summary>
		/// <param name="name">The name of the object to search.</param>
		/// <param name="classNamespace">The namespace in which the object belongs.</param>
		/// <param name="classtype">The type of the class to look for.</param>
		/// <returns>The class runtime information if one matches the parameters or null if no matche was found.</returns>
		public RuntimeClass FindClass(string name, string classNamespace, ClassTypes classtype)
		{
			// Classes with the same name and kind in different namespaces are told apart here,
			// because the namespace must also match ordinally in both passes.
			RuntimeClass runtimeClass = null;
			Entity parentEntity = _Entities.Find(
				delegate(Entity e)
				{
					return e.Name.Equals(name, StringComparison.Ordinal);
				}
			);
			if (parentEntity != null)
			{
				runtimeClass = parentEntity.Classes.Find(
					delegate(RuntimeClass r)
					{
						return r.Type == classtype && r.Name.Equals(name, StringComparison.Ordinal)
							 && r.Namespace.Equals(classNamespace, StringComparison.Ordinal);
					}
				);
			}

			if (runtimeClass == null)
			{
				foreach (Entity entity in _Entities)
				{
					foreach (RuntimeClass rc in entity.Classes)
					{
						if (rc.Type == classtype && rc.Name.Equals(name, StringComparison.Ordinal)
							&& rc.Namespace.Equals(classNamespace, StringComparison.Ordinal))
						{
							runtimeClass = rc;
							break;
						}
					}
					if (runtimeClass != null)
					{
						break;
					}
				}
			}
			return runtimeClass;
		}
		/// <summary>
		/// Find the entity that contains the provided table view
		/// </summary>
		/// <param name="tableView">The name of the tabel to search for</param>
		/// <returns></returns>
		public Entity FindParentEntity(DBMS.ObjectName tableView)
		{
			return FindParentEntity(tableView.SchemaObject, tableView.Schema);
		}

		/// <summary>
		/// Find the entity that contains the provided table view
		/// </summary>
		/// <param name="tableView"></param>
		/// <returns></returns>
		public Entity FindParentEntity(string Name, string schema)
		{
			// Name and schema must be non-null, since Equals is called on them. The first pass may
			// set parentEntity to an entity that lacks the table. The found flag keeps that entity
			// only when its table matched, takes the owning entity from the second pass, and
			// resets the result to null when neither pass finds the table.
			TableView tableView = null;

			// search in pimary tables
			Entity parentEntity = _Entities.Find(
                delegate(Entity e)
                {
                    return e.Name == Name;
                }
            );
            if (parentEntity != null)
            {
                tableView = parentEntity.Tables.Find(
                    delegate(TableView t)
                    {
                        return Name.Equals(t.Name, StringComparison.Ordinal) 
							&& schema.Equals(t.Schema, StringComparison.Ordinal);
                    }
                );
            }

			bool found = false;
            // if not found, search in all tables
            if (tableView == null)
            {
                foreach (Entity entity in _Entities)
                {
                    foreach (TableView tv in entity.Tables)
                    {
                        if (Name.Equals(tv.Name, StringComparison.Ordinal) 
							&& schema.Equals(tv.Schema, StringComparison.Ordinal))
                        {
                            tableView = tv;
							found = true;
                            break;
                        }
                    }

                    if (found)
                    {
						parentEntity = entity;
                        break;
                    }
                }
            }
			else
			{
				found = true;
			}

			if (!found)
			{
				parentEntity = null;
			}

            return parentEntity;  
		}

		/// <summary>
		/// A linear ordinal search by entity name that returns the first match or null; name must
		/// be non-null.
		/// </summary>
		public Entity FindEntity(string name)
		{
			Entity entity = null;
			for (int i = 0, count = _Entities.Count; i < count; i++)
			{
				if (name.Equals(_Entities[i].Name, StringComparison.Ordinal))
				{
					entity = _Entities[i];
					break;
				}
			}

			return entity;
		}

		/// <summary>
		/// The same search over any list; a null list gives null instead of an exception.
		/// </summary>
		public static Entity FindEntity(List<Entity> entities, string name)
		{
			Entity entity = null;
			if (entities != null)
			{
				for (int i = 0, count = entities.Count; i < count; i++)
				{
					if (name.Equals(entities[i].Name, StringComparison.Ordinal))
					{
						entity = entities[i];
						break;
					}
				}
			}

			return entity;
		}

		/// <summary>
		/// Sizes are only starting capacities.
		/// </summary>
		public EntityModel()
		{
			// Every list is created here, so the finders and SetAttributeValue can scan or add
			// without null checks on a new model.
			_Attributes = new List<Attribute>(20);
			_Entities = new List<Entity>(200);
			_DataProviders = new List<DataProviderBase>(1);
			_UserDefinedTypes = new List<DBUserDefinedType>(5);
			_BusinessServices = new List<RuntimeClass>(5);
			_GeneratorActivities = new List<GeneratorActivity>();
			_SiteNodes = new List<AlleNor.Modelling.MetaData.SiteNode>(200);
			_PagingDbParameters = new List<DBParameter>();
			_DirectPagingDbParameters = new List<DBParameter>();
			_OperationsThatRequireRefCursor = new List<DataCentricOperationTypes>();
			_WatchedTableViews = new List<TableViewIdentifier>();
			_InfoAndAdditionalTasks = new List<WebTaskEntry>();
		}

        #region Methods

        /// <summary>
        /// Find the table given a two part name
        /// </summary>
        /// <param name="twoPartTableName"></param>
        /// <returns></returns>
        internal TableView FindTable(string twoPartTableName)
        {
            TableView foundTable;
            // Empty segments are dropped and each part is trimmed, so ' dbo . Orders ' and
            // 'dbo..Orders' both give schema dbo and table Orders. A name with one or three parts,
            // such as Orders or a.dbo.Orders, returns null.
            string[] parts = twoPartTableName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                string schemaName = parts[0].Trim();
                string tableName = parts[1].Trim();
                foundTable = this.FindTable(tableName, schemaName);
            }
            else
            {
                foundTable = null;
            }
            return foundTable;
        }

		internal RuntimeClass GetBusinessPagingInfo()
		{
			// Returns the first business service whose Id equals ID_PAGINGINFO, or null when the
			// model has none.
			return BusinessServices.Find(
				delegate(RuntimeClass c)
				{
					return c.Id == ID_PAGINGINFO;
				} );
        }
        #endregion Methods

    }
}
