/*
 * Generates the SQL SELECT statements for every table or view in an entity model that is not a
 * user-defined type. It covers primary-key and binary-column lookups, fetch-all, searches, paged
 * queries with optional row-count companions, relationship lookups, custom processing-request
 * queries and many-to-many resolution queries. GetStatements works in two passes. The first builds
 * each table's basic SELECT and caches its column projection, FROM clause, binary-column
 * statements, constraint WHERE text, CRUD constraint and messages in the table's
 * PartialProcessingInfo dictionary, where later builders read them back. The second pass builds
 * resolution queries, which read other tables' caches. Cursor output parameters are added to
 * statements whose operation type needs a ref cursor.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using AlleNor.Text;

using TableView = AlleNor.Modelling.MetaData.TableView;
using EntityModel = AlleNor.Modelling.MetaData.EntityModel;
using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

using DataColumn = AlleNor.DBMS.MetaData.DataColumn;
using DBRelationship = AlleNor.DBMS.MetaData.DBRelationship;
using DataCentricOperationTypes = AlleNor.Modelling.DataCentricOperationTypes;
using ColumnPair = AlleNor.DBMS.MetaData.ColumnPair;
using ProcessingRequest = AlleNor.DBMS.MetaData.ProcessingRequest;
using CombinationSymbols = AlleNor.DBMS.CombinationSymbols;
using DatabaseRefCursor = AlleNor.Modelling.MetaData.DatabaseRefCursor;
using ProcessingRequestTypes = AlleNor.DBMS.MetaData.ProcessingRequest.Types;
using ColumnFilterDelegate = AlleNor.DBMS.MetaData.DataColumn.ColumnFilterDelegate;
using SearchAlgorithms = AlleNor.DBMS.MetaData.SearchAlgorithms;
using SearchInfo = AlleNor.DBMS.MetaData.SearchInfo;
using TableViewTypes = AlleNor.DBMS.MetaData.TableViewTypes;

using FilterColumn = AlleNor.Modelling.MetaData.FilterColumn;
using QueryDescriptor = AlleNor.Modelling.MetaData.QueryDescriptor;
using AlleNor.Data;
using AlleNor.Diagnostics;
using AlleNor.Modelling.MetaData;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	/// <summary>Query generator to produce additional query statements that pertain
	/// to the imported meta data concerning a specific database table or view</summary>
	/// <remarks>Additional query statements include;
    /// 1) Many To Many Resolution queries,
    /// 2) Custom Queries, 
    /// 3) Custom Paging Queries and 
    /// 4) Relationship based queries</remarks>
    public class DBSelectStatements : SQLStatementGenerator
	{
        #region Constants

		private const string RESX_KEY_ROW_NUMBER_PAGING_TEMPLATE = "ROW_NUMBER_PagingTemplate";

		/// <summary>
		/// Marker comments embedded in the SQL templates; DeriveRowNumberBasedPagingQuery and
		/// CreateCountQuery replace each marker with generated text or blank it, so a template only
		/// gets filled where it carries these exact strings.
		/// </summary>
		private const string PLACEHOLDER_ORDER = "/* -- Order -- */";
		private const string PLACEHOLDER_COLUMNLIST = "/* -- ColumnList -- */";
		private const string PLACEHOLDER_ORDERBYLIST = "/* -- OrderByList -- */";
		private const string PLACEHOLDER_TABLENAME = "/* -- TableName -- */";
		private const string PLACEHOLDER_WHERECLAUSEPLUSLIST = "/* -- WhereClausePlusList -- */";
		private const string PLACEHOLDER_ORDERBY_TEXT = "/* -- OrderBy -- */";

		/// <summary>
		/// Keys into each table's PartialProcessingInfo dictionary; GetStatements fills them during
		/// its first pass and the query builders read them back, so a builder must run after the
		/// table's entries have been set.
		/// </summary>
		private const string KEY_CONSTRAINTWHERECLAUSE = "ConstraintWhereClause";
        private const string KEY_CRUDCONSTRAINT = "CrudConstraint";
        private const string KEY_ACTIVITYMESSAGES = "ActivityMessages";
		private const string KEY_COLUMNPROJECTION = "ColumnProjectionList";
		private const string KEY_STATEMENTFROMCLAUSE = "StatementFromClause";
		private const string KEY_BINARYCOLUMNS = "BinaryColumnsSelectionStatements";
		/// <summary>
		/// Suffix CreateCountQueryName appends to a paged query's name to name its row-count
		/// companion.
		/// </summary>
		private const string TEXT_COUNT_POSTFIX = "Cnt";

		#endregion


		#region Constructors

		/// <summary>
		/// Passes the model XML, parsed model and configuration straight to the base generator; no
		/// state of its own is set up here.
		/// </summary>
		public DBSelectStatements(string entityModelXML, EntityModel entityModel, Configuration config)
			: base(entityModelXML, entityModel, config)
		{ }

		#endregion


		#region Properties

		/// <summary>
		/// Always returns DataCentricOperationAgents.DBSelect generator for this class
		/// </summary>
		public override KnownGenerators EngineName
		{
			get { return KnownGenerators.DBSelectAgent; }
		}



		#endregion


		#region Methods

        /// <summary>
        /// Builds the count template's resource name from the configured store type, e.g. a
        /// DataStoreType of DbmsSQLServer gives DbmsSQLServerEntityCountTemplate.
        /// </summary>
        private string GetEntityCountTemplateName()
        {
            return string.Format("{0}EntityCountTemplate", this.Config.DataStoreType);
        }

        /// <summary>
        /// Fills the store-specific count template: the WHERE marker receives the given text as it
        /// is, and the table marker receives the FROM clause cached for the table. Callers pass
        /// either a builder that DeriveRowNumberBasedPagingQuery has already prefixed with WHERE,
        /// or null for an unfiltered count. The table's FROM clause must already be cached.
        /// </summary>
        private StringBuilder CreateCountQuery(TableView source, string whereClause)
        {
            string template = QueriesAndMethods.ResourceManager.GetString(GetEntityCountTemplateName().ToString());
            Dictionary<string, string> placeholders = new Dictionary<string,string>(2);
            placeholders[PLACEHOLDER_WHERECLAUSEPLUSLIST] = whereClause;
            placeholders[PLACEHOLDER_TABLENAME] = new string((char[])source.PartialProcessingInfo[KEY_STATEMENTFROMCLAUSE]);
            return OutputStatement.ReplaceTemplatePlaceholders(template, placeholders);
        }


		/// <summary>
		/// Builds SELECT &lt;projection&gt; FROM &lt;source&gt; from the text cached in
		/// PartialProcessingInfo, so GetBasicSignatureStatement must have run for the table first.
		/// A missing key makes the dictionary lookup throw, and a stored null or empty array raises
		/// the explicit exceptions below. The out flag tells whether the operation type is in
		/// OperationsThatRequireRefCursor. When it is, both this query and any cached binary-column
		/// statements are reformatted for the cursor parameter.
		/// </summary>
		private StringBuilder CreateBasicSelectQueryChars(TableView source, DataCentricOperationTypes queryType, out bool useCursor)
		{
			char[] columnProj = (char[])source.PartialProcessingInfo[KEY_COLUMNPROJECTION];
			char[] fromClause = (char[])source.PartialProcessingInfo[KEY_STATEMENTFROMCLAUSE];
			if ((columnProj == null) || (columnProj.Length == 0)) { throw new Exception("The Column projection has not been defined"); }
			if ((fromClause == null) || (fromClause.Length == 0)) { throw new Exception("The 'Statement From Clause' has not been defined"); }
			// Pre-sizes the builder to the text appended next: each +1 is the space after a
			// keyword or after the projection, plus the newline. E.g. a 6-char SELECT keyword, a
			// 20-char projection, a 2-char newline, a 4-char FROM keyword and a 10-char source
			// give 7+21+2+5+10 = 45.
			int blen = (TEXT_SELECT.Length + 1) + (columnProj.Length + 1) + Environment.NewLine.Length + (TEXT_FROM.Length + 1) + fromClause.Length;
			StringBuilder Query = new StringBuilder(blen);
			Query.Append(TEXT_SELECT ).Append(' ').Append(columnProj).Append(' ').AppendLine().Append(TEXT_FROM).Append(' ').Append(fromClause);
			useCursor = OperationsThatRequireRefCursor.Contains(queryType);
			if (useCursor)
			{
				string cursorParamName = ProcessParameter(DatabaseRefCursor.GetDefaultCursorParameterName(this.ParameterPrefix));
				Query = DatabaseRefCursor.FormatSelectStatementForCursor(Query, cursorParamName);
				List<KeyValuePair<DataColumn, string>> binaryColumns = null;
				// Binary-column statements are cached only when
				// AddBinaryColumnProjectionStatements found binary projections, hence the
				// ContainsKey guard.
				if (source.PartialProcessingInfo.ContainsKey(KEY_BINARYCOLUMNS)) { binaryColumns = (List<KeyValuePair<DataColumn, string>>)source.PartialProcessingInfo[KEY_BINARYCOLUMNS]; }

				if (binaryColumns != null) 
				{ 
					// The cached list is replaced rather than edited. The copies' text is
					// cursor-formatted under the same parameter name as the main query, so
					// SingleBinaryColumnSelectStatements later reads the cursor form.
					List<KeyValuePair<DataColumn, string>> updatedList = new List<KeyValuePair<DataColumn, string>>(binaryColumns.Count);
					StringBuilder cbuilder;
					foreach (KeyValuePair<DataColumn,string> kvp in binaryColumns) 
					{
						cbuilder = DatabaseRefCursor.FormatSelectStatementForCursor(new StringBuilder(kvp.Value), cursorParamName);
						updatedList.Add(new KeyValuePair<DataColumn, string>(kvp.Key, cbuilder.ToString()));
					}
					source.PartialProcessingInfo[KEY_BINARYCOLUMNS] = updatedList;
				}
			}
			return Query;
		}

		/// <summary>
		/// Maps a search algorithm to the operator joining its per-column conditions: Union gives "
		/// OR ", while Intersection and any other value give " AND ".
		/// </summary>
		private string GetCombinationText(SearchAlgorithms searchAlgorithms)
		{
			string text = " AND ";
			switch (searchAlgorithms)
			{
				case SearchAlgorithms.Union:
					text = " OR ";
					break;
				case SearchAlgorithms.Intersection:
				default:
					break;
			}
			return text;
		}

		/// <summary>
		/// A column takes part in a search when the search lists no filters (null or empty) or when
		/// one filter equals the column name ignoring case; e.g. filters ["city"] include only a
		/// column named City.
		/// </summary>
		private bool IsIncludedForSearch(DataColumn c, List<string> searchFilters)
		{
			bool include = false;
			if ((searchFilters == null) || (searchFilters.Count == 0)) { include = true; }
			else
			{
				foreach (string sf in searchFilters)
				{
					if(c.Name.Equals(sf, StringComparison.OrdinalIgnoreCase))
					{
						include = true;
						break;
					}
				}
			}
			return include;
		}


		/// <summary>
		/// Reports whether the proposed filter columns match an existing filter set, so the same
		/// lookup is not generated twice. When a specific name is given, the check is skipped and
		/// false is returned, which lets a named query repeat an existing filter set.
		/// </summary>
		private bool DoesFilterSetExist(List<List<DataColumn>> existingFilterSets, List<DataColumn> proposedFilterSet, string specificName)
		{
			bool exist = false;
			if (string.IsNullOrEmpty(specificName))
			{
				// we only worry about this for processing requests that dont specificy a definite query name for the service layer.
				// if a specific name has been specified then we allow for it even if it matches an existing query
				foreach (List<DataColumn> filterSet in existingFilterSets)
				{
					exist = IsSetEqual(filterSet, proposedFilterSet);
					if (exist) { break; }
				}

			}
			return exist;
		}

		/// <summary>
		/// Order-insensitive comparison: the counts must be equal, then each item of setA must find
		/// an Equals match somewhere in setB. E.g. [a,b] against [b,a] gives matchCount 2 and is
		/// equal, while [a,c] against [a,b] gives 1 and is not. Matched items are not consumed, so
		/// duplicates in setA can match the same item of setB.
		/// </summary>
		private static bool IsSetEqual<T>(IList<T> setA, IList<T> setB)
		{
			if (setA.Count != setB.Count) { return false; }
			int matchCount = 0;
			foreach (T itemA in setA)
			{
				foreach (T itemB in setB)
				{
					if (itemA.Equals(itemB))
					{
						matchCount++;
						break;
					}
				}
			}
			return matchCount == setA.Count;
		}

		/// <summary>
		/// Runs ProcessCustomStatements for each CustomQuery request of the table and returns the
		/// collected statements, or null when the table has no processing requests. X counts every
		/// request, not only custom ones, so a name suffix is the request's position in the whole
		/// list. E.g. requests [ManyToManyResolution, CustomQuery] give the custom query the suffix
		/// 1.
		/// </summary>
		private List<TableStatement> DeriveCustomSelectStatments(StringBuilder statementBuilder, List<TableView> tableHierarchy, 
                                    TableView metaTable, List<List<DataColumn>> existingfilterColumns, 
                                    List<DBParameter> pagingParameters, ActivityMessages<string> tableMessages,
                                    byte namePartCount, DBStatementGenerator.CrudConstraint crudConstraint)
		{
			List<TableStatement> tableStatements = null;
			if ((metaTable.ProcessingRequests != null) && (metaTable.ProcessingRequests.Count > 0))
			{
				tableStatements = new List<TableStatement>(metaTable.ProcessingRequests.Count + 1);

				int X = 0;
				foreach (ProcessingRequest pr in metaTable.ProcessingRequests)
				{

					if (pr.Type == ProcessingRequest.Types.CustomQuery) 
					{
						ProcessCustomStatements(statementBuilder, metaTable, tableStatements, X, pr, existingfilterColumns, pagingParameters, namePartCount, crudConstraint);
						// Cleared after each request so the next one starts with an empty shared
						// builder.
						statementBuilder.Length = 0;
					}

					X += 1;
				}
			}
			return tableStatements;
		}

		/// <summary>
		/// Collects many-to-many resolution queries for each ManyToManyResolution request of the
		/// table, returning null when the table has no processing requests; other request types are
		/// ignored here.
		/// </summary>
		private List<TableStatement> DeriveResolvedQueryStatments(TableView metaTable, string entityName, 
                                    ActivityMessages<string> tableMessages, DBStatementGenerator.CrudConstraint crudConstraint)
		{
			List<TableStatement> tableStatements = null;
			if ((metaTable.ProcessingRequests != null) && (metaTable.ProcessingRequests.Count > 0))
			{
				tableStatements = new List<TableStatement>(metaTable.ProcessingRequests.Count + 1);
				int X = 0;
				foreach (ProcessingRequest pr in metaTable.ProcessingRequests)
				{
					switch (pr.Type)
					{
						case ProcessingRequest.Types.ManyToManyResolution:
							ProcessManyToManyResolution(metaTable, tableStatements, tableMessages, crudConstraint);
							break;
					} // End of switch that examines the type of the processing request
					X += 1;
				}
			}
			return tableStatements;
		}

        /// <summary>
        /// Treats the table as a join table between exactly two parents and builds one query per
        /// direction. For X = 0 the first parent relationship supplies the table whose rows are
        /// returned and the second supplies the inputs; for X = 1 the roles swap. A direction is
        /// skipped when either end is not found in the model. Any relationship count other than
        /// two, including a null list, only adds a warning.
        /// </summary>
        private void ProcessManyToManyResolution(TableView JoinTable, 
                                        List<TableStatement> customTableStatments, 
                                        ActivityMessages<string> tableMessages,
                                        DBStatementGenerator.CrudConstraint crudConstraint)
        {
            List<TableStatement> resolvedQueries = new List<TableStatement>(2);
            if (JoinTable != null)
            {
                List<DBRelationship> jointTableRelations = JoinTable.ParentRelationships;
                if ((jointTableRelations != null) && (jointTableRelations.Count == 2))
                {
                    for (int X = 0; X < jointTableRelations.Count; X++)
                    {
                        DBRelationship relation = jointTableRelations[X];
                        // Picks the opposite relationship: index 1 when X is 0, index 0 when X is
                        // 1.
                        DBRelationship foreignRelation = jointTableRelations[(X == 0) ? 1 : 0];
                        TableView dataSourceTable = this.EntityModel.FindTable(relation.TableName, relation.TableSchema);                                                                                // Gets the table that drives the query
                        TableView middleTable = JoinTable;                                                                                                                          // Gets the join table
                        TableView InputTable = this.EntityModel.FindTable(foreignRelation.TableName, foreignRelation.TableSchema);

                        if ((dataSourceTable != null) && (InputTable != null))
                        {   // Check if both ends of the relationship section are not null - It is possible to have non-null entity names that
                            // represent entity tables that have been removed due to the security settings in the configuration.
                            List<DBParameter> queryInputs;
                            bool useCursor;
                            StringBuilder Query = GetResolvedManyToManyQuery(dataSourceTable, middleTable, InputTable, relation, foreignRelation, crudConstraint, out queryInputs, out useCursor);
                            // The direction index ends the name, so the two directions get the
                            // resolved-query postfix followed by 0 or by 1 on their respective
                            // source tables.
                            StringBuilder queryName = GetObjectName(dataSourceTable, ConstantsProvider["TEXT_POSTFIX_RESOLVED_QUERY"] + X.ToString());
                            TableStatement ts = new TableStatement(
                                    Query, queryName, JoinTable, DataCentricOperationTypes.ResolvedQuery, relation, queryInputs, queryName, VirtualLocation, CommandExecutionTypes.ExecuteReader, null);
                            ts.UseCursor = useCursor;
                            AddAdditionalParameters(ts);
                            // Records the source, join and input tables that the resolution spans
                            // alongside the statement.
                            ts.RelationshipResolutionInfo = new TertiaryEntityRelationshipResolutionInfo(dataSourceTable, middleTable, InputTable);
                            resolvedQueries.Add(ts);
                        }  // End of check if both sides of the join exist
                    }
                    // Added only after both directions have been attempted; when neither direction
                    // found both ends, an empty list is added.
                    customTableStatments.AddRange(resolvedQueries);
                }
                else
                {
                    tableMessages.AddWarning("Resolve Many to Many functionality will not be generated.", "The join table is related to more than two tables");
                }
            }
        }



		/// <summary>
		/// Adds the rowset output cursor parameter only to a statement flagged to use a cursor, so
		/// each builder sets UseCursor before calling this.
		/// </summary>
		protected override void AddAdditionalParameters(TableStatement ts)
		{
			if (ts.UseCursor)
			{
				DatabaseRefCursor.AddRowsetOutCursorParameter(null, ts, this.ParameterPrefix);
			}
		}

        /// <summary>
        /// Responsible for the creation and storage of statements that make use of a SQL where clause based on the database table relationship constraints.
        /// </summary>
        /// <remarks>
        /// No paging statements are created if the parameter trailing sets are empty, this is indicative of of no columns being 
        /// available for ordering of results for paging. Without ordering, SQL queries will return unpredictable results especially
        /// when paging comes into play.
        /// </remarks>
        /// <param name="metaTable">The table that contains the relationship properties that will be used to
        /// generate data for additional select statements</param>
        /// <param name="tableStatments">A collection that stores select statments for a table. Each generated
        /// statement is appended to the passed parameter</param>
        /// <param name="x">Zero based index of the current statement to be appended</param>
        /// <param name="statementBuilder">A string builder object to be used for building the statement</param>
        private void ProcessCustomStatements(
						StringBuilder statementBuilder, TableView metaTable, List<TableStatement> customTableStatments, int x, ProcessingRequest processingRequest, 
						List<List<DataColumn>> existingfilterColumns, List<DBParameter> pagingParameters, byte namePartCount, DBStatementGenerator.CrudConstraint crudConstraint)
        {
            // Starts from the cached basic SELECT. DeriveStatementInputs appends the WHERE text,
            // and an ORDER BY follows only when a query descriptor supplies one. Nothing is
            // produced when the request yields no filter properties. Nothing is produced either
            // when its filter columns match a set already covered by a primary-key or relationship
            // lookup and no preferred method name was given.
            bool useCursor;
            StringBuilder Query = CreateBasicSelectQueryChars(metaTable, DataCentricOperationTypes.CustomQuery, out useCursor);
			List<char> combiners;
			List<DataColumn> filterColumns;
            List<FilterColumn> filterProperties = GetColumnsFromProcessingRequests(processingRequest, metaTable, out filterColumns, out combiners);
            bool validFilterProperties = filterProperties != null;
			// The preferred name comes from the request's original value; when present, it exempts
			// the request from duplicate filtering and replaces the ordering source name.
			string preferedSearchName = null;
			if ((validFilterProperties) && (processingRequest != null))
			{ preferedSearchName = AlleNor.DBMS.MetaData.SelectProcessingRequest.GetPreferredMethodName(processingRequest.OriginalValue); }

			if (validFilterProperties)
            {

				if ((filterColumns == null) || (!DoesFilterSetExist(existingfilterColumns, filterColumns, preferedSearchName)))
				{
					bool orderByExists = false;
					// Default ordering is the primary key descending. A query descriptor for this
					// request replaces both columns and direction, and it also makes the ORDER BY
					// appear in the unpaged query. An empty column list falls back to the first
					// sortable column.
					List<string> orderColumns = metaTable.PrimaryKey;
					string orderColumnsDirection = TEXT_DESC;
					string orderBySourceName = null;
					StringBuilder RawOrderby = new StringBuilder(50);
					QueryDescriptor queryDesc 
                        = AlleNor.Modelling.MetaData.QueryDescriptor.GetOrderingDescriptor(processingRequest.Name, metaTable.GetQueryDescriptors(), this.ActivityMessages, ref orderBySourceName);
					if (queryDesc != null)
					{
						orderColumns = queryDesc.OrderByClause.Columns.ConvertAll<string>(
										delegate(Attribute a) { return a.Name; });
						orderColumnsDirection = queryDesc.OrderByClause.Order.ToString();
						orderByExists = true;
					}

					if (!string.IsNullOrEmpty(preferedSearchName)) { orderBySourceName = preferedSearchName; }

					// At this point if for instance, the user has overridden the messages produced by the QueryDescriptor object
					// then the messages may no longer be valid since its possible they're suggesting to create a query with an 
					// order by clause, when in fact they " suppressed it". In such extreme cases just ignore the filtered columns
					// for ordering purposes.
					if (orderColumns.Count == 0) { orderColumns = GetFirstSortableColumn(metaTable, 1, namePartCount); }

					// Column names are parsed against the table name and wrapped in the DBMS
					// identifier quote characters; the same clause text feeds both the plain and
					// the paged query.
					string OrderByClause = GetOrderByClause(ObjectName.ParseColumnNames(orderColumns, metaTable.Name, 
															DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]), orderColumnsDirection).ToString();
					List<DBParameter> inputs = DeriveStatementInputs(metaTable, Query, filterProperties, combiners, namePartCount, crudConstraint);
					// Each input parameter has its data type adjusted through SetSearchDataType
					// with false before being attached to the statement.
					inputs.ForEach(delegate(DBParameter dbParam) { SetSearchDataType(dbParam, false); });
					if (orderByExists)
					{
						Query.AppendLine().AppendLine(OrderByClause);
					}
					
					// RawOrderby serves only as scratch space for the id and is emptied straight
					// after.
					string rootQueryId = DeriveRootQueryId(metaTable, orderBySourceName, processingRequest.Name, RawOrderby);
                    RawOrderby.Length = 0;

					// GetStatementDescription writes into the shared builder, which is cleared
					// once the description string has been taken.
					string description = GetStatementDescription(statementBuilder, combiners, filterProperties, metaTable);
					StringBuilder queryName = GetObjectName(metaTable, ConstantsProvider["TEXT_POSTFIX_CUSTOM_QUERY"] + x.ToString());
					TableStatement ts = new TableStatement(
										Query, queryName, metaTable, DataCentricOperationTypes.CustomQuery,
										inputs, queryName, VirtualLocation, CommandExecutionTypes.ExecuteReader, orderBySourceName);
					ts.UseCursor = useCursor;
					this.AddAdditionalParameters(ts);
					ts.Combiners = combiners;
					statementBuilder.Length = 0;
					ts.Description = description;
					ts.Id = processingRequest.Name;
					ts.RootQueryId = rootQueryId;
					customTableStatments.Add(ts);
					

					// The paged variant is produced whenever ordering columns exist, whether they
					// came from a descriptor, the primary key or the first sortable column, even
					// when the plain query has no ORDER BY.
					if (GeneratePaging)
						{
						// A separate WHERE fragment is built for the paging template because the
						// one already appended to Query is part of that statement's text.
						StringBuilder whereColsFrag = GetWhereClause(filterProperties, null, combiners, namePartCount, crudConstraint);
						if (orderColumns.Count > 0)
						{
							string columnList = new string((char[])metaTable.PartialProcessingInfo[KEY_COLUMNPROJECTION]);
							string tableName = new string((char[])metaTable.PartialProcessingInfo[KEY_STATEMENTFROMCLAUSE]);
							StringBuilder pagingSQL = DeriveRowNumberBasedPagingQuery(columnList, OrderByClause, tableName, whereColsFrag);
							// Paged inputs are the filter parameters followed by the shared paging
							// parameters; the count statement drops the row-number ones again
							// through ExcludeRowNumberParameters.
							List<DBParameter> combiParams = new List<DBParameter>(inputs);
							combiParams.AddRange(pagingParameters);

							// The shared builder assembles custom postfix + paged postfix + x for
							// the name and is emptied right after.
							queryName = GetObjectName(metaTable, statementBuilder.Append(ConstantsProvider["TEXT_POSTFIX_CUSTOM_QUERY"]).Append(ConstantsProvider["TEXT_POSTFIX_PAGED_QUERY"]).Append(x).ToString());
							statementBuilder.Length = 0;
							TableStatement pagingTS = new TableStatement(
									pagingSQL, queryName, metaTable, DataCentricOperationTypes.ResolvedTertiaryQueryPaged,
									combiParams, queryName, VirtualLocation, CommandExecutionTypes.ExecuteReader, orderBySourceName);
							pagingTS.UseCursor = OperationsThatRequireRefCursor.Contains(pagingTS.QueryType);
							AddAdditionalParameters(pagingTS);
							pagingTS.Combiners = combiners;
							pagingTS.Description = description;
							// The paging id is the request name with "_P" appended, while the
							// plain, paged and count statements share one RootQueryId.
							pagingTS.Id = CreateUniqueIdForPagingProcessingRequest(processingRequest);
							pagingTS.RootQueryId = rootQueryId;
							customTableStatments.Add(pagingTS);
							// A count statement is needed only when the DBMS cannot return the
							// page and the total in one call. By now whereColsFrag has been
							// prefixed with WHERE inside DeriveRowNumberBasedPagingQuery, so the
							// count template receives a complete clause.
							if (!this.DbmsSupportsMultipleStatementsPerCall)
							{
								StringBuilder pagingQueryName = CreateCountQueryName(queryName.ToString());
								TableStatement paginCountTS = new TableStatement(
										CreateCountQuery(metaTable, whereColsFrag.ToString()), pagingQueryName, metaTable,
										DataCentricOperationTypes.EntityCount,
										DataPaging.ExcludeRowNumberParameters(combiParams), pagingQueryName, VirtualLocation, 
										CommandExecutionTypes.ExecuteScalar, null, pagingTS.RootQueryId);
								paginCountTS.UseCursor = OperationsThatRequireRefCursor.Contains(paginCountTS.QueryType);
								AddAdditionalParameters(paginCountTS);
								customTableStatments.Add(paginCountTS);
							}
						}
					} // Is paging enabled for this generator
				} // Was the filter set not already covered by another query

            } // End of check whether any filter properties were discovered

        }

        /// <summary>
        /// E.g. a request named ByCustomer gets the paging id ByCustomer_P.
        /// </summary>
        private static string CreateUniqueIdForPagingProcessingRequest(ProcessingRequest processingRequest)
        {
            return processingRequest.Name + "_P";
        }


		/// <summary>
		/// Joins table name, a dot, the function name (or the request name when the function name
		/// is null or empty) and the schema, with nothing between the last two. Table Orders,
		/// schema dbo and name ByCustomer give Orders.ByCustomerdbo. The builder is appended to, so
		/// it must be empty on entry.
		/// </summary>
		private string DeriveRootQueryId(TableView metaTable, string functionName, string processingRequestName, StringBuilder textBuilder)
		{
			string rootQueryId = null;
			if (string.IsNullOrEmpty(functionName))
			{ rootQueryId = textBuilder.Append(metaTable.Name).Append('.').Append(processingRequestName).Append(metaTable.Schema).ToString(); }
			else
			{ rootQueryId = textBuilder.Append(metaTable.Name).Append('.').Append(functionName).Append(metaTable.Schema).ToString(); }
			return rootQueryId;
		}


        /// <summary>
        /// For each filter column it writes table.column, the equality text, the parameter alias
        /// and an input-parameter note, then the combiner's text when a combiner exists at the same
        /// index. With two filters and one combiner, only the first entry gets a combiner. The
        /// result is formatted with the resource text and XML-encoded, and the builder is left
        /// filled for the caller to clear.
        /// </summary>
        private string GetStatementDescription(StringBuilder statementBuilder, List<char> combiners, List<FilterColumn> filterColumns, TableView table)
        {
			for (int X = 0; X < filterColumns.Count; X++)
			{
				FilterColumn fc = filterColumns[X];
				statementBuilder.Append(table.Name).Append('.').Append(fc.DataSourceName).Append(fc.EqualityText).Append(fc.Alias).Append(" (input parameter) ");
				if ((combiners != null) && (combiners.Count > X)) { statementBuilder.Append(CombinationSymbols.GetText(combiners[X])).Append(' '); }
			}

            return new Strings(string.Format(Comments.TableStatement_Custom_Query_Description, table.Name, statementBuilder)).XmlEncode().ToString();
        }

        /// <summary>
        /// Returns the names of up to the requested number of sortable columns of the specified table
        /// </summary>
        /// <param name="metaTable">The table whose columns are to be inspected</param>
        /// <returns>A list of strings containing the names of the sortable columns found</returns>
        private List<string> GetFirstSortableColumn(TableView metaTable, int columnCount, byte namePartCount)
        {
            // Takes all of the table's columns as candidates.
            return GetFirstSortableColumn(metaTable, metaTable.Columns, columnCount, namePartCount);
        }

        /// <summary>
        /// Returns at most columnCount quoted names of columns flagged IsSortable, with
        /// namePartCount parts in each name. The list can be empty, which callers treat as no
        /// fallback ordering and no paging. A null column collection is rejected by
        /// ArgumentNullCheck.
        /// </summary>
        private List<string> GetFirstSortableColumn(TableView sourceTable, IEnumerable<DataColumn> columns, int columnCount, byte namePartCount)
        {
            InputValidator.ArgumentNullCheck(columns, "columns");

            List<string> columnNamesList = DataColumn.GetFullNames(
                columns, 
                namePartCount,
                delegate(DataColumn dc) { return (dc.IsSortable); }, 
                null,
                columnCount, DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]);

            return columnNamesList;
        }

        private List<DBParameter> DeriveWhereClauseAndInputParameters(
				TableView metaTable, StringBuilder Query, List<DataColumn> cols, byte namePartCount, 
				DBStatementGenerator.CrudConstraint crudConstraint, StringBuilder whereText)
        {
			// The CRUD constraint is re-initialised for this table and part count before
			// GetWhereClause reads it. The WHERE keyword with a leading space is appended only
			// when the clause has text, and the parameters come from the same columns.
			if (crudConstraint != null) { crudConstraint.Init(metaTable, namePartCount); }
			whereText = GetWhereClause(cols, null, namePartCount, crudConstraint);
            if (whereText.Length > 0)
            {
                Query.Append(' ').Append(TEXT_WHERE).Append(" ").Append(whereText);
            }
            List<DBParameter> inputs = DBParameter.GetDBParameter(cols, this.ParameterPrefix);
            return inputs;
        }

		private List<DBParameter> DeriveStatementInputs(TableView metaTable, StringBuilder Query, List<FilterColumn> cols,
						List<char> combiners, byte namePartCount, DBStatementGenerator.CrudConstraint crudConstraint)
		{
			// Builds the WHERE text from filter columns joined by the given combiners and appends
			// it only when non-empty. Parameters are derived from the same filter list, so their
			// order follows it.
			StringBuilder whereText = GetWhereClause(cols, null, combiners, namePartCount, crudConstraint);
			if (whereText.Length > 0)
			{
				Query.Append(TEXT_WHERE).Append(" ").Append(whereText);
			}

			List<DBParameter> inputs = DBParameter.GetDBParameter(cols, this.ParameterPrefix);
			return inputs;
		}




		private List<TableStatement> DeriveRelatedTableStatments(
            StringBuilder statementBuilder, TableView metaTable, 
            List<List<DataColumn>> existingFilterColumns, List<DBParameter> pagingParameters, 
            ActivityMessages<string> tableMessages, byte namePartCount, DBStatementGenerator.CrudConstraint crudConstraint)
        {
            // Builds one lookup per parent relationship that lists included columns, plus optional
            // paged and count variants. Each relationship's columns are registered in
            // existingFilterColumns before the completeness check, so custom queries on those
            // columns are suppressed later. X advances only for built queries, keeping suffixes
            // consecutive. Returns null for a null table or a missing relationship list.
            List<TableStatement> tableStatements = null;
            if ((metaTable != null) &&(metaTable.ParentRelationships != null))
            {
                tableStatements = new List<TableStatement>(metaTable.ParentRelationships.Count);
                int X = 0;
                bool queryCanBeBuilt = false;
                foreach (DBRelationship metaTableParentRelation in metaTable.ParentRelationships)
                {
                    if (metaTableParentRelation.IncludedColumns != null)
                    {
                        // Set again for each relationship, so a failure on one does not block the
                        // next.
                        queryCanBeBuilt = true;
                        bool useCursor;
                        StringBuilder Query = CreateBasicSelectQueryChars(metaTable, DataCentricOperationTypes.ForeignKeys, out useCursor);

                        // Get all the included columns used for performing the relational query
                        List<string> includedColumnNames = metaTableParentRelation.GetIncludedColumnNames();
                        List<DataColumn> whereColumns = metaTable.FindColumns(includedColumnNames);
						existingFilterColumns.Add(whereColumns);

                        // FindColumns returns only columns that exist, so a shorter result means
                        // some included column is absent; that query is dropped with a warning.
                        if (includedColumnNames.Count != whereColumns.Count)
                        { // did the project properties contain all of the necessary where conditions ?
                            queryCanBeBuilt = false;
                            tableMessages.AddWarning("Relationship statement could not be generated", "some columns couldn't be found in the table");
                        }

                        if (queryCanBeBuilt)
                        {
                            StringBuilder whereText = new StringBuilder();
                            List<DBParameter> inputs = DeriveWhereClauseAndInputParameters(metaTable, Query, whereColumns, namePartCount, crudConstraint, whereText);
                            StringBuilder relationQueryName = GetObjectName(metaTable, ConstantsProvider["TEXT_POSTFIX_FOREIGN_KEY_QUERY"] + X.ToString());
                            TableStatement ts = new TableStatement(
                                Query, relationQueryName, metaTable, DataCentricOperationTypes.ForeignKeys, 
                                metaTableParentRelation, inputs, relationQueryName, VirtualLocation, CommandExecutionTypes.ExecuteReader, null);
                            ts.UseCursor = OperationsThatRequireRefCursor.Contains(ts.QueryType);
                            this.AddAdditionalParameters(ts);
                            tableStatements.Add(ts);
                            if (this.GeneratePaging)
                            {
								// Initialised again before the paging WHERE text, following the
								// same sequence used for the plain lookup.
								if (crudConstraint != null) { crudConstraint.Init(metaTable, namePartCount); }
								StringBuilder pgWhere = GetWhereClause(whereColumns, null, namePartCount, crudConstraint);
								List<string> orderColumns = metaTable.PrimaryKey;
								string orderColumnsDirection = TEXT_DESC;
								QueryDescriptor queryDesc = metaTable.GetMatchingDescriptor(metaTableParentRelation);
								if (queryDesc != null)
								{
									orderColumns = queryDesc.OrderByClause.Columns.ConvertAll<string>(
													delegate(Attribute a) { return a.Name; });
									orderColumnsDirection = queryDesc.OrderByClause.Order.ToString();
								}

								if (orderColumns.Count == 0) { orderColumns = GetFirstSortableColumn(metaTable, 1, namePartCount); }

								if (orderColumns.Count > 0)
								{
									List<KeyValuePair<DataColumn, string>> binaryColumns;
									// Unlike the custom and search paths, the column list is
									// regenerated with GetColumnList and the source is the table's
									// query expression name, instead of the cached projection and
									// FROM clause; the binary-column output is not used.
									StringBuilder pagingSQL = DeriveRowNumberBasedPagingQuery(DBStatementGenerator.GetColumnList(
																DBStatementClassifications.Query, metaTable, out binaryColumns).ToString(),
																GetOrderByClause(ObjectName.ParseColumnNames(orderColumns, metaTable.Name,
																DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]), orderColumnsDirection).ToString(),
																metaTable.GetQueryExpressionName(DBStatementClassifications.Query).ToString(), pgWhere);
                                    List<DBParameter> combiParams = new List<DBParameter>(inputs);
                                    combiParams.AddRange(pagingParameters);
                                    relationQueryName = GetObjectName(metaTable, statementBuilder.Append(ConstantsProvider["TEXT_POSTFIX_FOREIGN_KEY_QUERY"]).Append(ConstantsProvider["TEXT_POSTFIX_PAGED_QUERY"]).Append(X).ToString());
                                    statementBuilder.Length = 0;
                                    TableStatement pagingTS = new TableStatement(
                                        pagingSQL, relationQueryName, metaTable, DataCentricOperationTypes.ForeignKeysPaged,
                                        metaTableParentRelation, combiParams, relationQueryName, VirtualLocation, CommandExecutionTypes.ExecuteReader, null);
                                    pagingTS.UseCursor = OperationsThatRequireRefCursor.Contains(pagingTS.QueryType);
                                    this.AddAdditionalParameters(pagingTS);
                                    tableStatements.Add(pagingTS);

                                    // As in the custom path, pgWhere already begins with WHERE
                                    // after the paging template call, and the count drops the
                                    // row-number parameters.
                                    if (!this.DbmsSupportsMultipleStatementsPerCall)
                                    {
                                        StringBuilder pagingQueryName = CreateCountQueryName(relationQueryName.ToString());
                                        TableStatement paginCountTS = new TableStatement(
                                            CreateCountQuery(metaTable, pgWhere.ToString()), pagingQueryName, metaTable, DataCentricOperationTypes.EntityCount,
                                            DataPaging.ExcludeRowNumberParameters(combiParams), pagingQueryName, VirtualLocation,
                                            CommandExecutionTypes.ExecuteScalar, null, pagingTS.RootQueryId);
                                        paginCountTS.UseCursor = OperationsThatRequireRefCursor.Contains(paginCountTS.QueryType);
                                        this.AddAdditionalParameters(paginCountTS);
                                        tableStatements.Add(paginCountTS);
                                    }
								}
                            } // Is paging enabled for this generator
                            X += 1;
                        } // We want to generate a query for this type
                    } // Was there any included columns?
                }
            } // Is this a valid parameter ?
            return tableStatements;
        }


        /// <summary>
        /// Returns the template needed for selecting a range of rows based on ROW_NUMBER function 
        /// support provided by database
        /// </summary>
        /// <param name="ColumnList">A comma delimited list of columns to be selected</param>
        /// <param name="orderby">A string that represents the order by text to be appended to the where query</param>
        /// <param name="TableName">The table name that sits in the FROM clause</param>
        /// <param name="whereColsFrag">Additioanl where clauses to be appended to the main template</param>
        /// <returns>An instance of a StringBuilder object containing the necessary paging text</returns>
        /// <example>
        /// For example when provided these inputs;
        /// ColumnList = SalesPersonID,SalesPersonName
        /// TableName = SalesPersonTBL
        /// OrderByList = SalesPersonID
        /// WhereClause = " WHERE Sales.SalesPersonTBL.SalesRegionID = @SalesRegionID"
        /// The following output will be generated;
        /// 
        /// WITH [Q_SalesPersonTBL_0] AS 
        /// (SELECT SalesPersonID, SalesPersonName FROM Sales.SalesPersonTBL) 
        /// SELECT *
        /// FROM (SELECT *, 
        /// ROW_NUMBER () OVER (ORDER BY SalesRegionID) as row_number
        /// FROM [Q_SalesPersonTBL_0]    WHERE Sales.SalesPersonTBL.SalesRegionID = @SalesRegionID ) as Results
        /// WHERE row_number BETWEEN @StartRowIndex AND (@StartRowIndex + @RowsPerPage) - 1
        /// </example>
        private StringBuilder DeriveRowNumberBasedPagingQuery(string ColumnList, string orderby, 
                                                                    string TableName, StringBuilder whereColsFrag)
        {
            // Fills the paging template: column list, source and ORDER BY text go into their
            // markers, and the order and order-by text markers are blanked. For a non-empty
            // fragment, Insert adds the WHERE keyword to the caller's builder in place, and the
            // count queries built later from that builder rely on this. A null or empty fragment
            // blanks the WHERE marker.
            StringBuilder pagingTemplate = GetPagingRoutineTemplate();

			pagingTemplate.Replace(PLACEHOLDER_COLUMNLIST, ColumnList);
            pagingTemplate.Replace(PLACEHOLDER_TABLENAME, TableName);
            pagingTemplate.Replace(PLACEHOLDER_ORDERBYLIST, orderby);
			pagingTemplate.Replace(PLACEHOLDER_ORDER, string.Empty);
			pagingTemplate.Replace(PLACEHOLDER_ORDERBY_TEXT, string.Empty);

			if ((whereColsFrag != null) && ((whereColsFrag.Length) > 0))
			{
				pagingTemplate.Replace(PLACEHOLDER_WHERECLAUSEPLUSLIST, whereColsFrag.Insert(0, " ").Insert(0, TEXT_WHERE).ToString());
			}
			else
			{
				pagingTemplate.Replace(PLACEHOLDER_WHERECLAUSEPLUSLIST, string.Empty);
			}
			
			return pagingTemplate;
        }

        private StringBuilder GetPagingRoutineTemplate()
        {   
            StringBuilder templateBuilder = new StringBuilder();

				// Linear output uses the ROW_NUMBER template resource directly. Any other option
				// looks up a template named after store type and option; for SQL Server without
				// External procedure storage, a semicolon terminator is appended to it.
				if (this.PagingOutputOption == PagingOutputOptions.Linear)
				{
					templateBuilder = new StringBuilder(QueriesAndMethods.ROW_NUMBER_PagingTemplate);
				}
				else
				{
					string templateName = GetTemplateNameForPagingRoutineQuery();
					templateBuilder = new StringBuilder(QueriesAndMethods.ResourceManager.GetString(templateName));
					if ((this.Config.DataStoreType == DataStoreTypes.DbmsSQLServer) && (this.Config.ProcedureStorageType != ProcedureStorageTypes.External))
					{
						templateBuilder.Append(";");                            // append the required semicolon end marker for SQL Server
					}
				}
            return templateBuilder;
        }

        /// <summary>
        /// The name is store type, paging option, PagingTemplate, with Quoted added only for SQL
        /// Server with External procedure storage; e.g. DbmsSQLServer with External storage gives
        /// DbmsSQLServer, the option's name, then PagingTemplateQuoted.
        /// </summary>
        private string GetTemplateNameForPagingRoutineQuery()
        {
            string quoted = string.Empty;
            if ((this.Config.DataStoreType == DataStoreTypes.DbmsSQLServer) && (this.Config.ProcedureStorageType == ProcedureStorageTypes.External))
            {
                quoted = "Quoted";
            }
            return string.Format("{0}{1}PagingTemplate{2}", this.Config.DataStoreType, this.PagingOutputOption, quoted);
        }

		/// <summary>
		/// Joins the source table to the join table and filters by parameters for the join table's
		/// side of the other relationship, using three-part names for both the constraint and the
		/// WHERE text. With the source table's cached constraint WHERE: both present gives cached
		/// AND parameters; only the cached one gives it alone; only parameters gives them alone;
		/// neither adds no WHERE.
		/// </summary>
		private StringBuilder GetResolvedManyToManyQuery(TableView dataSourceTable, TableView middleTable, TableView InputTable, 
			DBRelationship relation, DBRelationship foreignRelation, DBStatementGenerator.CrudConstraint crudConstraint,
			out List<DBParameter> QueryInputs, out bool useCursor)
		{
			StringBuilder Query = GetManyToManyJointQuery(dataSourceTable, middleTable, relation, out useCursor);
			List<string> relationColumnNameList = foreignRelation.GetIncludedColumnNames();
			// Inputs are the join table's columns named by the other relationship, so callers
			// supply the input table's key as held in the join table.
			QueryInputs = DBParameter.GetDBParameter(middleTable.FindColumns(relationColumnNameList), this.ParameterPrefix);

			if (crudConstraint != null) { crudConstraint.Init(middleTable, 3); }
			StringBuilder whereText = GetWhereClause(QueryInputs, (byte)3, crudConstraint);
			// Read from the source table's cache, which the first pass of GetStatements filled;
			// this is why resolution queries are built in the second pass.
			StringBuilder sourceWhereText = (StringBuilder)dataSourceTable.PartialProcessingInfo[KEY_CONSTRAINTWHERECLAUSE];
			bool whereExists = whereText.Length > 0;
			bool sourceWhereExists = ((sourceWhereText != null) && (sourceWhereText.Length > 0));
			if (whereExists && (sourceWhereExists != false))
			{
				// A copy of the builder stored for the source table is used, so the stored
				// constraint text stays as it was.
				whereText = new StringBuilder(sourceWhereText.ToString()).Append(' ').Append(" AND ").Append(' ').Append(whereText);
			}
			else if (sourceWhereExists)
			{
				whereText = sourceWhereText;
			}
		
			// The WHERE starts on a new line and is separated from its condition by a tab.
			if (whereText.Length > 0)
			{
				Query.AppendLine();
				Query.Append(TEXT_WHERE).Append(TEXT_TAB).Append(whereText);
			}
			return Query;
		}


		/// <summary>
		/// Produces SELECT ... FROM source, then the join of the middle table, ON and the column
		/// equations; useCursor comes from the ResolvedQuery operation type.
		/// </summary>
		private StringBuilder GetManyToManyJointQuery(TableView sourceTable, TableView middleTable, DBRelationship relation, out bool useCursor)
		{
            StringBuilder Query = new StringBuilder(200);
            Query.Append(CreateBasicSelectQueryChars(sourceTable, DataCentricOperationTypes.ResolvedQuery, out useCursor));                       // The initial statemnt
            DBStatementGenerator.WriteAdditionalTableJoin(DBStatementClassifications.Query, middleTable, Query);
            Query.Append(TEXT_ON).Append(' ');                                                                                                      // Append the ON keyword for the INNER JOIN condition to come up
			GetManyToManyJoiningEquation(relation, sourceTable, middleTable, Query);
			return Query;
		}


        /// <summary>
        /// Builds the SELECT for a table with an inheritance hierarchy: columns from each table in
        /// the hierarchy and a FROM that chains the tables through the relationships. Both lists
        /// must be non-empty and hold more tables than relationships, e.g. three tables with two
        /// relationships. The projection and FROM text are cached on the subject table, and
        /// binary-column statements use the same FROM.
        /// </summary>
        private void GetMultiSourceJoinedQuery(TableView subjectTable, List<TableView> tableHierarchy, 
                            List<DBRelationship> relationHierarchy, int hierarchyDepth, StringBuilder target)
        {
            InputValidator.ArgumentNullOrEmptyCheck(tableHierarchy, "tableHierarchy");
            InputValidator.ArgumentNullOrEmptyCheck(relationHierarchy, "relationHierarchy");
            if(tableHierarchy.Count <= relationHierarchy.Count)
            {
                throw new InvalidOperationException("The count of the relationships between the table must be less than the table count");
            }
            byte partCount;
            List<KeyValuePair<DataColumn, string>> binaryProjections;
            StringBuilder colNameList = GetMultiPartColumnNameList(DBStatementClassifications.Query, 
                tableHierarchy, null, 
                out partCount, out binaryProjections);

			target.Append(TEXT_SELECT).Append(' ').Append(colNameList).AppendLine().Append(TEXT_FROM).Append(' ');
			StringBuilder sources = new StringBuilder();
			// Sources go into their own builder because the same text is reused for the
			// binary-column statements and the cache.
			WriteStatementSource(DBStatementClassifications.Query, null, tableHierarchy, relationHierarchy, hierarchyDepth, sources);
			target.Append(sources);

			AddBinaryColumnProjectionStatements(subjectTable, binaryProjections, sources.ToString());
			subjectTable.PartialProcessingInfo[KEY_COLUMNPROJECTION] = colNameList.ToString().ToCharArray();
			subjectTable.PartialProcessingInfo[KEY_STATEMENTFROMCLAUSE] = sources.ToString().ToCharArray();
		}


        /// <summary>
        /// Writes the FROM source for a single table at the given hierarchy depth into a new
        /// buffer.
        /// </summary>
        private StringBuilder GetTableStatementSource(TableView singleTable, int hierarchyDepth)
        {
            StringBuilder buffer = new StringBuilder(50);
            WriteStatementSource(DBStatementClassifications.Query, singleTable, hierarchyDepth, buffer);
            return buffer;
        }





		/// <summary>
		/// Writes the ON condition, one equation per included column pair joined by AND: the
		/// related table's column equals the join table's column. E.g. pairs (A related to X, B
		/// related to Y) give Rel.X = Middle.A AND Rel.Y = Middle.B in quoted form. A null relation
		/// or one without pairs leaves the buffer unchanged, and a null buffer is replaced.
		/// </summary>
		private StringBuilder GetManyToManyJoiningEquation(DBRelationship relation, TableView sourceTable, TableView middleTable, StringBuilder buffer)
		{
			if (buffer == null) { buffer = new StringBuilder(100); }
			if ((relation != null) && (relation.IncludedColumns.Count > 0))
			{
				// Formulate the joining equation
				List<ColumnPair> joiningColumns = relation.IncludedColumns;
				buffer.Append(relation.GetQuotedTableNameAndSchema()).Append('.').Append(joiningColumns[0].GetQuotedRelatedColumnName());
				buffer.Append(" = ").Append(middleTable.GetQueryExpressionName(DBStatementClassifications.Query)).Append('.').Append(joiningColumns[0].GetQuotedColumnName());
				for (int X = 1; X < joiningColumns.Count; X++)
				{
					buffer.Append(" AND ").Append(relation.GetQuotedTableNameAndSchema()).Append('.').Append(joiningColumns[X].GetQuotedRelatedColumnName());
					buffer.Append(" = ").Append(middleTable.GetQueryExpressionName(DBStatementClassifications.Query)).Append('.').Append(joiningColumns[X].GetQuotedColumnName());
				}
			} // Did we get a valid relation and did the relation have valid number of included columns ?
			return buffer;
		}

		/// <summary>
		/// Builds SELECT columns FROM expression for a table without an inheritance hierarchy and
		/// caches the projection and FROM text. Binary columns returned by GetColumnList get their
		/// own single-column SELECTs over the same source.
		/// </summary>
		private static void GetSingleTableBasicSelectStatement(TableView t, StringBuilder target)
		{
			List<KeyValuePair<DataColumn, string>> binaryColumns;
			StringBuilder columnList = DBStatementGenerator.GetColumnList(DBStatementClassifications.Query, t, out binaryColumns);
			StringBuilder queryExpression = t.GetQueryExpressionName(DBStatementClassifications.Query);
            
			// Build SELECT COL1, COL2, COL3 ... FROM Table1; // A variation of 'Select * From Table1';
			target.Append(TEXT_SELECT).Append(" ").Append(columnList).AppendLine()
				.Append(TEXT_FROM).Append(" ").Append(queryExpression);

			AddBinaryColumnProjectionStatements(t, binaryColumns, queryExpression.ToString());
			t.PartialProcessingInfo[KEY_COLUMNPROJECTION] = columnList.ToString().ToCharArray();
			t.PartialProcessingInfo[KEY_STATEMENTFROMCLAUSE] = queryExpression.ToString().ToCharArray();
		}

        /// <summary>
        /// For each binary projection it builds SELECT &lt;projection&gt; FROM &lt;source&gt; and
        /// stores the list under the binary-columns key. When there are none, the key stays unset,
        /// which is how later code tells that no binary statements exist.
        /// </summary>
        private static void AddBinaryColumnProjectionStatements(TableView subjectTable, 
                            List<KeyValuePair<DataColumn, string>> binaryProjections, string fromClause)
        {
            if ((binaryProjections != null) && (binaryProjections.Count > 0))
            {
                List<KeyValuePair<DataColumn, string>> tmp = new List<KeyValuePair<DataColumn, string>>(binaryProjections.Count); 
                binaryProjections.ForEach(delegate(KeyValuePair<DataColumn, string> p) 
                { 
					string text = string.Format("{0} {1} {2} {3}", TEXT_SELECT, p.Value, TEXT_FROM, fromClause);
                    tmp.Add(new KeyValuePair<DataColumn, string>(p.Key, text));
                });
                subjectTable.PartialProcessingInfo[KEY_BINARYCOLUMNS] = tmp;
            }
        }


        #endregion

        #region ThreadUnSafe Methods (not intened for thread contentio nuse)

        /// <summary>
        /// Overloaded method to initialize members of this class for processing.
        /// </summary>
        /// <param name="entityModelXML">The input file containing entity object definition
        /// metadata</param>
        /// <param name="entityModel">Imported entity object data </param>
        /// <param name="config">Entity object model configuration data that influences the method and
        /// style of code generation to be produced</param>
        internal new void Initialize(string entityModelXML, EntityModel entityModel, Configuration config)
        {
            // Forwards to the base initialisation; the new modifier hides the base method for
            // callers holding this type.
            base.Initialize(entityModelXML, entityModel, config);
        }

		/// <summary>
		/// For each table or view that is not a user-defined type, the first pass resets its cache
		/// and builds the basic SELECT. It then emits primary-key and binary-column lookups,
		/// fetch-all, searches, paged fetch-all, relationship lookups and custom queries, in that
		/// order. Primary-key and relationship filter sets are gathered before custom queries so
		/// duplicates can be skipped. The second pass adds resolution queries.
		/// </summary>
		public override List<TableStatement> GetStatements()
        {
            StringBuilder statementBuilder = new StringBuilder(100);
			// Capacity assumes about six statements per entity; the list grows when more are
			// produced.
			List<TableStatement> tableStatements = new List<TableStatement>(EntityModel.Entities.Count * 6);
            List<TableView> metaTables = GetMetaDataTables();
            foreach (TableView metaTable in metaTables)
            {
                if (metaTable.Type != TableViewTypes.UserDefinedType)
                {
                    // A fresh cache per run keeps values from an earlier call out of this one.
                    metaTable.PartialProcessingInfo = new Dictionary<string, object>(5);
                    ActivityMessages<string> tableMessages = new ActivityMessages<string>(metaTable.Name); metaTable.PartialProcessingInfo[KEY_ACTIVITYMESSAGES] = tableMessages;

                    // Build the partial multisource fetch inclusive of inheritance
                    TableInheritanceHierarchy inheritHierarchy = metaTable.InheritanceHierarchy;
                    List<TableView> orderedTables = this.GetTableInheritanceHierarchy(inheritHierarchy);
                    List<DBRelationship> orderedRelations = null;
                    if (inheritHierarchy != null) { orderedRelations = inheritHierarchy.RelationHierarchy; }
                    if (orderedTables != null) 
                    {
                        // User-defined types are removed from the hierarchy; if only one table
                        // remains, the hierarchy is dropped and the table is treated as a single
                        // source.
                        orderedTables.RemoveAll(delegate(TableView tv) { return tv.Type == TableViewTypes.UserDefinedType; });   // remove all types
                        if (orderedTables.Count == 1) 
                        { orderedTables = null; } 
                    }

                    DBStatementGenerator.CrudConstraint crudConstraint = 
                        DBStatementGenerator.CrudConstraint.GetCrudConstraint(this.ParameterPrefix, 
                        DBStatementClassifications.Query, metaTable.ProcessingRequests, this.ActivityMessages);

                    byte namePartCount;
                    List<KeyValuePair<DataColumn, string>> binaryColumns;
                    // Called for its namePartCount output only; the returned text is discarded.
                    // That part count then drives the CRUD constraint and the WHERE clauses for
                    // the table.
                    GetMultiPartColumnNameList(AlleNor.DBMS.DBStatementClassifications.Query, orderedTables, metaTable, out namePartCount, out binaryColumns).ToString();
					if (crudConstraint != null) { crudConstraint.Init(metaTable, namePartCount); }
                    metaTable.PartialProcessingInfo[KEY_CRUDCONSTRAINT] = crudConstraint;
					// Collects the filter column sets of generated lookups so that custom queries
					// with identical filters can be skipped.
					List<List<DataColumn>> existingfilterColumns = new List<List<DataColumn>>(7); // inheritance, 6 to be exact fetch all, primary keys, search, forign keys, paging (fetch all and search)

                    // The multi-source builder is used only when a hierarchy of more than one
                    // table remains; either way, the projection and FROM clause are cached before
                    // any other query is built.
                    if (orderedTables != null)
                    {
						GetBasicSignatureStatement(metaTable, 0, this.GetMultiSourceJoinedQuery, GetSingleTableBasicSelectStatement);
                    } 
                    else 
                    {
						GetBasicSignatureStatement(metaTable, 0, null, GetSingleTableBasicSelectStatement);
                    }

					// Calculate and store the constraint where clause involved in data retrieval, specifically in this case for lookup and indexing
					StringBuilder buffer = GetWhereClause(null, null, namePartCount, crudConstraint);
					// The builder itself is cached; GetResolvedManyToManyQuery reads it when this
					// table is the source of a resolution query.
					metaTable.PartialProcessingInfo[KEY_CONSTRAINTWHERECLAUSE] = buffer;

					// Keep track of the columns involved in the primary key and the where clause text
					List<string> records = metaTable.PrimaryKey;
					// Without primary-key columns no lookup or binary-column statements are made,
					// only a warning.
					if (records.Count > 0)
					{
                        bool useCursor;
                        StringBuilder Query = CreateBasicSelectQueryChars(metaTable, DataCentricOperationTypes.PrimaryKeys, out useCursor);
						List<DataColumn> whereColumns = metaTable.FindColumns(records);
						existingfilterColumns.Add(whereColumns);
						StringBuilder whereText = GetWhereClause(whereColumns, null, namePartCount, crudConstraint);
                        if (whereText.Length > 0)
                        {
                            Query.AppendLine().Append(TEXT_WHERE).Append(" ").Append(whereText);
                        }

						StringBuilder queryName = GetObjectName(metaTable, ConstantsProvider["TEXT_POSTFIX_PRIMARY_KEY_QUERY"]);
						TableStatement ts = new TableStatement(
							Query, queryName, metaTable, DataCentricOperationTypes.PrimaryKeys,
							DBParameter.GetDBParameter(whereColumns, this.ParameterPrefix), queryName, VirtualLocation,
							CommandExecutionTypes.ExecuteReader, null);
                        ts.UseCursor = useCursor;
						this.AddAdditionalParameters(ts);
						tableStatements.Add(ts);

                        // The CreateBasicSelectQueryChars call above has already cursor-formatted
                        // the cached binary statements when the lookup uses a cursor, so they are
                        // read only after it.
                        if (metaTable.PartialProcessingInfo.ContainsKey(KEY_BINARYCOLUMNS))
                        {
                            SingleBinaryColumnSelectStatements(
                            metaTable.PartialProcessingInfo[KEY_BINARYCOLUMNS] as List<KeyValuePair<DataColumn, string>>, 
                            tableStatements, metaTable, useCursor, 
                            whereColumns, whereText);
                        }
					}
					else
					{
						tableMessages.AddWarning("Primary key based queries will not be generated", "No primary keys found");
					}

					// Build SELECT ALL FROM with a single command text
                    StringBuilder queryName0 = GetObjectName(metaTable, null);

                    // The fetch-all query has no name postfix and an empty parameter list.
                    bool useCurs;
		            TableStatement ts0 = new TableStatement(
						            CreateBasicSelectQueryChars(metaTable, DataCentricOperationTypes.GetAll, out useCurs), queryName0, 
                                    metaTable, DataCentricOperationTypes.GetAll, new List<DBParameter>(), queryName0,
						            VirtualLocation, CommandExecutionTypes.ExecuteReader, null);
					ts0.UseCursor = useCurs;
					this.AddAdditionalParameters(ts0);
					tableStatements.Add(ts0);

					#region Search Support

					// Paging parameters are fetched once and shared by the table's paged search,
					// fetch-all, relationship and custom queries.
					List<DBParameter> pagingBaseParameters = GetDirectPagingDbParameters();
					if ((metaTable.SearchDefinitions != null) && (metaTable.SearchDefinitions.Count > 0))
					{
						int colCount = metaTable.Columns.Count;
                        bool searchUseCursor;
                        // The unfiltered SELECT is built once and copied for each search
                        // definition.
                        StringBuilder baseQueryWithWhereClause
                            = CreateBasicSelectQueryChars(metaTable, 
                                    DataCentricOperationTypes.CustomSearchQuery, out searchUseCursor);
						foreach (SearchInfo search in metaTable.SearchDefinitions)
						{
							StringBuilder Query = new StringBuilder(baseQueryWithWhereClause.ToString());
							List<DBParameter> queryInputs = new List<DBParameter>(metaTable.Columns.Count * 2);

							StringBuilder whereClause = new StringBuilder(100);
							List<DBParameter> queryParams = new List<DBParameter>(2);
							// Each column that passes the filter test and yields a non-empty
							// clause contributes that clause and its parameters. Clauses after the
							// first are preceded by the operator from GetCombinationText on its
							// own line; e.g. columns Name and City with Union give the Name clause
							// OR the City clause.
							for (int columnIndex = 0; columnIndex < colCount; columnIndex++)
							{
								DataColumn dc = metaTable.Columns[columnIndex];
								if (IsIncludedForSearch(dc, search.SearchFilters))
								{
									// queryParams is passed by reference and holds this column's
									// parameters after the call; they are added to the inputs only
									// when the clause is used.
									StringBuilder sp = GetSearchClause(dc, ref queryParams);
									if ((sp != null) && (sp.Length > 0))
									{
										queryInputs.AddRange(queryParams);
										if (whereClause.Length > 0)
										{ whereClause.AppendLine().Append(' ').Append("   ").AppendLine(GetCombinationText(search.SearchAlgorithm)).Append("   "); }

										whereClause.Append(sp);
									}
								}
							}

							// Conditions are wrapped in parentheses after WHERE; a search with no
							// matching columns keeps the plain SELECT.
							if (whereClause.Length > 0) 
							{
								Query.AppendLine(TEXT_WHERE);
								Query.Append("   ").AppendLine("(");
								Query.AppendLine(whereClause.ToString());
								Query.Append("   ").Append(")"); 
							}

							#region ORDER BY Clause Picking

							// In the search path an ORDER BY is always appended. Its default is
							// the primary key descending; a descriptor matching the search id
							// overrides that, and an empty list falls back to the first sortable
							// column.
							List<string> orderColumns = metaTable.PrimaryKey;
							string orderColumnsDirection = TEXT_DESC;

							bool orderByExists = true;                  // assume that there will always be an OrderBy clause generated for code that encapsulates paging case.
							List<string> searchPerspectiveOrder = null; // Holds the columns previously computed for reuse where caller has not specified an override

							// Check whether the (search method) has a query descriptor that will influence the ordering choice
							string orderColumnsSource = null;
							QueryDescriptor matchingDescriptor = AlleNor.Modelling.MetaData.QueryDescriptor.GetOrderingDescriptor(search.Id, metaTable.GetQueryDescriptors(),
																	this.ActivityMessages, ref orderColumnsSource);
							if (matchingDescriptor != null)
							{
								orderColumns = matchingDescriptor.OrderByClause.Columns.ConvertAll<string>(
												delegate(Attribute a) { return a.Name; });
								orderColumnsDirection = matchingDescriptor.OrderByClause.Order.ToString();
								orderByExists = true;
							}

							if (orderColumns.Count == 0) 
							{
								if (searchPerspectiveOrder == null)
								{ searchPerspectiveOrder = GetFirstSortableColumn(metaTable, 1, namePartCount); }
								orderColumns = searchPerspectiveOrder;
							}

							string OrderByClause = GetOrderByClause(ObjectName.ParseColumnNames(orderColumns, metaTable.Name,
												DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]), orderColumnsDirection).ToString();
							if (orderByExists) 
							{
								Query.AppendLine();
								Query.AppendLine(OrderByClause);
							}
							#endregion

							StringBuilder queryName = GetObjectName(metaTable, ConstantsProvider["TEXT_POSTFIX_SEARCH_QUERY"]);

							TableStatement tsp = new TableStatement(Query, queryName, metaTable, 
									DataCentricOperationTypes.CustomSearchQuery, queryInputs, queryName, VirtualLocation, CommandExecutionTypes.ExecuteReader, search.Name);
							tsp.UseCursor = OperationsThatRequireRefCursor.Contains(tsp.QueryType);
							this.AddAdditionalParameters(tsp);
							tableStatements.Add(tsp);

							if (this.GeneratePaging)
							{
								if (orderColumns.Count > 0)
								{
									List<DBParameter> combiParams = new List<DBParameter>(queryInputs);
									combiParams.AddRange(pagingBaseParameters);
									string columnList = new string((char[])metaTable.PartialProcessingInfo[KEY_COLUMNPROJECTION]);
									string tableName = new string((char[])metaTable.PartialProcessingInfo[KEY_STATEMENTFROMCLAUSE]);
									// The bare condition text, without the parentheses used above,
									// goes to the paging template, which prefixes it with WHERE in
									// place; the count query below then uses that prefixed text.
									StringBuilder pagingSQL = DeriveRowNumberBasedPagingQuery(
																	columnList, OrderByClause,
																	tableName, whereClause); 
									StringBuilder queryName2 = GetObjectName(metaTable, ConstantsProvider["TEXT_POSTFIX_SEARCH_QUERY"] + ConstantsProvider["TEXT_POSTFIX_PAGED_QUERY"]);
									tsp = new TableStatement(
										pagingSQL, queryName2, metaTable, DataCentricOperationTypes.CustomSearchQueryPaged,
										combiParams, queryName2, VirtualLocation, CommandExecutionTypes.ExecuteReader, search.Name);
									tsp.UseCursor = OperationsThatRequireRefCursor.Contains(tsp.QueryType);
									this.AddAdditionalParameters(tsp);
									tableStatements.Add(tsp);

									if (!this.DbmsSupportsMultipleStatementsPerCall)
									{
										StringBuilder pagingQueryName = CreateCountQueryName(queryName2.ToString());
										// The count query uses the search where clause, so it
										// counts only the rows that match the search.
										TableStatement paginCountTS = new TableStatement(
												CreateCountQuery(metaTable, whereClause.ToString()), pagingQueryName, metaTable,
												DataCentricOperationTypes.EntityCount, DataPaging.ExcludeRowNumberParameters(combiParams),
												pagingQueryName, VirtualLocation, CommandExecutionTypes.ExecuteScalar, null, tsp.RootQueryId);
										paginCountTS.UseCursor = OperationsThatRequireRefCursor.Contains(paginCountTS.QueryType);
										this.AddAdditionalParameters(paginCountTS);
										tableStatements.Add(paginCountTS);
									}
								} // End of check for which columns and if the user has required paging
								else
								{
									tableMessages.AddWarning("Paged Search will not be generated", "No sortable columns");
								}
							} 
						} // Foeach search default that has been defined
					} // Is there any search statement to be generated?
					#endregion 

					#region Paging Support

					// Paged fetch-all orders by primary key only without an inheritance hierarchy.
					// Otherwise ordering comes from a PagedGetAll descriptor or from up to two
					// sortable columns. With neither, paging is skipped with a warning.
					if (this.GeneratePaging)
					{
						// Check whether the method has a descriptor that would influence the ordering method,
						List<string> orderColumns = (orderedTables == null ? metaTable.PrimaryKey : null);  // the primary keys
						List<string> searchPerspectiveOrder = null; // Holds the columns previously computed for reuse where caller has not specified an override
						string orderColumnsDirection = TEXT_DESC;

						string orderColumnsSource = null;
						QueryDescriptor matchingDescriptor = AlleNor.Modelling.MetaData.QueryDescriptor.GetOrderingDescriptor("PagedGetAll", metaTable.GetQueryDescriptors(),
																this.ActivityMessages, ref orderColumnsSource);
						if (matchingDescriptor != null)
						{
							orderColumns = matchingDescriptor.OrderByClause.Columns.ConvertAll<string>(
											delegate(Attribute a) { return a.Name; });
							orderColumnsDirection = matchingDescriptor.OrderByClause.Order.ToString();
						}

						if ((orderColumns == null) || (orderColumns.Count == 0)) 
						{
							if (searchPerspectiveOrder == null)
								{ searchPerspectiveOrder = GetFirstSortableColumn(metaTable, 2, namePartCount); }
							orderColumns = searchPerspectiveOrder;
						}

						if (orderColumns.Count > 0)
						{
							// Names are quoted with the table's own identifier quote characters,
							// using '.' as the part separator, before being parsed into the ORDER
							// BY.
							orderColumns = DataColumn.QuoteColumnName(orderColumns, metaTable.IdentifierQuoteOpen, metaTable.IdentifierQuoteClose, '.');

							// We are out of luck and using brute force to get the column name list
							// We have to do so in-case the column name list has been dirtied by the Oracle's suffix processing
							string columnList = new string((char[])metaTable.PartialProcessingInfo[KEY_COLUMNPROJECTION]);
							string tableName = new string((char[])metaTable.PartialProcessingInfo[KEY_STATEMENTFROMCLAUSE]);

                            StringBuilder OrderByClause = GetOrderByClause(ObjectName.ParseColumnNames(orderColumns, metaTable.Name,
                                                DbIdentifierQuoteOpenChar[0], DbIdentifierQuoteCloseChar[0]), orderColumnsDirection);
							// No filter here, so the WHERE marker is blanked; the count statement
							// likewise gets null WHERE text.
							StringBuilder pagingSQL = DeriveRowNumberBasedPagingQuery(
														columnList,
														OrderByClause.ToString(),
														tableName, null);
                            
							StringBuilder queryName = GetObjectName(metaTable, ConstantsProvider["TEXT_POSTFIX_PAGED_QUERY"]);

							TableStatement pagingTS = new TableStatement(
									pagingSQL, queryName, metaTable, DataCentricOperationTypes.GetAllPaged,
									pagingBaseParameters, queryName, VirtualLocation, CommandExecutionTypes.ExecuteReader, orderColumnsSource);
							pagingTS.UseCursor = OperationsThatRequireRefCursor.Contains(pagingTS.QueryType);
							this.AddAdditionalParameters(pagingTS);
							tableStatements.Add(pagingTS);

							if (!this.DbmsSupportsMultipleStatementsPerCall)
							{   // Since DBMS that support multiple statements are pretty good at this, will only need to do this
								// when multiple statements are not supported
								StringBuilder pagingQueryName = CreateCountQueryName(queryName.ToString());
								TableStatement paginCountTS = new TableStatement(
										CreateCountQuery(metaTable, null), pagingQueryName, metaTable,
										DataCentricOperationTypes.EntityCount, DataPaging.ExcludeRowNumberParameters(pagingBaseParameters),
										pagingQueryName, VirtualLocation, CommandExecutionTypes.ExecuteScalar, null, pagingTS.RootQueryId);
								paginCountTS.UseCursor = OperationsThatRequireRefCursor.Contains(paginCountTS.QueryType);
								this.AddAdditionalParameters(paginCountTS);
								tableStatements.Add(paginCountTS);
							}
						} // Was there any ordering columns ? if not ignore the paging
						else 
						{
							tableMessages.AddWarning("Paging will not be generated", "No sortable columns");
						}
					}
					#endregion

					// should be at the end so that other types of statements all appear first
					List<TableStatement> relatedStatements = this.DeriveRelatedTableStatments(statementBuilder, metaTable, existingfilterColumns, pagingBaseParameters, tableMessages, namePartCount, crudConstraint);
					// Cleared before custom queries reuse the shared builder. The relationship
					// lookups above have already registered their filter sets, which the custom
					// queries are checked against.
					statementBuilder.Length = 0;
					if (relatedStatements != null)
					{
						foreach (TableStatement ts in relatedStatements)
						{ tableStatements.Add(ts); }
					}

					List<TableStatement> customStatements = this.DeriveCustomSelectStatments(statementBuilder, orderedTables, metaTable, existingfilterColumns, pagingBaseParameters, tableMessages, namePartCount, crudConstraint);
					statementBuilder.Length = 0;
					if (customStatements != null)
					{
						foreach (TableStatement ts in customStatements)
						{ tableStatements.Add(ts); }
					}
					this.ActivityMessages.AddRange(tableMessages);
                }
            }

            // just to keep it isolated and providing a single job for this...
            foreach (TableView metaTable in metaTables)
            {
                // Runs once all tables have been cached, since a resolution query reads the source
                // table's projection, FROM clause and constraint WHERE. The messages and CRUD
                // constraint stored during the first pass are read back for each table.
                if (metaTable.Type != TableViewTypes.UserDefinedType)
                {
                    ActivityMessages<string> tableMessages = (ActivityMessages<string>)metaTable.PartialProcessingInfo[KEY_ACTIVITYMESSAGES];
                    DBStatementGenerator.CrudConstraint crudConstraint = (DBStatementGenerator.CrudConstraint)metaTable.PartialProcessingInfo[KEY_CRUDCONSTRAINT];

                    List<TableStatement> derivedResolutionStatements = this.DeriveResolvedQueryStatments(metaTable, metaTable.ParentEntityName, tableMessages, crudConstraint);
                    statementBuilder.Length = 0;
                    if (derivedResolutionStatements != null)
                    {
                        foreach (TableStatement ts in derivedResolutionStatements)
                        { tableStatements.Add(ts); }
                    }
                }
            }



            return tableStatements;
        }



        /// <summary>
        /// Creates one lookup per binary column: the cached single-column SELECT plus the main
        /// lookup's primary-key WHERE text, run with ExecuteScalar and named after the column
        /// alias. It reuses the primary-key query's cursor flag and produces nothing for a null or
        /// empty list.
        /// </summary>
        private void SingleBinaryColumnSelectStatements(List<KeyValuePair<DataColumn, string>> binaryColumnStatements, 
        List<TableStatement> statements, TableView t, bool useCursor, List<DataColumn> primaryKeyColumns, StringBuilder pkWhereText)
        {
            if((binaryColumnStatements != null) && (binaryColumnStatements.Count > 0))
            {
                bool appendPkWhere = pkWhereText.Length > 0;
                foreach(KeyValuePair<DataColumn, string> binaryColumnStatement in binaryColumnStatements)
                {
                    StringBuilder q = new StringBuilder(binaryColumnStatement.Value);
                    if(appendPkWhere)
                    {
                        q.AppendLine().Append(TEXT_WHERE).Append(" ").Append(pkWhereText);
                    }

                    StringBuilder queryName = GetObjectName(t, binaryColumnStatement.Key.Alias);
                    TableStatement ts = new TableStatement(
						            q, queryName, t, DataCentricOperationTypes.PrimaryKeysBinaryColumn,
                                    DBParameter.GetDBParameter(primaryKeyColumns, this.ParameterPrefix), queryName, VirtualLocation, 
                                    CommandExecutionTypes.ExecuteScalar, null);
                    ts.CellAliasName = binaryColumnStatement.Key.Alias;
					ts.UseCursor = useCursor;
					this.AddAdditionalParameters(ts);
                    statements.Add(ts);
                }
            }
        }

        /// <summary>
        /// E.g. a paged query named Select_X gives the count name Select_XCnt.
        /// </summary>
        private StringBuilder CreateCountQueryName(string queryName)
        {
            return new StringBuilder(queryName).Append(TEXT_COUNT_POSTFIX);
        }


        /// <summary>
        /// Prefixes the base name with Select_, so every statement from this generator, and each
        /// count name derived from one, starts with it.
        /// </summary>
        public override StringBuilder GetObjectName(TableView t, string postfix)
        {
            return new StringBuilder(200).Append("Select_").Append(base.GetObjectName(t, postfix));
        }


		#endregion
    }
}
