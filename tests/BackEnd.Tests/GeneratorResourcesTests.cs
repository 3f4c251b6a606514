using System.Collections.Generic;
using System.Linq;
using AlleNor.Collections;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.MetaData;
using Xunit;
using Attribute = AlleNor.Modelling.Attribute;
using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

namespace BackEnd.Tests
{
    /// <summary>
    /// The generators' resources on a small model built by hand (two tables with a key and a
    /// foreign key, and a view), the way GenerationSession runs them: GenerationManager.Create first.
    /// </summary>
    public class GeneratorResourcesTests
    {
        static DataColumn Col(string table, string name, string type, int len, bool nullable, bool identity, bool pk, bool fk, SimpleSearchabilityTypes s)
        {
        	return new DataColumn(name, type, len, nullable, identity, pk, fk, name, false, false, s, "dbo", table, null, type == "Decimal" ? "18" : null, type == "Decimal" ? "2" : null, false);
        }
        static TableView Table(EntityModel em, string name, TableViewTypes type, params DataColumn[] cols)
        {
        	var dv = new DataView<DataColumn>(name, "dbo");
        	foreach (var c in cols) dv.Columns.Add(c);
        	var t = new TableView(dv);
        	t.Type = type;
        	t.ParentEntityName = name;
        	t.IdentifierQuoteOpen = '['; t.IdentifierQuoteClose = ']';
        	foreach (var c in cols) if (c.InPrimaryKey) t.PrimaryKey.Add(c.Name);
        	bool view = type == TableViewTypes.DBView;
        	t.InsertDisabled = view; t.UpdateDisabled = view; t.DeleteDisabled = view;
        	var e = new Entity(name); e.ShortName = name;
        	e.Tables.Add(t);
        	em.Entities.Add(e);
        	return t;
        }
        static EntityModel Model()
        {
        	var em = new EntityModel();
        	em.SetAttributeValue(WellKnownAttributes.DbStatementParameterPrefix, "@");
        	em.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteOpen, "[");
        	em.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteClose, "]");
        	em.SetAttributeValue(WellKnownAttributes.DbmsSupportsMultipleStatementsPerCall, "True");
        	em.SetAttributeValue(WellKnownAttributes.TargetServerName, "SRV1");
        	em.SetAttributeValue(WellKnownAttributes.TargetDatabaseName, "Shop");
        	em.SetAttributeValue(WellKnownAttributes.ApplicationName, "Shop.Data");
        	em.OperationsThatRequireRefCursor = new List<DataCentricOperationTypes>();
        	var S = SimpleSearchabilityTypes.Indexable; var F = SimpleSearchabilityTypes.FreeTextSearch; var R = SimpleSearchabilityTypes.Range;
        	var cust = Table(em, "Customer", TableViewTypes.DBTable,
        		Col("Customer", "Id", "Int32", 4, false, true, true, false, S),
        		Col("Customer", "Name", "String", 50, false, false, false, false, F),
        		Col("Customer", "Email", "String", 100, true, false, false, false, F));
        	var ord = Table(em, "Order", TableViewTypes.DBTable,
        		Col("Order", "Id", "Int32", 4, false, true, true, false, S),
        		Col("Order", "CustomerId", "Int32", 4, false, false, false, true, S),
        		Col("Order", "OrderDate", "DateTime", 8, false, false, false, false, R),
        		Col("Order", "Total", "Decimal", 9, false, false, false, false, R));
        	Table(em, "CustomerOrders", TableViewTypes.DBView,
        		Col("CustomerOrders", "CustomerName", "String", 50, false, false, false, false, F),
        		Col("CustomerOrders", "OrderId", "Int32", 4, false, false, false, false, S),
        		Col("CustomerOrders", "Total", "Decimal", 9, false, false, false, false, R));
        	var fk = new DBRelationship("FK_Order_Customer", "1", "Customer", "dbo", TableRelationshipTypes.ManyToOne, "Customer");
        	fk.IncludedColumns.Add(new ColumnPair("CustomerId", "Id", "CustomerId", "Id"));
        	var pk = new DBRelationship("FK_Order_Customer", "1", "Order", "dbo", TableRelationshipTypes.OneToMany, "Order");
        	pk.OwnerObject = new ObjectName(null, null, "dbo", "Order", null, "table");
        	pk.IncludedColumns.Add(new ColumnPair("Id", "CustomerId", "Id", "CustomerId"));
        	ord.ParentRelationships.Add(fk);
        	if (cust.ChildRelationships == null) cust.ChildRelationships = new List<DBRelationship>();
        	cust.ChildRelationships.Add(pk);
        	return em;
        }
        static Configuration Config(DataStoreTypes store)
        {
        	var c = new Configuration();
        	c.DataStoreType = store;
        	c.VirtualLocation = null;
        	c.StoredProcedureUsers = new[] { "ShopUser" };
        	c.PrimaryDataNamespace = "Shop.Data";
        	c.PrimaryBusinessNamespace = "Shop.Business";
        	c.UINamespace = "Shop.UI";
        	c.DataProviderClassName = "DataProvider";
        	c.BusinessServiceClassName = "BusinessService";
        	c.PagingInfoClassName = "PagingInfo";
        	c.ServiceMapperClassName = "ServiceMapper";
        	c.CacheManagerClassName = "CacheManager";
        	c.WCFServiceName = "ShopService"; c.ASMXServiceName = "ShopService";
        	c.WCFNamespaceAttribute = "http://shop/"; c.ASMXNamespaceAttribute = "http://shop/";
        	c.FrameworkVersion = "4.0";
        	c.UniversalClassHeader = "Generated code"; c.ServiceInterfaceNamespace = "Shop.Services";
        	c.DBConnectionString = "Data Source=SRV1;Initial Catalog=Shop;Integrated Security=True";
        	return c;
        }
        static void Constants(GenerationManager gm)
        {
        	var g = new NamedGroup<Attribute>("Constants");
        	string[] kv = {
        		"TEXT_SPNAME_PREFIX","oSP_", "TEXT_SPNAME_SELECT_PREFIX","SEL_", "TEXT_SPNAME_INSERT_PREFIX","INS_",
        		"TEXT_SPNAME_UPDATE_PREFIX","UPD_", "TEXT_SPNAME_DELETE_PREFIX","DEL_",
        		"TEXT_POSTFIX_CUSTOM_QUERY","_CQ", "TEXT_POSTFIX_FOREIGN_KEY_QUERY","_FK", "TEXT_POSTFIX_PAGED_QUERY","_PQ",
        		"TEXT_POSTFIX_PRIMARY_KEY_QUERY","_PK", "TEXT_POSTFIX_RESOLVED_QUERY","_RQ", "TEXT_POSTFIX_SEARCH_QUERY","_SQ",
        		"TEXT_IDENTITY_DB_FUNCTION","SCOPE_IDENTITY()", "MAXLENGTH_ENTITY_SHORTNAME","44",
        		"MainViewFileNameFormat","{0}View", "GET_ENTITY_METHODNAME_TEXT_PREFIX","Get", "GETALL_ENTITY_METHODNAME_TEXT_PREFIX","GetAll", "GET_RESOLVED_ENTITY_METHODNAME_TEXT_PREFIX","GetResolved", "GET_EXECUTE_SP_TEXT_PREFIX","Execute", "SEARCH_ENTITY_METHODNAME_TEXT_PREFIX","Search", "INSERT_ENTITY_METHODNAME_TEXT_PREFIX","Insert", "UPDATE_ENTITY_METHODNAME_TEXT_PREFIX","Update", "DELETE_ENTITY_METHODNAME_TEXT_PREFIX","Delete", "DELETEALL_ENTITY_METHODNAME_TEXT_PREFIX","DeleteAll", "BasicViewFileNameFormat","{0}BasicView", "INTERCEPT_MECHANISM","PartialMethod",
        	};
        	for (int i = 0; i < kv.Length; i += 2) g.Items.Add(new Attribute(kv[i], kv[i + 1]));
        	gm.DynamicConstants = new DynamicConstantsProvider(g);
        }

        static string Text(IPersistanceAttributesProvider<EntityModel> gen, string name)
        {
            return gen.GetPersistanceAttributes().First(a => a.PersistanceName.ToString() == name).Data.ToString();
        }

        [Fact]
        public void SqlServerCrudProcedureIsCreatedInTheDatabaseAndGrantedToEachUser()
        {
            Configuration cfg = Config(DataStoreTypes.DbmsSQLServer);
            Constants(GenerationManager.Create(cfg));
            string sql = Text(new DBStoredProceduresWithPermissions(cfg, DBStatementClassifications.Update, null, Model()), "[dbo].[oSP_UPD_Order]");
            Assert.StartsWith("USE [Shop]\nGO\n", sql);
            Assert.Contains("CREATE PROC [dbo].[oSP_UPD_Order] ( @CustomerId int , @OrderDate datetime , @Total decimal(18,2) , @Id int  )\nAS\nUPDATE [dbo].[Order]", sql);
            Assert.Contains("GRANT EXECUTE ON [dbo].[oSP_UPD_Order] TO ShopUser", sql);
            Assert.DoesNotContain("/* --", sql);
        }

        [Fact]
        public void DataLayerSupportFilesNameTheSqlServerProviderAndKeepNoPlaceholder()
        {
            Configuration cfg = Config(DataStoreTypes.DbmsSQLServer);
            Constants(GenerationManager.Create(cfg));
            var files = new DataLayerFilesGenerator(cfg).GetPersistanceAttributes();
            Assert.Equal(16, files.Count);
            Assert.Contains("SqlClientFactory.Instance", files[0].Data.ToString());
            Assert.All(files, f => Assert.DoesNotContain("PENDING", f.Data.ToString()));
        }
    }
}
