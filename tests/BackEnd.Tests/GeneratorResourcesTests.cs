/*
 * Builds entity models two ways, runs the code generators over them, and checks the SQL text and
 * the compiled C# they produce. SqlServerModel reads the sample database, while OracleModel puts a
 * model together in memory with Col and Table. Each test calls Start first, because Start
 * registers the Configuration and the dynamic constants through GenerationManager.Create, and
 * SqlServerModel writes to GenerationManager.ActiveManager. Run collects each generator's outputs
 * into one dictionary keyed by container and name, and Compile passes the C# entries of such a
 * dictionary to CodeDom. The layers compile in order: the data layer's dll is written to the temp
 * folder, the business layer references it, and the service and page compilations reference both.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlleNor.Collections;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.SqlServer;
using AlleNor.Modelling;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.MetaData;
using Microsoft.CSharp;
using Xunit;
using Attribute = AlleNor.Modelling.Attribute;
using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

namespace BackEnd.Tests
{
    /// <summary>
    /// The generators' jobs run the way GenerationSession runs them after GenerationManager.Create,
    /// on the model SQLEntityModelGenerator reads from the sample database Data/SqlServer/server.xml
    /// (tables with a key and a foreign key, a view, a stored procedure); Oracle on a model built
    /// here. The generated C# is compiled with the framework's compiler (mcs under Mono).
    /// </summary>
    [Collection("GenerationManager")]
    public class GeneratorResourcesTests
    {
        /// <summary>
        /// Builds a dbo column whose source name is its own name. Only Decimal columns get "18" and
        /// "2" in the two slots after the null; every other type passes null in both slots.
        /// </summary>
        static DataColumn Col(string table, string name, string type, int len, bool nullable, bool identity, bool pk, bool fk, SimpleSearchabilityTypes s)
        {
            return new DataColumn(name, type, len, nullable, identity, pk, fk, name, false, false, s, "dbo", table, null, type == "Decimal" ? "18" : null, type == "Decimal" ? "2" : null, false);
        }

        /// <summary>
        /// Puts the columns into a dbo DataView, wraps it in a TableView named after the entity,
        /// adds a one-table Entity to the model and returns the table so callers can attach
        /// relationships. A DBView gets insert, update and delete disabled; a DBTable keeps all
        /// three enabled.
        /// </summary>
        static TableView Table(EntityModel em, string name, TableViewTypes type, char quoteOpen, char quoteClose, params DataColumn[] cols)
        {
            var dv = new DataView<DataColumn>(name, "dbo");
            foreach (var c in cols) dv.Columns.Add(c);
            var t = new TableView(dv) { Type = type, ParentEntityName = name, IdentifierQuoteOpen = quoteOpen, IdentifierQuoteClose = quoteClose };
            // Key columns are added in the order they are passed, not sorted.
            foreach (var c in cols) if (c.InPrimaryKey) t.PrimaryKey.Add(c.Name);
            bool view = type == TableViewTypes.DBView;
            t.InsertDisabled = view; t.UpdateDisabled = view; t.DeleteDisabled = view;
            var e = new Entity(name) { ShortName = name };
            e.Tables.Add(t);
            em.Entities.Add(e);
            return t;
        }

        // Oracle: Customer (key Id), Order (key Id, CustomerId -> Customer.Id); row queries use a cursor.
        static EntityModel OracleModel()
        {
            var em = new EntityModel();
            // The colon prefix and the double-quoted identifiers are what the Oracle test expects
            // in text such as "Id" = :Id.
            em.SetAttributeValue(WellKnownAttributes.DbStatementParameterPrefix, ":");
            em.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteOpen, "\"");
            em.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteClose, "\"");
            // Only these three operation kinds are listed for a ref cursor, which is why the
            // GetAll procedure in the Oracle test opens :RefCursor.
            em.OperationsThatRequireRefCursor = new List<DataCentricOperationTypes> { DataCentricOperationTypes.PrimaryKeys, DataCentricOperationTypes.GetAll, DataCentricOperationTypes.ForeignKeys };
            var cust = Table(em, "Customer", TableViewTypes.DBTable, '"', '"',
                Col("Customer", "Id", "Int32", 4, false, true, true, false, SimpleSearchabilityTypes.Indexable),
                Col("Customer", "Name", "String", 50, false, false, false, false, SimpleSearchabilityTypes.None));
            var ord = Table(em, "Order", TableViewTypes.DBTable, '"', '"',
                Col("Order", "Id", "Int32", 4, false, true, true, false, SimpleSearchabilityTypes.Indexable),
                Col("Order", "CustomerId", "Int32", 4, false, false, false, true, SimpleSearchabilityTypes.None));
            // A many-to-one link from Order to Customer; the ColumnPair maps Order.CustomerId to
            // Customer.Id.
            var fk = new DBRelationship("FK_Order_Customer", "1", "Customer", "dbo", TableRelationshipTypes.ManyToOne, "Customer");
            fk.IncludedColumns.Add(new ColumnPair("CustomerId", "Id", "CustomerId", "Id"));
            ord.ParentRelationships.Add(fk);
            return em;
        }

        // The sample database through the SMO stand-in, with its procedure selected as the
        // DB-objects selector saves it (result set: an Orders row; container: Orders).
        static EntityModel SqlServerModel()
        {
            // Both the result set and the container are dbo.Orders, so the provider method for
            // this procedure is expected on Orders in the data-layer test.
            var procedure = new StoredProcedureInfo(new SchemaObjectInfo(new ObjectName("GetCustomerOrders", "dbo")))
            {
                ExecutionType = CommandExecutionTypes.ExecuteReader, Container = new ObjectName("Orders", "dbo"),
                ResultSetTypes = new List<ObjectName> { new ObjectName("Orders", "dbo") },
            };
            // This writes to GenerationManager.ActiveManager, so each test calls Start before it
            // builds this model.
            GenerationManager.ActiveManager.SetGeneratorAttribute(KnownGenerators.SqlEntityModelGenerator.ToString(), "SM_O_DB_32",
                new SelectionGroup(true, true, false, true) { StoredProcedures = new NamedGroup<SchemaObjectInfo>("Include", new SchemaObjectInfo[] { procedure }) });
            // The Data Source is the Data/SqlServer folder next to the test assembly, not a server
            // name; the catalog is Shop.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SqlServer");
            // GetSource returns inside the using block, so the model is fully built before the
            // provider is disposed.
            using (var provider = new DatabaseObjectsProvider("Data Source=" + folder + ";Initial Catalog=Shop;Integrated Security=True", null))
                return new SQLEntityModelGenerator(new DatabaseObjects(provider), null, new TableGroupInfo(), null).GetSource();
        }

        static Configuration Start(DataStoreTypes store)
        {
            // ShopUser is the single procedure user, and every GRANT the tests expect names it.
            // External procedure storage is what sends statements into
            // Generated.VirtualStoredProcedures.resx in the data-layer test.
            var c = new Configuration { DataStoreType = store, StoredProcedureUsers = new[] { "ShopUser" }, PrimaryDataNamespace = "Shop.Data",
                PrimaryBusinessNamespace = "Shop.Business", UINamespace = "Shop.UI", ServiceInterfaceNamespace = "Shop.Services",
                DataProviderClassName = "DataProvider", BusinessServiceClassName = "BusinessService", PagingInfoClassName = "PagingInfo",
                ServiceMapperClassName = "ServiceMapper", ServiceInterfaceClassName = "ServiceInterface", CacheManagerClassName = "CacheManager",
                WCFServiceName = "ShopService", ASMXServiceName = "ShopService", WCFNamespaceAttribute = "http://shop/", ASMXNamespaceAttribute = "http://shop/",
                ASPRenderMode = ASPRenderModes.UserControl, ProcedureStorageType = ProcedureStorageTypes.External, DBConnectionString = "Data Source=SRV1;Initial Catalog=Shop;Integrated Security=True" };
            // Initialize runs before GenerationManager.Create, so the manager receives an already
            // initialized configuration.
            c.Initialize(null);
            var constants = new NamedGroup<Attribute>("DynamicConstants");
            // Flat pairs: each even index holds a constant name and the next index holds its
            // value. These pieces build the names the tests check. For example, usp_ + Delete +
            // Orders + _PK gives usp_DeleteOrders_PK.
            string[] kv = {
                "TEXT_SPNAME_PREFIX","usp_", "TEXT_SPNAME_SELECT_PREFIX","Get", "TEXT_SPNAME_INSERT_PREFIX","Insert", "TEXT_SPNAME_UPDATE_PREFIX","Update",
                "TEXT_SPNAME_DELETE_PREFIX","Delete", "TEXT_POSTFIX_PRIMARY_KEY_QUERY","_PK", "TEXT_POSTFIX_FOREIGN_KEY_QUERY","_FK", "TEXT_POSTFIX_GET_ALL","_All",
                "TEXT_POSTFIX_PAGED_QUERY","_Paged", "TEXT_POSTFIX_SEARCH_QUERY","_Search", "TEXT_POSTFIX_CUSTOM_QUERY","_Custom", "TEXT_POSTFIX_RESOLVED_QUERY","_Resolved",
                "TEXT_IDENTITY_DB_FUNCTION","SCOPE_IDENTITY()", "MainViewFileNameFormat","{0}.aspx", "BasicViewFileNameFormat","{0}Details.aspx",
                "GET_ENTITY_METHODNAME_TEXT_PREFIX","Get", "GETALL_ENTITY_METHODNAME_TEXT_PREFIX","GetAll", "GET_RESOLVED_ENTITY_METHODNAME_TEXT_PREFIX","GetResolved",
                "GET_EXECUTE_SP_TEXT_PREFIX","Execute", "SEARCH_ENTITY_METHODNAME_TEXT_PREFIX","Search", "INSERT_ENTITY_METHODNAME_TEXT_PREFIX","Insert",
                "UPDATE_ENTITY_METHODNAME_TEXT_PREFIX","Update", "DELETE_ENTITY_METHODNAME_TEXT_PREFIX","Delete", "DELETEALL_ENTITY_METHODNAME_TEXT_PREFIX","DeleteAll" };
            // Steps by two, so the array must have an even length; otherwise kv[i + 1] throws
            // IndexOutOfRangeException.
            for (int i = 0; i < kv.Length; i += 2) constants.Items.Add(new Attribute(kv[i], kv[i + 1]));
            // The constants are attached to the manager that Create returns for this
            // configuration.
            GenerationManager.Create(c).DynamicConstants = new DynamicConstantsProvider(constants);
            return c;
        }

        // Each generator's outputs by file name (container + name), as OutputManager.GenerateFiles writes them.
        static Dictionary<string, string> Run(params IPersistanceAttributesProvider<EntityModel>[] generators)
        {
            // Keys are the container joined to the name, with backslashes turned into slashes. A
            // null container leaves just the name, so container Generated and name DataProvider
            // give Generated/DataProvider. A later output with the same key overwrites an earlier
            // one. The cast throws if an attribute is not an OutputStatement.
            var files = new Dictionary<string, string>();
            foreach (var generator in generators)
                foreach (var a in generator.GetPersistanceAttributes())
                    files[Path.Combine(((OutputStatement)a).ContainerName ?? "", a.PersistanceName.ToString()).Replace('\\', '/')] = a.Data.ToString();
            return files;
        }

        /// <summary>
        /// Markup, configuration and resource suffixes. Any other key, including one with no
        /// extension such as Generated/DataProvider, is treated as C#.
        /// </summary>
        static readonly string[] NotCSharp = { ".config", ".asmx", ".svc", ".asax", ".aspx", ".ascx", ".sitemap", ".css", ".js", ".Master", ".resx" };

        // Compiles the C# among the files (with Mono, CodeDom runs mcs); returns the errors.
        static string Compile(Dictionary<string, string> files, string dll, params string[] references)
        {
            // The caller's references come before the framework assemblies. The output goes to
            // <temp>/<dll>.dll, which later compilations pass back in as a reference.
            var parameters = new CompilerParameters(references.Concat(new[] { "System.dll", "System.Data.dll", "System.Xml.dll", "System.Configuration.dll" }).ToArray(),
                Path.Combine(Path.GetTempPath(), dll + ".dll")) { CompilerOptions = "-lib:/usr/lib/mono/4.8-api" };
            // The suffix match ignores case, so .Master and .master are both left out.
            var sources = files.Where(f => !NotCSharp.Any(x => f.Key.EndsWith(x, System.StringComparison.OrdinalIgnoreCase))).Select(f => f.Value).ToArray();
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, sources);
            // Warnings are dropped, so an empty string means every source compiled.
            return string.Join("\n", results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning));
        }

        // The statements kept outside the database (External storage) first, as the session runs them.
        static Dictionary<string, string> DataLayer(EntityModel em, Configuration c)
        {
            // These four outputs land in one dictionary. The interface generator runs last,
            // because its list of classes is read from em after these have run.
            var dal = Run(new SqlSrvVirtualDbSPGenerator(c.GetDBStatementClassificationChoice(), em, c), new DataEntityClassGenerator(null, em, c),
                new DataProviderClassGenerator(null, em, c), new DataLayerFilesGenerator(c));
            // The interface generator gets the DataProvider's methods plus the properties of every
            // PrimaryData class found on the model's entities.
            var ids = new List<ClassInterfaceGenerator.ClassIdentity> { new ClassInterfaceGenerator.ClassIdentity("DataProvider", ClassTypes.DataProvider, InterfaceSections.Methods) };
            foreach (var e in em.Entities) foreach (var cls in e.Classes.Where(x => x.Type == ClassTypes.PrimaryData))
                ids.Add(new ClassInterfaceGenerator.ClassIdentity(cls.Name, ClassTypes.PrimaryData, InterfaceSections.Properties));
            // Interface outputs overwrite any entry with the same key in the data-layer
            // dictionary.
            foreach (var f in Run(new ClassInterfaceGenerator(null, em, ids, c))) dal[f.Key] = f.Value;
            return dal;
        }

        static Dictionary<string, string> BusinessLayer(EntityModel em, Configuration c)
        {
            // Runs the entity, service, support-file, cache and change-notification generators
            // into one dictionary. Generated/Durable/CacheManager.cs is one of its keys.
            return Run(new BusinessEntityClassGenerator(null, em, c), new BusinessServicesGenerator(null, em, c), new BusinessLayerFilesGenerator(c),
                new CacheManagementFilesGenerator(c), new ChangeNotificationWatchGenerator(null, em, c), new CachingProviderFileGenerator(c));
        }

        [Fact]
        public void SqlServerCrudProceduresAreGrantedToEachUser()
        {
            Configuration c = Start(DataStoreTypes.DbmsSQLServer);
            // The Delete classification yields one procedure for the primary key and one for each
            // foreign key. The foreign-key name puts the related table and column, Customer and
            // CustomerId, between _By_ and _FK.
            var sql = Run(new DBStoredProceduresWithPermissions(c, DBStatementClassifications.Delete, null, SqlServerModel()));
            string byKey = sql["[dbo].[usp_DeleteOrders_PK]"];
            Assert.StartsWith("USE [Shop]", byKey);
            Assert.Contains("CREATE PROC [dbo].[usp_DeleteOrders_PK] ( @Id int  )\nAS\nDELETE [dbo].[Orders]\nWHERE ( [Id] = @Id )", byKey);
            Assert.Contains("GRANT EXECUTE ON [dbo].[usp_DeleteOrders_PK] TO ShopUser", byKey);
            Assert.Contains("WHERE ( [CustomerId] = @CustomerId )", sql["[dbo].[usp_DeleteOrders_By_Customer_CustomerId_FK]"]);
        }

        [Fact]
        public void OracleCrudProceduresEndTheirStatementsAndAreGranted()
        {
            Configuration c = Start(DataStoreTypes.DbmsOracle);
            // Oracle names carry no schema or brackets. The Delete and Query outputs have distinct
            // keys, so one dictionary holds both.
            var sql = Run(new OracleDBStoredProceduresWithPermissions(c, DBStatementClassifications.Delete, null, OracleModel()),
                new OracleDBStoredProceduresWithPermissions(c, DBStatementClassifications.Query, null, OracleModel()));
            // Each Oracle procedure ends its statement with a semicolon, then END;, a / line and a
            // GRANT with its own semicolon.
            Assert.EndsWith("WHERE ( \"Id\" = :Id );\nEND;\n/\nGRANT EXECUTE ON usp_DeleteOrder_PK TO ShopUser;", sql["usp_DeleteOrder_PK"]);
            // A query that returns rows opens its cursor inside a package, which the grant names.
            string getAll = sql["usp_GetOrder_All"];
            Assert.Contains("BEGIN\nOPEN :RefCursor FOR SELECT", getAll);
            // The package name is G_ followed by the procedure name.
            Assert.EndsWith("END G_usp_GetOrder_All;\n/\nGRANT EXECUTE ON G_usp_GetOrder_All TO ShopUser;", getAll);
        }

        [Fact]
        public void PagingParametersTakeThePrefixOfEachCall()
        {
            // The prefix argument goes in front of the parameter name, so the same call serves :
            // for Oracle and @ for SQL Server.
            Assert.Equal(":StartingRowNumber", DataPaging.GetDirectPagingParameters(":")[0].ParameterName);
            Assert.Equal("@StartingRowNumber", DataPaging.GetDirectPagingParameters("@")[0].ParameterName);
        }

        [Fact]
        public void TheCursorOpensOnTheOuterSelectOnly()
        {
            // The inner SELECT is left untouched, and only the leading one gets the OPEN ... FOR
            // prefix.
            var select = new System.Text.StringBuilder("SELECT \"Id\" FROM (SELECT \"Id\" FROM \"Order\") o");
            Assert.Equal("OPEN :RefCursor FOR SELECT \"Id\" FROM (SELECT \"Id\" FROM \"Order\") o",
                DatabaseRefCursor.FormatSelectStatementForCursor(select, ":RefCursor").ToString());
        }

        [Fact]
        public void VirtualStoredProceduresGoToOneResxAndTheProviderReadsThem()
        {
            Configuration c = Start(DataStoreTypes.DbmsSQLServer);
            var dal = DataLayer(SqlServerModel(), c);
            string resx = dal["Generated.VirtualStoredProcedures.resx"];
            // The resx entry name is the bracketed procedure name.
            // ProcedureStorageLocationProvider lists the same string and DataProvider passes it to
            // GetData, so all three must match.
            Assert.Contains("<data name=\"[dbo].[usp_GetOrders_PK]\">", resx);
            Assert.Contains("WHERE ( [Id] = @Id )", resx);
            Assert.Contains("\"[dbo].[usp_GetOrders_PK]\"", dal["Generated/ProcedureStorageLocationProvider"]);
            Assert.Contains("GetData(sqlcon, tran, \"[dbo].[usp_GetOrders_PK]\", sps)", dal["Generated/DataProvider"]);
        }

        [Fact]
        public void DataLayerCompilesWithItsSupportFiles()
        {
            Configuration c = Start(DataStoreTypes.DbmsSQLServer);
            EntityModel em = SqlServerModel();
            var dal = DataLayer(em, c);
            // Writes Shop.Data.dll to the temp folder, with System.Transactions.dll added to the
            // framework references.
            Assert.Equal("", Compile(dal, "Shop.Data", "System.Transactions.dll"));
            // The selected procedure dbo.GetCustomerOrders becomes a provider method on its container, Orders.
            Assert.Contains("public List<Orders> GetOrdersBy(Int32? customerId, out Int32 count)", dal["Generated/DataProvider"]);
            // The interface key ends in .cs and the provider key has no extension, but neither
            // matches NotCSharp, so both are compiled.
            Assert.Contains("List<Orders> GetOrdersBy(Int32? customerId, out Int32 count);", dal["Generated/IDataProvider.cs"]);
        }

        [Fact]
        public void BusinessLayerCompilesWithCachingAndSupportFiles()
        {
            Configuration c = Start(DataStoreTypes.DbmsSQLServer);
            EntityModel em = SqlServerModel();
            // Each test compiles its data layer under its own name, here Shop.Data.B, so the
            // business layer can reference that dll and the tests' temp outputs stay apart.
            Assert.Equal("", Compile(DataLayer(em, c), "Shop.Data.B", "System.Transactions.dll"));
            var bll = BusinessLayer(em, c);
            Assert.Equal("", Compile(bll, "Shop.Business", Path.Combine(Path.GetTempPath(), "Shop.Data.B.dll"), "System.Web.dll"));
            Assert.Contains("Generated/Durable/CacheManager.cs", bll.Keys);
        }

        [Fact]
        public void AsmxAndWcfSoapAndRestServicesCompileWithTheirConfigFiles()
        {
            Configuration c = Start(DataStoreTypes.DbmsSQLServer);
            c.UseClassLibraryForWCF = false;
            EntityModel em = SqlServerModel();
            Assert.Equal("", Compile(DataLayer(em, c), "Shop.Data.S", "System.Transactions.dll"));
            Assert.Equal("", Compile(BusinessLayer(em, c), "Shop.Business.S", Path.Combine(Path.GetTempPath(), "Shop.Data.S.dll"), "System.Web.dll"));
            // The service compilations reference both earlier assemblies plus the web,
            // serialization and WCF libraries.
            string[] refs = { Path.Combine(Path.GetTempPath(), "Shop.Data.S.dll"), Path.Combine(Path.GetTempPath(), "Shop.Business.S.dll"), "System.Web.dll",
                "System.Web.Services.dll", "System.Runtime.Serialization.dll", "System.ServiceModel.dll", "System.ServiceModel.Web.dll", "System.ServiceModel.Activation.dll" };
            // WSFilesGenerator adds the host and configuration files. NotCSharp keeps its .asmx,
            // .svc, .config and .asax outputs out of the compile.
            var asmx = Run(new ASMXGenerator(null, em, c), new WSFilesGenerator(c, false));
            Assert.Equal("", Compile(asmx, "Shop.Asmx", refs));
            Assert.Contains("ServiceInterface.asmx", asmx.Keys);
            var soap = Run(new WCFGenerator(null, em, c), new WSFilesGenerator(c, false));
            Assert.Equal("", Compile(soap, "Shop.Wcf", refs));
            Assert.Contains("<service name=\"Shop.Services.ServiceInterface\"", soap["Web.config"]);
            Assert.Contains("ServiceInterface.svc", soap.Keys);
            // This changes the same configuration used for the SOAP run, and the REST output then
            // includes Global.asax.
            c.GenerateWcfRest = true;
            var rest = Run(new WCFGenerator(null, em, c), new WSFilesGenerator(c, false));
            Assert.Equal("", Compile(rest, "Shop.Rest", refs));
            Assert.Contains("Global.asax", rest.Keys);
        }

        [Fact]
        public void AspNetPagesUserControlsSiteMapAndApplicationFilesCompile()
        {
            Configuration c = Start(DataStoreTypes.DbmsSQLServer);
            EntityModel em = SqlServerModel();
            Assert.Equal("", Compile(DataLayer(em, c), "Shop.Data.U", "System.Transactions.dll"));
            Assert.Equal("", Compile(BusinessLayer(em, c), "Shop.Business.U", Path.Combine(Path.GetTempPath(), "Shop.Data.U.dll"), "System.Web.dll"));
            var asp = Run(new ASPContentPageGenerator(null, em, c), new ASPObjectDataSourceModelViewGenerator(null, em, c),
                new ASPSiteMapGenerator(null, em, c), new ASPApplicationFilesGenerator(null, em, c));
            // Compiled against both layer assemblies; .aspx, .ascx, .sitemap and .config outputs
            // are left out, so only the C# outputs compile.
            Assert.Equal("", Compile(asp, "Shop.UI", Path.Combine(Path.GetTempPath(), "Shop.Data.U.dll"), Path.Combine(Path.GetTempPath(), "Shop.Business.U.dll"),
                "System.Web.dll", "System.Web.Extensions.dll", "System.Drawing.dll"));
            // Matched by suffix because the keys can include a container folder in front of the
            // page name.
            Assert.Contains(asp.Keys, k => k.EndsWith("InsertOrders.aspx"));
            Assert.Contains(asp.Keys, k => k.EndsWith("InsertOrders.ascx"));
            Assert.Contains("<siteMapNode", asp["Web.sitemap"]);
            Assert.Contains("Web.config", asp.Keys);
        }
    }
}
