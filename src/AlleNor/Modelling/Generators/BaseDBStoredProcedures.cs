/*
 * Generates one stored-procedure script for each table statement that a DML-specific statement
 * generator yields, chosen by the statement type given at construction. GetStatements walks each
 * statement through a fixed pipeline: derive a length-limited, de-duplicated procedure name, build
 * the body and parameter clause, fill a placeholder dictionary, and merge it into a resource
 * template picked by data-store type and cursor use. Each result is then registered as a
 * StoredProcedure on its owning entity. Abstract hooks let a database-specific subclass shape
 * names, parameters, pre-create statements and template values. The IPersistanceAttributesProvider
 * members wrap that run with timing and turn the statements into persistence attributes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.MetaData;
using AlleNor.Serialization;
using AlleNor;
using AlleNor.Modelling.TypeMapping;
using AlleNor.Diagnostics;
using AlleNor.DBMS;
using AlleNor.Data;
using AlleNor.Text;
using AlleNor.Data.Caching;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.SqlServer;

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// TDbType is the string-constant set that _CommonTypeToSQLServerMapper maps common column
    /// types onto, so a subclass fixes the target DBMS type names through this argument.
    /// </summary>
    public abstract class BaseDBStoredProcedures<TDbType> : IPersistanceAttributesProvider<EntityModel>
        where TDbType : StringArrayConstant, new()
    {
        #region string constats

        /// <summary>
        /// Template placeholders written as SQL block comments; they serve as keys in the
        /// dictionary built by GetStatements and are swapped for generated text by
        /// OutputStatement.ReplaceTemplatePlaceholders.
        /// </summary>
        protected const String
            PLACEHOLDER_CURSOR_TYPE_DEFINITION = "/* -- CursorTypeDeclaration -- */",
            PLACEHOLDER_DB_NAME = "/* -- DatabaseName -- */",
            PLACEHOLDER_SP_CREATEORREPLACE_FRAG = "/* -- CreateOrReplaceProcedureSegment -- */",
            PLACEHOLDER_SP_FULLNAME = "/* -- StoredProcedureFullName -- */",
            PLACEHOLDER_SP_PARAMETERSSEGMENT = "/* -- ParametersSegment -- */",
            PLACEHOLDER_SP_STATEMENTSEGMENT = "/* -- StatementSegment -- */",
            PLACEHOLDER_PK_CREATEORREPLACE_FOR_HEADER_FRAG = "/* -- CreateOrReplacePackageSegment -- */",
            PLACEHOLDER_PK_FULLNAME = "/* -- PackageName -- */",
            PLACEHOLDER_PK_CREATEORREPLACE_FOR_BODY_FRAG = "/* -- CreateOrReplacePackageBodySegment -- */",
            PLACEHOLDER_CR_NAME = "/* -- CursorName -- */",
            PLACEHOLDER_SP_PRE_STATEMENT = "/* -- PreProcStatements -- */";

        #region fields

        /// <summary>
        /// Appended after the query-type suffix in DeriveSPName and counted in its reserved length;
        /// being empty it adds zero characters.
        /// </summary>
        protected const String TEXT_SPNAME_POSTFIX = "";

        private const String
            TEXT_COUNT_POSTFIX = "Cnt";

        /// <summary>
        /// Both quote strings come from the entity model's attributes in the constructor and wrap
        /// the schema and the name parts of every derived procedure name.
        /// </summary>
        private string _DbIdentifierQuoteClose;
        private string _DbIdentifierQuoteOpen;

        #endregion

        #endregion

        #region fields
        /// <summary>
        /// Maps a CommonDbTypeEnum value to the TDbType type name that subclasses write into
        /// parameter declarations.
        /// </summary>
        protected StringTypesMapper<TDbType, CommonDbTypeEnum> _CommonTypeToSQLServerMapper;
        private ActivityMessages<String> _ActivityMessages;
        /// <summary>
        /// Delete, insert, update or select generator picked in the constructor; it supplies the
        /// statements, entity model, constants, database name and messages used throughout.
        /// </summary>
        protected SQLStatementGenerator _DBStatementGenerator;
        protected DBStatementClassifications _StatementType;
        protected Boolean _IncludeDropStatement;

        /// <summary>
        /// Stays null when the entity model defines no stored-procedure overrides; passed as is to
        /// TableStatement.GetBodyOverride for each statement.
        /// </summary>
        private Dictionary<string, TextContainer> _SPOverrides;

        private VirtualLocation _VirtualLocation;
        private AlleNor.Modelling.GenerationManagement.Configuration _Config;

        #endregion

        #region abstract methods & properties
        /// <summary>
        /// Maximum length of a generated procedure name; 0 is read by DeriveSPName as
        /// Int16.MaxValue (32767).
        /// </summary>
        protected abstract Int32 NameMaxLength { get; }
        protected abstract void ProcessSPName(StringBuilder spName);
        /// <summary>
        /// When true, DeriveSPName prefixes the name with the quoted schema of the statement's
        /// primary table and a dot.
        /// </summary>
        protected abstract Boolean CreateProcNameAsTwoPartName(TableStatement ts);

        /// <summary>
        /// Called after the base placeholders are filled and before the template is merged, so a
        /// subclass can add or overwrite entries such as the create-or-replace fragment.
        /// </summary>
        protected abstract void ModifyTemplateParameters(Dictionary<string,string> templateParameterValues);


        protected abstract void AppendAdditionalParameters(StringBuilder inputParameterText, TableStatement ts);
        protected abstract StringBuilder GenerateInputParameterClause(TableStatement ts);
        protected abstract void PreProcess(TableStatement ts);
        protected abstract void PostProcess(TableStatement ts);
        /// <summary>
        /// Returns text for the pre-statement placeholder; it must not return null because
        /// GetStatements calls ToString on it.
        /// </summary>
        protected abstract StringBuilder DerivePreCreateStatements(String spName);




        #endregion

        #region properties

        public string DbIdentifierQuoteOpen { get { return _DbIdentifierQuoteOpen; } set { _DbIdentifierQuoteOpen = value; } }
        public string DbIdentifierQuoteClose { get { return _DbIdentifierQuoteClose; } set { _DbIdentifierQuoteClose = value; } }
        protected AlleNor.Modelling.GenerationManagement.Configuration Config { get { return _Config; } }
        public ActivityMessages<String> ActivityMessages { get { return _ActivityMessages; } }
        /// <summary>
        /// Reads through to the statement generator, so it is usable only once the constructor has
        /// assigned _DBStatementGenerator.
        /// </summary>
        public DynamicConstantsProvider ConstantsProvider { get { return _DBStatementGenerator.ConstantsProvider; } }
        public DBStatementClassifications StatementType { get { return _StatementType; } set { _StatementType = value; } }
        public VirtualLocation StorageLocation { get { return _VirtualLocation; } }
        #endregion

        #region constructors
        /// <summary>
        /// statementType must be Delete, Insert, Update or Query. The lines after
        /// the switch dereference the generator it creates.
        /// </summary>
        public BaseDBStoredProcedures(AlleNor.Modelling.GenerationManagement.Configuration config
                               , DBStatementClassifications statementType
                               , System.String entityModelXML
                               , EntityModel entityModel)
        {
            // Only config is checked for null. entityModelXML and entityModel go unchecked to the
            // generator constructors.
            InputValidator.ArgumentNullCheck(config, "config");

            _CommonTypeToSQLServerMapper = new StringTypesMapper<TDbType, CommonDbTypeEnum>();

            _Config = config;
            _VirtualLocation = config.VirtualLocation;
            _StatementType = statementType;
            _IncludeDropStatement = config.IncludeDropStatement;
            Boolean includePaging = config.GeneratePagingStatements;

            // The generator type decides which statements GetStatements produces and which naming
            // prefixes the constants provider returns.
            switch (statementType)
            {
                case DBStatementClassifications.Delete:
                    _DBStatementGenerator = new DBDeleteStatements(entityModelXML, entityModel, config);
                    break;
                case DBStatementClassifications.Insert:
                    _DBStatementGenerator = new DBInsertStatements(entityModelXML, entityModel, config);
                    break;
                case DBStatementClassifications.Update:
                    _DBStatementGenerator = new DBUpdateStatements(entityModelXML, entityModel, config);
                    break;
                case DBStatementClassifications.Query:
                    _DBStatementGenerator = new DBSelectStatements(entityModelXML, entityModel, config);
                    break;
            }

            // Read through the generator's EntityModel rather than the entityModel argument, so
            // overrides come from whatever model the generator holds.
            TextContainerGroup spOverrides = _DBStatementGenerator.EntityModel.StoredProcedureOverrides;

            if (spOverrides != null)
            {
                _SPOverrides = spOverrides.GetAsDictionary();
            }

            _ActivityMessages = _DBStatementGenerator.ActivityMessages;
            _DbIdentifierQuoteClose = _DBStatementGenerator.EntityModel.GetAttributeValue(WellKnownAttributes.DbIdentifierQuoteClose);
            _DbIdentifierQuoteOpen = _DBStatementGenerator.EntityModel.GetAttributeValue(WellKnownAttributes.DbIdentifierQuoteOpen);
        }

        #endregion

        #region methods

        /// <summary>
        /// Template name is the data-store type's text, plus "WithCursor" for statements that use a
        /// cursor; GetTemplate looks it up under that key in the resources.
        /// </summary>
        protected virtual String GetTemplateName(Boolean withCursor)
        {
            String templateName = _Config.DataStoreType.ToString();

            if (withCursor)
            {
                templateName += "WithCursor";
            }

            return templateName;
        }

        protected virtual String GetTemplate(Boolean withCursor)
        {
            String template;

            String templateName = GetTemplateName(withCursor);

            // Guards against a subclass override of GetTemplateName that returns null or empty;
            // the template is then empty, not a resource lookup.
            if (!String.IsNullOrEmpty(templateName))
            {
                template = StoredProcedureDefinitionTemplates.ResourceManager.GetString(templateName);
            }
            else
            {
                template = String.Empty;
            }

            return template;
        }



        /// <summary>
        /// Builds the quoted, possibly schema-qualified procedure name. Fixed parts are reserved
        /// first and the entity part is cut to fit what remains. nameManager is shared across one
        /// GetStatements run, so the uniqueness check spans all its statements.
        /// </summary>
        protected virtual StringBuilder DeriveSPName(TableStatement ts
            , String relatedTableName
            , List<String> relatedColumnNames
            , MemberSignatureManager nameManager
            , String singleColumnName)
        {
            Boolean createAsTwoPartName = CreateProcNameAsTwoPartName(ts);

            String spNamePrefix = ConstantsProvider["TEXT_SPNAME_PREFIX"];
            String spNamePostFix = TEXT_SPNAME_POSTFIX;
            Int32 nameMaxLength = NameMaxLength;

            if (nameMaxLength == 0)
            {
                nameMaxLength = Int16.MaxValue;
            }

            TableView primaryTable = ts.PrimaryTable;

            // A cell alias name, when present, replaces the statement-type prefix as the leading
            // part after the name prefix.
            String typePrefix = String.IsNullOrEmpty(singleColumnName) ? DBStatementGenerator.GetSPTypePrefix(ConstantsProvider, ts.QueryType, _StatementType) : singleColumnName;
            String queryTypeSuffix = DBStatementGenerator.GetQueryTypeText(ConstantsProvider, ts.QueryType);

            Boolean useSpecificQueryName = !String.IsNullOrEmpty(ts.SpecificQueryName);

            // Reserved length covers prefix, type prefix, query-type suffix, postfix and one extra
            // character. With parts of 3, 6 and 4 characters and an empty postfix it is 14,
            // leaving 114 of a 128 limit for the entity part.
            Int32 preservedLength = spNamePrefix.Length
                 + typePrefix.Length
                 + queryTypeSuffix.Length
                 + spNamePostFix.Length
                 + 1
                 ;

            Int32 maxEntityNamePartLength = nameMaxLength - preservedLength;

            StringBuilder entityNamePart;

            // Default naming uses the primary table's parent entity name, extended with
            // relationship or custom-search column modifiers when the caller found any.
            if (!useSpecificQueryName)
            {
                entityNamePart = new StringBuilder(primaryTable.ParentEntityName);

                if (relatedColumnNames != null && relatedColumnNames.Count > 0)
                {
                    DBStatementGenerator.AddRelationshipBasedNameModifiers(relatedTableName, relatedColumnNames, entityNamePart, ts.Combiners);
                }
            }
            else
            {
                // A specific query name gets 5 more characters; in the example that is 119 instead
                // of 114.
                maxEntityNamePartLength += 5;
                entityNamePart = new StringBuilder(ts.SpecificQueryName);
            }

            // Trims the entity part to the computed length; the boolean asks TrimEndUniqueResult
            // for a unique result after trimming.
            entityNamePart = new StringBuilder(new Strings(entityNamePart.ToString()).TrimEndUniqueResult(maxEntityNamePartLength, true));

            StringBuilder nameOutput = new StringBuilder();

            // The schema segment is fully quoted and closed here, while the name segment stays
            // open until after the uniqueness step.
            if (createAsTwoPartName)
            {
                nameOutput.Append(DbIdentifierQuoteOpen).Append(primaryTable.Schema).Append(DbIdentifierQuoteClose).Append('.');
            }

            if (useSpecificQueryName)
            {
                // A specific query name leaves out the type prefix, query-type suffix and postfix,
                // so it is used nearly verbatim after the name prefix.
                nameOutput.Append(DbIdentifierQuoteOpen).Append(spNamePrefix).Append(entityNamePart);
            }
            else
            {
                nameOutput.Append(DbIdentifierQuoteOpen).Append(spNamePrefix).Append(typePrefix).Append(entityNamePart).Append(queryTypeSuffix).Append(spNamePostFix);
            }

            // The open quote and any schema part are included in the string checked for
            // uniqueness; the closing quote is added only after that check.
            nameOutput = nameManager.GetUniqueSignature(nameOutput.ToString())
                                    .Append(DbIdentifierQuoteClose);

            return nameOutput;
        }

        /// <summary>
        /// Collects the column names that DeriveSPName adds to the entity part and outputs the
        /// related table name. It returns null, with a null table name, when the statement has no
        /// relationship and is not a custom search.
        /// </summary>
        protected static List<String> GetRelationshipBasedNameModifiers(TableStatement ts, out String RelatedTableName)
        {
            DBRelationship relationship = ts.Relationship;
            List<String> joinedColumnNames = null;
            RelatedTableName = null;

            if (relationship == null)
            {
                // Custom search queries have no relationship, so their inputs' aliases stand in
                // for joined columns and the related table name is set to empty.
                if (ts.QueryType == DataCentricOperationTypes.CustomSearchQuery || ts.QueryType == DataCentricOperationTypes.CustomSearchQueryPaged)
                {
                    RelatedTableName = String.Empty;
                    // here create the list from the required inputs only.

                    joinedColumnNames = new List<String>(ts.RequiredStatementInputs.Count);

                    foreach (DataColumn column in ts.RequiredStatementInputs)
                    {
                        joinedColumnNames.Add(column.Alias);
                    }
                }
            }
            else
            {
                // With a relationship, one field name is taken from each included column pair, in
                // the relationship's order.
                joinedColumnNames = new List<String>(relationship.IncludedColumns.Count);
                RelatedTableName = relationship.TableName;

                foreach (ColumnPair pair in relationship.IncludedColumns)
                {
                    joinedColumnNames.Add(pair.Field);
                }
            }

            return joinedColumnNames;

        }

        /// <summary>
        /// The default returns the same builder instance, so ts.PersistanceName and ts.Name then
        /// share one StringBuilder unless a subclass overrides this.
        /// </summary>
        protected virtual StringBuilder DeriveFileSystemFriendlyName(StringBuilder name)
        {
            return name;
        }

        /// <summary>
        /// Runs the full pipeline for each statement from the generator and mutates it in place:
        /// Statement, Name and PersistanceName are set. It then adds a StoredProcedure to the
        /// owning entity, so each call adds another set to the model.
        /// </summary>
        public virtual List<TableStatement> GetStatements()
        {
            #region fields

            // begin: base section - - - - - - - - - - - - -
            List<TableStatement> statements = _DBStatementGenerator.GetStatements();
            // One manager for the whole run; DeriveSPName passes every candidate name through it.
            MemberSignatureManager nameManager = new MemberSignatureManager();
            // end: base section - - - - - - - - - - - - -

            // this could have been a processs inside the for each loop but then it has to be initialized for each loop cycle. so kept it global

            String relatedTableName;
            List<String> relatedColumnNames;
            StringBuilder spName;
            String spFullName;
            StringBuilder outputParameterText;
            StringBuilder preProcStmts;
            #endregion

            foreach (TableStatement ts in statements)
            {
                // PreProcess runs before naming, so a subclass can adjust the statement before any
                // name or parameter text is derived from it.
                PreProcess(ts);

                // Reset each pass, although the out parameter of the next call assigns it anyway.
                relatedTableName = null;

                relatedColumnNames = GetRelationshipBasedNameModifiers(ts, out relatedTableName);

                spName = DeriveSPName(ts, relatedTableName, relatedColumnNames, nameManager, ts.CellAliasName);

                ProcessSPName(spName);

                spFullName = spName.ToString();

                // begin: base section - - - - - - - - - - - - -
                StringBuilder outputBody = TableStatement.GetBodyOverride(_SPOverrides, ts, spFullName);

                // Uses the final name after ProcessSPName, so any drop statement refers to the
                // exact created name.
                preProcStmts = DerivePreCreateStatements(spFullName);

                outputParameterText = GenerateInputParameterClause(ts);

                AppendAdditionalParameters(outputParameterText, ts);

                // Parentheses are added only when there are parameters: "a int" becomes " ( a int
                // )", while an empty clause stays empty.
                if (outputParameterText.Length > 0)
                {
                    outputParameterText.Insert(0, " ( ").Append(" )");
                }

                Dictionary<String, String> templateParameterValues = new Dictionary<string, string>();

                templateParameterValues[PLACEHOLDER_DB_NAME] = _DBStatementGenerator.ActiveDBName;
                templateParameterValues[PLACEHOLDER_SP_FULLNAME] = spFullName;
                templateParameterValues[PLACEHOLDER_SP_PARAMETERSSEGMENT] = outputParameterText.ToString();
                templateParameterValues[PLACEHOLDER_SP_STATEMENTSEGMENT] = outputBody.ToString();
                templateParameterValues[PLACEHOLDER_SP_PRE_STATEMENT] = preProcStmts.ToString();

                // Subclass values replace base values for the same key because this call comes
                // after they are set.
                ModifyTemplateParameters(templateParameterValues);

                // ts.UseCursor picks the cursor or plain template before placeholders are merged.
                ts.Statement = CreateSPScript(templateParameterValues, ts.UseCursor);

                // end: base section - - - - - - - - - - - - -

                ts.Name = new StringBuilder(spFullName);
                ts.PersistanceName = DeriveFileSystemFriendlyName(ts.Name);

                PostProcess(ts);

                // and now add to the EM

                Entity ownerEntity = _DBStatementGenerator.GetEntity(ts.PrimaryTable.ParentEntityName);

                // The StoredProcedure records the final name, inputs, query type, relationship
                // name (null when none), the primary table's two-part name and its caching flag.
                StoredProcedure sp = new StoredProcedure(spFullName
                                        , ts.RequiredStatementInputs
                                        , ts.QueryType
                                        , ts.Relationship == null ? null : ts.Relationship.Name
                                        , ts.PrimaryTable.TwoPartName.ToString()
                                        , ts.PrimaryTable.EnableCaching
                                        , ts.ExecutionType
                                        );

                sp.FunctionName = ts.SpecificQueryName;
                sp.InputParameterCombiners = ts.Combiners;
                sp.Description = ts.Description;
                sp.RelationshipResolutionInfo = ts.RelationshipResolutionInfo;
                sp.Id = ts.Id;
                sp.RootQueryId = ts.RootQueryId;
                sp.DbOnlyReferenceParameters = ts.DbOnlyReferenceParameters;
                sp.CellAliasName = ts.CellAliasName;
                sp.ParentRootQueryId = ts.ParentRootQueryId;

                // GetEntity is looked up by the primary table's parent entity name; the procedure
                // is added to that entity's collection.
                ownerEntity.StoredProcedures.Add(sp);
            }


            return statements;

        }

        private StringBuilder CreateSPScript(Dictionary<String, String> templateParameterValues, Boolean withCursor)
        {
            String template = GetTemplate(withCursor);
            return this.CreateSPScript(template, templateParameterValues);
        }

        /// <summary>
        /// Overridable merge step; the default replaces every key of the dictionary found in the
        /// template with its value.
        /// </summary>
        protected virtual StringBuilder CreateSPScript(String template, Dictionary<String, String> templateParameterValues)
        {
            return OutputStatement.ReplaceTemplatePlaceholders(template, templateParameterValues);
        }

        #region IPersistanceAttributesProvider<EntityModel> Members

        public EntityModel GetSource()
        {
            return _DBStatementGenerator.EntityModel;
        }

        public override string ToString()
        {
            return _DBStatementGenerator.ToString();
        }

        /// <summary>
        /// Times one GetStatements run in UTC, records it as a generator activity on the model,
        /// then converts each statement to a persistence attribute.
        /// </summary>
        public List<IPersistanceAttribute> GetPersistanceAttributes()
        {
            GeneratorActivity a = new GeneratorActivity(_DBStatementGenerator.EngineName.ToString(), Guid.Empty);
            a.StartTime = DateTime.UtcNow;
            List<TableStatement> statements = GetStatements();
            a.EndTime = DateTime.UtcNow;

            _DBStatementGenerator.EntityModel.GeneratorActivities.Add(a);

            return statements.ConvertAll<IPersistanceAttribute>(OutputStatement.GetPersistanceAttribute);
        }

        /// <summary>
        /// Uses the runtime type, so a subclass reports its own name and not this base class.
        /// </summary>
        public String ProviderName
        {
            get { return this.GetType().Name; }
        }

        public String ProviderDescription
        {
            get { return this.GetType().AssemblyQualifiedName; }
        }

        public IPersistanceAttribute Message
        {
            get
            {
                // The messages file is named after the generator's engine name plus "Messages.Xml"
                // and holds the activity messages serialized to UTF-8 XML; the same name is passed
                // as both file-name arguments.
                String fileName = _DBStatementGenerator.EngineName.ToString() + "Messages.Xml";
                String content = XmlSerializer.SerializeToUTF8(this._ActivityMessages);
                return new OutputStatement(content, fileName, fileName, null);
            }
        }

        public String DefaultOutputName
        {
            get
            {
                return "";
            }
        }
        #endregion



        #endregion
    }
}
