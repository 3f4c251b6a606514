/*
 * Models a table or view, generic over its column type. It holds columns, primary key names,
 * parent and child relationships, identifier quote characters and per-statement replacement names.
 * Processing requests attached to the entity are turned into settings in two passes.
 * EnrichTableWithProcessingRequests handles the per-table instructions.
 * PostProcessEnrichTableWithProcessingRequests then resolves inheritance against
 * ParentRelationships, so relationships must be loaded first. GetQueryExpressionName uses the
 * resulting settings to pick the name that goes into generated SQL for each kind of statement.
 */
using AlleNor;
using AlleNor.Diagnostics;
using AlleNor.Modelling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace AlleNor.DBMS.MetaData
{
    public class DataView<T> : AlleNor.Modelling.Attribute, IDataView where T : DataColumn
    {
        /// <summary>
        /// Creates Columns, ParentRelationships and PrimaryKey up front. ChildRelationships,
        /// ProcessingRequests and SearchDefinitions stay null until assigned, which is why the code
        /// checks those for null before using them.
        /// </summary>
        public DataView()
        {
            _Columns = new List<T>(10);
            _ParentRelationships = new List<DBRelationship>(5);
            _PrimaryKey = new List<string>(2);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the three lists exist before the name and
        /// schema are set.
        /// </summary>
        public DataView(string name, string schema) : this()
        {
            this.Name = name;
            this._Schema = schema;
        }


        /// <summary>
        /// The four replacement names use short XML attribute names (IofI, IofS, IofU, IofD).
        /// EnrichTableWithProcessingRequests fills them, and GetQueryExpressionName reads them for
        /// the matching statement kind.
        /// </summary>
        private string _InsteadOfInsert;

        /// <summary>
        /// If populated, the generated runtime sql will use the name supplied when the 
        /// prepared statement is for an insert statement.
        /// </summary>
        [XmlAttribute("IofI")]
        public string InsteadOfInsert
        {
            get { return this._InsteadOfInsert; }
            set { _InsteadOfInsert = value; }
        }

        private string _InsteadOfSelect;
        /// <summary>
        /// If populated, the generated runtime sql will use the name supplied when the 
        /// prepared statement is for a select statement.
        /// </summary>
        [XmlAttribute("IofS")]
        public string InsteadOfSelect
        {
            get { return _InsteadOfSelect; }
            set { _InsteadOfSelect = value; }
        }

        private string _InsteadOfUpdate;

        /// <summary>
        /// If populated, the generated runtime sql will use the name supplied when the 
        /// prepared statement is for an update statement.
        /// </summary>
        [XmlAttribute("IofU")]
        public string InsteadOfUpdate
        {
            get { return _InsteadOfUpdate; }
            set { _InsteadOfUpdate = value; }
        }

        private string _InsteadOfDelete;

        /// <summary>
        /// If populated, the generated runtime sql will use the name supplied when the 
        /// prepared statement is for an delete statement.
        /// </summary>
        [XmlAttribute("IofD")]
        public string InsteadOfDelete
        {
            get { return _InsteadOfDelete; }
            set { _InsteadOfDelete = value; }
        }
     
        /// <summary>
        /// Set by AssignRefTypeInfo, which keeps an existing value, or by
        /// EnrichTableWithProcessingRequests, which replaces it for every RefTypeMarker request.
        /// </summary>
        private RefTypeInfo _ReferenceTypeInfo;

        public RefTypeInfo ReferenceTypeInfo
        {
            get { return _ReferenceTypeInfo; }
            set { _ReferenceTypeInfo = value; }
        }

        /// <summary>
        /// True only when PrimaryKey is non-null and holds at least one column name; a null list
        /// and an empty list both give false.
        /// </summary>
        [XmlIgnore]
        public bool IsPrimaryKeyDefined
        {
            get
            {
                if(_PrimaryKey != null && _PrimaryKey.Count > 0) return true;
                else return false;
            }
        }

        /// <summary>
        /// XmlIgnore means this value is not written to XML; after loading it is null until
        /// PostProcessEnrichTableWithProcessingRequests rebuilds it from an Inheritance request.
        /// </summary>
        private TableInheritanceInfo _InheritanceInfo;
        [XmlIgnore]
        public TableInheritanceInfo InheritanceInfo
        {
            get { return _InheritanceInfo; }
            set { _InheritanceInfo = value; }
        }

        private TableInheritanceHierarchy _InheritanceHierarchy;
        [XmlElement("Inht")]
        public TableInheritanceHierarchy InheritanceHierarchy
        {
            get { return _InheritanceHierarchy; }
            set { _InheritanceHierarchy = value; }
        }

        /// <summary>
        /// Both quote characters are appended as they are by GetQuotedTwoPartName, so they need to
        /// be set before SQL names are built.
        /// </summary>
        private char _IdentifierQuoteClose;
        [XmlAttribute("IQC")]
        public char IdentifierQuoteClose
        {
            get { return _IdentifierQuoteClose; }
            set { _IdentifierQuoteClose = value; }
        }

        private char _IdentifierQuoteOpen;
        [XmlAttribute("IQO")]
        public char IdentifierQuoteOpen
        {
            get { return _IdentifierQuoteOpen; }
            set { _IdentifierQuoteOpen = value; }
        }

        /// <summary>
        /// null means no PersistentStorage request set the flag; true or false come only from a
        /// parsed value in EnrichTableWithProcessingRequests.
        /// </summary>
        private Nullable<bool> _DeleteDisabled;
        [XmlElement("DDed")]
        public Nullable<bool> DeleteDisabled
        {
            get { return _DeleteDisabled; }
            set { _DeleteDisabled = value; }
        }

        private Nullable<bool> _InsertDisabled;
        [XmlElement("IDed")]
        public Nullable<bool> InsertDisabled
        {
            get { return _InsertDisabled; }
            set { _InsertDisabled = value; }
        }

        private Nullable<bool> _UpdateDisabled;
        [XmlElement("UDed")]
        public Nullable<bool> UpdateDisabled
        {
            get { return _UpdateDisabled; }
            set { _UpdateDisabled = value; }
        }

        /// <summary>
        /// Replaced by EnrichTableWithProcessingRequests only when the Search requests produce at
        /// least one SearchInfo; otherwise the existing value is left as it was.
        /// </summary>
        private List<SearchInfo> _SearchDefinitions;
        [XmlArray]
        [XmlArrayItem("SearchInfo", typeof(SearchInfo))]
        public List<SearchInfo> SearchDefinitions
        {
            get { return _SearchDefinitions; }
            set { _SearchDefinitions = value; }
        }

        /// <summary>
        /// Its use primarily associated could be connected to the validity indicator of a SQ Server View.
        /// Use of this property is optional and is OBSOLETE.  Its WerbUI Repository counter part is TableViews.ViewType
        /// It is retained as of v3.2.0 to limit impact during version upgrade.
        /// </summary>
        private TableViewTypes _Type;
        [XmlAttribute]
        public TableViewTypes Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Set through GetPrimaryKeyUpdateabilityValue when an UpdateablePrimaryKey request is
        /// present.
        /// </summary>
        private bool _IsPrimaryKeyUpdateable;
        /// <summary>
        /// By default, the table primary key is not updateable.
        /// Supply Table processing instruction UpdateablePrimaryKey with
        /// value 'true' to gain setting for this field.
        /// </summary>
        [XmlAttribute]
        public bool IsPrimaryKeyUpdateable
        {
            get { return _IsPrimaryKeyUpdateable; }
            set { _IsPrimaryKeyUpdateable = value; }
        }

        /// <summary>
        /// Enabling flag for future implementation of client side record caching.
        /// Supply Table processing instruction Cacheable to gain setting to 'true'
        /// for this field. Otherwise, field is by default 'false'.
        /// </summary>
        private bool _EnableCaching;
        [XmlAttribute]
        public bool EnableCaching
        {
            get { return this._EnableCaching; }
            set { this._EnableCaching = value; }
        }

        /// <summary>
        /// Passed as the first argument of every RefTypeInfo this class creates.
        /// </summary>
        private string _ParentEntityName;

        [XmlAttribute]
        public string ParentEntityName
        {
            get { return _ParentEntityName; }
            set { _ParentEntityName = value; }
        }

        /// <summary>
        /// Drives both enrichment passes; null or empty makes both of them do nothing.
        /// </summary>
        private List<ProcessingRequest> _ProcessingRequests;

        /// <summary>
        /// Represents a collection of Table processing instructions,
        /// specificly, the declarations which are used to over-ride
        /// the choices made by WerbUIDBArtisan automation program.
        /// Processing-Request-Name(s) which will be found in this collection are :
        ///      IofS    - use entity name instead (sql_pp [schema.]IofS)
        ///      IofI
        ///      IofU
        ///      IofD
        ///      RefType
        /// </summary>
        [XmlArray]
        [XmlArrayItem("ProcessingRequest", typeof(ProcessingRequest))]
        public List<ProcessingRequest> ProcessingRequests
        {
            get { return _ProcessingRequests; }
            set { _ProcessingRequests = value; }
        }

        /// <summary>
        /// Column names only; IsPrimaryKeyDefined reports whether any are present.
        /// </summary>
        private List<string> _PrimaryKey;

        /// <summary>
        /// The collection of column names associated with the primary key of this view / table.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("ColumnName", typeof(string))]
        public List<string> PrimaryKey
        {
            get { return _PrimaryKey; }
            set { _PrimaryKey = value; }
        }

        private List<DBRelationship> _ParentRelationships;
        /// <summary>
        /// Relationships which are included by other tables are listed with this view object.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Relationship", typeof(DBRelationship))]
        public List<DBRelationship> ParentRelationships
        {
            get { return _ParentRelationships; }
            set { _ParentRelationships = value; }
        }

        /// <summary>
        /// Not created by the constructors, so FindChildRelationship returns null while this list
        /// is null.
        /// </summary>
        private List<DBRelationship> _ChildRelationships;
        /// <summary>
        /// Relationships which are listed with other tables are listed with this view object.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Relationship", typeof(DBRelationship))]
        public List<DBRelationship> ChildRelationships
        {
            get { return _ChildRelationships; }
            set { _ChildRelationships = value; }
        }

        private string _Schema;
        [XmlAttribute]
        public string Schema
        {
            get { return this._Schema; }
            set { this._Schema = value; }
        }

        private List<T> _Columns;
        public List<T> Columns
        {
            get { return _Columns; }
            set { _Columns = value; }
        }

        /// <summary>
        /// Unquoted schema.name, for example "dbo.Orders"; a new builder is created on every read.
        /// </summary>
        [XmlIgnore]
        public StringBuilder TwoPartName
        {
            get { return new StringBuilder(50).Append(Schema).Append('.').Append(Name); }
        }

        /// <summary>
        /// Picks the name for a statement kind. A non-empty replacement name is returned as it is,
        /// with no quoting, for example "dbo.vOrders" for Query when InsteadOfSelect holds that
        /// value. A null or empty replacement, or a classification with no case in the switch,
        /// falls back to the quoted two-part name.
        /// </summary>
        public StringBuilder GetQueryExpressionName(DBStatementClassifications statementClassification)
        {
            StringBuilder addend = null;

            switch (statementClassification)
            {
                case DBStatementClassifications.Query:
                    if (!string.IsNullOrEmpty(this._InsteadOfSelect))
                        addend = new StringBuilder(this._InsteadOfSelect);
                    break;
                case DBStatementClassifications.Update:
                    if (!string.IsNullOrEmpty(this._InsteadOfUpdate))
                        addend = new StringBuilder(this._InsteadOfUpdate);
                    break;
                case DBStatementClassifications.Delete:
                    if (!string.IsNullOrEmpty(this._InsteadOfDelete))
                        addend = new StringBuilder(this._InsteadOfDelete);
                    break;
                case DBStatementClassifications.Insert:
                    if (!string.IsNullOrEmpty(this._InsteadOfInsert))
                        addend = new StringBuilder(this._InsteadOfInsert);
                    break;
            }

            if (addend == null)
            {
                addend = this.GetQuotedTwoPartName();
            }

            return addend;
        }

        /// <summary>
        /// With IdentifierQuoteOpen '[', IdentifierQuoteClose ']', Schema "dbo" and Name "Orders"
        /// this yields "[dbo].[Orders]"; schema and name are quoted separately.
        /// </summary>
        private StringBuilder GetQuotedTwoPartName()
        {
            return new StringBuilder(50)
                        .Append(this.IdentifierQuoteOpen).Append(Schema).Append(this.IdentifierQuoteClose)
                        .Append('.')
                        .Append(this.IdentifierQuoteOpen).Append(Name).Append(this.IdentifierQuoteClose);
        }

        #region Relationship methods
        /// <summary>
        /// Returns the first parent relationship whose Name equals relationshipName under string
        /// ==, which is an exact, case-sensitive match, or null if none does. ParentRelationships
        /// must be non-null.
        /// </summary>
        public DBRelationship FindParentRelationship(string relationshipName)
        {
          return this._ParentRelationships.Find(
            delegate(DBRelationship dbr)
            {
              return dbr.Name == relationshipName;
            }
          );
        }

        /// <summary>
        /// Same exact-match search over ChildRelationships, returning null when that list was never
        /// assigned.
        /// </summary>
        public DBRelationship FindChildRelationship(string relationshipName)
        {
          if (this._ChildRelationships == null)
            return null;

          return this._ChildRelationships.Find(
            delegate(DBRelationship dbr)
            {
              return dbr.Name == relationshipName;
            }
          );
        }

        /// <summary>
        /// Searches parent relationships before child ones, so when both hold the same name the
        /// parent relationship is returned.
        /// </summary>
        public DBRelationship FindRelationship(string relationshipName)
        {
          DBRelationship dbr = FindParentRelationship( relationshipName );
          if (dbr == null)
          {
            dbr = FindChildRelationship(relationshipName);
          }
          return dbr;
        }
        #endregion

        #region Methods for Extending functionality of DataView
        /// <summary>
        /// Creates ReferenceTypeInfo for the first RefTypeMarker request only while it is still
        /// null, so an existing value is kept and later markers change nothing.
        /// </summary>
        public void AssignRefTypeInfo()
        {
            if(_ProcessingRequests != null && _ProcessingRequests.Count > 0)
            {
                foreach (ProcessingRequest pr in _ProcessingRequests)
                {
                    if(pr.Type == ProcessingRequest.Types.RefTypeMarker && ReferenceTypeInfo == null)
                        ReferenceTypeInfo = new RefTypeInfo(
                                    ParentEntityName, null, null, null, null);
                }
            }
        }

        /// <summary>
        /// First enrichment pass, applying each processing request to this entity's settings.
        /// Search requests are gathered during the loop and turned into SearchDefinitions after it
        /// ends. Other request types not named in the switch are ignored here, and Inheritance is
        /// left for the post-process pass.
        /// </summary>
        public void EnrichTableWithProcessingRequests(ActivityMessages<string> activityMessages)
        {
                if(this.ProcessingRequests != null && this.ProcessingRequests.Count > 0)
                {
                    List<ProcessingRequest> searchProcessingRequests = new List<ProcessingRequest>(4);
                    string ia;
                    string us;
                    string ds;

                    foreach (ProcessingRequest pr in this.ProcessingRequests)
                    {
                        switch (pr.Type)
                        {
                            // The replacement names are looked up through
                            // ProcessingRequest.GetValue over the whole request list rather than
                            // taken from pr.Value.
                            case ProcessingRequest.Types.InsteadOfInsert:
                                this.InsteadOfInsert = ProcessingRequest.GetValue(this.ProcessingRequests, ProcessingRequest.Types.InsteadOfInsert);
                                break;
                            case ProcessingRequest.Types.InsteadOfSelect:
                                this.InsteadOfSelect = ProcessingRequest.GetValue(this.ProcessingRequests, ProcessingRequest.Types.InsteadOfSelect);
                                break;
                            case ProcessingRequest.Types.InsteadOfUpdate:
                                this.InsteadOfUpdate = ProcessingRequest.GetValue(this.ProcessingRequests, ProcessingRequest.Types.InsteadOfUpdate);
                                break;
                            case ProcessingRequest.Types.InsteadOfDelete:
                                this.InsteadOfDelete = ProcessingRequest.GetValue(this.ProcessingRequests, ProcessingRequest.Types.InsteadOfDelete);
                                break;
                            // Unlike AssignRefTypeInfo, this overwrites any existing
                            // ReferenceTypeInfo each time a marker is met.
                            case ProcessingRequest.Types.RefTypeMarker:
                                this.ReferenceTypeInfo = new RefTypeInfo(
                                    this.ParentEntityName, null, null, null, null);
                                break;
                            // The request's value is not read; the presence of a Cacheable request
                            // alone turns caching on.
                            case ProcessingRequest.Types.Cacheable:
                                EnableCaching = true;
                                break;
                            // GetPrimaryKeyUpdateabilityValue searches the list for the first
                            // UpdateablePrimaryKey request, so each such request yields that same
                            // value.
                            case ProcessingRequest.Types.UpdateablePrimaryKey:
                                IsPrimaryKeyUpdateable = GetPrimaryKeyUpdateabilityValue();
                                break;
                            case ProcessingRequest.Types.Search:
                                searchProcessingRequests.Add(pr);
                                break;
                            // When GetPersistentStorageProcessingRequest returns true, the three
                            // out strings ia, us and ds are parsed one at a time. A string that
                            // fails bool.Parse, including null, is skipped by the empty catch, and
                            // that flag keeps its previous value.
                            case ProcessingRequest.Types.PersistentStorage:
                                if (ProcessingRequest.GetPersistentStorageProcessingRequest(pr.Value, activityMessages, out ia, out us, out ds))
                                {
                                    try
                                    {
                                        // The parsed value is inverted: ds "True" gives
                                        // DeleteDisabled false and "false" gives true; bool.Parse
                                        // ignores case and surrounding whitespace.
                                        DeleteDisabled = new Nullable<bool> (!bool.Parse(ds));
                                    }
                                    catch { }
                                    try
                                    {
                                        InsertDisabled = new Nullable<bool>(!bool.Parse(ia));
                                    }
                                    catch { }
                                    try
                                    {
                                        UpdateDisabled = new Nullable<bool>(!bool.Parse(us));
                                    }
                                    catch { }
                                }
                                break;
                        }
                    }

                    // Runs even when no Search requests were found, with an empty list.
                    List<SearchInfo> temp = ProcessingRequestExtensions.GetSearchProcessingRequests(searchProcessingRequests);

                    if (temp != null && temp.Count > 0)
                        this.SearchDefinitions = temp;
                }
        }

        /// <summary>
        /// Second enrichment pass, which handles only Inheritance requests. It reads
        /// ParentRelationships, so relationships must be loaded before it is called.
        /// InheritanceInfo is set only while it is null, so the first request that yields a
        /// non-null result is kept.
        /// </summary>
        public void PostProcessEnrichTableWithProcessingRequests(ActivityMessages<string> activityMessages, List<DataView<T>> allTables)
        {
            if (this.ProcessingRequests != null && this.ProcessingRequests.Count > 0)
            {
                foreach (ProcessingRequest pr in this.ProcessingRequests)
                {
                    switch (pr.Type)
                    {
                        case ProcessingRequest.Types.Inheritance:
                            if(InheritanceInfo == null)
                                InheritanceInfo = CreateInheritanceFromProcessingRequest(
                                    pr.Value, this, activityMessages);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Parses inheritedTableData with ObjectName.TryParse and pairs the result with the
        /// sub-table's own name. It then attaches the first parent relationship whose TableName and
        /// TableSchema match the parsed SchemaObject and Schema exactly (ordinal). That
        /// relationship's Reason is set to TableInheritance. Empty input or a failed parse adds a
        /// warning and returns null.
        /// </summary>
        private TableInheritanceInfo CreateInheritanceFromProcessingRequest(string inheritedTableData, DataView<T> subTable, ActivityMessages<string> activityMessages)
        {
            TableInheritanceInfo tii;

            if (!String.IsNullOrEmpty(inheritedTableData))
            {
                ObjectName inheritedTable;
                ObjectName subTableTwoPart;
                DBRelationship refRs;

                if (ObjectName.TryParse(inheritedTableData, out inheritedTable))
                {
                    // The sub-table's Type, converted to a string, is passed along with the
                    // sub-table itself to build its ObjectName.
                    subTableTwoPart = new ObjectName(subTable, subTable.Type.ToString());
                    tii = new TableInheritanceInfo(inheritedTable, subTableTwoPart);

                    refRs = subTable.ParentRelationships.Find(
                        delegate(DBRelationship dbr)
                            {
                                return dbr.TableName.Equals(inheritedTable.SchemaObject, StringComparison.Ordinal) &&
                                    dbr.TableSchema.Equals(inheritedTable.Schema, StringComparison.Ordinal);
                            });

                    // With a match, the shared DBRelationship object is changed in place, so the
                    // Reason is visible through ParentRelationships too. Without a match, a
                    // warning is logged but the TableInheritanceInfo is still returned, with no
                    // Relationship set.
                    if (refRs != null)
                    {
                        refRs.Reason = RelationshipReasonTypes.TableInheritance;
                        tii.Relationship = refRs;
                    }
                    else
                    {
                        activityMessages.AddWarning(string.Format("Inheritance configured for entity: {0}, but relationship found.",
                            subTable.Name), "relationship is null");
                    }
                }
                else
                {
                    activityMessages.AddWarning("Failed to parse value of Inheritance Processing Instruction",
                                "ObjectName.TryParse returned false");
                    tii = null;
                }
            }
            else
            {
                activityMessages.AddWarning("Failed to parse value of Inheritance Processing Instruction",
                                    "value is null or empty string");
                tii = null;
            }

            return tii;
        }

        /// <summary>
        /// Returns true only when the first UpdateablePrimaryKey request's value, after trimming,
        /// begins with 't' or 'T'. Every other case gives false, including a missing request, a
        /// null value or a blank value.
        /// </summary>
        private bool GetPrimaryKeyUpdateabilityValue()
        {
            bool isPrimaryKeyUpdateable;

            ProcessingRequest pr = this.ProcessingRequests.Find(delegate(ProcessingRequest instance)
              {
                  return instance.Type == ProcessingRequest.Types.UpdateablePrimaryKey;
              }
            );

            isPrimaryKeyUpdateable = false; // default.

            if (pr != null)
            {
                if(!String.IsNullOrEmpty(pr.Value))
                {
                    // Writes the trimmed text back into the request, so pr.Value itself changes as
                    // a side effect of this read.
                    pr.Value = pr.Value.Trim();

                    if (pr.Value.Length > 0)
                    {
                        // Only the first character is checked: " True " becomes "True" and gives
                        // true, "t" and "tx" also give true, and "yes" or "1" give false.
                        char toLower = Char.ToLower(pr.Value[0], CultureInfo.InvariantCulture);

                        if (toLower == 't')
                            isPrimaryKeyUpdateable = true;
                    }
                }
            }

            return isPrimaryKeyUpdateable;
        }
        #endregion
    }
}
