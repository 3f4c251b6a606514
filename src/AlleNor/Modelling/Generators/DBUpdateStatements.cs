/*
 * Builds SQL UPDATE statements for each updatable table in the entity model: a plain update keyed
 * by the primary key, and an optimistic-concurrency variant whose WHERE clause also compares old
 * column values. GetStatements filters the tables and reduces each inheritance hierarchy. It then
 * calls GetBasicUpdateStatement for a single table, or GetInheritanceUpdateStatement for a chain
 * of tables wrapped in a transaction template. Both return the statement text and parameter lists,
 * which GetStatements turns into TableStatement entries. Clause text comes from base-class helpers
 * such as GetSETClause, GetWhereClause and ParameterPrefix.
 */
namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	using System;
	using System.Collections.Generic;
	using System.CodeDom;
	using System.Text;

	using AlleNor.DBMS.MetaData;
	using AlleNor.DBMS;
	using AlleNor.Modelling.GenerationManagement;
	using AlleNor.Modelling.MetaData;

	public class DBUpdateStatements : SQLStatementGenerator
	{
		public DBUpdateStatements(string entityModelXML, EntityModel entityModel, Configuration config) : 
				base(entityModelXML, entityModel, config)
		{
			
		}

		public override KnownGenerators EngineName { get { return KnownGenerators.DBUpdateStatements; } }

		/// <summary>
		/// Hides the base Initialize with `new` and only forwards to it, so calling through this
		/// type or the base behaves the same.
		/// </summary>
		internal new void Initialize(string entityModelXML, EntityModel entityModel, Configuration config)
		{
			base.Initialize(entityModelXML, entityModel, config);
		}

		private List<DBParameter> GenerateDBParametersForPkUpdate(List<DBParameter> updateableColumns, List<DBParameter> primaryKeyColumns, bool isPrimaryKeyUpdateable)
		{
			List<DBParameter> UpdateParams = new List<DBParameter>(updateableColumns.Count + primaryKeyColumns.Count) ;

			foreach(DBParameter tmp in updateableColumns)
			{
				UpdateParams.Add(tmp);
			}

			if(!isPrimaryKeyUpdateable)
			{
				// AddUniqueAttributes is not shown; per its name and the capacity reserved above,
				// key parameters are appended only where not already present.
				UpdateParams.AddUniqueAttributes(primaryKeyColumns);
			}

			return UpdateParams;
		}

		private List<DBParameter> GenerateDBParameterToRepresentOriginalValuesAndNewValues(List<DBParameter> updateableColumns, List<DBParameter> primaryKeyColumns, bool isPrimaryKeyUpdateable)
		{
			// Capacity is twice the updateable columns, because each column gets both its
			// parameter and a value copy, plus the key columns.
			List<DBParameter> UpdateParams = new List<DBParameter>(updateableColumns.Count*2 + primaryKeyColumns.Count) ;

			foreach(DBParameter tmp in updateableColumns)
			{
				UpdateParams.Add(tmp);
				// The value copy sits right after its column, so the order interleaves new and
				// original values: @Name, copy, @Age, copy, then the key.
				UpdateParams.Add(tmp.CreateValueCopy());
			}

			if(!isPrimaryKeyUpdateable)
			{
				UpdateParams.AddUniqueAttributes(primaryKeyColumns);
			}

			return UpdateParams;
		}

		private List<DBParameter> GenerateDBParameterForOriginalValuesWhereClause(List<DBParameter> UpdateableColumns, List<DBParameter> PrimaryKeyColumns, bool isPrimaryKeyUpdateable)
		{
			List<DBParameter> WhereClauseParams = new List<DBParameter>(UpdateableColumns.Count*2 + PrimaryKeyColumns.Count);

			foreach(DBParameter tmp in UpdateableColumns)
			{
				// Same filter as GetOptimisticUpdateWhereClause: image, ntext, text, varbinary,
				// binary and identity columns, and any with MaxLength -1, get no original-value
				// parameter.
				if(!tmp.IsImage && !tmp.IsNText && !tmp.IsText && !tmp.IsVarbinary && !tmp.IsBinary && !tmp.IsIdentity && tmp.MaxLength != -1)
				{
					WhereClauseParams.Add(tmp.CreateValueCopy());
				}
			}

			if(!isPrimaryKeyUpdateable)
			{
				WhereClauseParams.AddRange(PrimaryKeyColumns);
			}

			return WhereClauseParams;
		}

		public override List<TableStatement> 
		  GetStatements()
		{
			// The capacity only preallocates, at six statements per entity; the list grows as
			// needed.
			List<TableStatement>             oliResult = new List<TableStatement>(this.EntityModel.Entities.Count*6);
			List<TableView>                  oliTables = GetMetaDataTables();
			bool? bUpdateDisabled;
			List<string>                     oliPrimaryKey;

			StringBuilder                    Query;
			StringBuilder                    tmpQuery;
			StringBuilder                    soPopulationDdl;

			bool bIsPrimaryKeyUpdatable;

			foreach(TableView t in oliTables)
			{
				//	no update query for views!
				bUpdateDisabled = t.UpdateDisabled;
				// Only non-view tables whose UpdateDisabled is explicitly false qualify; a null
				// value skips the table just like true.
				if(t.Type != TableViewTypes.DBView && bUpdateDisabled.HasValue && !bUpdateDisabled.Value)
				{
					oliPrimaryKey = t.PrimaryKey;

					if(oliPrimaryKey.Count > 0)
					{
						List<DBParameter> UpdatedParams;
						Query = new StringBuilder(500);
						tmpQuery = null;

						// A table made only of key columns has nothing to SET, so it gets no
						// update unless its key is updateable.
						if(oliPrimaryKey.Count < t.Columns.Count || t.IsPrimaryKeyUpdateable)
						{
							bIsPrimaryKeyUpdatable = t.IsPrimaryKeyUpdateable;

							List<TableView>			   InheritanceHierarchy = GetTableInheritanceHierarchy(t.InheritanceHierarchy);


							//	remove the base class if it is a view
							if(InheritanceHierarchy != null)
							{
								// Views in the chain cannot be updated, so they are dropped; if a
								// single table remains, it is handled as a plain table.
								InheritanceHierarchy.RemoveAll(delegate (TableView tv) { return tv.Type == TableViewTypes.DBView; });

								if(InheritanceHierarchy.Count == 1)
								{
									InheritanceHierarchy = null; // just one table no inheritance
								}
							}
							// The name part count depends on the hierarchy; the basic path always
							// passes 1 to its clause builders.
							byte byStandardNamePartCount  = DetermineRequiredColumnNamePartCount(InheritanceHierarchy);
							List<DBParameter> oliRequiredParams;
							List<DBParameter> oliPkParams;

							DBStatementGenerator.CrudConstraint crudConstraint = DBStatementGenerator.CrudConstraint.GetCrudConstraint(ParameterPrefix, DBStatementClassifications.Update, t.ProcessingRequests, this.ActivityMessages);

							//	Basic Version
							if(InheritanceHierarchy == null || InheritanceHierarchy.Count == 0)
							{
								GetBasicUpdateStatement(t, Query, out tmpQuery, bIsPrimaryKeyUpdatable, out oliPkParams, out oliRequiredParams, crudConstraint);

								// In the basic path this holds every column of the table, not just
								// the updateable ones.
								UpdatedParams = DBParameter.GetDBParameter<DataColumn>(t.Columns, ParameterPrefix);
							}
							else
							{
								// Despite their names, the out lists here are the updateable
								// columns (oliPkParams), the key parameters (oliRequiredParams)
								// and every distinct column (UpdatedParams).
								GetInheritanceUpdateStatement(InheritanceHierarchy, byStandardNamePartCount, out Query, out tmpQuery, bIsPrimaryKeyUpdatable, out oliPkParams, out oliRequiredParams, out UpdatedParams);
							}

							//	Use the results...
							if(oliPkParams.Count > 0)
							{
								List<DBParameter> PkUpdateParams = this.GenerateDBParametersForPkUpdate(oliPkParams, oliRequiredParams, bIsPrimaryKeyUpdatable);
								List<DBParameter> OriginalValuesUpdateParams = this.GenerateDBParameterToRepresentOriginalValuesAndNewValues(oliPkParams, oliRequiredParams, bIsPrimaryKeyUpdatable);
								
								// The optimistic list holds each updateable column twice, so the
								// counts differ whenever it has extra value copies; e.g. two
								// columns and a non-updateable key give 3 versus 5. Query is empty
								// when no key WHERE clause could be built.
								if(PkUpdateParams.Count != OriginalValuesUpdateParams.Count && Query.Length > 0)
								{
									soPopulationDdl = GetObjectName(t, _DynamicConstants["TEXT_POSTFIX_PRIMARY_KEY_QUERY"]);
				// The key-based update is named with the primary-key postfix; the optimistic one
				// below takes the plain object name.
				oliResult.Add(new TableStatement(Query, soPopulationDdl, t, DataCentricOperationTypes.Update, PkUpdateParams, soPopulationDdl, base.VirtualLocation, CommandExecutionTypes.ExecuteNonQuery, null));
								}

								// Both builder paths always assign tmpQuery; it is empty when no
								// optimistic WHERE clause could be built.
								if(tmpQuery.Length > 0)
								{
									soPopulationDdl = GetObjectName(t, null);
				oliResult.Add(new TableStatement(tmpQuery, soPopulationDdl, t, DataCentricOperationTypes.OptimisticUpdate, OriginalValuesUpdateParams, soPopulationDdl, base.VirtualLocation, CommandExecutionTypes.ExecuteNonQuery, null));
								}

							}
						}
					}
				}
			}

			return oliResult;
		}

		private void GetBasicUpdateStatement(TableView t, StringBuilder pkQuery, out StringBuilder concurrencyQuery, bool isPrimaryKeyUpdateable, out List<DBParameter> updateableColumns, out List<DBParameter> primaryKeyParams, DBStatementGenerator.CrudConstraint crudConstraint)
		{
			// Updateable columns include the key columns only when isPrimaryKeyUpdateable allows
			// it.
			updateableColumns = DBParameter.GetDBParameter<DataColumn>(t.GetUpdateableColumns(isPrimaryKeyUpdateable), ParameterPrefix);
			primaryKeyParams = DBParameter.GetDBParameter<DataColumn>(t.GetPrimaryKeyColumns(), ParameterPrefix);
			
			pkQuery.Append(TEXT_UPDATE).Append(" ").Append(t.GetQueryExpressionName(DBStatementClassifications.Update)).AppendLine().Append(TEXT_SET).Append(" ").Append(GetSETClause(updateableColumns)).AppendLine();

			// Snapshots the shared "UPDATE name / SET ..." text before the key WHERE is appended,
			// so the concurrency query starts from the same SET clause.
			char[] OriginalContent = new char[pkQuery.Length];
			pkQuery.CopyTo(0,OriginalContent,0,OriginalContent.Length);
			
			concurrencyQuery = new StringBuilder(OriginalContent.Length)
				.Insert(0,OriginalContent,0,OriginalContent.Length);

			if(crudConstraint != null)
			{
				// The constraint is initialised with one name part, matching the plain table names
				// used in the WHERE clause below.
				crudConstraint.Init(t, 1);
			}
			
			StringBuilder WhereClause = GetWhereClause(primaryKeyParams, 1 /* name parts */, crudConstraint);
			
			if(WhereClause.Length > 0)
			{
				pkQuery.Append(TEXT_WHERE).Append(" ").Append(WhereClause);
			}
			else
			{
				// Clearing the text makes GetStatements skip the key-based statement for this
				// table.
				pkQuery.Length = 0;
			}
	
			GetEquateableColumns(updateableColumns);
			StringBuilder OptimisticUpdateWhereClause = GetOptimisticUpdateWhereClause(updateableColumns, primaryKeyParams, crudConstraint);

			if(OptimisticUpdateWhereClause.Length > 0)
			{
				// The optimistic conditions are wrapped in parentheses on their own lines after
				// WHERE.
				concurrencyQuery.AppendLine(TEXT_WHERE).Append("   ").AppendLine("(");
				concurrencyQuery.AppendLine(OptimisticUpdateWhereClause.ToString()).Append("   ").Append(")");
			}
			else
			{
				// An empty concurrency query makes GetStatements skip the optimistic statement.
				concurrencyQuery.Length = 0;
			}
		}

		private void GetInheritanceUpdateStatement(List<TableView> inheritanceHierarchy, byte namePartCount, out StringBuilder pkQuery, out StringBuilder concurrencyQuery, 
			bool isPrimaryKeyUpdateable, out List<DBParameter> allUpdateableColumns, out List<DBParameter> allPrimaryKeyParams, out List<DBParameter> allAvailableColumns)
		{
			// Starts after the last element because the loop runs from the end of the list to
			// index 0.
			int iBaseTableIndex = inheritanceHierarchy.Count;
			allPrimaryKeyParams = new List<DBParameter>();
			allUpdateableColumns = new List<DBParameter>();
			allAvailableColumns = new List<DBParameter>();

			StringBuilder		optimisticUpdateBuilder = new StringBuilder();
			StringBuilder		regularUpdateBuilder = new StringBuilder();
			
			// Tables are visited from the end of the list to the front, so their statements appear
			// in that order inside the transaction body.
			for(int currentTableIndex = iBaseTableIndex - 1; currentTableIndex >= 0; currentTableIndex--)
			{
				TableView currentTable = inheritanceHierarchy[currentTableIndex];
				
				// Views were already removed by GetStatements; this check also guards any other
				// caller.
				if(currentTable.Type == TableViewTypes.DBView)
				{
					continue;
				}

				DBStatementGenerator.CrudConstraint crudConstraint = DBStatementGenerator.CrudConstraint.GetCrudConstraint(ParameterPrefix, DBStatementClassifications.Update, currentTable.ProcessingRequests, this.ActivityMessages);
				
				if(crudConstraint != null)
				{
					crudConstraint.Init(currentTable, namePartCount);
				}

				foreach(DataColumn dc in currentTable.Columns)
				{
					// Columns shared across tables, matched by exact ordinal name, are recorded
					// once, so the first table visited supplies the parameter.
					if(allAvailableColumns.Find(delegate(DBParameter dbp){	return dbp.Name.Equals(dc.Name, StringComparison.Ordinal); } ) == null)
					{
						allAvailableColumns.Add(DBParameter.GetDBParameter<DataColumn>(dc, ParameterPrefix));
					}
				}

				List<DBParameter>	oliColumns = DBParameter.GetDBParameter<DataColumn>(currentTable.GetUpdateableColumns(isPrimaryKeyUpdateable), ParameterPrefix);
				List<DBParameter>	oliPrimaryKeyParams = DBParameter.GetDBParameter<DataColumn>(currentTable.GetPrimaryKeyColumns(), ParameterPrefix);

				if(oliColumns.Count > 0)
				{
					StringBuilder		tmpRegularUpdateBuilder = new StringBuilder(50);
					
					tmpRegularUpdateBuilder.Append(TEXT_UPDATE).Append(" ").Append(currentTable.GetQueryExpressionName(DBStatementClassifications.Update)).AppendLine().Append(TEXT_SET).Append(" ").Append(GetSETClause(oliColumns)).AppendLine();

					// Each table's UPDATE/SET text goes into both bodies; only the WHERE part
					// differs.
					regularUpdateBuilder.AppendLine().Append(tmpRegularUpdateBuilder);
					optimisticUpdateBuilder.AppendLine().Append(tmpRegularUpdateBuilder);

					StringBuilder PkWhereClause = GetWhereClause(oliPrimaryKeyParams, namePartCount, crudConstraint);

					//	Add Named Composite Whereclause
					if(PkWhereClause.Length > 0)
					{
						// Each statement is terminated with the data-store end-statement text and
						// followed by an error check.
						regularUpdateBuilder.Append(TEXT_WHERE).Append(" ").Append(PkWhereClause).AppendLine(GetEndStatementText());
						regularUpdateBuilder.AppendLine();
						
						this.WriteErrorCheck(regularUpdateBuilder);
					}
					else
					{
						// This clears the whole accumulated body, including statements from tables
						// already visited, not just this table's part.
						regularUpdateBuilder.Length = 0;
					}

					this.GetEquateableColumns(oliColumns);
					
					// Note this uses one name part for the key clause inside, unlike the
					// namePartCount used for PkWhereClause.
					StringBuilder oliOptimisticUpdateWhereClause = GetOptimisticUpdateWhereClause(oliColumns, oliPrimaryKeyParams, crudConstraint);

					if(oliOptimisticUpdateWhereClause.Length > 0)
					{
						optimisticUpdateBuilder.AppendLine(TEXT_WHERE).Append("   ").AppendLine("(");
						optimisticUpdateBuilder.AppendLine(oliOptimisticUpdateWhereClause.ToString()).Append("   ").Append(")").AppendLine();
						optimisticUpdateBuilder.AppendLine(GetEndStatementText());
					
						this.WriteErrorCheck(optimisticUpdateBuilder);
					}
					else
					{
						optimisticUpdateBuilder.Length = 0;
					}
				}

				foreach(DBParameter dbp in oliColumns)
				{
					// Deduplicated by ParameterName, so a key or column repeated across tables
					// yields one parameter in the combined lists.
					if(allUpdateableColumns.Find(delegate(DBParameter param){	return param.ParameterName.Equals(dbp.ParameterName, StringComparison.Ordinal); } ) == null)
					{
						allUpdateableColumns.Add(dbp);
					}
				}

				foreach(DBParameter dbp in oliPrimaryKeyParams)
				{
					if(allPrimaryKeyParams.Find(delegate(DBParameter param){	return param.ParameterName.Equals(dbp.ParameterName, StringComparison.Ordinal); } ) == null)
					{
						allPrimaryKeyParams.Add(dbp);
					}
				}
			}

			string				TransactionTemplate = GetTransactionTemplate();
			
			// Both bodies are substituted into the same transaction template, so each table's
			// statements run in one transaction.
			pkQuery = new StringBuilder(TransactionTemplate)
				.Replace(PLACEHOLDER_TRANSACTIONBODY, regularUpdateBuilder.ToString());
					
			concurrencyQuery = new StringBuilder(TransactionTemplate)
				.Replace(PLACEHOLDER_TRANSACTIONBODY, optimisticUpdateBuilder.ToString());
		}
				
		private string GetTransactionTemplate()
		{
			// The resource key is prefixed with the configured data store type; a store with no
			// such resource gets null here.
			return QueriesAndMethods.ResourceManager.GetString($"{Config.DataStoreType}SP_TEMPLATE_TRANSACTION_STRUCTURE2");
		}
		private void WriteErrorCheck(StringBuilder tmpQuery)
		{
			string strTransactionErrorCheck = QueriesAndMethods.ResourceManager.GetString($"{Config.DataStoreType}SP_TEMPLATE_TRANSACTION_ERROR_CHECK2");

			// Stores whose error-check resource is missing or empty get no check after their
			// statements.
			if(!string.IsNullOrEmpty(strTransactionErrorCheck))
			{
				tmpQuery.AppendLine(strTransactionErrorCheck);
			}
		}

		private List<DBParameter> GetEquateableColumns(List<DBParameter> UpdateableColumns)
		{
			// Returns only the IsEquateable parameters, or null for a null list; the input list is
			// unchanged.
			return UpdateableColumns?.FindAll(delegate(DBParameter dbp) 
													{ 
														return dbp.IsEquateable; 
													});

		}
		private StringBuilder GetOptimisticUpdateWhereClause(List<DBParameter> updateableColumns, List<DBParameter> primaryKeyParams, DBStatementGenerator.CrudConstraint crudConstraint)
		{
			List<DBParameter> WhereClauseParams = new List<DBParameter>();
			
			foreach(DBParameter tmp in updateableColumns)
			{
				// Only comparable columns get an original-value condition; each uses a value copy
				// so the original value has its own parameter.
				if(!tmp.IsImage && !tmp.IsNText && !tmp.IsText && !tmp.IsVarbinary && !tmp.IsBinary && !tmp.IsIdentity && tmp.MaxLength != -1)
				{
					WhereClauseParams.Add(tmp.CreateValueCopy());
				}
			}
			
			StringBuilder clause = new StringBuilder();

			if(WhereClauseParams.Count > 0)
			{
				// Each condition is prefixed with one space plus three, and joined by AND on a new
				// line; e.g. Name and Age give " <Name> AND\n <Age>", then " AND\n <key clause>".
				clause.Append(' ').Append("   ").Append(GetOptimisticUpdateClause(WhereClauseParams[0]));
	            
				for(int i = 1; i < WhereClauseParams.Count; i++)
				{
					clause.Append(' ').AppendLine(TEXT_AND);
					clause.Append(' ').Append("   ").Append(GetOptimisticUpdateClause(WhereClauseParams[i]));
				}
			}

			// The key condition is appended last and joined with AND only when column conditions
			// precede it; with neither, the clause stays empty.
			if(primaryKeyParams != null && primaryKeyParams.Count > 0)
			{
				if(clause.Length > 0)
					clause.Append(' ').AppendLine(TEXT_AND);
	            
				clause.Append(' ').Append("   ").Append(GetWhereClause(primaryKeyParams, 1 /* name parts */, crudConstraint));
			}
	
			return clause;
		}
		public override StringBuilder GetObjectName(TableView t, string postfix)
		{
			// Prefixes "Update_" to the base object name, which already includes any postfix.
			return new StringBuilder(200).Append("Update_").Append(base.GetObjectName(t, postfix));
		}

		// Updates return no rowset, so they need no cursor parameter.
		protected override void AddAdditionalParameters(TableStatement ts)
		{
		}
	}
}
