using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;
using AlleNor.DBMS.Oracle;

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Provides information about the PrimaryTable which is the core data source in a store procedure. This table typically represents teh parent Entity being operated upon.
    /// </summary>
    public class TableStatement : OutputStatement
    {
        /// <summary>
        /// Backing fields; Combiners, Description, Id and RelationshipResolutionInfo are left null
        /// until they are set.
        /// </summary>
        private DataCentricOperationTypes _queryType;
        private TableView _PrimaryTable;
        private DBRelationship _Relationship;
        private List<DBParameter> _RequiredStatementInputs;
        private TertiaryEntityRelationshipResolutionInfo _RelationshipResolutionInfo;
        private List<char> _Combiners;
        private string _Description;
        private string _Id;
        private CommandExecutionTypes _ExecutionType;

        /// <summary>
        /// Specific name given to the Statement. In this case the stored procedure name. If not provided we use standard naming conventions.
        /// </summary>
        public string SpecificQueryName
        {
            get { return _SpecificQueryName; }
            set { _SpecificQueryName = value; }
        }
        private string _SpecificQueryName;

        /// <summary>
        /// The stored procedure type. Typically one of Select, Insert, Update or Delete
        /// </summary>
        public CommandExecutionTypes ExecutionType
        {
            get
            {
                return _ExecutionType;
            }
            set
            {
                _ExecutionType = value;
            }
        }

        /// <summary>
        /// Id of the Statement. This is typically when we have > 1 Statement of the same type related to the PrimalyTable. eg ListOption1 and ListOption2 are both selects related to the PrimaryTable. 
        /// Id helps distinguish between these. If not provided the defalt names will be Option1. Option2 etc
        /// </summary>
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }

        /// <summary>
        /// Unique id of the root query, derived from the PrimaryTable name and the query type.
        /// </summary>
        public string RootQueryId
        {
            get { return _RootQueryId; }
            set { _RootQueryId = value; }
        }
        private string _RootQueryId;

        /// <summary>
        /// Description of the Statement
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        /// <summary>
        /// Modifies naming conventions by switching them on or off. For instance a naming convention may have been "GetCustomerListByProductID" butwe can switch of the convention for ID.
        /// Without the convention it would generate like this "GetCustomerListByProduct"
        /// </summary>
        public List<char> Combiners
        {
            get
            {
                return _Combiners;
            }
            set
            {
                _Combiners = value;
            }
        }

        /// <summary>
        /// Relationship
        /// </summary>
        public DBRelationship Relationship
        {
            get
            {
                return _Relationship;
            }
            set
            {
                _Relationship = value;
            }
        }

        /// <summary>
        /// Primary Table that is the data source in the store procedure
        /// </summary>
        public TableView PrimaryTable
        {
            get
            {
                return _PrimaryTable;
            }
            set { _PrimaryTable = value;  }
        }


        /// <summary>
        /// Defines the Statement type in terms of the enumerators provided by the Modelling Framework
        /// </summary>
        public DataCentricOperationTypes QueryType
        {
            get
            {
                return _queryType;
            }
            set { _queryType = value; }
        }


        /// <summary>
        /// List of I/O parameters used in the Statement. The list is derived from the values in the Sql. You will probably never need to touch this as it is used internally.
        /// </summary>
        public List<DBParameter> RequiredStatementInputs
        {
            get
            {
                return _RequiredStatementInputs;
            }
            set
            {
                _RequiredStatementInputs = value;
            }
        }

        /// <summary>
        /// Provides place where we can provide instructions as to the many-to-many tables should be traversed to reach any reference tables we are dependent upon.
        /// </summary>
        public TertiaryEntityRelationshipResolutionInfo RelationshipResolutionInfo
        {
            get
            {
                return _RelationshipResolutionInfo;
            }
            set
            {
                _RelationshipResolutionInfo = value;
            }
        }
        
        /// <summary>
        /// Flag that determines whether the sp should ise DbCursors for Reference Parameters. This only applies if:
        /// 1. We target an Oracle store
        /// 2. We are writing the DB in ActiveWriteMode
        /// 
        /// </summary>
        public bool UseCursor
        {
            get { return _UseCursor; }
            set { _UseCursor = value; }
        }
        private bool _UseCursor;

        /// <summary>
        /// Reference parameters that belong only to the database call; nothing here fills or reads
        /// them.
        /// </summary>
        public List<DBParameter> DbOnlyReferenceParameters
        {
            get { return _DbOnlyReferenceParameters; }
            set { _DbOnlyReferenceParameters = value; }
        }
        private List<DBParameter> _DbOnlyReferenceParameters;

        /// <summary>
        /// This overload leaves the parent root query id null.
        /// </summary>
        public TableStatement(StringBuilder statement, StringBuilder name, TableView metaTable, DataCentricOperationTypes queryType,
                                List<DBParameter> requiredStatementInputs, StringBuilder persistanceName, AlleNor.Data.Caching.VirtualLocation externalStore,
                                 CommandExecutionTypes cmdExecutiontype, string specificQueryName) :
            this(statement, name, metaTable, queryType, requiredStatementInputs, persistanceName, externalStore, cmdExecutiontype, specificQueryName, null)
        {
        }

        /// <summary>
        /// This overload passes a null relationship, then sets the execution type again and records
        /// the parent root query id that the chained constructor does not take.
        /// </summary>
        public TableStatement(StringBuilder statement, StringBuilder name, TableView metaTable, DataCentricOperationTypes queryType,
                                        List<DBParameter> requiredStatementInputs, StringBuilder persistanceName, AlleNor.Data.Caching.VirtualLocation externalStore,
                                         CommandExecutionTypes cmdExecutiontype, string specificQueryName, string parentRootQueryId) :
            this(statement, name, metaTable, queryType, null, requiredStatementInputs, persistanceName, externalStore, cmdExecutiontype, specificQueryName)
        {
            _ExecutionType = cmdExecutiontype;
            _ParentRootQueryId = parentRootQueryId;
        }

        public TableStatement(StringBuilder statement, StringBuilder name, TableView metaTable, DataCentricOperationTypes queryType, DBRelationship relationship,
                                            List<DBParameter> requiredStatementInputs, StringBuilder persistanceName, AlleNor.Data.Caching.VirtualLocation externalStore,
                                             CommandExecutionTypes cmdExecutiontype, string specificQueryName)
            : base(statement, name, persistanceName, externalStore)
        {
            // The root id is derived before the table is stored, so it reflects the metaTable
            // argument; assigning PrimaryTable later does not change it.
            _RootQueryId = DeriveRootQueryId(metaTable, queryType);
            _PrimaryTable = metaTable;
            _queryType = queryType;
            _RequiredStatementInputs = requiredStatementInputs;
            _Relationship = relationship;
            _ExecutionType = cmdExecutiontype;
            _SpecificQueryName = specificQueryName;
        }

        protected string DeriveRootQueryId(TableView metaTable, DataCentricOperationTypes queryType)
        {
            string RootQueryId;
            if (metaTable != null)
            {
                // A new GUID is appended on every call, so two statements on the same table and
                // query type still get different ids, e.g. "Customer_Select_<guid>". The id is
                // never reproducible across runs.
                RootQueryId = string.Format("{0}_{1}_{2}", metaTable.Name, queryType, Guid.NewGuid().ToString());
            }
            else
            {
                // With no table, the id is only the query type and a GUID.
                RootQueryId = string.Format("{0}_{1}", queryType, Guid.NewGuid().ToString());
            }
            return RootQueryId;
        }

        /// <summary>
        /// Returns the statement's own Sql unless an override is registered under spName and its
        /// template text is non-empty. An empty override template is ignored rather than producing
        /// an empty body.
        /// </summary>
        public static StringBuilder GetBodyOverride(Dictionary<string, TextContainer> spOverrides, TableStatement ts, string spName)
        {
            // This is the same StringBuilder instance, so edits to the result change ts.Statement
            // when no override applies.
            StringBuilder sqlCommand = ts.Statement; // initially we assume we are not overriding with a custom body

            if (spOverrides != null && spOverrides.ContainsKey(spName))
            {
                TextContainer customStoreprocedureBody = spOverrides[spName];
                string customSqlTxt = customStoreprocedureBody.GetTemplate();
                if (!string.IsNullOrEmpty(customSqlTxt))
                {
                    // A new builder is used for the override so the statement's own text stays
                    // untouched.
                    sqlCommand = new StringBuilder(customSqlTxt);
                }
            }

            return sqlCommand;
        }

        /// <summary>
        /// Root query id of the enclosing statement, set only through the constructor that takes
        /// parentRootQueryId, and null otherwise.
        /// </summary>
        public string ParentRootQueryId
        {
            get { return _ParentRootQueryId; }
            set { _ParentRootQueryId = value; }
        }
        private string _ParentRootQueryId;

        public string CellAliasName
        {
            get { return _CellAliasName; }
            set { _CellAliasName = value; }
        }
        private string _CellAliasName;
    }
}
