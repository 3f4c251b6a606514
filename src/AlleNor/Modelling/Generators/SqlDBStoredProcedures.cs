/*
 * Specializes the stored-procedure generator for SQL Server: names are schema-qualified, capped at
 * 128 characters and created with CREATE PROC, optionally preceded by a DROP statement and batch
 * separator. Parameter clauses are built by mapping each input's common type to a SQL Server type,
 * with length, precision and scale added. For query generation, a script for a shared paging
 * helper procedure is placed first in the output list, ahead of the per-table procedures that the
 * base class creates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Data.Caching;
using AlleNor.DBMS.SqlServer;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.TypeMapping;
using AlleNor.DBMS;
using AlleNor.Data;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
    public class SqlDBStoredProcedures : BaseDBStoredProcedures<SQLServerDBTypes>
    {
        /// <summary>
        /// Batch separator and USE prefix frame the paging helper script; the placeholder is what
        /// the drop template contains in place of the procedure name.
        /// </summary>
        private const String
                    PLACEHOLDER_SPFULLNAME = "<SPFullName>",
                    TEXT_BATCH_SEPERATOR = "\r\nGO\r\n",
                    TEXT_DB_USE_PREFIX = "\r\nUSE\r\n",
                    TEXT_CREATE_PREFIX = "CREATE PROC "
                    ;


        #region overridden properties
        protected override Int32 NameMaxLength
        {
            get
            {
                // Matches SQL Server's 128-character limit on identifiers; DeriveSPName reserves
                // prefix and suffix space out of it.
                return 128;
            }
        }
        #endregion

        #region constructor
        public SqlDBStoredProcedures(AlleNor.Modelling.GenerationManagement.Configuration config
                               , DBStatementClassifications statementType
                               , System.String entityModelXML
                               , EntityModel entityModel)
            : base(config, statementType, entityModelXML, entityModel)
        {
        }
        #endregion

        #region methods
        /// <summary>
        /// The helper procedure is added after the base pipeline, so it gets no derived name and is
        /// not registered on any entity.
        /// </summary>
        public override List<TableStatement> GetStatements()
        {
            List<TableStatement> output = base.GetStatements();

            if (_StatementType == DBStatementClassifications.Query)
            {
                // The helper's name and persistence name are fixed strings, it takes no parameters
                // and runs as ExecuteNonQuery; its text comes from GetStartRowAndEndRowCalculator.
                output.Insert(0,new TableStatement(GetStartRowAndEndRowCalculator()
                                             , new StringBuilder("oSP_StartRowAndEndRowCalculatorForPagedResultSets")
                                             , null
                                             , DataCentricOperationTypes.SelectAllPaged
                                             , new List<DBParameter>()
                                             , new StringBuilder("oSP_StartRowAndEndRowCalculatorForPagedResultSets")
                                             , _DBStatementGenerator.VirtualLocation
                                             , CommandExecutionTypes.ExecuteNonQuery
                                             , null
                                             ));
            }


            return output;
        }

        protected override void AppendAdditionalParameters(StringBuilder inputParameterText, TableStatement ts)
        {
            // no addition parameter for SQL SERver
        }



        /// <summary>
        /// Emits one declaration for each required input, joined by ", ". An nvarchar input of
        /// length 50 plus an int output gives "p1 nvarchar (50) , p2 int OUTPUT", with the spacing
        /// of the appends.
        /// </summary>
        protected override StringBuilder GenerateInputParameterClause(TableStatement ts)
        {
            DataCentricOperationTypes operationType = ts.QueryType;

            List<DBParameter> parametersToInclude = ts.RequiredStatementInputs;

            StringBuilder InputParameterClause = new StringBuilder(200);

            String currentDataType;

            foreach (DBParameter param in parametersToInclude)
            {
                currentDataType = _CommonTypeToSQLServerMapper.MapType(new CommonDbTypeEnum(param.DataType));

                // Decimal and numeric types may become "decimal(18,2)" here, which then fails the
                // length switch below, so no length is appended to them.
                AddPrecisionAndScale(ref currentDataType, param);

                InputParameterClause.Append(param.ParameterName).Append(" ").Append(currentDataType).Append(" ");

                switch (currentDataType)
                {
                    case "nvarchar":
                    case "char":
                    case "varchar":
                    case "nchar":
                    case "varbinary":
                        // A MaxLength of -1 becomes "max", matching SQL Server's notation for
                        // unbounded lengths.
                        InputParameterClause.Append('(').Append(param.MaxLength == -1 ? "max" : param.MaxLength.ToString()).Append(") ");
                        break;
                    default:
                        break;
                }



                if (param.IsOutput)
                {
                    InputParameterClause.Append("OUTPUT");
                }

                InputParameterClause.Append(", ");
            }

            // Removes the trailing ", " after the last parameter; with no parameters the builder
            // is empty and left unchanged.
            if (InputParameterClause.Length > 1)
            {
                InputParameterClause.Remove(InputParameterClause.Length - 2, 2);
            }

            return InputParameterClause;
        }

        protected override void ModifyTemplateParameters(Dictionary<string, string> templateParameterValues)
        {
            // Fills the create-or-replace placeholder with the plain "CREATE PROC " prefix, since
            // this template has no replace form.
            templateParameterValues[PLACEHOLDER_SP_CREATEORREPLACE_FRAG] = TEXT_CREATE_PREFIX;
        }

        protected override StringBuilder DerivePreCreateStatements(String spName)
        {
            StringBuilder retVal = new StringBuilder();

            // When drop statements are configured, the drop text and a "GO" line are put before
            // the create, so the drop runs in its own batch.
            if (_IncludeDropStatement)
            {
                retVal.AppendLine(GetDropProcedureStatement(spName)).Append("GO");
            }

            return retVal;
        }

        protected string GetDropProcedureStatement(string fullSPName)
        {
            // Substitutes every "<SPFullName>" in the drop template with the full quoted name.
            return QueriesAndMethods.SP_TEMPLATE_DROP_STOREDPROCEDURE.Replace(PLACEHOLDER_SPFULLNAME, fullSPName);
        }

        protected void AddPrecisionAndScale(ref String sqlDataType, DBParameter paramInfo)
        {
            switch (sqlDataType)
            {
                case "decimal":
                case "numeric":
                    // Precision and scale are taken from the parameter's string values; other
                    // types pass through untouched.
                    sqlDataType = IncludePrecisionAndScaleForDecimal(sqlDataType, paramInfo.Precision, paramInfo.Scale, null);
                    break;
                default:
                    break;
            }

        }

        protected override void ProcessSPName(StringBuilder spName)
        {
        }

        /// <summary>
        /// SQL Server procedures are always created schema-qualified, as in [schema].[name].
        /// </summary>
        protected override Boolean CreateProcNameAsTwoPartName(TableStatement ts)
        {
            return true;
        }

        protected StringBuilder GetStartRowAndEndRowCalculator()
        {
            StringBuilder sb = new StringBuilder(500);

            // Produces "USE [db]" followed by a GO line, so the helper definition that follows
            // runs against the active database.
            sb.Append(TEXT_DB_USE_PREFIX).Append('[').Append(_DBStatementGenerator.ActiveDBName).Append(']').AppendLine().AppendLine(TEXT_BATCH_SEPERATOR);

            return sb.Append(QueriesAndMethods.SP_DEFINITION_StartRowAndEndRowCalculatorForPagedResultSets);
        }


        #region overridden methods

        protected override void PreProcess(TableStatement ts)
        {
        }

        protected override void PostProcess(TableStatement ts)
        {
        }

        #endregion

        #region helper methods
        /// <summary>
        /// The first numeric string is applied as the precision: "decimal", "18", "2" gives
        /// "decimal(18,2)". A missing scale gives "decimal(18,0)". A precision of 0 or below, or an
        /// empty one, leaves "decimal". Any parse failure is caught and also leaves the bare type
        /// name.
        /// </summary>
        private String IncludePrecisionAndScaleForDecimal(String dataTypeName
            , String precsionVal, String scaleVal
            , String preferredFormat
            )
        {
            String retVal = dataTypeName;

            if (String.IsNullOrEmpty(preferredFormat))
            {
                preferredFormat = "{0}({1},{2})";
            }

            if (!String.IsNullOrEmpty(precsionVal))
            {
                try
                {
                    int p = 0;
                    int s = int.Parse(precsionVal);

                    if (s > 0)
                    {
                        if (!String.IsNullOrEmpty(scaleVal))
                        {
                            p = int.Parse(scaleVal);
                        }

                        retVal = String.Format(preferredFormat, dataTypeName, s, p);
                    }
                }
                catch { }
            }

            return retVal;
        }
        #endregion


        #endregion
    }
}
