/*
 * Tests for the SQL statement generators and the type mappers. Each generator test first calls
 * StartRun, which creates the generation manager for a configuration and installs the constants
 * table on it. It then builds the one-table Customer model from CreateCustomerModel, runs one or
 * more statement generators over it and checks fragments of the generated SQL text. StartRun runs
 * before any generator is constructed, so the manager already carries the constants when a
 * generator is built. The two type-mapping tests call StringTypesMapper directly and reach an
 * internal mapper through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using AlleNor.Collections;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.SqlServer;
using AlleNor.Modelling;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.TypeMapping;
using Xunit;

using Attribute = AlleNor.Modelling.Attribute;

namespace BackEnd.Tests
{
    public class GeneratorsTests
    {
        // The dynamic constants the statement generators read (normally DynamicConstantsInfo in the data-exchange folder).
        private static readonly string[,] Constants =
        {
            { "TEXT_SPNAME_PREFIX", "usp_" }, { "TEXT_SPNAME_SELECT_PREFIX", "Select_" }, { "TEXT_SPNAME_INSERT_PREFIX", "Insert_" },
            { "TEXT_SPNAME_UPDATE_PREFIX", "Update_" }, { "TEXT_SPNAME_DELETE_PREFIX", "Delete_" },
            { "TEXT_POSTFIX_PRIMARY_KEY_QUERY", "_PK" }, { "TEXT_POSTFIX_FOREIGN_KEY_QUERY", "_FK" }, { "TEXT_POSTFIX_PAGED_QUERY", "_Paged" },
            { "TEXT_POSTFIX_SEARCH_QUERY", "_S" }, { "TEXT_POSTFIX_CUSTOM_QUERY", "_C" }, { "TEXT_POSTFIX_RESOLVED_QUERY", "_R" },
            { "TEXT_POSTFIX_GET_ALL", "_All" }, { "TEXT_IDENTITY_DB_FUNCTION", "SCOPE_IDENTITY()" }, { "MAXLENGTH_ENTITY_SHORTNAME", "44" },
        };

        /// <summary>
        /// Builds a configuration with paging statements turned off and registers the constants on
        /// the manager created for it. The configuration is returned so a test can change it, as
        /// the search test does, and pass it to each generator.
        /// </summary>
        private static Configuration StartRun()
        {
            Configuration config = new Configuration { GeneratePagingStatements = false };
            NamedGroup<Attribute> constants = new NamedGroup<Attribute>("DynamicConstants");
            // GetLength(0) is the number of rows, 14 here; column 0 of each row is the constant's
            // name and column 1 its value.
            for (int i = 0; i < Constants.GetLength(0); i++)
                constants.Items.Add(new Attribute(Constants[i, 0], Constants[i, 1]));
            GenerationManager.Create(config).DynamicConstants = new DynamicConstantsProvider(constants);
            return config;
        }

        // One table dbo.Customer(CustomerId int identity primary key, Name nvarchar(50)).
        private static EntityModel CreateCustomerModel()
        {
            EntityModel model = new EntityModel();
            // The model-level parameter prefix "@" and the bracket quotes are what make the
            // asserted text look like "[CustomerId] = @CustomerId".
            model.SetAttributeValue(WellKnownAttributes.DbStatementParameterPrefix, "@");
            model.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteOpen, "[");
            model.SetAttributeValue(WellKnownAttributes.DbIdentifierQuoteClose, "]");
            // Insert, update and delete are all enabled on the table, so each of the four
            // generators has something to emit.
            TableView customer = new TableView("Customer", "dbo")
            {
                ParentEntityName = "Customer", IdentifierQuoteOpen = '[', IdentifierQuoteClose = ']',
                InsertDisabled = false, UpdateDisabled = false, DeleteDisabled = false,
            };
            // The fifth to seventh arguments are true only for CustomerId; the insert assertion
            // below expects only [Name] in the column list, so the key column is left out of
            // inserts.
            customer.Columns.Add(new DataColumn("CustomerId", "Int32", 4, false, true, true, false, "CustomerId", false, false,
                SimpleSearchabilityTypes.None, "dbo", "Customer", null, null, null, false));
            customer.Columns.Add(new DataColumn("Name", "String", 50, false, false, false, false, "Name", false, false,
                SimpleSearchabilityTypes.None, "dbo", "Customer", null, null, null, false));
            // This key supplies the WHERE condition asserted for the select by key, the update and
            // the delete.
            customer.PrimaryKey.Add("CustomerId");
            Entity entity = new Entity("Customer");
            entity.Tables.Add(customer);
            model.Entities.Add(entity);
            return model;
        }

        [Fact]
        public void GeneratesCrudStatementsForATable()
        {
            Configuration config = StartRun();
            EntityModel model = CreateCustomerModel();

            // Each generator takes null as its first argument, plus the model and configuration,
            // and returns its statements as a list of TableStatement.
            List<TableStatement> selects = new DBSelectStatements(null, model, config).GetStatements();
            List<TableStatement> inserts = new DBInsertStatements(null, model, config).GetStatements();
            List<TableStatement> updates = new DBUpdateStatements(null, model, config).GetStatements();
            List<TableStatement> deletes = new DBDeleteStatements(null, model, config).GetStatements();

            // Single also checks that exactly one primary-key select exists; zero or two would
            // throw.
            string byKey = selects.Single(s => s.QueryType == DataCentricOperationTypes.PrimaryKeys).Statement.ToString();
            Assert.Contains("FROM [dbo].[Customer]", byKey);
            Assert.Contains("WHERE ( [CustomerId] = @CustomerId )", byKey);
            // The one table yields exactly one insert, so Single fits here.
            string insert = inserts.Single().Statement.ToString();
            Assert.Contains("INSERT INTO [dbo].[Customer] ( [Name] )", insert);
            Assert.Contains("@Name", insert);
            // The update list may hold more than one statement, so only the first one typed Update
            // is checked.
            string update = updates.First(s => s.QueryType == DataCentricOperationTypes.Update).Statement.ToString();
            Assert.Contains("[Name] = @Name", update);
            Assert.Contains("[CustomerId] = @CustomerId", update);
            string delete = deletes.First().Statement.ToString();
            Assert.Contains("DELETE", delete);
            Assert.Contains("[CustomerId] = @CustomerId", delete);
        }

        [Fact]
        public void AnUpdateConstraintOnAColumnTheTableLacksIsDroppedWithAnError()
        {
            Configuration config = StartRun();
            EntityModel model = CreateCustomerModel();
            // The constraint text names a Region column, which the Customer table does not have.
            model.Entities[0].Tables[0].ProcessingRequests = new List<ProcessingRequest> { new ProcessingRequest("CrudConstraint", null,
                "Update~Region::'North'", ProcessingRequest.Targets.Table, ProcessingRequest.Types.CrudConstraint) };
            DBUpdateStatements generator = new DBUpdateStatements(null, model, config);

            // The update is still produced with its key condition, and the constraint value
            // 'North' is left out.
            string update = generator.GetStatements().First(s => s.QueryType == DataCentricOperationTypes.Update).Statement.ToString();

            Assert.Contains("[CustomerId] = @CustomerId", update);
            Assert.DoesNotContain("North", update);
            // The dropped constraint is reported in the generator's ActivityMessages, with the
            // column named as Customer.Region.
            Assert.Contains(generator.ActivityMessages.Messages, m => m.Text.Contains("Customer.Region"));
        }

        [Fact]
        public void SearchStatementsExcludeDoesNotContainMatchesKeepTheRangePrefixAndCountOnlyMatchingRows()
        {
            Configuration config = StartRun();
            // Paging is switched on after StartRun, so the paged count statement asserted at the
            // end is generated.
            config.GeneratePagingStatements = true;
            EntityModel model = CreateCustomerModel();
            // The ":" prefix overrides the "@" set in CreateCustomerModel, so every expected
            // parameter name starts with ":".
            model.SetAttributeValue(WellKnownAttributes.DbStatementParameterPrefix, ":");
            model.SetAttributeValue(WellKnownAttributes.DbmsSupportsMultipleStatementsPerCall, "false");
            TableView customer = model.Entities[0].Tables[0];
            // A range search on CustomerId produces a Start parameter for that column, as in
            // ":StartCustomerId".
            customer.Columns[0].SimpleSearchability = SimpleSearchabilityTypes.Range;
            customer.Columns[1].SimpleSearchability = SimpleSearchabilityTypes.FullTextSearchDoesNotContain;
            // One search definition using the Intersection algorithm; the Single call below needs
            // it to produce exactly one custom search query.
            customer.SearchDefinitions = new List<SearchInfo> { new SearchInfo(SearchAlgorithms.Intersection, null) };

            List<TableStatement> selects = new DBSelectStatements(null, model, config).GetStatements();

            string search = selects.Single(s => s.QueryType == DataCentricOperationTypes.CustomSearchQuery).Statement.ToString();
            Assert.Contains("NOT CONTAINS", search);
            Assert.Contains(":StartCustomerId", search);
            // The count statement's name is built from the constants: "Select_" + "dbo.Customer" +
            // "_S" + "_Paged" + "Cnt". It must carry the same range parameter as the search
            // itself.
            string count = selects.Single(s => s.Name.ToString() == "Select_dbo.Customer_S_PagedCnt").Statement.ToString();
            Assert.Contains(":StartCustomerId", count);
        }

        [Fact]
        public void MapsDatabaseTypesToClrTypes()
        {
            StringTypesMapper<SQLServerDBTypes, SystemValueTypes> mapper = new StringTypesMapper<SQLServerDBTypes, SystemValueTypes>();
            // SQL Server type names map to CLR type names: "int" becomes "Int32" and
            // "datetimeoffset" becomes "DateTimeOffset".
            Assert.Equal("Int32", mapper.MapType(new SQLServerDBTypes("int")));
            Assert.Equal("DateTimeOffset", mapper.MapType(new SQLServerDBTypes("datetimeoffset")));

            // TypeMapper is internal: SQL Server type -> common type -> CLR type, as the model generator and data layer use it.
            System.Type typeMapper = typeof(StringTypesMapper<,>).Assembly.GetType("AlleNor.Modelling.TypeMapping.TypeMapper");
            // Both methods are static and non-public, so Invoke gets null as its target.
            BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            // The chain runs "nvarchar" to the common type "String", and then "String" to the CLR
            // type "String".
            string common = (string)typeMapper.GetMethod("SQLServerDBTypeToCommonDBType", flags).Invoke(null, new object[] { "nvarchar" });
            Assert.Equal("String", common);
            Assert.Equal("String", typeMapper.GetMethod("CommonDBTypeToSystemType", flags).Invoke(null, new object[] { common }));
        }

        [Fact]
        public void MappingAnUnknownTypeNameFails()
        {
            StringTypesMapper<SQLServerDBTypes, SystemValueTypes> mapper = new StringTypesMapper<SQLServerDBTypes, SystemValueTypes>();
            // An unknown name surfaces as an ApplicationException wrapping the
            // InvalidOperationException from the lookup.
            System.ApplicationException e = Assert.Throws<System.ApplicationException>(() => mapper.MapType(new SQLServerDBTypes("nosuchtype")));
            Assert.IsType<System.InvalidOperationException>(e.InnerException);
        }
    }
}
