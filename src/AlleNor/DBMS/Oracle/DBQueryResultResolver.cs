/*
 * Works out the shape of the result sets an Oracle stored procedure returns by running it.
 * ResolveResultSetSchema turns the procedure's parameters into OracleParameters filled with
 * placeholder values (GetParameters, CreateParameter, GetOracleDbType). It executes the procedure
 * through DataConnector.GetData inside a TransactionScope and reads the schema table of each
 * result. ProcessSchemaTable builds one named DataView per result, and GetDataColumn and
 * GetDataColumnName fill in each column's size, key, nullability, type and a code-safe unique name
 * or alias. The number of results and their column shape also decide a preferred execution type.
 */
using Oracle.DataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Transactions;

using AlleNor.Collections;
using AlleNor;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS;
using AlleNor.Modelling;
using AlleNor.Modelling.TypeMapping;
using DataColumn = AlleNor.DBMS.MetaData.DataColumn;

namespace AlleNor.DBMS.Oracle
{
	public class DBQueryResultResolver : DbQueryResultResolverBase
	{
		string _ConnectionString;
		DatabaseObjectsProvider _DBObjectsProvider;
		Database _ActiveDB;
		/// <summary>
		/// The three type mappers are created once here and reused for every lookup. They map
		/// server type names to provider enum names, server type names to system value type names,
		/// and provider-specific type names to server type names.
		/// </summary>
		StringTypesMapper<OracleServerDBTypes, OracleTypeEnum> _SqlTypeEnumMapper;
		StringTypesMapper<OracleServerDBTypes, SystemValueTypes> _SystemTypeMapper;
		StringTypesMapper<OracleClientTypes, OracleServerDBTypes> _OracleDbTypeMapper;

		public DBQueryResultResolver (string connectionString)
		{
			InputValidator.ArgumentNullOrEmptyCheck (connectionString, "connectionString");

			this._ConnectionString = connectionString;
			// The objects provider is built from the same connection string, and its DB is kept to
			// look up stored procedures and user-defined types.
			this._DBObjectsProvider = new DatabaseObjectsProvider (connectionString, null);
			this._ActiveDB = this._DBObjectsProvider.DB;


			this._SqlTypeEnumMapper = new StringTypesMapper<OracleServerDBTypes, OracleTypeEnum> ();
			this._SystemTypeMapper = new StringTypesMapper<OracleServerDBTypes, SystemValueTypes> ();
			this._OracleDbTypeMapper = new StringTypesMapper<OracleClientTypes, OracleServerDBTypes> ();
		}

		public OracleStoredProcedure GetStoredProcedure (ObjectName spName)
		{
			return this._ActiveDB.GetStoredProcedure (spName.SchemaObject, spName.Schema);
		}

		#region DbQueryResultResolverBase Members


		/// <summary>
		/// Returns one view for each result that yields a schema table. preferredExecutionType ends
		/// up as the value from the last processed result, unless the check at the end forces
		/// ExecuteNonQuery.
		/// </summary>
		public override List<DataView<DataColumn>> ResolveResultSetSchema (StoredProcedureInfo sp, out CommandExecutionTypes preferredExecutionType)
		{
			preferredExecutionType = CommandExecutionTypes.Unknown;
			List<DataView<DataColumn>> resultSetCollection = new List<DataView<DataColumn>> (5);
			// The connection is opened before the parameters are built and is closed after the
			// transaction block, whether or not the procedure was run.
			OracleConnection sqlCon = DataConnector.getConnection (this._ConnectionString);
			ObjectName spName = sp.Name;

			List<OracleParameter> commandParameters;
			// If any parameter cannot be converted, the procedure is not run, the list stays empty
			// and the method reports ExecuteNonQuery.
			if (GetParameters (sp, out commandParameters)) {
				using (TransactionScope spExecutionTransaction = new TransactionScope (TransactionScopeOption.Required)) {
					try {
						// KeyInfo asks the provider for key metadata, which fills IsKey and the
						// related columns of the schema table.
						OracleDataReader reader = DataConnector.GetData (sqlCon, null, spName.ToString (), commandParameters.ToArray (), CommandBehavior.KeyInfo);
						int resultIndex = 0;
						if (!reader.IsClosed) {
							do {
								DataTable dataTable = reader.GetSchemaTable();
								if (dataTable != null) {
									DataView<DataColumn> resultSet = ProcessSchemaTable (dataTable, spName, resultIndex, out preferredExecutionType);
									if (resultSet != null) {
										resultSetCollection.Add (resultSet);
									}
								}
								// The index advances even for results without a schema table, so
								// each name keeps its result's position, e.g. Result2 for the
								// third result.
								resultIndex++;
							}
							while (reader.NextResult ());
						}

						if (!reader.IsClosed) {
							reader.Close ();
						}
					}
					catch (Exception ex) {
						string exMsg = ex.Message;
					}
				}
			}

			if (sqlCon.State != ConnectionState.Closed) {
				sqlCon.Close ();
			}

			// A single result whose schema gave no visible columns counts the same as no result at
			// all.
			if (resultSetCollection.Count == 0 || (resultSetCollection.Count == 1 && resultSetCollection [0].Columns.Count == 0)) {
				preferredExecutionType = CommandExecutionTypes.ExecuteNonQuery;
			}

			return resultSetCollection;
		}

		#endregion

		/// <summary>
		/// Example: SchemaObject GetOrders, Schema SALES and index 0 give "GetOrdersResult0_SALES".
		/// </summary>
		public static string GetExecutionCallResultName (ObjectName spName, int resultIndex)
		{
			return new StringBuilder ().Append (spName.SchemaObject).Append ("Result").Append (resultIndex).Append ('_').Append	(spName.Schema).ToString ();
		}

		/// <summary>
		/// Strips braces, hyphens and spaces, and rewrites the argument and returns true only when
		/// something was removed. For example, "Order Id" becomes "OrderId" and returns true, while
		/// "OrderId" is left as it is and returns false.
		/// </summary>
		public static bool GetSafeCodeName (ref string candidateName)
		{
			StringBuilder sb = new StringBuilder (candidateName);
			string validatedCandidateName = sb.Replace ("{", "").Replace ("-", "").Replace ("}", "").Replace (" ", "").ToString ();
			if (!candidateName.Equals (validatedCandidateName, StringComparison.Ordinal)) {
				candidateName = validatedCandidateName;
				return true;
			}
			return false;
		}

		private DataView<DataColumn> ProcessSchemaTable (DataTable dataTable, ObjectName spName, int idx, out CommandExecutionTypes preferredExecutionType)
		{
			preferredExecutionType = CommandExecutionTypes.Unknown;
			DataView<DataColumn> resultView = new DataView<DataColumn> ();
			MemberSignatureManager columnSignatureManager = new MemberSignatureManager ();
			MemberSignatureManager columnAliasManager = new MemberSignatureManager ();

			resultView.Name = GetExecutionCallResultName (spName, idx);
			resultView.Schema = spName.Schema;

			bool isXmlColumn = false;
			// This stays true only while every visible column keeps its own name. If it is still
			// true after the loop, all ordinals are reset to -1; otherwise the positions set in
			// the loop are kept.
			bool hasOrdinalColumnNames = true;
			int colPos = 0;
			foreach (DataRow row in dataTable.Rows) {
				bool rowIsHidden = false;
				try {
					// A schema table without an IsHidden column, or with a non-bool value there,
					// counts as not hidden.
					rowIsHidden = (bool)row["IsHidden"];
				}
				catch {
					rowIsHidden = false;
				}

				if (!rowIsHidden) {
					// isXmlColumn is overwritten for each visible column, so it holds the value
					// from the last visible column when the single-column check runs.
					DataColumn col = GetDataColumn (dataTable, row, colPos, columnSignatureManager, columnAliasManager, out isXmlColumn, out bool isOrdinalRequird);
					int columnId = (int)row["ColumnOrdinal"];
					if (col != null) {
						resultView.Columns.Add (col);
						col.Ordinal = colPos;
					}

					if (isOrdinalRequird) {
						hasOrdinalColumnNames = false;
					}

					// colPos counts only visible columns, so generated names and ordinals skip
					// hidden rows.
					colPos++;
				}
			}

			foreach (DataColumn col in resultView.Columns) {
				if (hasOrdinalColumnNames) {
					col.Ordinal = -1;
				}

				if (col.InPrimaryKey) {
					resultView.PrimaryKey.Add (col.Name);
				}
			}

			// Only a result with exactly one column, flagged as XML, prefers ExecuteXmlReader.
			if (resultView.Columns.Count == 1) {
				if (isXmlColumn) {
					preferredExecutionType = CommandExecutionTypes.ExecuteXmlReader;
				}
			}


			return resultView;
		}

		private DataColumn GetDataColumn (DataTable dt, DataRow row, int rowCount, MemberSignatureManager columnNameManager, MemberSignatureManager columnAliasManager, out bool isXmlColumn, out bool isOrdinalRequired)
		{
			isOrdinalRequired = false;
			DataColumn val = null;
			isXmlColumn = false;
			try {
				val = new DataColumn ();

				GetDataColumnName (dt, row, rowCount, columnNameManager, columnAliasManager, out isXmlColumn, out isOrdinalRequired, val);

				// A ColumnSize of Int32.MaxValue is stored as -1, and a null size falls back to
				// 256.
				if (!row.IsNull (dt.Columns ["ColumnSize"])) {
					object objTemp = row ["ColumnSize"];
					val.MaxLength = (int)objTemp;

					if (val.MaxLength == Int32.MaxValue) {
						val.MaxLength = -1;
					}
				}
				else {
					val.MaxLength = 256;
				}

				if (!row.IsNull (dt.Columns ["IsKey"])) {
					object objTemp = row ["IsKey"];
					val.InPrimaryKey = (bool)objTemp;
				}
				else {
					val.InPrimaryKey = false;
				}

				object dataTypeNameObj = GetDataType (row);
				val.DataType = (string)dataTypeNameObj;

				if (!row.IsNull (dt.Columns ["AllowDBNull"])) {
					object objTemp = row ["AllowDBNull"];
					val.IsNullable = (bool)objTemp;
				}
				else {
					val.IsNullable = false;
				}

				if (!row.IsNull (dt.Columns ["IsIdentity"])) {
					object objTemp = row ["IsIdentity"];
					val.IsIdentity = (bool)objTemp;
				}
				else {
					val.IsIdentity = false;
				}

				// IsRowVersion feeds IsComputed; when it is null, IsComputed keeps whatever value
				// the new DataColumn started with.
				if (!row.IsNull (dt.Columns ["IsRowVersion"])) {
					object objTemp = row ["IsRowVersion"];
					val.IsComputed = (bool)objTemp;
				}
			}
			catch {
			}


			// If reading any field throws, the column is still returned, with only the fields set
			// before the failure.
			return val;
		}

		/// <summary>
		/// An empty name gets a positional name. The one listed special name keeps its name and
		/// gets an XmlData alias. Any other name that contains braces, hyphens or spaces keeps its
		/// name and gets the stripped form as its alias.
		/// </summary>
		private static void GetDataColumnName (DataTable dt, DataRow row, int rowCount, MemberSignatureManager columnNameManager, MemberSignatureManager columnAliasManager, out bool isXmlColumn, out bool isOrdinalRequired, DataColumn val)
		{
			isXmlColumn = false;
			isOrdinalRequired = false;
			string colName = (string)row ["ColumnName"];
			val.Name = colName;

			if (String.IsNullOrEmpty (val.Name)) {
				// Example: an unnamed third visible column becomes Column2 and forces ordinals to
				// be kept.
				val.Name = "Column" + rowCount.ToString ();
				isOrdinalRequired = true;
			}
			else if (val.Name.Equals ("XML_F52E2B61-18A1-11d1-B105-00805F49916B", StringComparison.OrdinalIgnoreCase)) {
				val.Alias = "XmlData" + rowCount.ToString ();
				isXmlColumn = true;
			}
			else if (DBQueryResultResolver.GetSafeCodeName (ref colName)) {
				val.Alias = colName;
			}
			// Name and alias each go through their own per-result manager. When the returned
			// signature differs from the requested name, the column is renamed and ordinals are
			// kept.
			string uniqueMemberSignature = columnNameManager.GetUniqueSignature (val.Name).ToString ();
			if (!uniqueMemberSignature.Equals (val.Name, StringComparison.Ordinal)) {
				isOrdinalRequired = true;
				val.Name = uniqueMemberSignature;
			}
			if (!String.IsNullOrEmpty (val.Alias)) {
				string uniqueAlias = columnAliasManager.GetUniqueSignature (val.Alias).ToString ();
				if (!uniqueAlias.Equals (val.Alias, StringComparison.Ordinal)) {
					val.Alias = uniqueAlias;
				}
			}
		}

		/// <summary>
		/// Prefers DataTypeName, passed through DataType.ConfirmDBType. Otherwise it maps
		/// ProviderSpecificDataType to a server type name, and if both give nothing it falls back
		/// to varchar2.
		/// </summary>
		private string GetDataType (DataRow row)
		{
			string dbType = null;

			dbType = row ["DataTypeName"] as string;
			if (String.IsNullOrEmpty (dbType)) {
				dbType = (string)row ["ProviderSpecificDataType"];
				if (!String.IsNullOrEmpty (dbType)) {
					dbType = this._OracleDbTypeMapper.MapType (new OracleServerDBTypes (dbType));
				}
			} else {
				dbType = DataType.ConfirmDBType (dbType);
			}

			if (String.IsNullOrEmpty (dbType)) {
				dbType = "varchar2";
			}
			return dbType;
		}

		/// <summary>
		/// Stops at the first parameter CreateParameter cannot build and returns false; the list
		/// then holds only the parameters built before it.
		/// </summary>
		private bool GetParameters (StoredProcedureInfo sp, out List<OracleParameter> dbParams)
		{
			bool status = true;
			dbParams = new List<OracleParameter> (sp.Parameters.Count);

			OracleParameter newParam;
			foreach (DBParameter dbParam in sp.Parameters) {
				newParam = CreateParameter (dbParam);
				if (newParam != null) {
					dbParams.Add (newParam);
				}
				else {
					status = false;
					break;
				}
			}

			return status;
		}

		/// <summary>
		/// Binds the placeholder value chosen by GetOracleDbType. Output parameters get the same
		/// value and are only switched to Output direction.
		/// </summary>
		private OracleParameter CreateParameter (DBParameter spParam)
		{
			OracleParameter dbCommandParameter = null;

			int length;
			object defaultValue;

			if (this.GetOracleDbType (spParam, spParam.UserDefinedType, spParam.DataType, out length, out defaultValue)) {
				dbCommandParameter = new OracleParameter (spParam.ParameterName, defaultValue);

				if (spParam.IsOutput) {
					dbCommandParameter.Direction = ParameterDirection.Output;
				}
			}

			return dbCommandParameter;
		}

		/// <summary>
		/// Resolves the parameter's primitive database type, going through user-defined types when
		/// needed, and picks a placeholder value that suits the mapped system type.
		/// </summary>
		private	bool GetOracleDbType (DBParameter spParam, string _typeName, string dataType, out int length, out object defaultValue)
		{
			bool operationCompleted = false;
			defaultValue = null;
			length = spParam.MaxLength;
			bool isUserDefined;
			string dbPrimitiveType = DatabaseObjectsProvider.GetDataTypeProperties (_typeName, dataType, out isUserDefined);

			if (isUserDefined) {
				DBUserDefinedType userDefinedType = DatabaseObjectsProvider.ResolvedUserDefinedType (dbPrimitiveType, dataType, spParam.TableSchema, this._DBObjectsProvider);
				if (userDefinedType != null) {
					dbPrimitiveType = userDefinedType.DbPrimitiveType;
					operationCompleted = true;
				}
			}

			// Any non-empty primitive type counts as success. When no enum name is found,
			// defaultValue stays null.
			if (!String.IsNullOrEmpty (dbPrimitiveType)) {
				string enumType = this._SqlTypeEnumMapper.MapType (new OracleServerDBTypes (dbPrimitiveType));
				operationCompleted = true;
				if (!String.IsNullOrEmpty (enumType)) {
					string systemType = this._SystemTypeMapper.MapType (new OracleServerDBTypes (dbPrimitiveType));
					// number is always treated as Int32, whatever the system mapper returned.
					if (dbPrimitiveType.Equals("number", StringComparison.OrdinalIgnoreCase)) {
						systemType = "Int32";						
					}
					if (MetaType.IsString (systemType)) {
						// The placeholder string has 32 characters. Lengths above 31, or -1, use
						// all of it; smaller lengths take a prefix, e.g. length 10 takes the first
						// 10 characters, and length 0 gives an empty string.
						if (length > 31 || length == -1) {
							defaultValue = "A9AE4D3B66AA47b4A3D430615F6B0E2B";
						}
						else {
							defaultValue = "A9AE4D3B66AA47b4A3D430615F6B0E2B".Substring (0, length);
						}
					}
					else if (MetaType.IsDateTime (systemType)) {
						// DateTime parameters get a fixed date instead of the type's default.
						defaultValue = new DateTime (1900, 1, 1);
					}
					else {
						defaultValue = MetaType.GetDefaultAsObject (systemType);
					}
				}
			}
			else {
				operationCompleted = false;
			}
			return operationCompleted;
		}
	}
}
