/*
 * Builds SQL fragments for generated data access code: WHERE clauses, search conditions,
 * optimistic-update conditions, ORDER BY and SET lists, and bracketed names. Each fragment is
 * returned as a StringBuilder for derived, database-specific generators to assemble into
 * statements. Fragments are built from entity model columns and DBParameter objects, with
 * parameter names made from ParameterPrefix and column aliases. Identifiers are quoted with the
 * base class's quote characters or with brackets, then passed through
 * ReplaceQuotedIdentifierPlaceHolders. WHERE clauses join the column conditions with an optional
 * CrudConstraint expression, the constraint first. Construction or Initialize must be given an
 * entity model or its XML.
 */
namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	using System;
	#region Using Directives

	using System.Collections.Generic;

	using System.Linq;

	using System.Text;

	using System.Xml;

	using AlleNor;
	using AlleNor.Data.Caching;
	using AlleNor.Diagnostics;

	using AlleNor.DBMS;
	using AlleNor.DBMS.MetaData;

	using AlleNor.Modelling.MetaData;
	using AlleNor.Modelling.TypeMapping;
	using AlleNor.Modelling.GenerationManagement;

	#endregion

	#region SQLStatementGenerator
	public abstract class SQLStatementGenerator : DBStatementGenerator
	{
		#region members
		/// <summary>
		/// Set from the configuration by Init, so it is refreshed on every construction and every
		/// call to Initialize.
		/// </summary>
		private VirtualLocation _VirtualLocation;
		#endregion

		#region delegates
		/// <summary>
		/// Callback for tables in an inheritance hierarchy; it gets the subject table, the
		/// hierarchy tables that were found, the relationships between them, the depth and the
		/// builder to write into.
		/// </summary>
		public delegate void BasicJoinedTableStatementDelegate(TableView subjectTable, List<TableView> tableHierarchy, List<DBRelationship> relationHierarchy, Int32 hierarchyDepth, StringBuilder target);

		/// <summary>
		/// Callback for a table handled alone; it writes its statement into the given builder.
		/// </summary>
		public delegate void BasicSingleTableStatementDelegate(TableView tv, StringBuilder target);
		#endregion

		/// <summary>
		/// Method to add nonodbc parameters to a statement
		/// e.g. sql server uses one at index
		/// </summary>
		/// <param name="ts"></param>
		protected abstract void AddAdditionalParameters(TableStatement ts);

		#region ctor
		protected SQLStatementGenerator(String entityModelXML, EntityModel entityModel, Configuration config) : base(entityModelXML, entityModel, config)
		{
			// Runs after the base constructor, so the base state exists before the model check.
			this.Init(entityModelXML, entityModel, config);
		}

		void Init(String entityModelXML, EntityModel entityModel, Configuration config)
		{
			// config is read before the model check, so it must not be null.
			_VirtualLocation = config.VirtualLocation;
			// Only one source is needed: a null model is accepted when the XML is non-empty, and
			// empty XML when the model is given.
			if (entityModel == null && String.IsNullOrEmpty(entityModelXML))
			{
				Exceptions.ThrowInvalidOps("The Entity Model must be defined");
			}
		}

		/// <summary>
		/// This hides the base method rather than overriding it, so a call made through a
		/// base-typed reference reaches only base.Initialize and skips Init.
		/// </summary>
		protected new void Initialize(String entityModelXML, EntityModel entityModel, Configuration config)
		{
			base.Initialize(entityModelXML, entityModel, config);
			// Repeats the constructor's check and location update after the base has
			// re-initialized.
			this.Init(entityModelXML, entityModel, config);

		}
		#endregion

		#region methods

		#region public

		/// <summary>
		/// Method for the basic signatures e.g. GetAll, GetById
		/// </summary>
		/// <param name="t"></param>
		/// <param name="hierarchyDepth"></param>
		/// <param name="inheritanceStatementDelegate"></param>
		/// <param name="simpleStatementDelegate"></param>
		/// <returns></returns>
		protected StringBuilder GetBasicSignatureStatement(TableView t,
									Int32 hierarchyDepth,
									BasicJoinedTableStatementDelegate inheritanceStatementDelegate,
									BasicSingleTableStatementDelegate simpleStatementDelegate)
		{
			// The inheritance callback may be null; it then selects the single-table path.
			InputValidator.ArgumentNullCheck(t, "t");
			InputValidator.ArgumentNullCheck(simpleStatementDelegate, "simpleStatementDelegate");
			StringBuilder result = new StringBuilder(300);
			if (t.InheritanceHierarchy == null || inheritanceStatementDelegate == null)
			{
				simpleStatementDelegate(t, result);
				return result;
			}

			TableInheritanceHierarchy tih = t.InheritanceHierarchy;
			// FindTables returns only the tables it finds, so a shorter list means a table named
			// in the hierarchy is missing from the model; for example, three named tables with two
			// found fails the count check.
			List<TableView> tableViews = EntityModel.FindTables(tih.TableHierarchy, false);
			Boolean dataIsCorrect = tableViews.Count == tih.TableHierarchy.Count;
			if (dataIsCorrect)
			{
				inheritanceStatementDelegate(t,
					tableViews, tih.RelationHierarchy, hierarchyDepth, result);
				return result;
			}
			ActivityMessages.AddWarning(String.Format("A TableView named in an inheritance hierarchy was not found. Inheritance for {0} will be disabled", t.TwoPartName));
			// Clearing the hierarchy on the shared TableView means later calls for this table go
			// straight to the single-table path and do not warn again.
			t.InheritanceHierarchy = null;
			simpleStatementDelegate(t, result);
			return result;
		}
		#endregion

		#region protected

		#region columns, DataColumn handling

		#region SetSearchDataType
		/// <summary>
		/// Sets the Data Type for the search
		/// </summary>
		/// <param name="param"></param>
		/// <param name="makeNullable"></param>
		protected void SetSearchDataType(DBParameter param, Boolean makeNullable)
		{
			// Enum.Parse throws if DataType is not the name of a CommonDbTypes member.
			CommonDbTypes type = (CommonDbTypes)Enum.Parse(typeof(CommonDbTypes), param.DataType);

			switch (type)
			{
				case CommonDbTypes.Char:
				case CommonDbTypes.nChar:
				case CommonDbTypes.VarChar:
				case CommonDbTypes.nVarChar:
				case CommonDbTypes.Text:
				case CommonDbTypes.nText:
				case CommonDbTypes.Xml:
				case CommonDbTypes.VarChar2:
				case CommonDbTypes.nVarChar2:
				case CommonDbTypes.Clob:
				case CommonDbTypes.nClob:
					{
						// Every text-like type becomes VarChar, and MaxLength is clamped to the
						// range 225 to 1000: 50 becomes 225, 4000 becomes 1000, and 500 stays 500.
						param.DataType = CommonDbTypes.VarChar.ToString(); //ok so we are using varchar instead of chars and nchars
						if (param.MaxLength < 225) //change if the column is less than 225
						{
							param.MaxLength = 225;
						}
						else if (param.MaxLength > 1000)
						{
							param.MaxLength = 1000;
						}
						break;
					}
				// Date, Time, Bit, Float and Double are left unchanged, as is any type not listed
				// here.
				case CommonDbTypes.Date:
					{
						break;
					}
				case CommonDbTypes.Time:
				case CommonDbTypes.Bit:
				case CommonDbTypes.Float:
				case CommonDbTypes.Double:
					{
						break;
					}
			}
			// This only ever sets the flag to true; passing false leaves whatever nullability the
			// parameter already has.
			if (makeNullable)
			{
				param.IsNullable = true;
			}


		}

		#endregion

		#region Setsearchdatatype
		/// <summary>
		/// Sets the data type for the search, use the default implementation for nullable
		/// </summary>
		/// <param name="param"></param>
		protected void SetSearchDataType(DBParameter param)
		{
			SetSearchDataType(param, true);
		}
		#endregion

		#endregion

		#region GetWhereClause

		#region StringBuilder GetWhereClause(List<DataColumn>)
		/// <summary>
		/// gets a where clause based off of the Data Columns provided
		/// </summary>
		/// <param name="columns"></param>
		/// <returns></returns>
		protected StringBuilder GetWhereClause(List<DataColumn> columns, String ParameterPostFix, Byte namePartCount, CrudConstraint crudConstraint)
		{
			// A null list is forwarded as a null FilterColumn list, so any crud constraint is
			// still applied on its own.
			if (columns == null)
				return GetWhereClause((List<FilterColumn>)null, ParameterPostFix, null, namePartCount, crudConstraint);
			// Each column is wrapped with the character 'a' and an " = " equality, and no
			// combiners are passed.
			var cols = columns.ConvertAll<FilterColumn>(col => new FilterColumn('a', " = ", col));
			return GetWhereClause(cols, ParameterPostFix, null, namePartCount, crudConstraint);

		}
		#endregion

		#region StringBuilder GetWhereClause(List<FilterColumn>)

		/// <summary>
		/// Method to get a standard where clause from a FilterColumn.
		/// used to create where clauses for queues
		/// </summary>
		/// <param name="columns"></param>
		/// <returns></returns>
		protected StringBuilder GetWhereClause(List<FilterColumn> columns, String parameterPostFix, List<Char> combiners, Byte namePartCount, CrudConstraint crudConstraint)
		{

			Int32 count = (columns == null ? 0 : columns.Count);

			StringBuilder sbReturn;
			if (count > 0)
			{
				List<String> parameterNames = new List<String>(count);
				List<String> equalityStrings = new List<String>(count);
				List<String> columnNames = DataColumn.GetFullNames(columns, namePartCount, DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]);
				StringBuilder sb = new System.Text.StringBuilder(100);
				// An empty postfix still takes the first branch, but it yields the same name as
				// the second; with a prefix of @, alias Name and postfix _1 the parameter is
				// @Name_1.
				Boolean doParam = parameterPostFix != null;
				foreach (FilterColumn col in columns)
				{
					if (doParam)
					{
						parameterNames.Add(sb.Append(ParameterPrefix).Append(col.Alias).Append(parameterPostFix).ToString());

					}
					else
						parameterNames.Add(ParameterPrefix + col.Alias);
					equalityStrings.Add(col.EqualityText);
					// The scratch builder is cleared after each column so the next name does not
					// carry the previous one.
					sb.Remove(0, sb.Length);
				}
				sbReturn = GetWhereClause(columnNames, parameterNames, equalityStrings, combiners, true);

			}
			else
				sbReturn = null;
			StringBuilder whereFromCrud = null;
			if (crudConstraint != null)
			{
				// The constraint gets this class's column lookup and WHERE builder as callbacks,
				// so it can build its own condition with the same quoting.
				whereFromCrud = crudConstraint.GetTableExpression(GetColumnsFromProcessingRequests,
					GetWhereClause,
					  DbIdentifierQuoteOpenChar[0],
					  DbIdentifierQuoteCloseChar[0]);
			}
			Boolean containsWhere = sbReturn != null && sbReturn.Length > 0;
			Boolean constrainted = whereFromCrud != null && whereFromCrud.Length > 0;
			// The constraint's builder is appended to and returned, so the constraint expression
			// leads, followed by AND and the column conditions.
			if (containsWhere && constrainted) //we have both so we need to append them
				sbReturn = whereFromCrud.Append(' ').Append(" AND ").Append(' ').Append(sbReturn);
			else if (constrainted)
				sbReturn = whereFromCrud;

			// Callers always get a builder, which is empty when there are neither columns nor a
			// constraint.
			if (sbReturn == null)
				sbReturn = new StringBuilder(0);
			return sbReturn;
		}
		#endregion

		#region StringBuilder GetWhereClause(List<DBParameter>, List<String>)
		protected StringBuilder GetWhereClause(List<DBParameter> dbParams, List<String> equalities, List<Char> Combiners, Byte partCount, CrudConstraint crudConstraint)
		{
			Int32 count = dbParams.Count;
			List<String> parameterNames = new List<String>(count);
			List<String> columnNames = DataColumn.GetFullNames(dbParams, partCount, DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]);
			// When no equalities are given, each parameter gets " = "; a supplied list is used as
			// it is.
			Boolean addAlicesEquals = ((equalities == null) || (equalities.Count == 0));
			if (addAlicesEquals)
			{
				equalities = new List<String>(count);
			}
			foreach (DBParameter p in dbParams)
			{
				parameterNames.Add(p.ParameterName);
				if (addAlicesEquals)
				{
					equalities.Add(" = ");
				}
			}
			StringBuilder sb = GetWhereClause(columnNames, parameterNames, equalities, Combiners, true);
			//now we add the contraint

			StringBuilder whereFromCrud = null;
			if (crudConstraint != null)
			{
				whereFromCrud = crudConstraint.GetTableExpression(GetColumnsFromProcessingRequests,
					GetWhereClause,
					  DbIdentifierQuoteOpenChar[0],
					  DbIdentifierQuoteCloseChar[0]);
			}
			Boolean containsWhere = sb != null && sb.Length > 0;
			Boolean constrainted = whereFromCrud != null && whereFromCrud.Length > 0;
			if (containsWhere && constrainted) //we have both so we need to append them
				sb = whereFromCrud.Append(' ').Append(" AND ").Append(' ').Append(sb);
			else if (constrainted)
				sb = whereFromCrud;
			// Unlike the FilterColumn overload, this one passes the combined clause through
			// ReplaceQuotedIdentifierPlaceHolders before returning.
			ReplaceQuotedIdentifierPlaceHolders(sb);
			if (sb == null)
				sb = new StringBuilder(0);
			return sb;
		}
		#endregion

		#region StringBuilder GetWhereClause(List<DBParameter>)
		protected StringBuilder GetWhereClause(List<DBParameter> dbParams, Byte partCount, CrudConstraint crudConstraint)
		{
			return GetWhereClause(dbParams, null, null, partCount, crudConstraint);
		}
		#endregion

		#endregion

		#region GetSearchClause

		#region GetSearchClause(DataColumn, ref List<DBParameter>)
		/// <summary>
		/// The DBParam / DataColumn is in an idexable col so we need to just create the 
		/// </summary>
		/// <param name="column"></param>
		/// <param name="queryParameters"></param>
		/// <returns></returns>
		protected StringBuilder GetSearchClause(DataColumn column, ref List<DBParameter> queryParameters)
		{
			// The caller's list is emptied first, so afterwards it holds exactly the parameters
			// this clause uses: one, or two for a range column.
			queryParameters.Clear();
			StringBuilder sb;
			DBParameter param = new DBParameter(column, this.ParameterPrefix);
			SetSearchDataType(param);
			queryParameters.Add(param);
			DBParameter param2;
			if (column.SimpleSearchability == SimpleSearchabilityTypes.Range)
			{
				// The first parameter's type is set before it is renamed as the range start; the
				// second is typed after it is created.
				CreateRangeParameters(column, param, out param2);
				SetSearchDataType(param2);
				queryParameters.Add(param2);
			}
			else
				param2 = null;
			sb = GetSearchClause(column, param, param2);
			return sb;
		}
		#endregion

		#region GetSearchClause(DataColumn, DBParameter, DBParameter)
		/// <summary>
		/// uses the template search based off of the DataColumns' searchability
		/// </summary>
		/// <param name="column"></param>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <returns></returns>
		StringBuilder GetSearchClause(DataColumn column, DBParameter p1, DBParameter p2)
		{
			StringBuilder result = new System.Text.StringBuilder();
			// Unsearchable and any value not listed leave the builder empty, so the replacements
			// below find nothing and an empty clause is returned.
			switch (column.SimpleSearchability)
			{
				case SimpleSearchabilityTypes.FullTextSearchDoesNotContain:
					{
						result.Append("NOT ").Append(SQLSearchWHEREClauses.CONTAINS);
						break;
					}
				case SimpleSearchabilityTypes.IndexableFreeTextSearch:
					{
						if (column.IsFullTextIndexed)
						{
							result.Append(SQLSearchWHEREClauses.CONTAINS);
						}
						else
						{
							result.Append(SQLSearchWHEREClauses.LIKE);
						}
						break;
					}
				case SimpleSearchabilityTypes.Indexable:
					{
						result.Append(SQLSearchWHEREClauses.EQUALITY);
						break;
					}
				case SimpleSearchabilityTypes.FreeTextSearch:
					{
						result.Append(SQLSearchWHEREClauses.LIKE);
						break;
					}
				case SimpleSearchabilityTypes.Range:
					{
						result.Append(SQLSearchWHEREClauses.RANGE);
						break;
					}
				case SimpleSearchabilityTypes.Unsearchable:
					break;
			}

			// The column name is always built with two name parts, whatever part count other
			// clauses use.
			result.Replace(PLACEHOLDER_WHERE_COLUMN, DataColumn.GetFullName(column, (Byte)2, DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]));
			result.Replace(PLACEHOLDER_WHERE_PARAMETER_1, p1.ParameterName);
			if (p2 != null)
				result.Replace(PLACEHOLDER_WHERE_PARAMETER_2, p2.ParameterName);
			return result;
		}
		#endregion

		#endregion

		#region GetOptimisticUpdate

		/// <summary>
		/// Uses the lookup templates for UPDATE and DELETE
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		protected StringBuilder GetOptimisticUpdateClause(DBParameter param)
		{
			StringBuilder result = new StringBuilder();
			result.Append(SQLOptimisticUpdateWHEREClauses.EQUALITY);
			// The column placeholder gets DataSourceName as it stands, and only the parameter name
			// goes through ProcessParameter.
			result.Replace(PLACEHOLDER_WHERE_COLUMN, param.DataSourceName).
				Replace(PLACEHOLDER_WHERE_PARAMETER_1, ProcessParameter(param.ParameterName));

			ReplaceQuotedIdentifierPlaceHolders(result);
			return result;
		}

		#endregion

		#region createRangeparameters
		/// <summary>
		/// For range params
		/// </summary>
		/// <param name="column"></param>
		/// <param name="param"></param>
		/// <param name="param2"></param>
		void CreateRangeParameters(DataColumn column, DBParameter param, out DBParameter param2)
		{
			// This must run before the alias is changed below; otherwise the target field would be
			// StartPrice instead of Price.
			param.TargetFieldName = param.Alias;
			// The prefix is swapped for the prefix plus "Start", so the range start parameter keeps its
			// column alias, and TargetFieldName keeps the original alias so both ends still map to
			// the same field.
			param.ParameterName = param.ParameterName.Replace(ParameterPrefix, ParameterPrefix + "Start");
			param.Alias = "Start" + param.Alias;
			param.RangeRole = RangeRoles.Start;
			// The end parameter is built fresh from the column, so it starts from the unmodified
			// name and alias; with a prefix of @ and alias Price it becomes @EndPrice with alias
			// EndPrice.
			param2 = new DBParameter(column, this.ParameterPrefix);
			param2.TargetFieldName = param2.Alias;
			param2.ParameterName = param2.ParameterName.Replace(ParameterPrefix, ParameterPrefix + "End");
			param2.Alias = "End" + param2.Alias;
			param2.RangeRole = RangeRoles.End;
		}
		#endregion

		#region GetOrderByClause
		protected StringBuilder GetOrderByClause(List<ObjectName> columns, String order)
		{
			InputValidator.ArgumentNullCheck(columns, "columns");
			if (columns.Count < 1)
				throw new Exception("collection is empty: columns");
			// Object names are passed with applyQuote false, so no brackets are added around them.
			return GetOrderByClause(columns.ConvertAll(don => don.ToString()), order, false);
		}

		/// <summary>
		/// The same order text follows every column; columns A and B with DESC and applyQuote true
		/// give [A] DESC and [B] DESC, joined by TEXT_COMMA_SPACE after a leading TEXT_SPACE.
		/// </summary>
		protected StringBuilder GetOrderByClause(List<String> columns, String order, Boolean applyQuote)
		{
			InputValidator.ArgumentNullCheck(columns, "columns");
			// An empty list throws rather than producing an ORDER BY with no columns.
			if (columns.Count < 1)
				throw new Exception("collection is empty: columns");
			StringBuilder result = new StringBuilder(TEXT_ORDER_BY);
			if (applyQuote)
			{
				result.Append(CodeCreator.TEXT_SPACE).Append("[").Append(columns[0]).Append("]").Append(' ').Append(order);
				for (Int32 a = 1; a < columns.Count; ++a)
				{
					result.Append(CodeCreator.TEXT_COMMA_SPACE).Append("[").Append(columns[a]).Append("]").Append(' ').Append(order);
				}
			}
			else
			{
				result.Append(CodeCreator.TEXT_SPACE).Append(columns[0]).Append(' ').Append(order);
				for (Int32 a = 1; a < columns.Count; ++a)
				{
					result.Append(CodeCreator.TEXT_COMMA_SPACE).Append(columns[a]).Append(' ').Append(order);
				}

			}

			ReplaceQuotedIdentifierPlaceHolders(result);

			return result;
		}
		#endregion

		#region GetSETClause
		protected StringBuilder GetSETClause(List<DBParameter> dbParams)
		{
			StringBuilder result = new StringBuilder(200);
			if (dbParams.Count > 0)
			{
				// Each value comes from the parameter's update expression run through
				// ProcessParameter; assignments are separated by a comma and a line break.
				result.Append(CodeCreator.TEXT_SPACE).Append("[").Append(dbParams[0].DataSourceName).Append("]").Append(" = ").Append(ProcessParameter(dbParams[0].GetValueExpression(DBStatementClassifications.Update)));
				if (dbParams.Count > 1)
				{
					for (Int32 i = 1; i < dbParams.Count; ++i)
					{
						result.Append(',').AppendLine().Append("[").Append(dbParams[i].DataSourceName).Append("]").Append(" = ").Append(ProcessParameter(dbParams[i].GetValueExpression(DBStatementClassifications.Update)));
					}
				}
				// The trailing space and placeholder replacement happen only when there is at
				// least one parameter; an empty list yields an empty builder.
				result.Append(CodeCreator.TEXT_SPACE);
				this.ReplaceQuotedIdentifierPlaceHolders(result);
			}
			return result;
		}

		#endregion

		#region GetSafeName




		/// <summary>
		/// gets a safe name for sql name in a bracket
		/// This is used for stringbuilders that require the entire signature.
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="DBName"></param>
		/// <returns></returns>
		protected StringBuilder GetSafeName(StringBuilder sb, String DBName)
		{
			// The caller's builder is appended to and returned, not copied, and the replacement
			// below runs over its whole content, not only the new name.
			sb.Append("[");
			sb.Append(DBName);
			sb.Append("]");
			ReplaceQuotedIdentifierPlaceHolders(sb);
			return sb;
		}
		#endregion

		#endregion

		#endregion
	}
	#endregion
}
