using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.Oracle;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;
using AlleNor.Text;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Provides a gateway for generation of Oracle Store Procedures
    /// </summary>
    public class OracleDBStoredProcedures : BaseDBStoredProcedures<OracleServerDBTypes>
    {
        #region Constants Specific To Generations

        #region Codegeneration keywords

        private const string PLACEHOLDER_SPFULLNAME = "<SPFullName>";
        private const string TEXT_CREATE_PREFIX = "CREATE PROCEDURE ";
        private const string TEXT_CREATE_OR_REPLACE_PREFIX = "CREATE OR REPLACE PROCEDURE ";

        private const string TEXT_CREATE_PACKAGE_PREFIX = "CREATE PACKAGE ";
        private const string TEXT_CREATE_PACKAGE_BODY_PREFIX = "CREATE PACKAGE BODY ";

        private const string TEXT_CREATE_OR_REPLACE_PACKAGE_PREFIX = "CREATE OR REPLACE PACKAGE ";
        private const string TEXT_CREATE_OR_REPLACE_PACKAGE_BODY_PREFIX = "CREATE OR REPLACE PACKAGE BODY ";

        /// <summary>
        /// Arguments are a leading separator, the cursor name and the cursor type, e.g. ", \"P_CR\"
        /// OUT T_CUR".
        /// </summary>
        private const string TEMPLATE_CURSOR_PARAMETER_DEFINITION = "{0}{1} OUT {2}";
        /// <summary>
        /// Prefix for package names, so an SP named GET_X gets the package G_GET_X.
        /// </summary>
        private const string TEXT_PK_PREFIX = "G_";

        /// <summary>
        /// The declaration template has the same text; only the definition form is used here.
        /// </summary>
        private const string TEMPLATE_CURSOR_TYPE_DEFINITION = "TYPE {0} IS REF CURSOR;";
        private const string TEMPLATE_CURSOR_PARAMETER_DECLARATION = "TYPE {0} IS REF CURSOR;";
        
        #endregion

        #endregion

        #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="OracleDBStoredProcedures"/> class.
            /// </summary>
            /// <param name="config"></param>
            /// <param name="statementType">Type of the statement.</param>
            /// <param name="entityModelXML">The entity model XML.</param>
            /// <param name="entityModel">The entity model in OO form</param>
        public OracleDBStoredProcedures(Configuration config, DBStatementClassifications statementType, string entityModelXML, EntityModel entityModel)
        :base(config, statementType, entityModelXML, entityModel)
        {
            _PackageNamesManager = new MemberSignatureManager();
        }
	

        #endregion

        #region Overrides

        /// <summary>
        /// Maximum Oracle name length is 30
        /// </summary>
        protected override int NameMaxLength
        {
            // Every name, parameter name and package name produced in this class is trimmed to
            // this many characters.
            get { return 30; }
        }

        protected override void PreProcess(TableStatement ts)
        {
           
        }

        protected override void PostProcess(TableStatement ts)
        {
            // The rowset cursor parameter is added after the statement is built, so it comes after
            // the ordinary inputs.
            if (ts.UseCursor)
            {
                DatabaseRefCursor.AddRowsetOutCursorParameter(null, ts, _DBStatementGenerator.ParameterPrefix);
            }
        }

        protected override void ModifyTemplateParameters(Dictionary<string, string> templateParameterValues)
        {
            // Assumes the SP full name is already in the dictionary; a missing key throws
            // KeyNotFoundException.
            string SPName = templateParameterValues[PLACEHOLDER_SP_FULLNAME];
            // The package name is derived from the SP name, so the SP name placeholder must be
            // filled first.
            templateParameterValues[PLACEHOLDER_PK_FULLNAME] = DerivePackageName(SPName);
            // overrides some template keywords that are specific to store procedures so that they can have an Oracle flavour
            templateParameterValues[PLACEHOLDER_CURSOR_TYPE_DEFINITION] = GetCursorTypeDefinition();
            // CREATE OR REPLACE is used only when drop statements are configured; package headers
            // and bodies always use CREATE OR REPLACE.
            templateParameterValues[PLACEHOLDER_SP_CREATEORREPLACE_FRAG] = Config.IncludeDropStatement ? TEXT_CREATE_OR_REPLACE_PREFIX : TEXT_CREATE_PREFIX;
            templateParameterValues[PLACEHOLDER_PK_CREATEORREPLACE_FOR_HEADER_FRAG] = TEXT_CREATE_OR_REPLACE_PACKAGE_PREFIX;
            templateParameterValues[PLACEHOLDER_PK_CREATEORREPLACE_FOR_BODY_FRAG] = TEXT_CREATE_OR_REPLACE_PACKAGE_BODY_PREFIX;
            // The cursor name goes through the same quoting as in the parameter list so the body
            // and the signature refer to the same name.
            templateParameterValues[PLACEHOLDER_CR_NAME] = ProcessCursorName(DatabaseRefCursor.GetDefaultCursorName());
        }

        private string GetCursorTypeDefinition()
        {
            return string.Format(TEMPLATE_CURSOR_TYPE_DEFINITION, DatabaseRefCursor.UserDefinedCursorTypeName());
        }

        protected override void AppendAdditionalParameters(StringBuilder inputParameterText, TableStatement ts)
        {
           
        }

        protected override StringBuilder DerivePreCreateStatements(string spName)
        {
            // Oracle needs no extra commands for any of the generated stuff
            return new StringBuilder(0);
        }

        protected override void ProcessSPName(StringBuilder spName)
        {
            // remove all occurences of the quot identifier from the spName. Used when targeting oracle
            spName.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Returns false for cursor SPs, so they are not created with a quoted two-part name, since
        /// they live inside a package.
        /// </summary>
        protected override bool CreateProcNameAsTwoPartName(TableStatement ts)
        {
            // do not wrap the sp name in double-quotes when creating it as a two part name if it invovles a cursor because
            // the cursor SPs are created as part of a Package and therefore the name would be something like:
            // 
            // CREATE PROCEDURE "GET_CUSTOMER_LIST" "P0"."GET_CUSTOMER_LIST"
            //
            // This syntax is invalid

            return !ts.UseCursor;
        }

        /// <summary>
        /// Generates clause that represents the parameter list of a store procedure differently than the base class (provides Oracle specific version)
        /// </summary>
        /// <param name="ts">The ts.</param>
        /// <returns></returns>
        protected override StringBuilder GenerateInputParameterClause(TableStatement ts)
        {
            DataCentricOperationTypes queryType = ts.QueryType;
            List<DBParameter> InputList = ts.RequiredStatementInputs;
            StringBuilder buffer = new StringBuilder(200);
            
            if (InputList.Count > 0)
            {
                string dbTypeText;

                foreach (DBParameter param in InputList)
                {
                    // The type is mapped through the mapper field used for all targets, with no
                    // Oracle-specific mapping step here.
                    dbTypeText = _CommonTypeToSQLServerMapper.MapType(new CommonDbTypeEnum(param.DataType));

                    // include the parameter in the signature of the store procedure
                    buffer.Append('"').Append(param.ParameterName.Length > NameMaxLength
                       ? param.ParameterName.Substring(0, NameMaxLength) : param.ParameterName).Append('"');
                    if (param.IsOutput)
                    {
                            // Oracle has no concept of "OUTPUT" parameters. Target uses out parameters which have type IN OUT in the Sp signature.
                            buffer.Append(" ").Append("IN OUT");
                    }
                    buffer.Append(" ").Append(dbTypeText);
                   
                    buffer.Append(", ");
                }
                // Drops the trailing ", ". The list is non-empty here, so the buffer always ends
                // with that separator.
                if (buffer.Length > 1)
                {
                    buffer.Remove(buffer.Length - 2, 2);
                }

                // Finally put the parameter for cursors. 
                if (ts.UseCursor)
                {
                    // A ", " separator is used because ordinary parameters come before the cursor.
                    buffer.AppendFormat(TEMPLATE_CURSOR_PARAMETER_DEFINITION, ", ",
                                        ProcessCursorName(DatabaseRefCursor.GetDefaultCursorName()),
                                        DatabaseRefCursor.UserDefinedCursorTypeName());
                }
            }
            else if (ts.UseCursor)
            {
                // we only have a cursor to return. This is unsual unless the SP doesn't take any parameters but uses a sub-query to look up a reference table.
                buffer = new StringBuilder().AppendFormat(TEMPLATE_CURSOR_PARAMETER_DEFINITION, " ",
                                        ProcessCursorName(DatabaseRefCursor.GetDefaultCursorName()),
                                        DatabaseRefCursor.UserDefinedCursorTypeName());
            }
            else
            {
                // no parameters at all. typically the case for select_lookup_X SPs
                buffer = new StringBuilder(0);
            }
            return buffer;
        }

        private string ProcessCursorName(string cursorName)
        {
            // When writing stored procedures to an RDBMS the cursor name is quoted and carries the parameter prefix
            if (this.Config.DataStoreType == DataStoreTypes.DbmsOracle && this.Config.ProcedureStorageType == AlleNor.DBMS.ProcedureStorageTypes.InDb)
            {
                // Example: with prefix "P_" and cursor name "CR" the result is "\"P_CR\"", using
                // the store's quote characters.
                return DbIdentifierQuoteOpen + _DBStatementGenerator.ParameterPrefix + cursorName + DbIdentifierQuoteClose;
            }
            // All other cases use the cursor name as it is
            else
            {
                return cursorName;
            }
        }

        /// <summary>
        /// Derives a specific SP name giving consideration to naming conventions as well as object hierachy specifics. For 
        /// instance the name is derived by interrogating the method and class in which it lies.
        /// </summary>
        /// <param name="ts">The ts that holds the sql text</param>
        /// <param name="relatedTableName">Provides the name of the table that is used to derive the referencing method name</param>
        /// <param name="relatedColumnNames">Provides the name of the property used in the referencing method name</param>
        /// <param name="nameManager">used to ensure that the generated name is unique</param>
        /// <param name="singleColumnName">Provides a derived name that will be applied to the Sp name to comply with column-scalar naming conventions</param>
        protected override StringBuilder DeriveSPName(TableStatement ts, string relatedTableName, List<string> relatedColumnNames,
                                                          MemberSignatureManager nameManager, string singleColumnName)
        {
            bool asTwoPartName = CreateProcNameAsTwoPartName(ts);
            
            // specific SP
            string SPNameStatement = ConstantsProvider["TEXT_SPNAME_PREFIX"]; // assume this string will be there
            string databaseName = String.Empty;
            int MaxLength = NameMaxLength;
            // A limit of 0 means no limit, so 32767 is used as the cap.
            if (MaxLength == 0)
            {   // 0 indicates no max for this data store
                MaxLength = 32767;
            }
            
            // derive required name parts. This provides a smart way of deriving a usefull name
            TableView SourceTable = ts.PrimaryTable;
            string statementPrefix = string.IsNullOrEmpty(singleColumnName) ? DBStatementGenerator.GetSPTypePrefix(ConstantsProvider, ts.QueryType, _StatementType) : singleColumnName;
            string queryTypeClause = DBStatementGenerator.GetQueryTypeText(ConstantsProvider, ts.QueryType);
            bool userDefinedName = !string.IsNullOrEmpty(ts.SpecificQueryName);


            // The extra 1 leaves room for one more character beyond the fixed parts, so the
            // table-derived part gets what remains. Example: 30 - (3 + 4 + 0 + 5 + 1) = 17.
            int usedLength = SPNameStatement.Length + statementPrefix.Length +
                             databaseName.Length + queryTypeClause.Length + 1;
            int availableLength = MaxLength - usedLength;
            StringBuilder filebasedName;
            StringBuilder name;

            if (!userDefinedName)
            {
                // SourceTable must be non-null when no specific name is given.
                name = new StringBuilder(SourceTable.ParentEntityName);
                if (relatedColumnNames != null && relatedColumnNames.Count > 0)
                {
                    DBStatementGenerator.AddRelationshipBasedNameModifiers(relatedTableName, relatedColumnNames, name,
                                                      ts.Combiners);
                }
            }
            else
            {
                // User names skip the type prefix and query suffix, so they get 5 more characters
                // of room.
                availableLength = availableLength + 5; // we add 5 because we remove the _ from the prefix and Q from the Suffix
                name = new StringBuilder(ts.SpecificQueryName);
            }

            if (availableLength >= name.Length)
            {   // sp name is small enough to fit
                name = new StringBuilder(new Strings(name.ToString()).TrimEndUniqueResult(availableLength, true));
            }
            else
            {   // sp name is to large. trim a little more aggressively
                // Prefix and suffix are cut to one letter plus an underscore; the characters freed
                // (each length minus 2) go to the name. Example: "SEL_" and "_LIST" become "S_"
                // and "_L", adding 2 + 3 = 5.
                availableLength += statementPrefix.Length - 2 + queryTypeClause.Length - 2;
                // Assumes the prefix and clause still hold a character after leading underscores
                // are removed, or indexing [0] throws.
                statementPrefix = statementPrefix.TrimStart(new[] { '_' })[0] + "_";
                queryTypeClause = "_" + queryTypeClause.TrimStart(new[] { '_' })[0];
                name = new StringBuilder(new Strings(name.ToString()).TrimEndUniqueResult(availableLength, true));
            }
            
            filebasedName = new StringBuilder();
            if (userDefinedName)
            {
                filebasedName.Append(DbIdentifierQuoteOpen).Append(SPNameStatement).Append(name);
            }
            else
            {
                filebasedName.Append(DbIdentifierQuoteOpen).Append(SPNameStatement).Append(statementPrefix).Append(name).Append(queryTypeClause).Append(databaseName);
            }
            // Uniqueness is checked before the closing quote is added, so the manager only ever
            // sees the opening quote and the name.
            filebasedName = nameManager.GetUniqueSignature(filebasedName.ToString()).Append(DbIdentifierQuoteClose);

            return filebasedName;
        }

        protected override StringBuilder DeriveFileSystemFriendlyName(StringBuilder name)
        {
            // because Oracle stores without case preservation it requires one to wrap program object in quotes.
            // When we use the SP name for creating a file name etc we need to strip out these DB specific components.
            return name.Replace("\"", string.Empty);
        }

        private string DerivePackageName(string spName)
        {
            StringBuilder spNameChain = new StringBuilder(spName);
            // remove db specific name-quotes
            spNameChain.Replace("\"", "");
            // insert db specific prefix
            spNameChain.Insert(0, TEXT_PK_PREFIX);
            // ensure name is unique
            spNameChain = _PackageNamesManager.GetUniqueSignature(spNameChain.ToString());
            return new Strings(spNameChain.ToString()).TrimEndUniqueResult(this.NameMaxLength, false);
        }
        #endregion

        private MemberSignatureManager _PackageNamesManager;
    }
}
