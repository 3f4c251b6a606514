/*
 * Builds SQL text fragments from an entity model for derived statement generators: column lists,
 * join sources, WHERE clauses, statement-name postfixes and typed literal values. The constructor,
 * or Initialize, runs Init, which stores the configuration, paging options and dynamic constants
 * before any generation starts. Derived classes implement GetStatements, and
 * GetPersistanceAttributes times that call and converts its result to output. Filter text from
 * processing requests goes through GetColumnsFromProcessingRequests, which parses names and
 * equality codes and looks up columns, and then through GetWhereClause. CrudConstraint reaches
 * those same two methods through delegates. Problems are recorded in ActivityMessages, which
 * Message serializes to XML.
 */
using System;
using System.Text;
using System.Collections.Generic;


using AlleNor.Data.Caching;
using AlleNor.Configuration;
using AlleNor.Modelling.MetaData;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.Serialization;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

	/// <summary>
	/// Base class for DBStatementGenerators
	/// DBStatementGenerators will turn a virtual database -- the EntityModel -- into statements for a persistence engine.
	/// </summary>
	public abstract class DBStatementGenerator : MetaEngine, IPersistanceAttributesProvider<EntityModel>
	{
		#region Constants

		public const string PLACEHOLDER_TRANSACTIONBODY = "/*-- TRANSACTION BODY --*/";

		public const string TEXT_DEFAULT_OVERFLOW_GROUPNAME = "Base";

		public const string TEXT_DBO = "dbo";

		public const string TEXT_DESC = "DESC";

		public const string TEXT_ASC = "ASC";

		public const string TEXT_ORDER_BY = "ORDER BY";

		public const string TEXT_VALUES = "VALUES";

		public const string TEXT_INSERT = "INSERT INTO";

		public const string TEXT_SELECT = "SELECT";

		public const string TEXT_FROM = "FROM";

		public const string TEXT_WHERE = "WHERE";

		public const string TEXT_DELETE = "DELETE";

		public const string TEXT_UPDATE = "UPDATE";

		public const string TEXT_SET = "SET";

		public const string TEXT_JOIN = "JOIN";

		public const string TEXT_ON = "ON";

		public const string TEXT_AND = "AND";

		public const char TEXT_EQUALS_SYMBOL = '=';

		public const char TEXT_SPACE_SYMBOL = ' ';

		public const string TEXT_TAB = "    ";

		///<summary>
		/// 'NOT'
		///</summary>
		public const string TEXT_NOT = "NOT";

		///<summary>
		/// 'EXISTS'
		///</summary>
		public const string TEXT_EXISTS = "EXISTS";

		///<summary>
		/// 'RETURNING'
		///</summary>
		public const string TEXT_RETURNING = "RETURNING";

		///<summary>
		/// 'INTO'
		///</summary>
		public const string TEXT_INTO = "INTO";

		/// <summary>
		/// Used with some SQL Server Stored Procedures for use as a placeholder for the "column" parameter
		/// which appears in pairs, for example in a BETWEEN clause
		/// </summary>
		public const string PLACEHOLDER_WHERE_COLUMN = "/*-COLUMN-*/";

		/// <summary>
		/// Used with some SQL Server Stored Procedures for use as a placeholder for the "input" parameter
		/// which appears in pairs, for example in a "BETWEEN" clause
		/// </summary>
		public const string PLACEHOLDER_WHERE_PARAMETER_1 = "/*-INPUT_1-*/";

		/// <summary>
		/// Used with some SQL Server Stored Procedures for use as a placeholder for the "input" parameter
		/// which appears in pairs, for example in a "BETWEEN" clause
		/// </summary>
		public const string PLACEHOLDER_WHERE_PARAMETER_2 = "/*-INPUT_2-*/";

		/// <summary>
		/// Open-bracket placeholder for identifier quoting. ReplaceQuotedIdentifierPlaceHolders
		/// swaps every occurrence for DbIdentifierQuoteOpenChar, so any literal '[' in a builder
		/// passed through it is changed as well.
		/// </summary>
		public const string PLACEHOLDER_QUOTE_OPEN = "[";

		/// <summary>
		/// Close-bracket counterpart of PLACEHOLDER_QUOTE_OPEN, replaced by
		/// DbIdentifierQuoteCloseChar in the same pass.
		/// </summary>
		public const string PLACEHOLDER_QUOTE_CLOSE = "]";

		const string TEXT_COUNT_POSTFIX = "Cnt";

		#endregion

		#region Fields

		/// <summary>
		/// Copied from Configuration.GeneratePagingStatements in Init. This class does not change
		/// it afterwards.
		/// </summary>
		protected bool GeneratePaging;

		/// <summary>
		/// Set in Init from the active GenerationManager. It is the same provider that
		/// LoadConstants returns.
		/// </summary>
		protected DynamicConstantsProvider _DynamicConstants;


		/// <summary>
		/// Assigned only in Init. ProcessParameter and GetEndStatementText read the procedure
		/// storage type and data store type from it.
		/// </summary>
		private Configuration _Config;
		private VirtualLocation _VirtualLocation;
		/// <summary>
		/// A new instance is created on every Init, so initializing again discards earlier
		/// messages.
		/// </summary>
		private ActivityMessages<string> _ActivityMessages;
		/// <summary>
		/// After Init this never holds NotSupported, because Init replaces that value with
		/// ReturnByReference.
		/// </summary>
		private DBMS.PagingOutputOptions _PagingOutputOption;

		#endregion

		#region DBStatementGenerator Members

		/// <summary>
		/// Used to obtain the result from the generation process.
		/// </summary>
		public abstract List<TableStatement> GetStatements();




		/// <summary>
		/// Starts as the configuration's VirtualLocation. Derived generators may reassign it, and
		/// StorageLocation then reports the new value.
		/// </summary>
		protected internal VirtualLocation VirtualLocation
		{
			get { return _VirtualLocation; }
			set { _VirtualLocation = value; }
		}


		protected Configuration Config
		{
			get { return _Config; }
		}

		public string ActiveDBName
		{
			// Read from the entity model's TargetDatabaseName attribute on every access; nothing
			// is cached.
			get { return EntityModel.GetAttributeValue(WellKnownAttributes.TargetDatabaseName); }
		}


		public VirtualLocation StorageLocation
		{
			// Reads the same field as VirtualLocation, but without a setter.
			get { return _VirtualLocation; }
		}

		public ActivityMessages<string> ActivityMessages
		{
			get { return _ActivityMessages; }
		}

		/// <summary>
		/// Indicates what query types to return output values
		/// </summary>
		public DBMS.PagingOutputOptions PagingOutputOption
		{
			get { return _PagingOutputOption; }
			set { _PagingOutputOption = value; }
		}

		#endregion

        #region IPersistanceAttributeProvider Members

        public string ProviderName
		{
			// Uses the runtime type, so it reports the derived generator's class name, not this
			// base class.
			get { return this.GetType().Name; }
		}

		public string ProviderDescription
		{
			get { return GetType().AssemblyQualifiedName; }
		}





		public virtual string DefaultOutputName
		{
			// The base class has no default output name. Derived generators override this to
			// supply one.
			get { return ""; }
		}

        public IPersistanceAttribute Message
        {
			get
			{
				// The file name is the engine name plus "Messages.Xml". It is passed as both name
				// arguments of the OutputStatement.
				string name = EngineName.ToString() + "Messages.Xml";
				// Serialized fresh on each read, so the output contains only the messages recorded
				// up to that moment. Read it after GetStatements has run to capture the generation
				// messages.
				string data = XmlSerializer.SerializeToUTF8(_ActivityMessages);
				return new OutputStatement(data, name, name, null);
			}
		}

		#endregion

		#region Construction

		protected DBStatementGenerator(string entityModelXML, EntityModel entityModel, Configuration config)
			: base(entityModelXML, entityModel)
		{
			// Base construction has already bound the model. Init then reads the configuration and
			// validates that a model was supplied.
			Init(entityModelXML, entityModel, config);
		}

		/// <summary>
		/// Used only by the Factory Method to create derived instances of this class
		/// </summary>
		protected void Initialize(string entityModelXML, EntityModel entityModel, Configuration config)
		{
			// Runs the same two steps as the constructor, in the same order, for instances created
			// through a parameterless constructor.
			base.Initialize(entityModelXML, entityModel);
			Init(entityModelXML, entityModel, config);
		}

		/// <summary>
		/// Used only by the Factory Method, not a valid interface
		/// </summary>
		protected void Initialize(string entityModelXML, EntityModel entityModel)
		{
			// Always throws. Init needs a Configuration, so callers must use the three-argument
			// overload.
			throw new InvalidOperationException();
		}

		private void Init(string entityModelXML, EntityModel entityModel, Configuration config)
		{
			// config must not be null. It is dereferenced here, before the model check below.
			_Config = config;
			GeneratePaging = config.GeneratePagingStatements;
			_ActivityMessages = new ActivityMessages<string>();
			_VirtualLocation = config.VirtualLocation;

			// Either the model object or its XML is enough. The call is rejected only when both
			// are missing.
			if (entityModel == null && string.IsNullOrEmpty(entityModelXML))
			{
				Exceptions.ThrowInvalidOps("The Entity Model must be defined");
			}
			// Reads the paging output option from an engine attribute, passing ReturnByReference
			// as the default.
			GetEnumAttribute("PO_0_GEN_32", out _PagingOutputOption, DBMS.PagingOutputOptions.ReturnByReference);
			// NotSupported is mapped to ReturnByReference, so later code always sees an option it
			// can act on.
			if (_PagingOutputOption == DBMS.PagingOutputOptions.NotSupported)
			{
				_PagingOutputOption = DBMS.PagingOutputOptions.ReturnByReference;
			}

			// GenerationManager.ActiveManager must already be set when a generator is constructed
			// or initialized.
			_DynamicConstants = GenerationManager.ActiveManager.DynamicConstants;
		}
		#endregion

		#region Private/Protected Methods

		/// <summary>
		/// Counts earlier exact, case-sensitive matches and appends that count. For aliases already
		/// seen as ["Age", "Age"], the candidate "Age" becomes "Age2"; a name not yet seen is
		/// returned unchanged.
		/// </summary>
		private string GetUniqueName(List<string> AllNames, string candidateName)
		{
			List<string> query = AllNames.FindAll(delegate(string s) { return s.Equals(candidateName, StringComparison.Ordinal); });
			if (query.Count == 0)
			{
				return candidateName;
			}
			return candidateName + query.Count;
		}

		/// <summary>
		/// Appends one comparison to target. Unquoted column names are wrapped in '[' ']'
		/// placeholders, which GetWhereClause later swaps for the store's quote characters.
		/// </summary>
		private void AppendComparison(string ColumnName, string EqualityText, string ParameterName, StringBuilder target, bool columnNameIsQuoted)
		{
			switch (EqualityText)
			{
				// Full-text forms are written as a function call. For example, " CONTAINS" with
				// Title and @p gives " CONTAINS([Title], @p)". These cases must match
				// EqualitySymbols.CONTAINS_TEXT and FREETEXT_TEXT exactly, leading space included.
				case " CONTAINS":
				case " FREETEXT":
					target.Append(EqualityText).Append('(');
					if (columnNameIsQuoted)
					{
						target.Append(ColumnName);
					}
					else
					{
						target.Append("[").Append(ColumnName).Append("]");
					}
					target.Append(", ").Append(ParameterName).Append(')');
					break;
				default:
					if (columnNameIsQuoted)
					{
						target.Append(ColumnName);
					}
					else
					{
						target.Append("[").Append(ColumnName).Append("]");
					}
					// Only this infix branch passes the parameter through ProcessParameter. The
					// full-text branch writes the parameter exactly as given.
					target.Append(EqualityText).Append(ProcessParameter(ParameterName));
					break;
			}
		}

		/// <summary>
		/// Override in derived implementations to customize the behavior
		/// </summary>
		protected virtual string ProcessParameter(string parameterName)
		{
			// A null or empty name is returned unchanged.
			if (string.IsNullOrEmpty(parameterName))
			{
				return parameterName;
			}
			string result = parameterName;
			
			#region ProcedureStorageType
			// Only in-database procedures on Oracle alter the name. A name starting with
			// ParameterPrefix is wrapped in the store's identifier quote characters; every other
			// store and storage type returns the name as given.
			switch (_Config.ProcedureStorageType)
			{
				case ProcedureStorageTypes.InDb:
						switch (_Config.DataStoreType)
					{
						case DataStoreTypes.DbmsOracle:
							if (parameterName.StartsWith(ParameterPrefix))
							{
								result = DbIdentifierQuoteOpenChar + result + DbIdentifierQuoteCloseChar;
							}
							break;
						case DataStoreTypes.DbmsSQLServer:
						case DataStoreTypes.DBEngineJet:
						case DataStoreTypes.DBEngineACE:
						case DataStoreTypes.DbmsMySQL:
						case DataStoreTypes.DbmsPostgreSQL:
						default:
							break;
					}
						break;
				case ProcedureStorageTypes.External:
				case ProcedureStorageTypes.InLine:
				case ProcedureStorageTypes.Unknown:
					break;
			}
			#endregion
			return result;
		}

		/// <summary>
		/// Maps the combiner at currentIdx to " AND " for '&amp;' or " OR " for '|'. Any other
		/// character gives " AND ", as does a null or empty list. An index past the end of a
		/// non-empty list gives null.
		/// </summary>
		private static string GetCombinationText(int currentIdx, IList<char> combinerSymbols)
		{
			if (combinerSymbols == null || combinerSymbols.Count == 0)
			{
				return " AND ";
			}
			else
			{
				if (currentIdx < combinerSymbols.Count)
				{
					switch (combinerSymbols[currentIdx])
					{
						case '&':
							return " AND ";
						case '|':
							return " OR ";
						default:
							return " AND ";
					}
				}
				else
				{
					return null;
				}
			}
		}

		#region List<> variations for GetColumnList()
		/// <summary>
		/// Uses the Unknown classification, so InsteadOfSelect expressions are never substituted
		/// through this overload.
		/// </summary>
		private static StringBuilder GetColumnList<T>(char identifierQuoteOpen, char identifierQuoteClose, List<T> columns, string tableName, string schemaName, Dictionary<string, int> nameOccuranceCount, out List<KeyValuePair<T, string>> binaryProjections)
			where T : DataColumn
		{
			return GetColumnList<T>(
				DBMS.DBStatementClassifications.Unknown,
				identifierQuoteOpen, identifierQuoteClose, columns, tableName, schemaName,
				nameOccuranceCount, out binaryProjections);
		}

		#endregion

		/// <summary>
		/// Joins one quoted expression per column with ", ". It also returns, separately, the
		/// binary, varbinary and image columns paired with the exact expression text written for
		/// them.
		/// </summary>
		private static StringBuilder GetColumnList<T>(
			DBMS.DBStatementClassifications statementClassification,
			char identifierQuoteOpen, char identifierQuoteClose,
			List<T> columns, string tableName, string schemaName,
			Dictionary<string, int> nameOccuranceCount,
			out List<KeyValuePair<T, string>> binaryProjections)
			where T : DataColumn
		{
			bool hasTableName = !string.IsNullOrEmpty(tableName);
			bool hasSchemaName = !string.IsNullOrEmpty(schemaName);

			StringBuilder sb = new StringBuilder(500);
			binaryProjections = new List<KeyValuePair<T, string>>();
			foreach (T t in columns)
			{
				DataColumn currentCol = t;
				StringBuilder column = new StringBuilder(50);
				// Only query statements substitute a column's InsteadOfSelect expression. The
				// expression is aliased to DataSourceName and skips qualification and occurrence
				// counting.
				if (statementClassification == DBMS.DBStatementClassifications.Query
					&& !string.IsNullOrEmpty(currentCol.InsteadOfSelect))
				{
					column.AppendFormat("{0} AS '{1}'", currentCol.InsteadOfSelect, currentCol.DataSourceName);
				}
				else
				{
					// Schema and table are each quoted and followed by a dot. A fully qualified
					// column reads [Schema].[Table].[Col] when the quote characters are brackets.
					if (hasSchemaName)
					{
						column.Append(identifierQuoteOpen).Append(schemaName).Append(identifierQuoteClose).Append('.');
					}

					if (hasTableName)
					{
						column.Append(identifierQuoteOpen).Append(tableName).Append(identifierQuoteClose).Append('.');
					}

					string alias = null;
					// With a shared counter, the first use of a column name gets no alias and
					// later uses get numbered aliases. For example, Person.Id is written plainly,
					// then Employee.Id gets AS 'Id2'.
					if (nameOccuranceCount != null)
					{
						alias = GetAliasBasedOnOccuranceCount(nameOccuranceCount, currentCol.DataSourceName);
					}
					if (alias == null)
					{
						column.Append(identifierQuoteOpen).Append(currentCol.DataSourceName).Append(identifierQuoteClose);
					}
					else
					{
						column.Append(identifierQuoteOpen).Append(currentCol.DataSourceName).Append(identifierQuoteClose).Append(" AS '").Append(alias).Append("'");
					}
				}
				// Binary-like columns are still written into the list. They are also reported so
				// callers can treat their projections separately.
				if (currentCol.IsVarbinary || currentCol.IsImage || currentCol.IsBinary)
				{
					KeyValuePair<T, string> kvp = new KeyValuePair<T, string>((T)currentCol, column.ToString());
					binaryProjections.Add(kvp);
				}

				sb.Append(column);
				sb.Append(", ");
			}
			// Removes the trailing ", ". An empty column list gives an empty builder, and the
			// Length check prevents removing from it.
			if (sb.Length > 1)
			{
				sb.Remove(sb.Length - 2, 2);
			}
			return sb;
		}

		/// <summary>
		/// Records each name and returns an alias only for repeats. The first call for "Id" stores
		/// 1 and returns null; the second raises the count to 2 and returns "Id2"; the third
		/// returns "Id3".
		/// </summary>
		private static string GetAliasBasedOnOccuranceCount(Dictionary<string, int> nameOccuranceCount, string columnName)
		{
			string result = null;
			if (nameOccuranceCount.ContainsKey(columnName))
			{
				int nameOccurance = nameOccuranceCount[columnName];

				// A stored zero is treated as one, so the next use still receives suffix 2.
				if (nameOccurance == 0)
				{ nameOccurance = 1; }
				nameOccurance++;
				if (nameOccurance > 1)
				{
					result = columnName + nameOccurance.ToString();
				}
				nameOccuranceCount[columnName] = nameOccurance;
			}
			else
			{
				nameOccuranceCount[columnName] = 1;
			}
			return result;
		}

		/// <summary>
		/// Splits the attribute value on '|' and '&amp;' and trims each part. For
		/// "aName|cAge&amp;aId" it returns [aName, cAge, aId] with combiners ['|', '&amp;'].
		/// </summary>
		private List<string> GetColumnNamesFromProcessingRequests(Attribute atr, out List<char> combiners)
		{
			List<string> result = new List<string>();
			string ColumnList = atr.Value;
			string[] ColumnNames = ColumnList.Split(new char[] { '|', '&' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < ColumnNames.Length; i++)
			{
				string s = ColumnNames[i];
				s = s.Trim();
				if (s.Length > 0)
				{
					result.Add(s);
				}
			}

			// Combiners are every '|' and '&' in the raw text, in order, and are collected only
			// when more than one name was found. A single name gives null combiners.
			if (result.Count > 1)
			{
				combiners = new List<char>(4);
				{
					for (int i = 0; i < ColumnList.Length; i++)
					{
						char c = ColumnList[i];
						if (c == '|' || c == '&')
						{
							combiners.Add(c);
						}
					}
				}
			}
			else
			{
				combiners = null;
			}
			return result;
		}



		/// <summary>
		/// Reads the first character as an equality code from EqualitySymbols. A matching code is
		/// stripped from the name, so "cAge" yields " &gt; " on "Age". The match is case-sensitive,
		/// and the name must be non-empty because index 0 is read without a check.
		/// </summary>
		internal char DeriveEqualitySymbol(string colunmName, out string equalityText, out string cleanColumnName)
		{
			char c = colunmName[0];

			switch (c)
			{
				case EqualitySymbols.EQUALS_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.EQUALS_TEXT;
					break;
				case EqualitySymbols.NOT_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.NOT_TEXT;
					break;
				case EqualitySymbols.GREATER_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.GREATER_TEXT;
					break;
				case EqualitySymbols.GREATER_EQUALS_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.GREATER_EQUALS_TEXT;
					break;
				case EqualitySymbols.NOT_GREATER_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.NOT_GREATER_TEXT;
					break;
				case EqualitySymbols.LESS_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.LESS_TEXT;
					break;
				case EqualitySymbols.LESS_EQUALS_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.LESS_EQUALS_TEXT;
					break;
				case EqualitySymbols.NOT_LESS_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.NOT_LESS_TEXT;
					break;
				case EqualitySymbols.NOT_LIKE_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.NOT_LIKE_TEXT;
					break;
				case EqualitySymbols.LIKE_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.LIKE_TEXT;
					break;
				case EqualitySymbols.CONTAINS_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.CONTAINS_TEXT;
					break;
				case EqualitySymbols.FREETEXT_CHAR:
					cleanColumnName = colunmName.Substring(1);
					equalityText = EqualitySymbols.FREETEXT_TEXT;
					break;
				// A name without a code is kept whole and treated as plain equality. The code
				// returned is normalized to EQUALS_CHAR.
				default:
					cleanColumnName = colunmName;
					equalityText = EqualitySymbols.EQUALS_TEXT;
					c = EqualitySymbols.EQUALS_CHAR;
					break;
			}
			return c;
		}

		/// <summary>
		/// Appends the name text for the combiner at CurrentIdx. Null or empty combiners, or a
		/// character other than '&amp;' or '|', append nothing. The caller must keep CurrentIdx
		/// below combiners.Count.
		/// </summary>
		private static void AppendParameterJoinStringForSPName(StringBuilder target, List<char> combiners, int CurrentIdx)
		{
			if (combiners != null)
			{
				if (combiners.Count == 0)
				{
					return;
				}
				char c = combiners[CurrentIdx];
				switch (c)
				{
					case '&':
					case '|':
						break;
					default:
						return;
				}
				target.Append(CombinationSymbols.GetText(c));
			}
		}

 
		/// <summary>
		/// Writes one "related.col = owner.col" pair per included column, joined by " AND ". A null
		/// relation or one with no included columns leaves the buffer unchanged; a null buffer is
		/// replaced by a new one.
		/// </summary>
		private StringBuilder GetJoinEquation(DBRelationship relation, StringBuilder buffer)
		{
			if (buffer == null)
			{
				buffer = new StringBuilder(100);
			}
			if ((relation != null) && (relation.IncludedColumns.Count > 0))
			{
				List<ColumnPair> included = relation.IncludedColumns;
				buffer
					.Append(relation.GetQuotedTableNameAndSchema()).Append('.')
					.Append(included[0].GetQuotedRelatedColumnName())
					.Append(" = ")
					.Append(relation.OwnerObject.ToString()).Append('.')
					.Append(included[0].GetQuotedColumnName());
				for (int i = 1; i < included.Count; i++)
				{
					buffer.Append(" AND ")
						.Append(relation.GetQuotedTableNameAndSchema()).Append('.')
						.Append(included[i].GetQuotedRelatedColumnName())
						.Append(" = ")
						.Append(relation.OwnerObject.ToString()).Append('.')
						.Append(included[i].GetQuotedColumnName());
				}
			}
			return buffer;
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Gets the text that terminates a statement for the configured data store
		/// </summary>
		protected string GetEndStatementText()
		{
			string result;
			DataStoreTypes storeType = Config.DataStoreType;
			// Oracle statements end with ';'. Every other store gets no terminator.
			if (storeType == DataStoreTypes.DbmsOracle)
			{
				result = ";";
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <remarks> This could be a method of the DataStoreType enum</remarks>
		public static void WriteAssignmentStatement(StringBuilder target, string lhsParameter, string rhsParameter, DataStoreTypes datastoreType)
		{
			// Oracle uses "lhs := rhs". SQL Server and every other store get "SET lhs = rhs".
			switch (datastoreType)
			{
				case DataStoreTypes.DbmsOracle:
					target.Append(lhsParameter).Append(" := ").Append(rhsParameter);
					break;
				case DataStoreTypes.DbmsSQLServer:
				default:
					target.Append(TEXT_SET).Append(" ").Append(lhsParameter).Append(" = ").Append(rhsParameter);
					break;
			}
		}

		/// <summary>
		/// Paged count queries use the literal "Count" instead of the select prefix. Unknown
		/// gives an empty string, and any classification not listed gives null.
		/// </summary>
		public static string GetSPTypePrefix(DynamicConstantsProvider constantsProvider, DataCentricOperationTypes queryType, DBMS.DBStatementClassifications statementType)
		{
			string result = null;
			// Delete, Insert and Update read their prefixes from the constants provider under
			// fixed keys. Non-count queries read the select prefix.
			switch (statementType)
			{
				case DBMS.DBStatementClassifications.Delete:
					result = constantsProvider["TEXT_SPNAME_DELETE_PREFIX"];
					break;
				case DBMS.DBStatementClassifications.Insert:
					result = constantsProvider["TEXT_SPNAME_INSERT_PREFIX"];
					break;
				case DBMS.DBStatementClassifications.Query:
					switch (queryType)
					{
						case DataCentricOperationTypes.EntityCount:
						case DataCentricOperationTypes.QueryByPageWithoutCount:
							result = "Count";
							break;
						default:
							result = constantsProvider["TEXT_SPNAME_SELECT_PREFIX"];
							break;
					}
					break;
				case DBMS.DBStatementClassifications.Update:
					result = constantsProvider["TEXT_SPNAME_UPDATE_PREFIX"];
					break;
				case DBMS.DBStatementClassifications.Unknown:
					result = string.Empty;
					break;
			}
			return result;
		}

		/// <summary>
		/// Operation types not listed, including None, yield an empty string.
		/// </summary>
		public static string GetQueryTypeText(DynamicConstantsProvider constantsProvider, DataCentricOperationTypes queryType)
		{
			string queryTypeText = string.Empty;
			// Paged variants concatenate the base postfix with the paged postfix; for example,
			// GetAllPaged is the GetAll postfix followed by the paged postfix. Delete shares the
			// GetAll postfix, and PrimaryKeysBinaryColumn uses the literal "_PB".
			switch (queryType)
			{
				case DataCentricOperationTypes.CustomQuery:
					queryTypeText = constantsProvider["TEXT_POSTFIX_CUSTOM_QUERY"];
					break;
				case DataCentricOperationTypes.ResolvedQuery:
					queryTypeText = constantsProvider["TEXT_POSTFIX_RESOLVED_QUERY"];
					break;
				case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
					queryTypeText = constantsProvider["TEXT_POSTFIX_CUSTOM_QUERY"] + constantsProvider["TEXT_POSTFIX_PAGED_QUERY"];
					break;
				case DataCentricOperationTypes.Delete:
				case DataCentricOperationTypes.GetAll:
					queryTypeText = constantsProvider["TEXT_POSTFIX_GET_ALL"];
					break;
					case DataCentricOperationTypes.PrimaryKeysBinaryColumn:
						queryTypeText = "_PB";
					break;
				case DataCentricOperationTypes.PrimaryKeys:
				case DataCentricOperationTypes.PrimaryKeyDelete:
				case DataCentricOperationTypes.Update:
					queryTypeText = constantsProvider["TEXT_POSTFIX_PRIMARY_KEY_QUERY"];
					break;
				case DataCentricOperationTypes.ForeignKeys:
				case DataCentricOperationTypes.ForeignKeyDelete:
					queryTypeText = constantsProvider["TEXT_POSTFIX_FOREIGN_KEY_QUERY"];
					break;
				case DataCentricOperationTypes.ForeignKeysPaged:
					queryTypeText = constantsProvider["TEXT_POSTFIX_FOREIGN_KEY_QUERY"] + constantsProvider["TEXT_POSTFIX_PAGED_QUERY"];
					break;
				case DataCentricOperationTypes.GetAllPaged:
					queryTypeText = constantsProvider["TEXT_POSTFIX_GET_ALL"] + constantsProvider["TEXT_POSTFIX_PAGED_QUERY"];
					break;
				case DataCentricOperationTypes.CustomSearchQueryPaged:
					queryTypeText = constantsProvider["TEXT_POSTFIX_SEARCH_QUERY"] + constantsProvider["TEXT_POSTFIX_PAGED_QUERY"];
					break;
				case DataCentricOperationTypes.CustomSearchQuery:
					queryTypeText = constantsProvider["TEXT_POSTFIX_SEARCH_QUERY"];
					break;
				case DataCentricOperationTypes.None:
					break;
			}
			return queryTypeText;
		}

		public static void AddRelationshipBasedNameModifiers(string RelatedTableName, List<string> relatedColumns, StringBuilder Mainline, List<char> combiners)
		{

			// An empty table name appends just "_By". Otherwise "_By_" and the table name are
			// appended.
			if (string.IsNullOrEmpty(RelatedTableName))
			{
				Mainline.Append("_By").Append(RelatedTableName);
			}
			else
			{
				Mainline.Append("_By_").Append(RelatedTableName);
			}

			// Without combiners, each column is prefixed by '_'. For table Orders and columns
			// [CustId, Date] the result is "_By_Orders_CustId_Date".
			if (combiners == null || combiners.Count == 0)
			{
				foreach (string Col in relatedColumns)
				{
					Mainline.Append('_');
					Mainline.Append(Col);
				}
			}
			else
			{
				// With combiners, a single '_' leads, and each column is followed by the text for
				// the combiner at its index, if there is one. The last column usually has no
				// combiner after it.
				Mainline.Append('_');

				for (var i = 0; i < relatedColumns.Count; i++)
				{
					Mainline.Append(relatedColumns[i]);
					if (i < combiners.Count)
					{
						AppendParameterJoinStringForSPName(Mainline, combiners, i);
					}
				}
			}
		}

		public void ReplaceQuotedIdentifierPlaceHolders(StringBuilder statement)
		{
			if ((statement != null) && (statement.Length > 0))
			{
				// Close placeholders are replaced before open ones. A null or empty builder is
				// left untouched.
				statement.Replace(PLACEHOLDER_QUOTE_CLOSE, DbIdentifierQuoteCloseChar);
				statement.Replace(PLACEHOLDER_QUOTE_OPEN, DbIdentifierQuoteOpenChar);
			}
		}

		public static T CreateGenerator<T>(string entityModelXML, EntityModel entityModel, VirtualLocation virtualLocation, bool generatePaging)
			where T : DBStatementGenerator, new()
		{
			T target = new T();
			return target;
		}
		#endregion

		#region Overrides

		protected override DynamicConstantsProvider LoadConstants()
		{
			// Returns the same provider Init stores in _DynamicConstants, so both paths see
			// identical constants.
			return GenerationManager.ActiveManager.DynamicConstants;
		}

		#endregion

		/// <summary>
		/// Turns a raw filter value into a SQL literal for the column's type. For example, "
		/// 'O'Brien' " is trimmed to O'Brien and becomes 'O''Brien', while "42" on an Int32 column
		/// stays 42.
		/// </summary>
		public static string GetNormalizedValueAsText(string value, DataColumn filterColumn)
		{
			InputValidator.ArgumentNullOrEmptyCheck(value);
			// Surrounding spaces and single quotes are stripped from both ends before parsing, so
			// quoted numbers still parse as numbers.
			value = value.Trim(new char[] { ' ', '\'' });
			string result;
			try
			{
				// The parse is case-sensitive on the column's DataType name. An unknown name
				// throws, and the catch below quotes the value.
				CommonDbTypes dbType = (CommonDbTypes)Enum.Parse(typeof(CommonDbTypes), filterColumn.DataType, false);

				switch (dbType)
				{
					case CommonDbTypes.Int64:
						long l;
						if (long.TryParse(value, out l))
						{
							result = l.ToString();
						}
						else
						{
							// A value that does not parse as the column's numeric type falls back
							// to a quoted string, with embedded quotes doubled.
							result = new StringBuilder(value.Length + 2).Append('\'').Append(value.Replace("'", "''")).Append('\'').ToString();
						}
						break;
					case CommonDbTypes.Int32:
						int i;
						if (int.TryParse(value, out i))
						{
							result = i.ToString();
						}
						else
						{
							result = new StringBuilder(value.Length + 2).Append('\'').Append(value.Replace("'", "''")).Append('\'').ToString();
						}
						break;
					case CommonDbTypes.Int16:
						short s;
						if (short.TryParse(value, out s))
						{
							result = s.ToString();
						}
						else
						{
							result = new StringBuilder(value.Length + 2).Append('\'').Append(value.Replace("'", "''")).Append('\'').ToString();
						}
						break;
					case CommonDbTypes.Currency:
					case CommonDbTypes.Decimal:
						decimal d;
						if (decimal.TryParse(value, out d))
						{
							result = d.ToString();
						}
						else
						{
							result = new StringBuilder(value.Length + 2).Append('\'').Append(value.Replace("'", "''")).Append('\'').ToString();
						}
						break;
					case CommonDbTypes.Byte:
						byte b;
						if (byte.TryParse(value, out b))
						{
							result = b.ToString();
						}
						else
						{
							result = new StringBuilder(value.Length + 2).Append('\'').Append(value.Replace("'", "''")).Append('\'').ToString();
						}
						break;
					default:
						result = new StringBuilder(value.Length + 2).Append('\'').Append(value.Replace("'", "''")).Append('\'').ToString();
						break;
				}
			}
			catch
			{
				// Any failure, including a missing or unrecognized DataType, produces the same
				// quoted-string form.
				result = new StringBuilder(value.Length + 2).Append('\'').Append(value.Replace("'", "''")).Append('\'').ToString();
			}

			return result;
		}


		protected StringBuilder GetWhereClause(IList<string> Columns, IList<string> Parameters, IList<string> Equalities, IList<char> combiners, bool isColumnNameQuoted)
		{
			StringBuilder clause = new StringBuilder(200);
			if (Columns.Count > 0)
			{
				clause.Append("( ");
				AppendComparison(Columns[0], Equalities[0], Parameters[0], clause, isColumnNameQuoted);
				if (Columns.Count > 1)
				{
					for (int i = 1; i < Columns.Count; i++)
					{
						clause.Append(GetCombinationText(i - 1, combiners));
						AppendComparison(Columns[i], Equalities[i], Parameters[i], clause, isColumnNameQuoted);
					}
				}
				clause.Append(" )");
				// Swaps the '[' and ']' placeholders written by AppendComparison for the store's
				// quote characters.
				ReplaceQuotedIdentifierPlaceHolders(clause);
			}
			return clause;
		}

		/// <summary>
		/// Resolves each filter name from the attribute against metaTable's columns and wraps it as
		/// a FilterColumn with its equality code. Every output is null if any name is not found.
		/// </summary>
		protected List<FilterColumn> GetColumnsFromProcessingRequests(Attribute atr, TableView metaTable, out List<DataColumn> actualColumns, out List<char> combiners)
		{
			List<string> ColumnNames = GetColumnNamesFromProcessingRequests(atr, out combiners);
			actualColumns = new List<DataColumn>(ColumnNames.Count);
			List<FilterColumn> result = new List<FilterColumn>(ColumnNames.Count);
			List<string> aliases = new List<string>(metaTable.Columns.Count);
			bool allValid = true;
			foreach (string currName in ColumnNames)
			{
				string equalityText;
				string cleanColName;
				char eq = DeriveEqualitySymbol(currName, out equalityText, out cleanColName);
				// The lookup uses the name with its equality code already stripped.
				DataColumn metaCol = metaTable.FindColumn(cleanColName);

				if (metaCol == null)
				{
					if (string.IsNullOrEmpty(metaTable.Name))
					{
						this.ActivityMessages.AddError(string.Format("Filter column defined in processing instructions not found for column {0}", cleanColName));
					}
					else
					{
						this.ActivityMessages.AddError(string.Format("Filter column defined in processing instructions not found for column {0}.{1}", metaTable.Name, cleanColName));
					}
					allValid = false;
					// Stops at the first missing column. An error naming the table, when it has a
					// name, is added to ActivityMessages.
					break;
				}
				if (allValid)
				{
					if (EqualitySymbols.EQUALS_CHAR == eq)
					{
						// Only plain-equality columns are collected here. The check below keeps
						// actualColumns only when every name used equality.
						actualColumns.Add(metaCol);
					}

					// The FilterColumn wraps a new DataColumn constructed from the table's column.
					metaCol = new DataColumn(metaCol);
					FilterColumn fCol = new FilterColumn(eq, equalityText, metaCol);
					result.Add(fCol);
					// Repeated aliases are numbered by how often they appeared before. Three
					// filters on Age get aliases Age, Age1 and Age2.
					string newName = GetUniqueName(aliases, fCol.Alias);
					aliases.Add(fCol.Alias);
					fCol.Alias = newName;
				}
			}
			if (allValid)
			{
				// actualColumns ends up non-null only when every requested name used equality and
				// at least one name was given.
				if (actualColumns.Count != ColumnNames.Count || actualColumns.Count == 0)
				{
					actualColumns = null;
				}
			}
			else
			{
				actualColumns = null;
				combiners = null;
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Writes "IF NOT (EXISTS(predicate ))" and a "BEGIN" line. The BEGIN block is left open. A
		/// null target is replaced by a new builder, which is returned.
		/// </summary>
		protected StringBuilder StartIfNotExists(string predicate, StringBuilder target)
		{
			if (target == null)
			{
				target = new StringBuilder();
			}
			target.Append("IF NOT (EXISTS(").Append(predicate).Append(" ))").AppendLine();
			target.AppendLine("BEGIN");
			return target;
		}

		/// <summary>
		/// Writes "NOT EXISTS( predicate )" when isNOT is true. Otherwise it writes " EXISTS(
		/// predicate )", with a leading space in place of NOT.
		/// </summary>
		protected StringBuilder WriteExistsClause(string predicate, bool isNOT, StringBuilder target)
		{
			if (target == null)
			{
				target = new StringBuilder();
			}
			target.AppendFormat("{0} {1}( {2} )", isNOT ? TEXT_NOT : "", TEXT_EXISTS, predicate);
			return target;
		}


		/// <summary>
		/// Chooses the column list form from the table hierarchy. Three-part names are used when
		/// two tables in it share a name, two-part names otherwise, and the single table's list
		/// when there is no hierarchy. namePartCount reports which path was taken.
		/// </summary>
		protected StringBuilder GetMultiPartColumnNameList(DBMS.DBStatementClassifications statementClassification,
			List<TableView> tableHierarchy, TableView singleTable, out byte namePartCount, out List<KeyValuePair<DataColumn, string>> binaryProjections)
		{
			StringBuilder result;
			if (tableHierarchy != null && tableHierarchy.Count > 0)
			{
				bool useThreePartNames = (DetermineRequiredColumnNamePartCount(tableHierarchy) == 3);
				if (useThreePartNames)
				{
					result = GetThreePartColumnNameList(statementClassification, tableHierarchy, out binaryProjections);
					namePartCount = 3;
				}
				else
				{
					// This path does not pass statementClassification on, so InsteadOfSelect
					// substitution applies only to the three-part and single-table paths.
					result = GetTwoPartColumnNameList(tableHierarchy, out binaryProjections);
					namePartCount = 2;
				}
			}
			else
			{
				result = GetColumnList(statementClassification, singleTable, out binaryProjections);
				namePartCount = 1;
			}
			return result;
		}

		/// <summary>
		/// Null or single-table input gives 1. Any two tables with the same ordinal name give 3.
		/// Everything else gives 2, including an empty list. For example, [Person, Employee] gives
		/// 2, and [dbo.Person, hr.Person] gives 3.
		/// </summary>
		protected byte DetermineRequiredColumnNamePartCount(List<TableView> tablesToCompare)
		{
			byte npCount = 2;
			if (tablesToCompare == null || tablesToCompare.Count == 1)
			{
				npCount = 1;
			}
			else
			{
				string lastTableName = null;
				foreach (TableView tv in tablesToCompare)
				{
					lastTableName = tv.Name;
					List<TableView> matches =
						tablesToCompare.FindAll(tv1 => tv1.Name.Equals(lastTableName, StringComparison.Ordinal));
					if (matches.Count > 1)
					{
						npCount = 3;
						break;
					}
				}
			}
			return npCount;
		}

		/// <summary>
		/// Without both hierarchies, writes only the single table's query expression name.
		/// Otherwise it chains joins: relationHierarchy[i] links table i to table i+1, so it needs
		/// at least tableCount - 1 entries.
		/// </summary>
		protected void WriteStatementSource(DBMS.DBStatementClassifications statementClassification,
			TableView singleTable, List<TableView> tableHierarchy, List<DBRelationship> relationHierarchy,
			int hierarchyDepth, StringBuilder target)
		{
			if (tableHierarchy == null || tableHierarchy.Count == 0 || relationHierarchy == null ||
				 relationHierarchy.Count == 0)
			{
				target.Append(singleTable.GetQueryExpressionName(statementClassification));
				return;
			}
			int tableCount = tableHierarchy.Count;
			// Zero means no limit. For three tables, depth 0 writes two joins, while depth 1
			// writes only "A JOIN B ON ...".
			hierarchyDepth = hierarchyDepth != 0 ? hierarchyDepth : int.MaxValue;
			for (int currTableIdx = 0; currTableIdx < tableCount - 1; currTableIdx++)
			{
				if (currTableIdx >= hierarchyDepth)
				{
					break;
				}
				TableView leftTable = tableHierarchy[currTableIdx];
				TableView rightTable = tableHierarchy[currTableIdx + 1];
				DBRelationship currRelation = relationHierarchy[currTableIdx];
				// The first join writes both tables. Each later join writes only the new
				// right-hand table, continuing the same chain.
				if (currTableIdx == 0)
				{
					WriteTwoTableJoin(statementClassification, leftTable, rightTable, target);
				}
				else
				{
					WriteTableJoin(statementClassification, rightTable, target);
				}
				// Every join is followed by "ON " and the relation's column equalities, written
				// into the same target.
				target.Append(TEXT_ON).Append(' ');
				GetJoinEquation(currRelation, target);
			}
		}

		protected static void WriteTwoTableJoin(DBMS.DBStatementClassifications statementClassification, TableView firstTable, TableView secondTable, StringBuilder sb)
		{
			// Writes "left JOIN right " plus a line break, using each table's query expression
			// name for the classification.
			StringBuilder rightQueryExpr = secondTable.GetQueryExpressionName(statementClassification);
			StringBuilder leftQueryExpr = firstTable.GetQueryExpressionName(statementClassification);
			sb.Append(leftQueryExpr).Append(' ').Append(TEXT_JOIN).Append(' ').Append(rightQueryExpr).Append(' ').AppendLine();
		}

		protected static void WriteAdditionalTableJoin(DBMS.DBStatementClassifications statementClassification, TableView secondTable, StringBuilder sb)
		{
			// Writes " JOIN right " plus a line break, for continuing an existing join chain.
			StringBuilder rightQueryExpr = secondTable.GetQueryExpressionName(statementClassification);
			sb.Append(' ').Append(TEXT_JOIN).Append(' ').Append(rightQueryExpr).Append(' ').AppendLine();
		}

		protected static void WriteTableJoin(DBMS.DBStatementClassifications statementClassification, TableView secondTable, StringBuilder sb)
		{
			StringBuilder rightQueryExpr = secondTable.GetQueryExpressionName(statementClassification);
			sb.Append(' ').Append(TEXT_JOIN).Append(' ').Append(rightQueryExpr).Append(' ').AppendLine();
		}

		#region GetTableSource
		protected StringBuilder GetStatementSource(DBMS.DBStatementClassifications statementClassification, TableView singleTable,
			List<TableView> tableHierarchy, List<DBRelationship> relationHierarchy, int hierarchyDepth)
		{
			StringBuilder result = new StringBuilder(100);
			// Wraps WriteStatementSource with a new 100-character builder.
			WriteStatementSource(statementClassification, singleTable, tableHierarchy, relationHierarchy, hierarchyDepth, result);
			return result;
		}

		protected void WriteStatementSource(DBMS.DBStatementClassifications statementClassification,
			TableView singleTable, int hierarchyDepth, StringBuilder target)
		{
			// Passes no hierarchies, so the result is always the single table's query expression
			// name.
			WriteStatementSource(statementClassification, singleTable, null, null, hierarchyDepth, target);
		}
		#endregion

		#region GetTableInheritanceHierarchy
		/// <summary>
		/// Returns the model tables for the inheritance chain. It returns null when there is no
		/// chain, or when FindTables does not find every table, in which case a warning is also
		/// logged.
		/// </summary>
		protected List<TableView> GetTableInheritanceHierarchy(TableInheritanceHierarchy tableInheritancy)
		{
			List<TableView> result = null;
			if (tableInheritancy != null)
			{
				List<ObjectName> tableHierarchy = tableInheritancy.TableHierarchy;
				if (tableHierarchy != null && tableHierarchy.Count > 0)
				{
					result = EntityModel.FindTables(tableHierarchy, false);
					if (result.Count != tableHierarchy.Count)
					{
						result = null;
						this.ActivityMessages.AddWarning("Inheritance disabled", "Can't find all the tables that make up the inheritance structure");
					}
				}
			}
			return result;
		}
		#endregion

		#region STATIC METHODS

		#region GetColumnList Variations
		public static StringBuilder GetColumnList(TableView tv, Dictionary<string, int> nameOccuranceCount)
		{
			List<KeyValuePair<DataColumn, string>> dummy;
			// Uses the table name as qualifier, no schema, and the Unknown classification; the
			// binary projections are discarded.
			return GetColumnList<DataColumn>(tv.IdentifierQuoteOpen, tv.IdentifierQuoteClose,
				tv.Columns, tv.Name, null, nameOccuranceCount, out dummy);
		}

		public static StringBuilder GetColumnList(DBMS.DBStatementClassifications statementClassification, TableView tv, out List<KeyValuePair<DataColumn, string>> binaryProjections)
		{
			// Table-qualified with no occurrence counting, so repeated column names get no
			// aliases.
			return GetColumnList<DataColumn>(statementClassification, tv.IdentifierQuoteOpen, tv.IdentifierQuoteClose, tv.Columns, tv.Name, null, null, out binaryProjections);
		}

		public static StringBuilder GetTwoPartColumnNameList(TableView tv, Dictionary<string, int> nameOccuranceCount, out List<KeyValuePair<DataColumn, string>> binaryProjections)
		{
			return GetColumnList<DataColumn>(tv.IdentifierQuoteOpen, tv.IdentifierQuoteClose, tv.Columns, tv.Name, null,
				nameOccuranceCount, out binaryProjections);
		}

		public static StringBuilder GetTwoPartColumnNameList(TableView tv)
		{
			List<KeyValuePair<DataColumn, string>> dummy;
			return GetColumnList<DataColumn>(
				tv.IdentifierQuoteOpen, tv.IdentifierQuoteClose, tv.Columns, tv.Name, null, null, out dummy);
		}

		public static StringBuilder GetTwoPartColumnNameList(TableView tv, List<DataColumn> selectedColumns)
		{
			List<KeyValuePair<DataColumn, string>> dummy;
			return GetColumnList<DataColumn>(tv.IdentifierQuoteOpen, tv.IdentifierQuoteClose, selectedColumns, tv.Name, null, null, out dummy);
		}

		/// <summary>
		/// Shares one occurrence counter across all tables, so a column name seen in an earlier
		/// table gets a numbered alias later. Table lists are separated by ',' without a space.
		/// </summary>
		public static StringBuilder GetTwoPartColumnNameList(List<TableView> tvs, out List<KeyValuePair<DataColumn, string>> binaryProjections)
		{
			StringBuilder result = new StringBuilder(100);
			Dictionary<string, int> nameOccuranceCount = new Dictionary<string, int>();
			binaryProjections = new List<KeyValuePair<DataColumn, string>>();
			int tableCount = tvs.Count;
			for (int i = 0; i < tableCount; i++)
			{
				TableView currTable = tvs[i];
				List<KeyValuePair<DataColumn, string>> currBinaries;
				result.Append(GetTwoPartColumnNameList(currTable, nameOccuranceCount, out currBinaries));
				if (currBinaries != null)
				{
					binaryProjections.AddRange(currBinaries);
				}
				if (i != tableCount - 1)
				{
					result.Append(',');
				}
			}
			return result;
		}

		/// <param name="tv">The TableView we are working with</param>
		/// <param name="nameOccuranceCount">A dictionary of column names that have been viewed so far</param>
		/// <param name="binaryProjections">A list of BINARY or VarBINARY columns along with their query expression</param>
		public static StringBuilder GetThreePartColumnNameList(
			DBMS.DBStatementClassifications statementClassification, TableView tv,
			Dictionary<string, int> nameOccuranceCount,
			out List<KeyValuePair<DataColumn, string>> binaryProjections)
		{
			// Qualifies each column with schema and table and honors InsteadOfSelect for queries.
			// nameOccuranceCount is updated in place for the caller's later tables.
			StringBuilder result = GetColumnList(
				statementClassification,
				tv.IdentifierQuoteOpen, tv.IdentifierQuoteClose, tv.Columns,
				tv.Name, tv.Schema, nameOccuranceCount, out binaryProjections);
			return result;
		}

		public static StringBuilder GetThreePartColumnNameList(TableView tv, List<DataColumn> selectedColumns)
		{
			List<KeyValuePair<DataColumn, string>> dummy;
			StringBuilder result = GetColumnList<DataColumn>(
				tv.IdentifierQuoteOpen, tv.IdentifierQuoteClose, selectedColumns,
				tv.Name, tv.Schema, null, out dummy);
			return result;
		}

		/// <summary>
		/// The three-part counterpart of the multi-table two-part list. The shared counter and the
		/// ',' separator work the same way.
		/// </summary>
		public static StringBuilder GetThreePartColumnNameList(DBMS.DBStatementClassifications statementClassification, List<TableView> tvs, out List<KeyValuePair<DataColumn, string>> binaryProjections)
		{
			StringBuilder result = new StringBuilder(100);
			Dictionary<string, int> nameOccuranceCount = new Dictionary<string, int>();
			binaryProjections = new List<KeyValuePair<DataColumn, string>>(4);
			int tableCount = tvs.Count;
			for (int i = 0; i < tableCount; i++)
			{
				TableView currTable = tvs[i];
				List<KeyValuePair<DataColumn, string>> currBinaries;
				result.Append(
					GetThreePartColumnNameList(statementClassification,
					currTable, nameOccuranceCount, out currBinaries));
				if (currBinaries != null)
				{
					binaryProjections.AddRange(currBinaries);
				}

				if (i != tableCount - 1)
				{
					result.Append(',');
				}
			}
			return result;
		}

		public static StringBuilder GetColumnList<T>(char identifierQuoteOpen, char identifierQuoteClose, List<T> columns) where T : DataColumn
		{
			List<KeyValuePair<T, string>> dummy;
			// Passes no table, schema or counter, so columns are written as bare quoted names.
			return GetColumnList<T>(identifierQuoteOpen, identifierQuoteClose, columns, null, null, null, out dummy);
		}
		#endregion

		public virtual StringBuilder GetObjectName(TableView t, string postfix)
		{
			// A null table is rejected. The result is "Schema.Name" plus postfix, unquoted.
			if (t == null)
			{
				throw new ArgumentException();
			}
			return new StringBuilder(200).Append(t.Schema).Append('.').Append(t.Name).Append(postfix);
		}


		#endregion

		public List<TableView> GetMetaDataTables()
		{
			// Flattens every entity's tables into one list. Capacity is sized by entity count, and
			// the list grows as needed.
			List<TableView> tables = new List<TableView>(EntityModel.Entities.Count);
			foreach (Entity currEntity in EntityModel.Entities)
			{
				foreach (TableView currTable in currEntity.Tables)
				{
					tables.Add(currTable);
				}
			}
			return tables;
		}

		#region IPersistanceAttributeProvider Members
        public EntityModel GetSource()
        {
			return EntityModel;
		}




		public List<IPersistanceAttribute> GetPersistanceAttributes()
		{
			// Records one activity for this engine with an empty Guid. Its start and end times are
			// UTC readings taken around GetStatements.
			GeneratorActivity gAct = new GeneratorActivity(this.EngineName.ToString(), Guid.Empty);
			gAct.StartTime = DateTime.UtcNow;
			List<TableStatement> statements = GetStatements();
			gAct.EndTime = DateTime.UtcNow;
			// The activity is added to the model only after GetStatements returns. An exception
			// from generation leaves no activity recorded.
			EntityModel.GeneratorActivities.Add(gAct);

			return statements.ConvertAll(
				new Converter<TableStatement, IPersistanceAttribute>(OutputStatement.GetPersistanceAttribute));
		}
		#endregion


		/// <summary>
		/// Provides the ability to inject syntax into a query statement.
		/// </summary>
		/// <example>
		/// '&' => For a conjunction relationship (between CrudConstraints)
		/// '|' => For a disjunction relationship (between CrudConstraints)
		/// '::' => Designates the terms LHS to the left of the separator and the RHS designates the right
		/// '~' => Separates the Operation (ie INSERT/SELECT/DELETE/UPDATE) from the LHS/RHS relation
		/// 
		/// Example applying insert behavior
		/// StatementConditions="Insert~CompanyName::'Joe'|Title::'Mr.'&Rank::'4'"
		/// </example>
		/// <remarks>note the operation is *not* case sensitive. Also, the LHS and RHS are case sensitive and therefore must match column/parameter name exactly</remarks>
		public class CrudConstraint
		{
			#region Fields

			/// <summary>
			/// Set by Parse from the text before '~'. GetCrudConstraint matches on it.
			/// </summary>
			private DBMS.DBStatementClassifications _OperationType;
			/// <summary>
			/// One entry per LHS::RHS term. Value holds the LHS column text, possibly with an
			/// equality code or parameter prefix, and Tag holds the raw RHS value.
			/// </summary>
			private List<ExtendedAttribute> _Constraints;
			/// <summary>
			/// The '|' and '&amp;' characters between terms, in text order. GetTableExpression
			/// reads the one at index i to join term i to term i + 1.
			/// </summary>
			private List<char> _Combiners;
			private TableView _TargetTable;
			/// <summary>
			/// Zero means Init has not run. The parameterless GetTableExpression overload refuses
			/// to run in that state.
			/// </summary>
			private byte _NameParts;
			/// <summary>
			/// Set by Parse and again by GetCrudConstraint. GetTableExpression searches LHS text
			/// for it to detect variable references.
			/// </summary>
			private string _ParameterPrefix;

			#endregion
			#region Properties
			public byte NameParts
			{
				get { return _NameParts; }
				set { _NameParts = value; }
			}

			public TableView TargetTable
			{
				get { return _TargetTable; }
				set { _TargetTable = value; }
			}

			public List<char> Combiners
			{
				get { return _Combiners; }
				set { _Combiners = value; }
			}

			public List<ExtendedAttribute> Constraints
			{
				get { return _Constraints; }
				set { _Constraints = value; }
			}

			public DBMS.DBStatementClassifications OperationType
			{
				get { return _OperationType; }
				set { _OperationType = value; }
			}
			#endregion
			#region Parser-related methods

			/// <summary>
			/// Instances come only from Parse, which fills every field the expression builder needs
			/// except the table and name parts.
			/// </summary>
			private CrudConstraint()
			{ }

			/// <exception cref="InvalidOperationException"></exception>
			private static DBMS.DBStatementClassifications ConvertToStatementClassification(string data)
			{
				//Allow kwik typing
				data = data.ToLower();
				// Matching ignores case after lowering. Both "select" and "query" map to Query,
				// and both "insert" and "create" map to Insert.
				switch (data)
				{
					case "select":
					case "query":
						return DBMS.DBStatementClassifications.Query;
					case "insert":
					case "create":
						return DBMS.DBStatementClassifications.Insert;
					case "update":
						return DBMS.DBStatementClassifications.Update;
					case "delete":
						return DBMS.DBStatementClassifications.Delete;
					default:
						throw new InvalidOperationException(string.Format("unknown DBStatementClassification type {0}", data));
				}
			}

			/// <summary>
			/// Parses every CrudConstraint-type request and returns the one for statementType. It
			/// returns null when there are no requests, no parsable ones or no match; parse errors
			/// go to processingOutput.
			/// </summary>
			public static CrudConstraint GetCrudConstraint(string parameterPrefix, DBMS.DBStatementClassifications statementType, IList<ProcessingRequest> processingRequests, ActivityMessages<string> processingOutput)
			{
				InputValidator.ArgumentNullOrEmptyCheck(parameterPrefix, "parameterPrefix");
				CrudConstraint result;
				if (processingRequests == null || processingRequests.Count == 0)
				{
					result = null;
				}
				else
				{
					List<CrudConstraint> constraints = new List<CrudConstraint>(processingRequests.Count);
					foreach (ProcessingRequest pr in processingRequests)
					{
						switch (pr.Type)
						{
							case ProcessingRequest.Types.CrudConstraint:
								CrudConstraint c = CrudConstraint.Parse(parameterPrefix, pr.OriginalValue, processingOutput);
								if (c != null)
								{
									constraints.Add(c);
								}
								break;
						}
					}
					// Only the first constraint for a given operation is used. Later ones with the
					// same operation are parsed but ignored.
					result = constraints.Find(c => c._OperationType == statementType);
				}
				if (result != null)
				{
					result._ParameterPrefix = parameterPrefix;
				}
				return result;
			}

			/// <summary>
			/// Parses "Operation~LHS::RHS|LHS::RHS&amp;...". Any malformed part logs an error and
			/// returns null, never a partial constraint.
			/// </summary>
			private static CrudConstraint Parse(string parameterPrefix, string data, ActivityMessages<string> processingOutput)
			{
				InputValidator.ArgumentNullOrEmptyCheck(parameterPrefix, "parameterPrefix");
				CrudConstraint result = null;
				bool success = true;
				if (string.IsNullOrEmpty(data))
				{
					success = false;
				}
				else
				{
					// Empty pieces are dropped, so "~X" yields one element and is rejected. Pieces
					// after the second '~' are ignored.
					string[] dataElements =
						data.Split(new string[] { @"~" }, StringSplitOptions.RemoveEmptyEntries);
					if (dataElements.Length > 1)
					{
						result = new CrudConstraint();
						try
						{
							// An unknown operation throws inside ConvertToStatementClassification;
							// the exception is logged here, and parsing stops.
							result._OperationType = ConvertToStatementClassification(dataElements[0]);
						}
						catch (Exception ex)
						{
							success = false;
							processingOutput.AddError("Couldn't convert SQL Operation to DBStatementClassification",
								Diagnostics.ExceptionWriter.GetMessages(ex).ToString());
						}
						if (success)
						{
							result._Constraints = new List<ExtendedAttribute>(5);
							// Each term is split on '|' and '&', so an RHS value cannot contain
							// those characters.
							string[] sides =
								dataElements[1].Split(new string[] { "|", "&" }, StringSplitOptions.RemoveEmptyEntries);
							// Combiners are taken from the same text in order. For
							// "Insert~CompanyName::'Joe'|Title::'Mr.'&Rank::'4'" they are ['|',
							// '&'] for three terms.
							result.Combiners = PopulateCombiners(dataElements[1]);

							foreach (string section in sides)
							{
								string[] values =
									section.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
								// Exactly one "::" per term is required. "A::b::c" or "A" fails
								// the whole constraint.
								if (values.Length == 2)
								{
									ExtendedAttribute ea = new ExtendedAttribute();
									ea.Value = values[0];
									ea.Tag = values[1];
									result._Constraints.Add(ea);
								}
								else
								{
									success = false;
									processingOutput.AddError("Expect '[LHS]::[RHS]'", string.Format("data was: {0}", section));
									break;
								}
							}
						}
					}
					else
					{
						success = false;
						processingOutput.AddError("Expect '[Operation]~[CrudConstraint]'", string.Format("data was: {0}", data));
					}
				}
				if (!success)
				{
					result = null;
				}
				if (result != null)
				{
					result._ParameterPrefix = parameterPrefix;
				}
				return result;
			}

			/// <summary>
			/// This method 'trusts' that the data is formatted properly
			/// Formatting rules are handled in the Parse method
			/// </summary>
			private static List<char> PopulateCombiners(string constraintsData)
			{
				// Scans forward for each '|' or '&', recording its index. The loop ends when no
				// more are found or the scan passes the end of the text.
				bool reallyExit = false;
				List<int> idxLocation = new List<int>(5);
				int currStart = 0;
				int dataLen = constraintsData.Length;
				while (!reallyExit)
				{
					currStart = constraintsData.IndexOfAny(new char[] { '|', '&' }, currStart);
					if (currStart == -1) break;
					idxLocation.Add(currStart);
					currStart++; //advance by one character
					if (currStart >= dataLen)
					{
						reallyExit = true;
					}
				}
				List<char> combiners;
				if (idxLocation.Count > 0)
				{
					// The indices are found in ascending order already. The sort keeps that order
					// as an explicit guarantee.
					idxLocation.Sort();
					combiners = new List<char>(idxLocation.Count);
					foreach (int i in idxLocation)
					{
						combiners.Add(constraintsData[i]);
					}
				}
				else
				{
					// No combiners gives an empty list rather than null, so callers can read Count
					// directly.
					combiners = new List<char>(0);
				}

				return combiners;
			}
			#endregion
			public void Init(TableView tableView, byte nameParts)
			{
				// The table must be non-null. A nameParts of zero is rejected because zero marks
				// an uninitialized constraint.
				InputValidator.ArgumentNullCheck(tableView);
				if (nameParts == 0)
				{
					throw new ArgumentException("nameParts");
				}
				_TargetTable = tableView;
				_NameParts = nameParts;
			}

			/// <exception cref="InvalidOperationException">When the target table and name-part count hasn't been set by the Init method</exception>
			public StringBuilder GetTableExpression(GetColumnsFromProcessingRequestDelegate colsFromPRDelegate, GetWhereClauseDelegate whereClauseDelegate, char qOpen, char qClose)
			{
				// Guards the overload that relies on Init. The other overload takes the table and
				// name parts directly.
				if (_TargetTable == null || _NameParts == 0)
				{
					throw new InvalidOperationException("The target table and name part count has not been set. Call the Init method");
				}
				return GetTableExpression(_TargetTable, _NameParts, colsFromPRDelegate, whereClauseDelegate, qOpen, qClose);
			}



			/// <summary>
			/// Builds one parenthesized comparison per term, joined by the stored combiners. For
			/// "Title::'Mr.'|aRank::'4'" the result has the shape "( Title = 'Mr.' ) OR ( Rank = 4
			/// )", with Rank numeric. A term whose column is not found makes the whole result null.
			/// </summary>
			public StringBuilder GetTableExpression(TableView table, byte nameParts, GetColumnsFromProcessingRequestDelegate colsFromPRDelegate, GetWhereClauseDelegate whereClauseDelegate, char qOpen, char qClose)
			{
				int ctr = _Constraints.Count;
				StringBuilder result = new StringBuilder(50);
				for (int i = 0; i < ctr; i++)
				{
					ExtendedAttribute ea = _Constraints[i];
					bool forceVariable = false;
					// An LHS containing the parameter prefix refers to a variable. The prefix is
					// removed here, and the variable name is rebuilt below from the filter
					// column's alias.
					if (ea.Value.IndexOf(_ParameterPrefix) != -1)
					{
						forceVariable = true;
						ea.Value = ea.Value.Replace(_ParameterPrefix, "");
					}
					List<DataColumn> matches; List<char> equalities;
					List<FilterColumn> filterColumns = colsFromPRDelegate(ea, table, out matches, out equalities);
					// A column the table lacks has been logged as an error; as with a malformed
					// constraint, the whole constraint is then dropped.
					if (filterColumns == null)
					{
						return null;
					}
					// Each term names one column, so only the first FilterColumn is used.
					FilterColumn filterColumn = filterColumns[0];
					// The RHS is converted to a literal for the column's data type, so numbers
					// stay unquoted.
					string columnValue = DBStatementGenerator.GetNormalizedValueAsText(ea.Tag, filterColumn);
					// The column name is qualified to the requested number of name parts, using
					// the supplied quote characters.
					string columnName = DataColumn.GetFullName(filterColumn, nameParts, qOpen, qClose);
					StringBuilder expr = new StringBuilder(100);
					if (forceVariable)
					{
						// For variable references, the compared operand becomes prefix plus alias
						// instead of the qualified column name.
						columnName = this._ParameterPrefix + filterColumn.Alias;
					}
					// The column name is passed as already quoted, so the delegate adds no
					// brackets of its own.
					expr = whereClauseDelegate(
						new string[] { columnName }
						, new string[] { columnValue }
						, new string[] { filterColumn.EqualityText }
						, equalities, true);
					string combString = null;
					// Every term but the last gets a connector chosen from _Combiners at the same
					// index.
					if (ctr - 1 != i)
					{
						combString = GetCombinationText(i, _Combiners);
					}
					result.Append(expr).Append(combString);
				}
				return result;
			}
		}

		#region inner types
		/// <summary>
		/// Lowercase code letters select the comparison operators. DeriveEqualitySymbol maps a
		/// leading code on a filter name to the matching *_TEXT, which AppendComparison writes
		/// between column and parameter.
		/// </summary>
		public static class EqualitySymbols
		{
			/// <summary>
			/// Infix texts carry spaces on both sides, so AppendComparison can place them directly
			/// between column and parameter.
			/// </summary>
			public const string EQUALS_TEXT = " = ";

			public const string NOT_TEXT = " <> ";

			public const string GREATER_TEXT = " > ";

			public const string GREATER_EQUALS_TEXT = " >= ";

			public const string NOT_GREATER_TEXT = " !> ";

			public const string LESS_TEXT = " < ";

			public const string LESS_EQUALS_TEXT = " <= ";

			public const string NOT_LESS_TEXT = " !< ";

			public const string NOT_LIKE_TEXT = " NOT LIKE ";

			public const string LIKE_TEXT = " LIKE ";

			/// <summary>
			/// The full-text texts have no trailing space, because AppendComparison writes '('
			/// right after them.
			/// </summary>
			public const string CONTAINS_TEXT = " CONTAINS";

			public const string FREETEXT_TEXT = " FREETEXT";

			/// <summary>
			/// The codes are compared case-sensitively, so only these lowercase letters count as
			/// codes; uppercase leading letters stay part of the name.
			/// </summary>
			public const char EQUALS_CHAR = 'a';

			public const char NOT_CHAR = 'b';

			public const char GREATER_CHAR = 'c';

			public const char GREATER_EQUALS_CHAR = 'd';

			public const char NOT_GREATER_CHAR = 'e';

			public const char LESS_CHAR = 'f';

			public const char LESS_EQUALS_CHAR = 'g';

			public const char NOT_LESS_CHAR = 'h';

			public const char NOT_LIKE_CHAR = 'i';

			public const char LIKE_CHAR = 'j';

			public const char CONTAINS_CHAR = 'k';

			public const char FREETEXT_CHAR = 'l';

		}
		#endregion

		#region Delegates
		/// <summary>
		/// Defines the parameters that may be passed to the GetColumnsFromProcessingRequestDelegate
		/// </summary>
		public delegate List<FilterColumn> GetColumnsFromProcessingRequestDelegate(Attribute atr, TableView metaTable, out List<DataColumn> actualColumns, out List<char> combiners);

		/// <summary>
		/// Allows to specify the location of the Quote Character to the generator.
		/// </summary>
		public delegate StringBuilder GetWhereClauseDelegate(IList<string> Columns, IList<string> Parameters, IList<string> Equalities, IList<char> combiners, bool isColumnNameQuoted);
		#endregion
	}
}
