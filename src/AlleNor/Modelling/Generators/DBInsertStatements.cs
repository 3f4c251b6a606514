/*
 * Generates one insert statement for each insertable table or view of the entity model, shaping
 * the SQL for the configured data store type. GetStatements first filters the tables. A table
 * whose inheritance hierarchy still has more than one non-JSON table gets a single transaction
 * that inserts into every level and passes key values from each level to its child. Any other
 * table gets a plain INSERT ... VALUES. Init must run after the base setup, in the constructor or
 * in Initialize, because it reads the constants provider to cache the identity function text and
 * the identity-handling template. Identity columns are added to each statement's parameters as
 * output parameters.
 */
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	using System;
	using System.Collections.Generic;
	using System.Text;

	using AlleNor.DBMS;
    using AlleNor.DBMS.MetaData;
    
    
    /// <summary>
	/// This class is responsible for creating the insert statement for all Model Classes in the specified EntityModel
	/// </summary>
	public class DBInsertStatements : SQLStatementGenerator
	{

		/// <summary>
		/// Marker in the SQL Server identity-handling template; GetIdentityHandling replaces it
		/// with the identity column name, which it gets by stripping the parameter prefix from the
		/// output parameter.
		/// </summary>
		public const string PLACEHOLDER_CLEANPARAMNAME="[CleanParamName]";
		/// <summary>
		/// Marker in SP_TEMPLATE_HANDLE_IDENTITY; Init replaces it once with the store's identity
		/// function text.
		/// </summary>
		public const string PLACEHOLDER_IDENTITYFUNCTIONNAME="[IdentityFunction]";
        
		#region Fields
		
		/// <summary>
		/// Identity-handling template with the identity function already filled in; it still
		/// contains PLACEHOLDER_CLEANPARAMNAME, which is filled in for each table.
		/// </summary>
		private string _IdentityFunctionTemplate;
		
		/// <summary>
		/// Store-specific identity function text from the constants provider; the SQL Server
		/// single-table case assigns it to the identity output parameter.
		/// </summary>
		private string _IdentityFunction;
		
		#endregion
		
		#region Constructors
		public DBInsertStatements (
			 string entityModelXML, EntityModel entityModel, Configuration config)
				: base (entityModelXML, entityModel, config) 
		{
		
			// Init reads ConstantsProvider, so it can only run after the base constructor has
			// stored the configuration.
			Init ();
			
		}
		
		#endregion
		#region Methods
		#region Initialization
		
		public override KnownGenerators EngineName
		{
			get {
				return KnownGenerators.DBInsertStatements;
			}
		}
		
		private void Init ()
		{
			
			_IdentityFunction = this.ConstantsProvider["TEXT_IDENTITY_DB_FUNCTION"];
			
			// The identity function is substituted once here, so each table only has to fill in
			// its column name.
			_IdentityFunctionTemplate = QueriesAndMethods
                    .SP_TEMPLATE_HANDLE_IDENTITY.Replace(PLACEHOLDER_IDENTITYFUNCTIONNAME, _IdentityFunction).ToString();
			
		}
				
		/// <summary>
		/// Both cached identity strings depend on the configuration's constants, so a
		/// re-initialised base needs Init to run again.
		/// </summary>
		internal void Initialize (string entityModelXML, EntityModel entityModel, Configuration config)
		{
			base.Initialize (entityModelXML, entityModel, config);
			Init ();
		}
		#endregion
		
		#region Statement constructors
		/// <summary>
		/// Appends the basic Insert clause: INSERT INTO TableName (comma delimited list of columns to insert) VALUES (comma delimited list of actual values for the above list of columns)
		/// </summary>
		/// <param name="targetTable">The table or view whose columns will be inserted into</param>
		/// <param name="sql">The StringBuilder the statement is written to</param>
		/// <param name="inputParameters">The parameters supplying the values</param>
		private void GetBasicInsertStatement (
			TableView targetTable, 
			StringBuilder sql,
			List <DBParameter> inputParameters)
		{
			// Writes INSERT, the insert expression name, "( column list )", a line break, and then
			// "VALUES ( value list )". Both lists follow the order of inputParameters, so each
			// column lines up with its value.
			sql.Append (TEXT_INSERT).Append (" ")
				.Append (targetTable.GetQueryExpressionName (DBStatementClassifications.Insert))
				.Append (" ( ").Append (GetColumnList<DBParameter>(targetTable.IdentifierQuoteOpen, targetTable.IdentifierQuoteClose, inputParameters)).Append (" ) ")
				.AppendLine ()
				.Append (TEXT_VALUES).Append (" ( ").Append (this.GetParameterList (inputParameters)).Append (" ) ");
			
			// This runs after both lists are written, so an identity output parameter it adds to
			// inputParameters becomes part of the statement's parameters without being inserted.
			GetIdentityColumnValueReturnStatement (targetTable, sql, inputParameters);
		}
		
		
		
		/// <summary>
		/// Appends the store's way of returning a generated identity. Oracle gets RETURNING column
		/// INTO parameter right after the VALUES list. SQL Server gets a new line that SETs the
		/// output parameter to the identity function. The other listed stores get only the added
		/// output parameter. A table without an identity column is left unchanged.
		/// </summary>
		protected virtual void GetIdentityColumnValueReturnStatement (TableView targetTable, StringBuilder sql, List <DBParameter> inputParameters)
		{
            
			DataColumn identityCol = targetTable.GetIdentityColumn ();
			if (identityCol != null)
			{
				DBParameter cleanName = new DBParameter (identityCol, this.ParameterPrefix);
                
				cleanName.IsOutput = true;
				// The caller's list is changed here, so the parameter list stored with the
				// statement includes this output parameter.
				inputParameters.Add (cleanName);
				
				switch (this.Config.DataStoreType)
				{
					
					case DataStoreTypes.DB2:
						
					case DataStoreTypes.DbmsMySQL:
					
					case DataStoreTypes.DbmsPostgreSQL:

					case DataStoreTypes.SapDB:

					case DataStoreTypes.SQLite:

					case DataStoreTypes.Sybase:

						break;
					
					case DataStoreTypes.DbmsOracle:
                        
						sql
                            .AppendFormat("RETURNING {0} INTO {1}", identityCol.DataSourceName, cleanName.ParameterName);
						break;
						
					case DataStoreTypes.DbmsSQLServer:
                        
						sql
							.AppendLine ()
							.AppendFormat ("{0} {1} = {2}", TEXT_SET, cleanName.ParameterName, this._IdentityFunction);
						break;
				}
				
				
			}
		}
		
		/// <summary>
		/// Builds one transaction with an insert for each hierarchy level, working from the last
		/// list entry to the first. relationships[i - 1] links level i to its child at i - 1. The
		/// method returns the parameters of all levels, with names appearing only once, and hands
		/// back the SQL through target. Target stays empty if no level has insertable columns.
		/// </summary>
		private List <DBParameter> GetInheritanceInsertStatement (List <TableView> inheritanceHierarchy, List <DBRelationship> relationships, out StringBuilder target, byte namePartCount)
		{
            
			List <DBParameter> statementParams = new List<DBParameter>();
			StringBuilder tmpQuery = new StringBuilder(500);
			// temporaryInserterQuery collects the transaction body. tmpInsertBlock is reused for
			// each level's INSERT and is cleared after its text is copied.
			StringBuilder temporaryInserterQuery = new StringBuilder(100);
			
			StringBuilder tmpInsertBlock = new StringBuilder(50);
            
			for (int i = inheritanceHierarchy.Count - 1; i >= 0; i--)
			{
				TableView t = inheritanceHierarchy[i];
				// JSON-string tables are skipped here and produce no insert.
				if (t.Type == TableViewTypes.JsonString) continue;
				List <DBParameter> insertableCols = AlleNor.DBMS.MetaData.DBParameter.GetDBParameter <DataColumn>( t.GetInsertableColumns (), this.ParameterPrefix);
				
				// A level with no insertable columns writes nothing and passes no values to its
				// child.
				if (insertableCols.Count > 0)
				{
					temporaryInserterQuery.AppendLine ();
					//#CHUNK Write the Insert block
					DBParameter idColOut = null; bool IdentityColumnExists = false; 
					DataColumn idCol = t.GetIdentityColumn ();
					string getIdStatement = null;
					if (idCol != null)
					{
						IdentityColumnExists = true;
						idColOut = new DBParameter (idCol, this.ParameterPrefix);
						idColOut.IsOutput = true;
						// Only SQL Server gets a statement back here. For the other stores
						// getIdStatement stays null, so nothing extra follows the insert.
						getIdStatement = GetIdentityHandling (temporaryInserterQuery, idColOut);
					}
					tmpInsertBlock.AppendLine ();
					// INSERT ... SELECT is used instead of VALUES so that a FROM and a WHERE
					// clause can follow. The selected values are the parameters' value
					// expressions.
					tmpInsertBlock.Append (TEXT_INSERT).Append (" ")
						.Append (t.GetQueryExpressionName (DBStatementClassifications.Insert))
						.Append (" ( ").Append (GetColumnList<DBParameter>(t.IdentifierQuoteOpen, t.IdentifierQuoteClose, insertableCols)).Append (" ) ")
						.AppendLine ()
						.Append (TEXT_SELECT).Append (' ').Append (this.GetParameterList (insertableCols)).Append (' ')
						.AppendLine ();
					
					//Return column must be after the issuance of from clause.
					//(Because the dual table gets mentioned in FROM clause.)
					WriteImaginarySourceTable (tmpInsertBlock);
					
					// With a primary key, a select filtered on that key is passed to
					// WriteExistsClause, which writes the condition that follows WHERE.
					if (t.IsPrimaryKeyDefined)
					{
						StringBuilder comp = t.GetSelectStatement (TableView.BasicSelectTypes.PKFilteredAllColumns, ParameterPrefix);
						tmpInsertBlock
							.AppendFormat ("{0} ", TEXT_WHERE);
						
						WriteExistsClause (comp.ToString (), true, tmpInsertBlock);
						tmpInsertBlock.AppendLine ();
					}
					
					// Only Oracle writes RETURNING ... INTO here, placing it after FROM dual and
					// any WHERE clause.
					WriteReturningClause (idCol, idColOut, tmpInsertBlock);
					
					
					tmpInsertBlock.AppendLine (GetEndStatementText ());
					
					temporaryInserterQuery.Append (tmpInsertBlock);
					
					// Setting Length to zero empties the builder for the next level.
					tmpInsertBlock.Length = 0;
					temporaryInserterQuery.AppendLine ();
					
					
					// Only SQL Server gets an error-check block after each insert.
					WriteErrorCheck (temporaryInserterQuery);
					
					
					//Add newline
					temporaryInserterQuery.AppendLine ();
					if (idColOut != null)
					{
						temporaryInserterQuery.AppendLine (getIdStatement);
						// The identity output parameter is added after the column list is written,
						// so it joins the statement's parameters without being inserted.
						insertableCols.Add (idColOut);
					}
					//Push it to the inheritance child
					if (i > 0)
					{
						// A null relationship entry means no values are passed down to the child.
						DBRelationship clos = relationships[i - 1];
						if (clos != null)
						{
                            
							foreach (ColumnPair cPair in clos.IncludedColumns)
							{
								string parentCol = cPair.RelatedColumnName;
								string parentParamName = cPair.RelatedField;
								string childParamName = cPair.Field; 
								
								// Only columns whose names differ between child and parent need an
								// assignment. When the names match, the shared parameter already
								// carries the value. For example, a child column ParentRef related
								// to a parent column ID gets the parent's value assigned to its
								// own parameter.
								if (!cPair.ColumnName.Equals (parentCol, StringComparison.Ordinal))
								{
									string convertedChildParamName = DBParameter.ConvertColumnNameToParameterName(childParamName, this.ParameterPrefix);
									string titer;
									// When the parent column is the identity column, the value
									// comes from the identity output parameter, which holds the
									// generated value after the parent's insert.
									if (IdentityColumnExists && idCol.Name.Equals (parentCol))
									{
										titer = idColOut.ParameterName;
									}
									else
									{
										titer = DBParameter.ConvertColumnNameToParameterName(parentParamName, this.ParameterPrefix);
									}
									
									// An assignment of a parameter to itself is not written.
									if (!convertedChildParamName.Equals (titer, StringComparison.Ordinal))
									{
										temporaryInserterQuery.AppendLine ();
										WriteAssignmentStatement (temporaryInserterQuery, convertedChildParamName, titer, this.Config.DataStoreType);
									}
									temporaryInserterQuery.AppendLine ();
								}
							}
						}
					}
					
					#region Concat any missing parameters to the list
					foreach (DBParameter dbp in insertableCols)
					{
						
						// Matching is by exact parameter name. A key parameter that is shared by
						// several levels therefore appears only once in the returned list, in the
						// form seen first.
						if (statementParams.Find (delegate (DBParameter param)
                                                  {
                                                  	return param.ParameterName.Equals (dbp.ParameterName, StringComparison.Ordinal);
                                                  }) == null) statementParams.Add (dbp);
						
						
						
					}
					#endregion
				}
			}
			
			// The body is wrapped in the transaction template only if some level produced SQL.
			if (temporaryInserterQuery.Length > 0)
			{
				WriteTransactionTemplate (tmpQuery);
				tmpQuery.Replace (DBStatementGenerator.PLACEHOLDER_TRANSACTIONBODY, temporaryInserterQuery.ToString ());
			}
			
			target = tmpQuery;
			
			return statementParams;
		}
		
		private void WriteReturningClause (DataColumn idCol, DBParameter identityOutputParameter, StringBuilder tmpInsertBlock)
		{
			switch (Config.DataStoreType)
			{
					
				case DataStoreTypes.DB2:
					
				case DataStoreTypes.DbmsSQLServer:
					
				case DataStoreTypes.DbmsMySQL:
					
				case DataStoreTypes.DbmsPostgreSQL:

				case DataStoreTypes.SapDB:

				case DataStoreTypes.SQLite:

				case DataStoreTypes.Sybase:

					return;
				
				case DataStoreTypes.DbmsOracle:
					tmpInsertBlock.AppendFormat ("{0} {1} {2} {3}", TEXT_RETURNING, idCol.DataSourceName, TEXT_INTO, identityOutputParameter.Name);
					break;

			}
			tmpInsertBlock.AppendLine ();
		}
		/// <summary>
		/// Statements such as the Insert... Select ... From Table2 rquire a table to select the data from, However on Oracle, there is no such thing as _Insert into (column list) Select ... Values* . Hence, we need this table in order to satisfy syntax needs (even if this barren table is ultimately useless.)
		/// </summary>
		/// <param name="tmpInsertBlock">String Builder</param>
		private void WriteImaginarySourceTable (StringBuilder tmpInsertBlock)
		{
			switch (Config.DataStoreType)
			{
					
				case DataStoreTypes.DB2:
					

				case DataStoreTypes.DbmsSQLServer:

				case DataStoreTypes.DbmsMySQL:

				case DataStoreTypes.DbmsPostgreSQL:

				case DataStoreTypes.SapDB:

				case DataStoreTypes.SQLite:

				case DataStoreTypes.Sybase:

					return;
					
				case DataStoreTypes.DbmsOracle:
					tmpInsertBlock.AppendLine("FROM dual");
					break;
			}
			
		}
		
		private void WriteTransactionTemplate (StringBuilder target)
		{
			// Looks up a resource named after the store type, for example
			// "DbmsSQLServerSP_TEMPLATE_TRANSACTION_STRUCTURE". The template has to contain the
			// transaction body placeholder.
			string tmpl = string.Format ("{0}{1}", Config.DataStoreType.ToString (), "SP_TEMPLATE_TRANSACTION_STRUCTURE");
			target.Append (QueriesAndMethods.ResourceManager.GetString (tmpl));
		}
		
		private void WriteErrorCheck (StringBuilder tmpQuery)
		{
			
			DataStoreTypes dType = this.Config.DataStoreType;
			// The resource key is the enum name followed by a suffix, for example
			// DbmsSQLServerSP_TEMPLATE_TRANSACTION_ERROR_CHECK. It is only looked up for SQL
			// Server.
			string erCheckTmpl = string.Format ("{0}SP_TEMPLATE_TRANSACTION_ERROR_CHECK", dType.ToString ());
			
			switch (dType)
			{
					
				case DataStoreTypes.DB2:
					
				case DataStoreTypes.DbmsOracle:
					
				case DataStoreTypes.DbmsMySQL:
					
				case DataStoreTypes.DbmsPostgreSQL:

				case DataStoreTypes.SapDB:

				case DataStoreTypes.SQLite:

				case DataStoreTypes.Sybase:

					return;
				
				case DataStoreTypes.DbmsSQLServer:
					tmpQuery.AppendLine(QueriesAndMethods.ResourceManager.GetString(erCheckTmpl));
					break;
			}
		}
		
		private void EndIfNotExists (StringBuilder target)
		{
            
			target.AppendLine ("END");
		}	
		
		/// <summary>
		/// Returns the statement that copies the generated identity into the output parameter for
		/// SQL Server, and null for every other listed store. The template receives the column
		/// name, which is recovered by stripping the prefix from the parameter name.
		/// </summary>
		private string GetIdentityHandling (StringBuilder tmpQuery, DBParameter identityOutputParameter)
		{
			string cleanName = DBParameter.ConvertToColumnName(identityOutputParameter.ParameterName, this.ParameterPrefix);
			
			string getIdStatement = null;
			switch (Config.DataStoreType)
			{
				case DataStoreTypes.DB2:

				case DataStoreTypes.DbmsOracle:

				case DataStoreTypes.DbmsPostgreSQL:

				case DataStoreTypes.SQLite:

				case DataStoreTypes.SapDB:

				case DataStoreTypes.Sybase:

					break;
					
				case DataStoreTypes.DbmsSQLServer:
					getIdStatement = this._IdentityFunctionTemplate.Replace (PLACEHOLDER_CLEANPARAMNAME, cleanName);
					break;





				case DataStoreTypes.DbmsMySQL:
					break;
			}
			return getIdStatement;
		}
		
		/// <summary>
		/// Builds the comma delimited list of value expressions for the specified parameters.
		/// </summary>
		/// <param name="NonIdentityColumns">The parameters whose value expressions are listed</param>
		/// <returns><see cref="StringBuilder"/></returns>
		private StringBuilder GetParameterList (List <DBParameter> NonIdentityColumns)
		{
			// A null list throws. An empty list returns an empty builder.
			if (NonIdentityColumns == null)throw new ArgumentNullException ("NonIdentityColumns");
            
			StringBuilder tmpQuery = new StringBuilder(100);
		
			if (NonIdentityColumns.Count > 0)
			{
                
				// The first expression is written without a separator and the rest are each
				// preceded by ", ". Three parameters therefore give "a, b, c" with no trailing
				// comma.
				tmpQuery.Append (this.ProcessParameter (NonIdentityColumns[0].GetValueExpression (DBStatementClassifications.Insert)));
                
				for (int i = 1; i < NonIdentityColumns.Count; i++)
				{
					
					tmpQuery.Append (", ")
						.Append (this.ProcessParameter (NonIdentityColumns[i].GetValueExpression (DBStatementClassifications.Insert)));
				}
			}
			
			return tmpQuery;
		}
		#endregion

		#region Interface definitions
		/// <summary>
		/// Gets a string list of all the Model classes and the Insert statement for them
		/// Phase one inital method
		/// </summary>
		/// <returns>string list of Model classes with their Statements</returns>
		public override  List <TableStatement> GetStatements()
		{
			// Six per entity only sets the initial capacity.
			List <TableStatement> insertStatements = new List <TableStatement>(EntityModel.Entities.Count * 6);
			
			List<TableView> insertableTables = GetMetaDataTables ();
			
			foreach (TableView t in insertableTables)
			{
				Nullable<bool> istDisabled = t.InsertDisabled;
				
				// Skips JSON-string tables and tables whose InsertDisabled is true or null. Only
				// an explicit false produces a statement.
				if (t.Type == TableViewTypes.JsonString || istDisabled == null || istDisabled.Value) continue;
				
				StringBuilder query = new StringBuilder(500);
				List <TableView> inheritanceHierarchy = GetTableInheritanceHierarchy (t.InheritanceHierarchy);
				
				if (inheritanceHierarchy != null)
				{
					inheritanceHierarchy.RemoveAll (delegate (TableView tv)
                                                    {
                                                    	return tv.Type == TableViewTypes.JsonString;
                                                    });
					// A hierarchy that shrinks to a single table after the JSON-string entries are
					// removed is handled as a plain table.
					if (inheritanceHierarchy.Count == 1) inheritanceHierarchy = null;
				}
                
				byte namePartCount = this.DetermineRequiredColumnNamePartCount (inheritanceHierarchy);
								
				List <DBParameter> paramList = default(List<DBParameter>);
				if (inheritanceHierarchy != null && inheritanceHierarchy.Count > 1)
				{
					// The out argument replaces the builder created above with the transaction
					// text.
					paramList = GetInheritanceInsertStatement (inheritanceHierarchy, t.InheritanceHierarchy.RelationHierarchy, out query, namePartCount);
				}
				else
				{
					paramList = DBParameter.GetDBParameter <DataColumn> ( t.GetInsertableColumns (), this.ParameterPrefix);
					// A table with no insertable columns still gets a TableStatement, with an
					// empty query and an empty parameter list.
					if (paramList.Count > 0) this.GetBasicInsertStatement (t, query, paramList);
				}				
								
				insertStatements.Add (
					new TableStatement
					(query, 
					 this.GetObjectName(t, null),
					 t,  
					 DataCentricOperationTypes.Insert, 
					 paramList,
					 GetObjectName (t, null),
					 this.VirtualLocation,
					 CommandExecutionTypes.ExecuteNonQuery,
					 null)
					);
				
			}
			return insertStatements;
		}
        
		public override StringBuilder GetObjectName (TableView t, string postfix)
		{
			// For example, a base name Customer becomes Insert_Customer.
			return new StringBuilder(200).Append ("Insert_").Append (base.GetObjectName (t, postfix));
		}
		#endregion
		#endregion
		#region SQL custom types
		#endregion

		// Inserts return no rowset, so they need no cursor parameter.
		protected override void AddAdditionalParameters(TableStatement ts)
		{
		}
	}
}
