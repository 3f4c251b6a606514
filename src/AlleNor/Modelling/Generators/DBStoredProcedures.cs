/*
 * Wraps the statement bodies produced by a delete, insert, update or select generator into SQL
 * Server CREATE PROC scripts, and registers each procedure on its entity. The constructor picks
 * the generator from the statement classification. GetStatements then derives a procedure name for
 * each statement from the schema, the type prefix, the entity, the query kind and any relationship
 * columns. It wraps the body with USE, an optional drop, SET options, the header and BEGIN/END,
 * and for queries adds the paging helper procedure first. GetPersistanceAttributes runs
 * GetStatements and converts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using AlleNor.Modelling.MetaData;
using AlleNor.Data;
using AlleNor.Text;

using SMO = Microsoft.SqlServer.Management.Smo;

namespace AlleNor.Modelling.Generators
{
	public class DBStoredProcedures
		: IPersistanceAttributesProvider<EntityModel>
	{
		#region Variables
		/// <summary>
		/// Token inside the drop template that GetDropProcedureStatement replaces with the full
		/// procedure name.
		/// </summary>
		private const string PLACEHOLDER_SPFULLNAME	            = "<SPFullName>";
		
		private const string TEXT_SET_STATEMENTS				    = "\r\nSET ANSI_NULLS ON\r\nGO\r\nSET QUOTED_IDENTIFIER ON\r\nGO\r\n";
		private const string TEXT_BATCH_SEPERATOR				= "\r\nGO\r\n";
        private const string TEXT_DB_USE_PREFIX                  = "\r\nUSE ";	
        private const string TEXT_CREATE_PREFIX	                = "CREATE PROC ";
        private const string TEXT_SPNAME_PREFIX                  = "Select_";
		private const string TEXT_SPNAME_POSTFIX				    = "";

		/// <summary>
		/// Chosen once in the constructor; every later member reads statements, the entity model,
		/// the database name and the virtual location from it.
		/// </summary>
		DBStatements _DBStatementGenerator;
		DBStatementClassifications _StatementType;
		bool								_IncludeDropStatement;
		#endregion

		#region Properties
		public DBStatementClassifications StatementType
		{
			get	{ return _StatementType; } set { _StatementType = value; }
		}

		#endregion
		#region Constructor
		public DBStoredProcedures( DatabaseObjectsProvider DBEngine, DBStatementClassifications statementType, 
			string entityModelXML, EntityModel entityModel, bool generatePaging, bool includeDropStatement,
			 VirtualLocation virtualLocation, TableViewIdentifierGroups tableGrouping, int tableGroupMaxCapacity,
			bool createLogicalGroups, bool useDBSchemaToCreateLogicalGroups)
		{
			_StatementType = statementType;
			_IncludeDropStatement = includeDropStatement;

			// Unknown shares the select generator with Query, yet GetSPTypePrefix gives Unknown an
			// empty prefix, so those names lack "Select_".
			switch(statementType)
			{
				case DBStatementClassifications.Delete:		_DBStatementGenerator = new DBDeleteStatements( DBEngine, entityModelXML, entityModel, generatePaging, virtualLocation, tableGrouping, tableGroupMaxCapacity, createLogicalGroups, useDBSchemaToCreateLogicalGroups ); break;
				case DBStatementClassifications.Insert:		_DBStatementGenerator = new DBInsertStatements( DBEngine, entityModelXML, entityModel, generatePaging, virtualLocation, tableGrouping, tableGroupMaxCapacity, createLogicalGroups, useDBSchemaToCreateLogicalGroups ); break;
				case DBStatementClassifications.Update:		_DBStatementGenerator = new DBUpdateStatements( DBEngine, entityModelXML, entityModel, generatePaging, virtualLocation, tableGrouping, tableGroupMaxCapacity, createLogicalGroups, useDBSchemaToCreateLogicalGroups ); break;
				case DBStatementClassifications.Unknown:
                case DBStatementClassifications.Query:		_DBStatementGenerator = new DBSelectStatements( DBEngine, entityModelXML, entityModel, generatePaging, virtualLocation, tableGrouping, tableGroupMaxCapacity, createLogicalGroups, useDBSchemaToCreateLogicalGroups ); break;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns the comma-separated parameter list without its trailing comma, or an empty
		/// builder when there are no parameters; GetStatements omits the parentheses in that case.
		/// </summary>
		private StringBuilder DeriveInputParameters( DBStatementTypes dBStatementTypes, List<DBParameter> ParameterList )
		{
			StringBuilder inputs = new StringBuilder( 200 );

			if( ParameterList.Count > 0 )
			{
				GenerateInputParameterClause( ParameterList, inputs );

				if( inputs.Length > 1 )
					inputs.Remove( inputs.Length - 1, 1 );
			}

			return inputs;
		}

		private static void GenerateInputParameterClause( List<DBParameter> ParameterList, StringBuilder sb )
		{
			// Each parameter is written as name, type, a space, an optional size, an optional
			// OUTPUT, then a comma. For example, @Name nvarchar with MaxLength 50 becomes "@Name
			// nvarchar (50) ," and MaxLength -1 gives "(max)".
			foreach( DBParameter col in ParameterList )
			{
				sb.Append( col.ParameterName ).Append( ' ' ).Append( col.DataType ).Append( ' ' );

				switch( col.DataType )
				{
					case "nvarchar":
					case "char":
					case "varchar":
					case "nchar":
					case "varbinary": sb.Append( '(' ).Append( col.MaxLength == -1 ? "max" : col.MaxLength.ToString() ).Append( ") " ); break;
				}

				if( col.IsOutput )
					sb.Append( "OUTPUT" );

				sb.Append(',');
			}
		}

		/// <summary>
		/// Example: schema dbo, a Query generator, entity Customer and PrimaryKeysQuery give
		/// "dbo.oSP_Select_Customer_PK". A relationship to Order on CustomerId appends
		/// "_By_Order_CustomerId".
		/// </summary>
		protected StringBuilder DeriveSPName( Table t, DBStatementTypes QueryType, string RelatedTableName, List<string> RelatedColumnNames, List<char> Combiners )
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(t.Schema).Append('.').Append("oSP_").Append(GetSPTypePrefix()).Append(t.ParentEntityName).Append(GetQueryTypeText(QueryType));

			if( RelatedColumnNames != null )
			{
				AddRelationshipBasedNameModifiers( RelatedTableName, RelatedColumnNames, sb, Combiners );
			}

			sb.Append(TEXT_SPNAME_POSTFIX);
			return sb;
		}

		private static void AddRelationshipBasedNameModifiers( string RelatedTableName, List<string> relatedColumns, StringBuilder Mainline, List<char> combiners )
		{
			// An empty name, as set for custom queries, yields just "_By", and the column loop
			// below supplies the separating underscore.
			if( string.IsNullOrEmpty( RelatedTableName ) )
			{
				Mainline.Append( "_By" ).Append( RelatedTableName );	//Concat without the trailing 'underscore' for easier finding where all the byCategory is used
			}
			else
			{
				Mainline.Append( "_By_" ).Append( RelatedTableName );
			}

			// Without combiners, every column gets its own underscore. With combiners there is one
			// underscore, and the columns are joined by Or/And, e.g. Name & City becomes
			// "_NameAndCity".
			if( combiners == null || combiners.Count == 0 )
			{
				foreach( string column in relatedColumns )
				{
					Mainline.Append( '_' );
					Mainline.Append( column );
				}
			}
			else
			{
				Mainline.Append( '_' );

				for( int i = 0; i < relatedColumns.Count; i++ )
				{
					Mainline.Append( relatedColumns[ i ] );

					// A combiner is appended only after columns whose index has a matching
					// combiner.
					if( i < combiners.Count )
					{
						AppendParameterJoinStringForSPName( Mainline, combiners, i );
					}
				}
			}
		}

		private static void AppendParameterJoinStringForSPName( StringBuilder target, List<char> combiners, int CurrentIdx )
		{
			if( combiners != null )
			{
				if( combiners.Count == 0 )
				{
					return;
				}
				else
				{
					// Only '|' and '&' add text; any other character adds nothing between the
					// column names.
					switch( combiners[ CurrentIdx ] )
					{
						case '|': target.Append( 'O' ).Append( 'r' ); break;
						case '&': target.Append( 'A' ).Append( 'n' ).Append( 'd' ); break;
					}
				}
			}			
		}

		/// <summary>
		/// With a relationship, this returns its table name and each included column's Field. A
		/// custom or paged custom query without a relationship returns an empty table name and the
		/// parameter aliases. Any other statement returns null, so DeriveSPName adds no modifiers.
		/// </summary>
		private static List<string> GetRelationshipBasedNameModifiers( DBStatements.TableStatement ts, out string RelatedTableName )
		{
			DBRelationship rel = ts.Relationship;
			List<string> childrenColumns = null;
			RelatedTableName = null;

			if( rel == null )
			{
				if( ts.QueryType == DBStatementTypes.PagedCustomQuery || ts.QueryType == DBStatementTypes.CustomQuery )
				{
					RelatedTableName = string.Empty;
					childrenColumns = new List<string>( ts.RequiredStatementInputs.Count );

					foreach( DBParameter param in ts.RequiredStatementInputs )
					{
						childrenColumns.Add( param.Alias );	
					}
				}
			}
			else
			{
				childrenColumns = new List<string>( rel.IncludedColumns.Count );
				RelatedTableName = rel.TableName;

				foreach( ColumnPair cp in rel.IncludedColumns )
				{
					childrenColumns.Add( cp.Field );
				}
			}

			return childrenColumns;
		}

		private string GetSPTypePrefix()
		{
			string prefix = null;
			switch(this._StatementType)
			{
				case DBStatementClassifications.Delete: prefix = "Delete_"; break;
				case DBStatementClassifications.Insert: prefix = "Insert_"; break;
				case DBStatementClassifications.Query: prefix = TEXT_SPNAME_PREFIX; break;
				case DBStatementClassifications.Unknown: prefix = string.Empty; break;
				case DBStatementClassifications.Update: prefix = "Update_"; break;
			}

			return prefix;
		}

		/// <summary>
		/// Suffix naming the query kind. Statement types not listed return an empty string, and
		/// Delete shares "_All" with GetAllQuery.
		/// </summary>
		protected string GetQueryTypeText( DBStatementTypes queryType )
		{
			string mainline = string.Empty;

			switch( queryType )
			{
				case DBStatementTypes.CustomQuery: mainline = "_C"; break;
				case DBStatementTypes.ResolvedQuery: mainline = "_R"; break;
				case DBStatementTypes.PagedCustomQuery: mainline = "_C_Paged"; break;
				case DBStatementTypes.GetAllQuery:
                case DBStatementTypes.Delete: mainline = "_All"; break;
				case DBStatementTypes.PrimaryKeysQuery:
				case DBStatementTypes.PrimaryKeyDelete:
				case DBStatementTypes.PrimaryKeyUpdate: mainline = "_PK"; break;
				case DBStatementTypes.ForeignKeysQuery: 
				case DBStatementTypes.ForeignKeysDelete: mainline = "_FK"; break;
				case DBStatementTypes.PagedResultsetForeignKeysQuery: mainline = "_FK_Paged"; break;
				case DBStatementTypes.PagedResultsetGetAllQuery: mainline = "_All_Paged"; break;
				case DBStatementTypes.PagedSearchQuery: mainline = "_S_Paged"; break;
				case DBStatementTypes.SearchQuery: mainline = "_S"; break;
				case DBStatementTypes.Unknown: break;
			}

			return mainline;
		}
		#endregion
		#region IPersistanceAttributesProvider<TableStatement> Members

		public EntityModel GetSource()
		{
			return this._DBStatementGenerator.EntityModel;
		}

		/// <summary>
		/// Each call rewrites every statement returned by the generator and adds one
		/// StoredProcedure per statement to that statement's entity.
		/// </summary>
		public virtual List<DBStatements.TableStatement> GetStatements()
		{
			List<DBStatements.TableStatement> statements = _DBStatementGenerator.GetStatements();
			StringBuilder prepend;
			string relatedTableName;
			List<string> nameModifiers;
			string spName;

			foreach( DBStatements.TableStatement item in statements )
			{
				// Only an initial capacity: twice the body length.
				prepend = new StringBuilder( item.Statement.Length << 1 );
				relatedTableName = null;
				nameModifiers = GetRelationshipBasedNameModifiers( item, out relatedTableName );
				spName = DeriveSPName( item.PrimaryTable, item.QueryType, relatedTableName, nameModifiers, item.Combiners ).ToString();
				// 128 is the SQL Server identifier length limit. The shortened name is used for
				// the drop, the CREATE, item.Name and the registered procedure alike, so they stay
				// consistent.
				spName = new Strings( spName ).TrimEndUniqueResult( 128, true );

				// The USE and GO come first so the procedure is created in the generator's active
				// database, each part in its own batch.
				prepend
                    .Append(TEXT_DB_USE_PREFIX).Append('[').Append( this._DBStatementGenerator.ActiveDBName ).Append(']').Append(TEXT_BATCH_SEPERATOR);
					
				if(this._IncludeDropStatement)
				{
					prepend.Append( GetDropProcedureStatement( spName ) ).Append( TEXT_BATCH_SEPERATOR );
				}

				// SET ANSI_NULLS and QUOTED_IDENTIFIER run as their own batch right before CREATE
				// PROC, so they are in effect when the procedure is created.
				prepend.Append(TEXT_SET_STATEMENTS);

				prepend.Append(TEXT_CREATE_PREFIX).Append(spName);

                StringBuilder inputs = this.DeriveInputParameters( item.QueryType, item.RequiredStatementInputs );

                if( inputs.Length > 0 )
                {
                    prepend.Append( " ( " ).Append( inputs ).Append( " )" );
                }

				prepend.AppendLine().AppendLine(" AS").AppendLine("BEGIN");

				// The body is placed between the header and END, so the returned statement is a
				// complete script.
				item.Statement = new StringBuilder( prepend.Length + item.Statement.Length ).Append( prepend ).Append( item.Statement ).AppendLine().AppendLine( "END" );
				item.Name = new StringBuilder( spName );
				item.PersistanceName = new StringBuilder( spName );

				Entity entity = this._DBStatementGenerator.GetEntity( item.PrimaryTable.ParentEntityName );
				// The registered procedure carries the same inputs, query type, relationship name
				// (or null), primary table and caching flag as the statement, plus its combiners,
				// description, resolution info and Id.
				StoredProcedure sp = new StoredProcedure( spName, 
					item.RequiredStatementInputs, item.QueryType, item.Relationship == null ? null : item.Relationship.Name, 
					item.PrimaryTable, item.PrimaryTable.EnableCaching );

				sp.InputParameterCombiners = item.Combiners;
				sp.Description = item.Description;
				sp.RelationshipResolutionInfo = item.RelationshipResolutionInfo;
				sp.Id = item.Id;

				entity.StoredProcedures.Add( sp );
			}

			// Only query generators get the paging helper procedure. It is inserted at position 0
			// so it comes ahead of the generated procedures, with DBOnly type and no parameters.
			if( this._StatementType == DBStatementClassifications.Query )
			{
				statements.Insert( 0, new DBStatements.TableStatement( 
					GetStartRowAndEndRowCalculator(), new StringBuilder( "oSP_StartRowAndEndRowCalculatorForPagedResultSets" ), 
					null, DBStatementTypes.DBOnly, new List<DBParameter>(), new StringBuilder( "oSP_StartRowAndEndRowCalculatorForPagedResultSets" ), this._DBStatementGenerator.VirtualLocation ));
			}

			return statements;
		}

		private string GetDropProcedureStatement( string fullSPName )
		{
			return QueriesAndMethods.SP_TEMPLATE_DROP_STOREDPROCEDURE.Replace( PLACEHOLDER_SPFULLNAME, fullSPName );
		}

		/// <summary>
		/// Unlike the generated procedures, this script has no drop statement and no SET batch; it
		/// is just USE, GO and the stored definition.
		/// </summary>
		private StringBuilder GetStartRowAndEndRowCalculator()
		{
			StringBuilder spNameEntendedDef = new StringBuilder( 500 );

			spNameEntendedDef.Append(TEXT_DB_USE_PREFIX).Append('[').Append( this._DBStatementGenerator.ActiveDBName ).Append(']')
					.AppendLine().AppendLine(TEXT_BATCH_SEPERATOR);

			spNameEntendedDef.Append( QueriesAndMethods.SP_DEFINITION_StartRowAndEndRowCalculatorForPagedResultSets );

			return spNameEntendedDef;
		}

		#endregion

		#region IPersistanceAttributesProvider Members

		/// <summary>
		/// Runs GetStatements, with all its side effects on entities, and maps each statement
		/// through OutputStatement.GetPersistanceAttribute.
		/// </summary>
		public List<IPersistanceAttribute> GetPersistanceAttributes()
		{
			List<DBStatements.TableStatement> statements = GetStatements();
			return statements.ConvertAll<IPersistanceAttribute>( new Converter<DBStatements.TableStatement, IPersistanceAttribute>( OutputStatement.GetPersistanceAttribute ) );
		}

		#endregion

		public override string ToString()
		{
			return this._DBStatementGenerator.ToString();
		}

		#region IPersistanceAttributesProvider Members

		/// <summary>
		/// These use the runtime type, so a subclass reports its own name.
		/// </summary>
		public string ProviderName
		{
			get { return this.GetType().Name; }
		}

		public string ProviderDescription
		{
			get { return this.GetType().AssemblyQualifiedName; }
		}

		#endregion
	}
}
