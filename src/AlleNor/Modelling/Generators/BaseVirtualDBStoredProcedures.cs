/*
 * Abstract generator that turns an entity model into virtual stored procedures. It creates one
 * statement generator per requested statement classification. Each table statement they produce
 * gets a unique bracketed procedure name and an optional body override, and a matching
 * StoredProcedure record is added to its owning entity. All definitions are then written into a
 * single RESX-formatted output. The constructor must run first because it fixes the entity model
 * and override table. GetStatements then switches the current generator before naming each batch,
 * since ConstantsProvider reads from it. Subclasses hook in through PreProcess and PostProcess
 * around the naming step.
 */
using System;
using System.Collections.Generic;
using System.Text;

using AlleNor.DBMS;
using AlleNor.DBMS.SqlServer;
using AlleNor.Text;
using AlleNor.Serialization;
using AlleNor.Data.Caching;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.TypeMapping;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    public abstract class BaseVirtualDBStoredProcedures<TDbType> : IPersistanceAttributesProvider<EntityModel>
        where TDbType : StringArrayConstant, new()
    {
        /// <summary>
        /// Appended after the query-type suffix in DeriveSPName; as an empty string it currently
        /// adds nothing to the name.
        /// </summary>
        protected const string TEXT_SPNAME_POSTFIX = "";

        #region ActivityMessages field
        private ActivityMessages<string>
            _ActivityMessages;
        #endregion

        #region CommonTypeToDbTypeMapper field
        /// <summary>
        /// Used only by MapFromCommonTypeToDbType to turn a common type name into the
        /// TDbType-specific name.
        /// </summary>
        private StringTypesMapper<TDbType, CommonDbTypeEnum> _CommonTypeToDbTypeMapper;
        #endregion
        #region DBStatementGenerators field
        /// <summary>
        /// Holds one generator per entry of _StatementTypes, in the same order; GetStatements reads
        /// the classification for each generator by that shared index.
        /// </summary>
        protected DBStatementGenerator[] _DBStatementGenerators;
        #endregion

        #region StatementTypes field
        protected List<DBStatementClassifications> _StatementTypes;
        #endregion

        #region EntityModel field
        private EntityModel _EntityModel;
        #endregion

        #region Config property
        private Configuration _Config;
        public Configuration Config
        {
            get { return _Config; }
            set { _Config = value; }
        }
        #endregion

        #region SPOverrides field
        /// <summary>
        /// Stays null when the entity model has no StoredProcedureOverrides group, and is passed as
        /// is to TableStatement.GetBodyOverride.
        /// </summary>
        Dictionary<string, TextContainer> _SPOverrides;
        #endregion
        #region CurrentStatementGenerator field
        /// <summary>
        /// Starts as the first generator and is reassigned by GetStatements before each batch, so
        /// procedure names use the constants of the generator that produced the statement.
        /// </summary>
        private DBStatementGenerator _CurrentStatementGenerator;
        #endregion

        /// <summary>
        /// Reads the constants of whichever generator is current, so the same key can return
        /// different text before and during GetStatements.
        /// </summary>
        public DynamicConstantsProvider ConstantsProvider
        {
            get
            {
                return _CurrentStatementGenerator.ConstantsProvider;
            }
        }
        public VirtualLocation StorageLocation
        {
            get
            {
                return _Config.VirtualLocation;
            }
        }
        public List<DBStatementClassifications> StatementTypes
        {
            get
            {
                return _StatementTypes;
            }

            set
            {
                _StatementTypes = value;
            }
        }
        public ActivityMessages<string> ActivityMessages
        {
            get
            {
                return _ActivityMessages;
            }
        }

        /// <summary>
        /// The chained constructor never sets _Config, so it is assigned here only after that
        /// constructor has finished; during InstantiateStatementGenerators the field is still null
        /// and overrides must use the config parameter.
        /// </summary>
        public BaseVirtualDBStoredProcedures(List<DBStatementClassifications> statementTypes,
            EntityModel entityModel, Configuration config)
            : this(statementTypes, null, entityModel, config)
        {
            _Config = config;
        }


        private BaseVirtualDBStoredProcedures(List<DBStatementClassifications> statementTypes,
            string entityModelXML, EntityModel entityModel, Configuration config)
        {
            // Checked first because generators[0] is indexed below and needs at least one
            // classification.
            InputValidator.ArgumentNullOrEmptyCheck<DBStatementClassifications>(statementTypes, "statementTypes");

            _CommonTypeToDbTypeMapper = new StringTypesMapper<TDbType, CommonDbTypeEnum>();


            _StatementTypes = statementTypes;
            // This is a virtual call made from the constructor, so an override runs before the
            // derived class's own constructor body.
            _DBStatementGenerators = InstantiateStatementGenerators(statementTypes, entityModelXML,
                entityModel, config);

            _CurrentStatementGenerator = _DBStatementGenerators[0];
            // The entity model is taken from the first generator, not from the entityModel
            // argument directly; every later lookup in this class uses this instance.
            _EntityModel = _DBStatementGenerators[0].GetSource();

            if (_EntityModel == null)
            {
                throw new InvalidOperationException("The source of a DbStatementGenerator can't be null");
            }

            // Stored Procedure overrides
            var spOverrideGroup = _EntityModel.StoredProcedureOverrides;
            if (spOverrideGroup != null)
            {

                _SPOverrides = spOverrideGroup.GetAsDictionary();
            }
            _ActivityMessages = new ActivityMessages<string>();
        }


        #region InstantiateStatementGenerators method
        /// <summary>
        /// Maps each classification to a new generator at the same index. Query and All both yield
        /// DBSelectStatements. Any other value leaves its slot null, but i still advances so that
        /// the indices stay aligned with statementTypes.
        /// </summary>
        protected virtual DBStatementGenerator[] InstantiateStatementGenerators(List<DBStatementClassifications> statementTypes,
            string entityModelXML, EntityModel entityModel, Configuration config)
        {
            DBStatementGenerator[] generators = new DBStatementGenerator[statementTypes.Count];

            int i = 0;
            foreach (DBStatementClassifications stType in statementTypes)
            {
                switch (stType)
                {
                    case DBStatementClassifications.Delete:
                        generators[i] = new DBDeleteStatements(entityModelXML,
                            entityModel, config);
                        break;
                    case DBStatementClassifications.Insert:
                        generators[i] = new DBInsertStatements(entityModelXML,
                            entityModel, config);
                        break;

                    case DBStatementClassifications.Update:
                        generators[i] = new DBUpdateStatements(entityModelXML,
                            entityModel, config);
                        break;

                    case DBStatementClassifications.Query:
                    case DBStatementClassifications.All:
                        generators[i] = new DBSelectStatements(entityModelXML,
                            entityModel, config);
                        break;
                    default:
                        break;
                }

                i++;
            }

            return generators;
        }
        #endregion

        /// <summary>
        /// Wraps the name in CommonDbTypeEnum before asking the mapper, so the result is the
        /// TDbType spelling of that common type.
        /// </summary>
        protected string MapFromCommonTypeToDbType(string commonTypeName)
        {
            return _CommonTypeToDbTypeMapper.MapType(new CommonDbTypeEnum(commonTypeName));
        }

        #region DeriveSPName method
        /// <summary>
        /// Builds "[schema].[prefix + typePrefix + name + suffix + postfix]". The name part is
        /// trimmed to the remaining length budget, then made unique through nameManager, and the
        /// closing bracket is added only after that. For example, with schema "dbo", a 3-character
        /// prefix, type prefix "Get" and suffix "ByID", the budget is 128 - (3+3+3+4+5+2) = 108
        /// characters.
        /// </summary>
        protected StringBuilder DeriveSPName(TableStatement ts, string RelatedTableName, 
            List<string> RelatedColumnNames, MemberSignatureManager nameManager,
            DBStatementClassifications statementType, string singleColumnName)
        {

            StringBuilder spName = new StringBuilder();
            var pt = ts.PrimaryTable;
            int prefixLen = ConstantsProvider["TEXT_SPNAME_PREFIX"].Length;

            // A non-empty singleColumnName, which GetStatements fills from CellAliasName, replaces
            // the classification-based type prefix entirely.
            string SPTypePrefix = string.IsNullOrEmpty(singleColumnName) ? 
                DBStatementGenerator.GetSPTypePrefix(ConstantsProvider, ts.QueryType, statementType) : singleColumnName;

            string spSuffix = DBStatementGenerator.GetQueryTypeText(ConstantsProvider, ts.QueryType);

            bool useSpecificQueryName = !string.IsNullOrEmpty(ts.SpecificQueryName);

            int maxLenSuffix = 128 - (pt.Schema.Length + prefixLen + SPTypePrefix.Length + spSuffix.Length + 5 + 2);

            // A specific query name, when present, replaces the entity name as the base of the
            // procedure name.
            string tableName = useSpecificQueryName ? ts.SpecificQueryName : pt.ParentEntityName;

            StringBuilder builder = new StringBuilder(tableName);

            // Handling relationship-based 
            if (RelatedColumnNames != null)
            {
                DBStatementGenerator.AddRelationshipBasedNameModifiers(RelatedTableName,
                                                    RelatedColumnNames, builder, ts.Combiners);
            }

            // The base name plus modifiers is cut down to the maxLenSuffix budget computed above
            // so the assembled identifier fits the 128-character limit.
            tableName = new Strings(builder.ToString()).TrimEndUniqueResult(maxLenSuffix, true);

            spName.Append('[').Append(pt.Schema).Append(']').Append('.').Append('[').Append(ConstantsProvider["TEXT_SPNAME_PREFIX"]);
            spName.Append(SPTypePrefix).Append(tableName).Append(spSuffix);
            spName.Append(TEXT_SPNAME_POSTFIX);

            // Uniqueness is checked on the text without the closing bracket; since GetStatements
            // creates one nameManager per generator, names are kept distinct only within one
            // generator's batch.
            spName = nameManager.GetUniqueSignature(spName.ToString()).Append(']');

            return spName;
        }
        #endregion

        /// <summary>
        ///  Returns DbColumn.Name or ColumnPair.Field values for the TableStatement passed.
        /// </summary>
        /// <param name="tableStatement"></param>
        /// <param name="RelatedTableName"></param>
        /// <returns>
        ///     <rules>  List&lt;(DbColumn|ColumnPair)&gt;  <![CDATA[-]]> ( List&lt;string&gt;, string RelatedTableName)   </rules>
        /// </returns>
        /// <example>
        /// <code>
        ///     <abstract name="tableStatement">The TableStatement parameter.</abstract>
        ///     <abstract name="RelatedTableName">
        ///     This is for the relationship-based table statements. It is the name of the table to which a parameter refers. 
        ///     It can be  used in the generation of a resource field name in the form of RelarelTableNameColumn0Column1..|...
        ///     </abstract>
        /// </code> 
        /// </example>  
        protected static List<string> GetRelationshipBasedNameModifiers(TableStatement ts, out string RelatedTableName)
        {
            DBRelationship relationship = ts.Relationship;

            List<string> cols = null;
            RelatedTableName = null;

            // Without a relationship, only custom search queries (paged or not) return names: the
            // parameter aliases, with an empty related table name. Every other statement returns
            // null for both.
            if (relationship == null)
            {
                if (ts.QueryType == DataCentricOperationTypes.CustomSearchQuery || ts.QueryType == DataCentricOperationTypes.CustomSearchQueryPaged)
                {
                    RelatedTableName = string.Empty;
                    cols = new List<string>(ts.RequiredStatementInputs.Count);

                    // here we're using the aliases, because they are independent of the database structure per se
                    foreach (DBParameter col in ts.RequiredStatementInputs)
                    {
                        cols.Add(col.Alias);
                    }
                }
            }
            else
            {
                // With a relationship, the result is the Field of each included column pair, in
                // order, plus the relationship's table name.
                cols = new List<string>(relationship.IncludedColumns.Count);
                RelatedTableName = relationship.TableName;

                foreach (ColumnPair cp in relationship.IncludedColumns)
                {
                    cols.Add(cp.Field);
                }
            }

            return cols;
        }


        /// <summary>
        /// Produces the single RESX output and, as a side effect, names every table statement and
        /// adds a StoredProcedure to its entity.
        /// </summary>
        public virtual List<OutputStatement> GetStatements()
        {
            // #1. We're going to assume that if the virtual storing AND there are stored procedure 
            // RESX overrides THEN we use those, otherwise we go with the RESX definitions that came 
            // with the entity Model - we will extract them from there.
            List<TableStatement> tableStatements = new List<TableStatement>();
            // Collects the existing non-empty definitions from the entity model first; the
            // generated statements are added after them, keyed by persistence name.
            ResxDataElements rede = new ResxDataElements();
            int tableStatementTypeIndex = 0;

            // define SqlDefinitions for the SP overrides
            foreach (var entity in _EntityModel.Entities)
            {
                foreach (var storedProcedure in entity.StoredProcedures)
                {
                    if (!string.IsNullOrEmpty(storedProcedure.Definition))
                    {
                        var rde = new ResxDataElement();
                        rde.Name = storedProcedure.Name;
                        rde.Value = storedProcedure.Definition;
                        rede.Add(rde.Name, rde);
                    }
                }
            }

            foreach (DBStatementGenerator spg in _DBStatementGenerators)
            {
                // This must be set before DeriveSPName runs, because ConstantsProvider reads the
                // prefix and suffix texts from the current generator.
                _CurrentStatementGenerator = spg;
                List<TableStatement> tsAllSp = spg.GetStatements();

                // Created anew for each generator, so two generators may produce the same
                // procedure name.
                MemberSignatureManager nameManager = new MemberSignatureManager();
                foreach (TableStatement ts in tsAllSp)
                {
                    tableStatements.Add(ts);

                    
                    PreProcess(ts);
                    // *** Generate the Name and Content Attributes 
                    string tableName = null;
                    List<string> colNames = GetRelationshipBasedNameModifiers(ts, out tableName);

                    // The index advances once per generator, so this relies on
                    // _DBStatementGenerators and _StatementTypes having the same order and length.
                    DBStatementClassifications statementType = _StatementTypes[tableStatementTypeIndex];

                    string SPName = DeriveSPName(ts, tableName, colNames,
                        nameManager, statementType, ts.CellAliasName).ToString();   

                    StringBuilder spNameBuilder = new StringBuilder(SPName);
                    // Name and PersistanceName share one StringBuilder instance, so changing one
                    // in PostProcess changes the other.
                    ts.Name = spNameBuilder;
                    ts.PersistanceName = spNameBuilder;
                    // The body is looked up under the final bracketed name; _SPOverrides may be
                    // null here.
                    ts.Statement = TableStatement.GetBodyOverride(_SPOverrides, ts, SPName);

                    // Runs after the name and body are set, so a subclass can still change both
                    // before they are recorded and serialized.
                    PostProcess(ts);

                    // The owning entity is found by the primary table's parent entity name, and
                    // the new procedure record is appended to that entity's list.
                    Entity ent = spg.GetEntity(ts.PrimaryTable.ParentEntityName);
                    StoredProcedure sp = new StoredProcedure(SPName, ts.RequiredStatementInputs,
                        ts.QueryType, ts.Relationship == null ? null : ts.Relationship.Name,
                        ts.PrimaryTable.TwoPartName.ToString(), ts.PrimaryTable.EnableCaching,
                        ts.ExecutionType);

                    sp.FunctionName = ts.SpecificQueryName;
                    sp.InputParameterCombiners = ts.Combiners;
                    sp.Description = ts.Description;
                    sp.RelationshipResolutionInfo = ts.RelationshipResolutionInfo;
                    sp.Id = ts.Id;
                    sp.RootQueryId = ts.RootQueryId;
                    sp.DbOnlyReferenceParameters = ts.DbOnlyReferenceParameters;
                    sp.ParentRootQueryId = ts.ParentRootQueryId;
                    sp.CellAliasName = ts.CellAliasName;
                    ent.StoredProcedures.Add(sp);
                }
                tableStatementTypeIndex++;
                // Each generator's messages are merged in after its batch, in generator order.
                _ActivityMessages.AddRange(spg.ActivityMessages);
            }
            ResxDataElement rde2;

            #region generation of the output: storedProcedures.Xml|.Vsstprocedures
            List<OutputStatement> outputsTSqlStatements = new List<OutputStatement>(1);
            foreach (TableStatement ts in tableStatements)
            {
                rde2 = new ResxDataElement();
                rde2.Name = ts.PersistanceName.ToString();
                rde2.Value = ts.Statement.ToString();
                rede.Add(rde2.Name, rde2);
            }

            // The output is the fixed RESX header, every data element, and a closing root tag.
            string rdeCombined = rede.GetDataElementsAsString();
            StringBuilder sb = new StringBuilder(RESXSourceGeneratorResources.RESXFileHeader);
            sb.Append(rdeCombined).Append("</root>");

            string outputName;
            // Only the file name depends on this setting; the content is the same RESX text either
            // way.
            if (_Config.PersistExternalProcedureAsXml)
            {
                outputName = "VirtualStoredProcedures.xml";
            }
            else
            {
                outputName = "Generated.VirtualStoredProcedures.resx";
            }
            // The storage location comes from the first generator, not from StorageLocation on
            // this class.
            OutputStatement sqlOutput = new OutputStatement(sb.ToString(), outputName, outputName, _DBStatementGenerators[0].VirtualLocation);
            outputsTSqlStatements.Add(sqlOutput);
            return outputsTSqlStatements;
            #endregion
        }

        public EntityModel GetSource()
        {
            return _DBStatementGenerators[0].EntityModel;
        }

        public override string ToString()
        {
            return _DBStatementGenerators[0].ToString();
        }
        #region IPersistanceAttributesProvider Members


        /// <summary>
        /// Times GetStatements in UTC and records the run on the entity model under this provider's
        /// name with an empty Guid, then converts each output into a persistence attribute.
        /// </summary>
        public List<IPersistanceAttribute> GetPersistanceAttributes()
        {
            GeneratorActivity activity = new GeneratorActivity(this.ProviderName, System.Guid.Empty);
            activity.StartTime = DateTime.UtcNow;
            var result = GetStatements();
            activity.EndTime = DateTime.UtcNow;
            this._EntityModel.GeneratorActivities.Add(activity);

            return result.ConvertAll<IPersistanceAttribute>(OutputStatement.GetPersistanceAttribute);
        }

        public string ProviderName
        {
            get
            {
                // Gives the runtime type's short name, for example "SqlSrvVirtualDbSPGenerator"
                // for the SQL Server subclass.
                return this.GetType().Name;
            }
        }

        public string ProviderDescription
        {
            get
            {
                return this.GetType().AssemblyQualifiedName;
            }
        }

        public IPersistanceAttribute Message
        {
            get
            {
                // For the SQL Server subclass the name is
                // "SqlSrvVirtualDbSPGeneratorMessages.Xml"; the serialized messages have no
                // storage location.
                string name = this.ProviderName.ToString() + "Messages.Xml";
                string xmlStringUTF8 = XmlSerializer.SerializeToUTF8(this._ActivityMessages);
                IPersistanceAttribute attr = new OutputStatement(xmlStringUTF8, name, name, null);

                return attr;
            }
        }

        public string DefaultOutputName
        {
            get { return SqlServerResourcesNames.BaseNameVirtualStoredProceduresAsXml; }
        }
        #endregion


        #region Abstract method declarations


        /// <summary>
        /// Called for each table statement before its name is derived.
        /// </summary>
        protected abstract void PreProcess(TableStatement ts);

        /// <summary>
        /// Called after the statement's name and body have been assigned, and before its
        /// StoredProcedure record is built.
        /// </summary>
        protected abstract void PostProcess(TableStatement ts);


        #endregion


    }
}
