/*
 * Runs the Oracle schema reader against PostgreSQL tables named and shaped like the Oracle
 * dictionary views. SetUpDictionary drops, recreates and fills the ora_dict schema on every call,
 * so each test starts from the same rows. It then returns a connection string whose search path is
 * that schema. The tests read tables, keys, views and procedure arguments through
 * DatabaseObjectsProvider, build an EntityModel with OracleEntityModelGenerator, and resolve a
 * procedure's result columns. Each test calls the provider's End in finally, even when an
 * assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.Configuration.Managers;
using AlleNor.DBMS.Oracle;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.MetaData;
using Npgsql;
using Xunit;

namespace BackEnd.Tests
{
	/// <summary>
	/// The "Oracle server" is PostgreSQL (stubs/Oracle.DataAccess): a schema of tables named like the Oracle
	/// dictionary views, filled here to describe owner APP with DEPT (key REGION, DEPT_NO), EMP (key EMP_ID,
	/// foreign key (REGION, DEPT_NO) to DEPT), view EMP_VIEW on EMP and procedure ADD_EMP(P_NAME IN, P_ID OUT).
	/// </summary>
	[Collection("GenerationManager")]
	public class OracleSchemaTests
	{
		/// <summary>
		/// user_constraints and user_cons_columns are views over the all_ tables filtered to owner
		/// APP. SYS.DUAL sits in all_tables, yet the first test expects only DEPT and EMP.
		/// EMP_DEPT_FK points at DEPT_PK through r_constraint_name, and the position column pairs
		/// REGION and DEPT_NO.
		/// </summary>
		private const string Dictionary = @"
DROP SCHEMA IF EXISTS ora_dict CASCADE; CREATE SCHEMA ora_dict; SET search_path = ora_dict;
CREATE TABLE all_tables (owner text, table_name text);
CREATE TABLE all_views (owner text, view_name text);
CREATE TABLE all_tab_columns (owner text, table_name text, column_name text, data_type text, nullable text, data_length int, data_type_owner text);
CREATE TABLE all_types (owner text, type_name text, typecode text);
CREATE TABLE all_source (owner text, name text, type text, line int, text text);
CREATE TABLE all_constraints (owner text, constraint_name text, constraint_type text, table_name text, search_condition text, status text, r_owner text, r_constraint_name text);
CREATE TABLE all_cons_columns (owner text, constraint_name text, table_name text, column_name text, position int);
CREATE TABLE all_dependencies (owner text, name text, type text, referenced_name text, referenced_type text);
CREATE TABLE user_arguments (object_name text, argument_name text, position int, type_name text, data_type text, default_value text, data_length int, in_out text);
CREATE VIEW user_constraints AS SELECT * FROM all_constraints WHERE owner = 'APP';
CREATE VIEW user_cons_columns AS SELECT * FROM all_cons_columns WHERE owner = 'APP';
INSERT INTO all_tables VALUES ('APP','DEPT'), ('APP','EMP'), ('SYS','DUAL');
INSERT INTO all_views VALUES ('APP','EMP_VIEW');
INSERT INTO all_tab_columns VALUES
 ('APP','DEPT','REGION','NUMBER','N',22,NULL), ('APP','DEPT','DEPT_NO','NUMBER','N',22,NULL), ('APP','DEPT','NAME','VARCHAR2','Y',50,NULL),
 ('APP','EMP','EMP_ID','NUMBER','N',22,NULL), ('APP','EMP','REGION','NUMBER','N',22,NULL), ('APP','EMP','DEPT_NO','NUMBER','N',22,NULL),
 ('APP','EMP','HIRED','DATE','Y',7,NULL), ('APP','EMP_VIEW','EMP_ID','NUMBER','N',22,NULL);
INSERT INTO all_constraints VALUES
 ('APP','DEPT_PK','P','DEPT',NULL,'ENABLED',NULL,NULL), ('APP','EMP_PK','P','EMP',NULL,'ENABLED',NULL,NULL),
 ('APP','EMP_DEPT_FK','R','EMP',NULL,'ENABLED','APP','DEPT_PK');
INSERT INTO all_cons_columns VALUES
 ('APP','DEPT_PK','DEPT','REGION',1), ('APP','DEPT_PK','DEPT','DEPT_NO',2), ('APP','EMP_PK','EMP','EMP_ID',1),
 ('APP','EMP_DEPT_FK','EMP','REGION',1), ('APP','EMP_DEPT_FK','EMP','DEPT_NO',2);
INSERT INTO all_dependencies VALUES ('APP','EMP_VIEW','VIEW','EMP','TABLE');
INSERT INTO all_source VALUES ('APP','ADD_EMP','PROCEDURE',1,E'PROCEDURE ADD_EMP(P_NAME IN VARCHAR2, P_ID OUT NUMBER)\n'),
 ('APP','ADD_EMP','PROCEDURE',2,E'AS BEGIN NULL; END;\n');
INSERT INTO user_arguments VALUES ('ADD_EMP','P_NAME',1,NULL,'VARCHAR2',NULL,NULL,'IN'), ('ADD_EMP','P_ID',2,NULL,'NUMBER',NULL,22,'OUT');";

		internal static string SetUpDictionary()
		{
			// The connection string comes from the environment; without it every test here fails
			// at setup with this message.
			string cs = Environment.GetEnvironmentVariable("BACKEND_TEST_PG");
			if (string.IsNullOrEmpty(cs))
				throw new InvalidOperationException("BACKEND_TEST_PG is not set: it names the PostgreSQL database the Oracle tests use (.ci/run sets it).");
			using (NpgsqlConnection conn = new NpgsqlConnection(cs))
			{
				conn.Open();
				// The whole multi-statement script runs as one command.
				using (NpgsqlCommand cmd = new NpgsqlCommand(Dictionary, conn))
					cmd.ExecuteNonQuery();
			}
			// Adding the search path makes unqualified dictionary names resolve to the tables just
			// created.
			return cs + ";Search Path=ora_dict";
		}

		[Fact]
		public void ReadsTablesViewsProceduresKeysAndDependencies()
		{
			DatabaseObjectsProvider provider = new DatabaseObjectsProvider(SetUpDictionary(), null);
			try
			{
				DatabaseObjects objects = new DatabaseObjects(provider);
				// The list leaves out the view EMP_VIEW and SYS.DUAL.
				Assert.Equal(new[] { "DEPT", "EMP" }, objects.Tables.Values.Select(t => t.SchemaObject).OrderBy(n => n));
				OracleTable emp = objects.Tables.Values.Single(t => t.SchemaObject == "EMP");
				OracleTable dept = objects.Tables.Values.Single(t => t.SchemaObject == "DEPT");
				// Key columns come back in the order of their positions 1 and 2 in
				// all_cons_columns.
				Assert.Equal(new[] { "REGION", "DEPT_NO" }, provider.FindPrimaryKeys(dept));

				OracleForeignKey fk = Assert.Single(emp.ForeignKeys);
				Assert.Equal("DEPT", fk.ReferencedTable);
				Assert.Equal(new[] { "REGION>REGION", "DEPT_NO>DEPT_NO" }, fk.Columns.Select(c => c.Name + ">" + c.ReferencedColumn));
				// No all_dependencies row starts from EMP, so its one dependency, DEPT, matches
				// its foreign key.
				Assert.Equal("DEPT", Assert.Single(emp.Dependencies).Name);

				List<DataColumn> unresolved;
				DataView<DataColumn> meta = provider.DeriveMetaData(emp, out unresolved);
				DataColumn region = meta.Columns.Single(c => c.Name == "REGION");
				Assert.Equal("REGION", region.DataSourceName);
				Assert.Equal("NUMBER", region.DataType);
				Assert.True(region.IsForeignKey);
				// REGION belongs to the foreign key but not to EMP's primary key.
				Assert.False(region.InPrimaryKey);
				Assert.True(meta.Columns.Single(c => c.Name == "EMP_ID").InPrimaryKey);

				OracleView view = Assert.Single(objects.Views.Values);
				Assert.Equal("EMP", Assert.Single(view.Dependencies).Name);

				// Procedures are keyed by an ObjectName holding owner APP, name ADD_EMP and type
				// PROCEDURE.
				OracleStoredProcedure sp = objects.StoredProcedures[new ObjectName(null, null, "APP", "ADD_EMP", null, "PROCEDURE")];
				Assert.Equal("PROCEDURE", sp.ObjectType);
				// Sorted by position before comparing; the directions match user_arguments.in_out.
				Assert.Equal(new[] { "P_NAME:IN", "P_ID:OUT" }, sp.Parameters.OrderBy(p => p.Position).Select(p => p.ParameterName + ":" + p.Direction));
			}
			finally
			{
				provider.End();
			}
		}

		[Fact]
		public void BuildsTheEntityModelFromTheSchema()
		{
			// A manager with a default configuration is created first. XmlPropertyManager gets a
			// unique temp folder, which finally deletes along with ending the provider.
			GenerationManager.Create(new Configuration());
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "oracle-pm-" + Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(folder);
			DatabaseObjectsProvider provider = new DatabaseObjectsProvider(SetUpDictionary(), null);
			try
			{
				EntityModel model = new OracleEntityModelGenerator(new DatabaseObjects(provider), null, new TableGroupInfo(), new XmlPropertyManager(folder)).GetSource();
				// The view becomes an entity too, so EMP_VIEW is listed next to the two tables.
				Assert.Equal(new[] { "DEPT", "EMP", "EMP_VIEW" }, model.Entities.Select(e => e.Name).OrderBy(n => n));
				TableView emp = model.Entities.Single(e => e.Name == "EMP").Tables.Single();
				// EMP's key holds only EMP_ID, even though REGION and DEPT_NO point to DEPT.
				Assert.Equal(new[] { "EMP_ID" }, emp.PrimaryKey);
				DBRelationship toDept = Assert.Single(emp.ParentRelationships);
				Assert.Equal("DEPT", toDept.TableName);
				Assert.Equal(new[] { "REGION>REGION", "DEPT_NO>DEPT_NO" }, toDept.IncludedColumns.Select(c => c.ColumnName + ">" + c.RelatedColumnName));
			}
			finally
			{
				provider.End();
				System.IO.Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ResolvesAListedProceduresResultSet()
		{
			// SetUpDictionary resets ora_dict but does not touch lib, so the script below drops
			// and recreates lib itself. ADD_EMP is still in the dictionary, and Single picks out
			// LIST_BOOKS by name.
			string cs = SetUpDictionary();
			// LIB.LIST_BOOKS(P_AUTHOR IN NUMBER), and its function: the stand-in passes arguments by their Oracle names.
			using (NpgsqlConnection conn = new NpgsqlConnection(cs))
			{
				conn.Open();
				using (NpgsqlCommand cmd = new NpgsqlCommand(@"
INSERT INTO all_source VALUES ('LIB','LIST_BOOKS','PROCEDURE',1,E'PROCEDURE LIST_BOOKS(P_AUTHOR IN NUMBER) AS BEGIN NULL; END;\n');
INSERT INTO user_arguments VALUES ('LIST_BOOKS','P_AUTHOR',1,NULL,'NUMBER',NULL,22,'IN');
DROP SCHEMA IF EXISTS lib CASCADE; CREATE SCHEMA lib; CREATE TABLE lib.books (book_id int, title text, author_id int);
CREATE FUNCTION lib.list_books(""P_AUTHOR"" numeric) RETURNS TABLE (book_id int, title text)
 AS 'SELECT book_id, title FROM lib.books WHERE author_id = ""P_AUTHOR""' LANGUAGE sql;", conn))
					cmd.ExecuteNonQuery();
			}
			DatabaseObjectsProvider provider = new DatabaseObjectsProvider(cs, null);
			try
			{
				StoredProcedureInfo sp = new StoredProcedureInfoCollection(new DatabaseObjects(provider), null, DependencyTypes.None)
					.Items.Cast<StoredProcedureInfo>().Single(i => i.Name.SchemaObject == "LIST_BOOKS");
				CommandExecutionTypes executionType;
				// The resolver is chosen by provider name. Exactly one result set is expected, and
				// its columns are those of the function's RETURNS TABLE, book_id and title, not
				// every column of lib.books.
				DataView<DataColumn> result = Assert.Single(DbQueryResultResolverBase.Create("Oracle.DataAccess.Client", cs).ResolveResultSetSchema(sp, out executionType));
				Assert.Equal(new[] { "book_id", "title" }, result.Columns.Select(c => c.Name));
			}
			finally
			{
				provider.End();
			}
		}
	}
}
