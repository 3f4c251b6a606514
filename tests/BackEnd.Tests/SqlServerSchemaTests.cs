/*
 * Runs the schema reader, the entity model generator, the dependency pick lists and the
 * processing-instruction export against one small Shop database. Each test opens its own
 * DatabaseObjectsProvider in a using block. DatabaseObjects wraps that provider and exposes
 * tables, views and stored procedures keyed by ObjectName. The model generator test creates a
 * GenerationManager before generating.
 */
using System;
using System.IO;
using System.Linq;
using AlleNor.Collections;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.SqlServer;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.MetaData;
using FenveRel.ProcessingInstructionsManager;
using Table = Microsoft.SqlServer.Management.Smo.Table;
using Xunit;
using DataColumn = AlleNor.DBMS.MetaData.DataColumn;

namespace BackEnd.Tests
{
    /// <summary>
    /// The SQL Server schema reader and the processing-instructions export on the small database Data/SqlServer/server.xml, read through the SMO stand-in.
    /// </summary>
    [Collection("GenerationManager")]
    public class SqlServerSchemaTests
    {
        /// <summary>
        /// Data Source is a folder beside the test binaries, not a server name; Initial Catalog
        /// picks Shop, which the first test reads back as ActiveDBName.
        /// </summary>
        static readonly string ShopConnection = "Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SqlServer")
            + ";Initial Catalog=Shop;Integrated Security=True";

        /// <summary>
        /// Builds a dbo-schema ObjectName whose other parts are null, e.g. Dbo("Customer",
        /// "Table"); lookups into db.Tables depend on it being equal to the keys the provider
        /// produced.
        /// </summary>
        static ObjectName Dbo(string name, string type) => new ObjectName(null, null, "dbo", name, null, type);

        [Fact]
        public void ReadsTheSchemaAndHonoursTheSelectionGroup()
        {
            using (var provider = new DatabaseObjectsProvider(ShopConnection, null))
            {
                var db = new DatabaseObjects(provider);
                Assert.Equal("Shop", provider.ActiveDBName);
                // Names are sorted so the check does not depend on the order the provider reads
                // tables.
                Assert.Equal(new[] { "Customer", "Orders" }, db.Tables.Keys.Select(k => k.SchemaObject).OrderBy(n => n));
                Assert.Equal("BigOrders", db.Views.Keys.Single().SchemaObject);
                Assert.Equal("GetCustomerOrders", db.StoredProcedures.Keys.Single().SchemaObject);

                Table customer = db.Tables[Dbo("Customer", "Table")];
                DataView<DataColumn> view = provider.DeriveMetaData(customer);
                Assert.Equal("Customers who order", view.Description);
                DataColumn id = view.Columns.Single(c => c.DataSourceName == "Id");
                // Id is expected to be an identity column that is in the primary key and does not
                // allow nulls.
                Assert.True(id.IsIdentity && id.InPrimaryKey && !id.IsNullable);
                DataColumn phone = view.Columns.Single(c => c.DataSourceName == "Phone");
                Assert.Equal("nvarchar", phone.DataType);
                // Phone is a user-defined type over nvarchar(20): DataType reports the base type,
                // DBUserDefinedTypeInfo the type's own name, MaxLength the length 20.
                Assert.Equal("Phone", phone.DBUserDefinedTypeInfo.Name);
                Assert.Equal(20, phone.MaxLength);
                Assert.Equal(new[] { "Id" }, provider.FindPrimaryKeys(db.Tables[Dbo("Orders", "Table")]));

                // The Customer table's extended properties become processing requests aimed at
                // tables; there is exactly one, an entity-name request with the value Client.
                ProcessingRequest request = provider.DeriveProcessingRequests(customer.ExtendedProperties, ProcessingRequest.Targets.Table).Single();
                Assert.Equal(ProcessingRequest.Types.EntityName, request.Type);
                Assert.Equal("Client", request.Value);

                // One named group, first "Include" over Customer, is handed to the provider;
                // renaming the same object to "Exclude" flips the next GetUserTables call from
                // Customer to everything else, here Orders.
                var tables = new NamedGroup<SchemaObjectInfo>("Include", new[] { new SchemaObjectInfo(new ObjectName("Customer", "dbo")) });
                provider.ObjectSelectionModifier = new SelectionGroup(tables, null, null, null);
                Assert.Equal("Customer", provider.GetUserTables().Single().Name);
                tables.Name = "Exclude";
                Assert.Equal("Orders", provider.GetUserTables().Single().Name);
            }
        }

        [Fact]
        public void BuildsTheEntityModelFromTheSchema()
        {
            GenerationManager.Create(new Configuration());
            using (var provider = new DatabaseObjectsProvider(ShopConnection, null))
            {
                EntityModel model = new SQLEntityModelGenerator(new DatabaseObjects(provider), null, new TableGroupInfo(), null).GetSource();
                // Customer appears as Client because of its entity-name extended property; the
                // BigOrders view becomes an entity too, the procedure does not.
                Assert.Equal(new[] { "BigOrders", "Client", "Orders" }, model.Entities.Select(e => e.Name).OrderBy(n => n));
                TableView orders = model.Entities.Single(e => e.Name == "Orders").Tables.Single();
                Assert.Equal(new[] { "Id" }, orders.PrimaryKey);
                DBRelationship toCustomer = Assert.Single(orders.ParentRelationships);
                Assert.Equal("Customer", toCustomer.TableName);
                // Each pair is written "column>related column": Orders.CustomerId refers to
                // Customer.Id.
                Assert.Equal(new[] { "CustomerId>Id" }, toCustomer.IncludedColumns.Select(c => c.ColumnName + ">" + c.RelatedColumnName));
            }
        }

        [Fact]
        public void PickListsCarryTheDependencies()
        {
            using (var provider = new DatabaseObjectsProvider(ShopConnection, null))
            {
                var db = new DatabaseObjects(provider);
                // DependencyTypes.Both fills both lists: Orders requires Customer, while BigOrders
                // and GetCustomerOrders depend on Orders.
                var tables = new TableInfoCollection(db, TableInfoCollection.DetermineVirtualizedTable, DependencyTypes.Both);
                SchemaObjectInfo orders = tables.Items.Single(i => i.Name.SchemaObject == "Orders");
                Assert.Equal(new[] { "Customer" }, orders.RequiredObjects.Select(n => n.SchemaObject));
                Assert.Equal(new[] { "BigOrders", "GetCustomerOrders" }, orders.DependentObjects.Select(n => n.SchemaObject));
                Assert.False(orders.IsReadOnly);

                var views = new ViewInfoCollection(db, ViewInfoCollection.DetermineVirtualizedTable, DependencyTypes.Required);
                ViewInfo bigOrders = Assert.IsType<ViewInfo>(views.Items.Single());
                // DetermineVirtualizedTable resolves the view to the one table it reads, Orders.
                Assert.Equal(Dbo("Orders", "Table"), bigOrders.VirtualizedTable);
                Assert.False(bigOrders.IsReadOnly);

                var procedures = new StoredProcedureInfoCollection(db, StoredProcedureInfoCollection.DetermineVirtualizedTable, DependencyTypes.Required);
                var procedure = Assert.IsType<StoredProcedureInfo>(procedures.Items.Single());
                Assert.Equal("Orders", procedure.RequiredObjects.Single().SchemaObject);
                // Unlike the table and the view, the procedure entry is expected to be read-only.
                Assert.True(procedure.IsReadOnly);
                // ServerName comes from the database description, not from the connection string's
                // Data Source.
                Assert.Equal("SHOPSRV", procedures.ServerName);
            }
        }

        [Fact]
        public void ExportsTheOxyPropertiesToXmlFiles()
        {
            // A unique temporary folder, deleted in the finally block whether or not the asserts
            // pass.
            string folder = Path.Combine(Path.GetTempPath(), "pi-" + Guid.NewGuid().ToString("N"));
            var manager = new ProcessingInstructionsManager();
            var source = new SourceInfo { ConnectionString = ShopConnection, ProcessingInstructionsPath = folder };
            try
            {
                // An empty connection string is expected to throw ArgumentException.
                Assert.Throws<ArgumentException>(() => manager.ExportProcessingInstructions(new SourceInfo { ConnectionString = "", ProcessingInstructionsPath = folder }));

                // On success the source is marked Processed with no errors, and Properties.OxyXpm
                // holds the entity-name and field-name properties.
                manager.ExportProcessingInstructions(source);
                Assert.True(source.Processed);
                Assert.Null(source.ProcessingErrors);
                string properties = File.ReadAllText(Path.Combine(folder, "Properties.OxyXpm"));
                Assert.Contains("Oxy_EntityName", properties);
                Assert.Contains("Oxy_FieldName", properties);

                // A fresh SourceInfo on the same folder checks that the exported files are
                // detected and set ContainsProcessingInstructions.
                var reread = new SourceInfo { ConnectionString = ShopConnection, ProcessingInstructionsPath = folder };
                Assert.True(manager.HasFileBasedProcessingInstructions(reread));
                Assert.True(reread.ContainsProcessingInstructions);
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
