/*
 * Tests for the entity model: its XML round trip, the ASP.NET page and service-model writers, code
 * attributes and contexts, group names and naming helpers. Most tests call CreateManager first,
 * which creates the generation manager with a fresh configuration and one constant,
 * MAXLENGTH_ENTITY_SHORTNAME, set to 8. ModelEngine reads its constants from
 * GenerationManager.ActiveManager, so a manager must exist before an engine is built.
 * CreateCustomerClass supplies a two-field class that both the XML test and the page test use. The
 * page test also fills the manager's Context with template settings and then calls
 * TemplateProcessor.InitializeContext, before the page is constructed.
 */
using System.Collections.Generic;
using System.IO;

using AlleNor;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.MetaData.WCF;
using Xunit;

using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

namespace BackEnd.Tests
{
	/// <summary>
	/// The model (AlleNor.Modelling.MetaData) on the generation manager the program creates; the tests share the
	/// manager and the template state, so they run one after another.
	/// </summary>
	[Collection("GenerationManager")]
	public class ModelTests
	{
		/// <summary>
		/// A minimal MetaEngine over the given XML, with null as the base's second argument. It
		/// reports itself as the SQL entity model generator and takes its constants from the active
		/// manager rather than loading them.
		/// </summary>
		private sealed class ModelEngine : MetaEngine
		{
			public ModelEngine(string xml) : base(xml, null) { }
			public override KnownGenerators EngineName { get { return KnownGenerators.SQLEntityModelGenerator; } }
			protected override DynamicConstantsProvider LoadConstants() { return GenerationManager.ActiveManager.DynamicConstants; }
		}

		/// <summary>
		/// The manager is returned so tests can reach its Configuration and Context.
		/// </summary>
		private static GenerationManager CreateManager()
		{
			GenerationManager manager = GenerationManager.Create(new Configuration());
			manager.DynamicConstants = new DynamicConstantsProvider(new AlleNor.Collections.NamedGroup<Attribute>("Constants",
				new[] { new Attribute("MAXLENGTH_ENTITY_SHORTNAME", "8") }));
			return manager;
		}

		private static RuntimeClass CreateCustomerClass()
		{
			ClassField id = new ClassField("ID", "Int32", false, false, false, "ID", true, false, true, "The key", false, 4, false, false, true, false, false, false, false);
			ClassField name = new ClassField("Name", "String", true, false, false, "Name", false, false, false, "The name", false, 50, false, true, false, false, false, false, false);
			RuntimeClass customer = new RuntimeClass("Customer", new List<ClassField> { id, name }, "Shop.Business", ClassTypes.PrimaryModel, "public", "A customer", "Customer");
			customer.Properties = new List<ClassProperty>();
			// Each field gets one public property whose EncapsulatedField points back to it, which
			// is why the round trip expects two properties.
			foreach (ClassField field in customer.Fields)
			{
				ClassProperty property = new ClassProperty(new ReturnType(field.TypeName, "System", false), field.Name, field.Name, "public", false, false);
				property.EncapsulatedField = field;
				customer.Properties.Add(property);
			}
			return customer;
		}

		[Fact]
		public void ModelIsReadFromXmlAndWrittenBack()
		{
			CreateManager();
			// With null XML the engine starts from an empty model; GetEntity returns the named
			// entity, which the test then adds a table and a class to.
			ModelEngine first = new ModelEngine(null);
			Entity customer = first.GetEntity("CustomerAddresses");
			customer.Tables.Add(new TableView("CustomerAddresses", "dbo"));
			customer.Classes.Add(CreateCustomerClass());
			first.EntityModel.SetAttributeValue(WellKnownAttributes.PrimaryBusinessNamespace, "Shop.Business");
			// With the short-name limit of 8, "CustomerAddresses" becomes "Customer".
			// "CustomerOrders" would give the same name, so it becomes "Customer1", while "Order"
			// fits and is kept as is.
			Assert.Equal("Customer", customer.ShortName);
			Assert.Equal("Customer1", first.GetEntity("CustomerOrders").ShortName);
			Assert.Equal("Order", first.GetEntity("Order").ShortName);
			string xml = first.ToString();

			// The second engine parses the XML written by the first.
			ModelEngine second = new ModelEngine(xml);
			EntityModel model = second.EntityModel;

			// Entities keep their creation order after the round trip: CustomerOrders, the second
			// one created, sits at index 1.
			Assert.Same(model.Entities[1], model.FindEntity("CustomerOrders"));
			Assert.Equal("dbo", model.FindTable("CustomerAddresses", "dbo").Schema);
			// FindTable matches on schema as well as name, so the same table under "sales" is not
			// found.
			Assert.Null(model.FindTable("CustomerAddresses", "sales"));
			Assert.Equal(2, model.FindClass("Customer", ClassTypes.PrimaryModel).Properties.Count);
			Assert.Equal("Shop.Business", model.GetAttributeValue(WellKnownAttributes.PrimaryBusinessNamespace));
			string written = second.ToString();
			Assert.Contains("<Entity Name=\"CustomerAddresses\"", written);
			// Writing a re-read model reproduces the same text, so the XML form is stable across
			// round trips.
			Assert.Equal(written, new ModelEngine(written).ToString());
		}

		[Fact]
		public void DetailsPageIsWrittenWithMergeWrapAndTransformTemplates()
		{
			GenerationManager manager = CreateManager();
			Configuration config = manager.Configuration;
			manager.Context["387ACEDCBEF74863A387D46BD639F10D"] = ASPRenderModes.Inline;
			manager.Context["029510163510482a968E093D01440531"] = true;
			manager.Context["589CB2ED55CA46ca90415B7B576D676A"] = false;
			manager.Context["65A54BE24B694ddd8A12B7C290F648BA"] = config;
			manager.Context["946259D95AFD435c9B0D508B289465A1"] = "Shop.UI";
			manager.Context["ECCB44AD94FE43c397A2383DB2673300"] = "_Controls";
			manager.Context[KnownGenerators.ASPContentPageGenerator.ToString()] = null;
			// The template XML has three containers. Merge targets asp:Label, Wrap targets
			// asp:ValidationSummary with a FenveRelCodeMarkUp placeholder, and Transform targets
			// div with a stylesheet that copies everything but turns a TitleContainer div into a
			// section. The template bodies are entity-escaped because they are text inside each
			// Template element.
			manager.Context["AspTemplatesInfo_Ctx"] =
				"<TemplateContainers>" +
				"<Container Classification='Merge' TargetElementName='asp:Label' DisplayType='Unknown'><Template>&lt;asp:Label CssClass='Merged' /&gt;</Template></Container>" +
				"<Container Classification='Wrap' TargetElementName='asp:ValidationSummary' DisplayType='Unknown'><Template>&lt;div class='Wrapped'&gt;&lt;FenveRelCodeMarkUp /&gt;&lt;/div&gt;</Template></Container>" +
				"<Container Classification='Transform' TargetElementName='div' DisplayType='Unknown'><Template>" +
				"&lt;xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'&gt;" +
				"&lt;xsl:template match='@*|node()'&gt;&lt;xsl:copy&gt;&lt;xsl:apply-templates select='@*|node()'/&gt;&lt;/xsl:copy&gt;&lt;/xsl:template&gt;" +
				"&lt;xsl:template match='div[@class=\"TitleContainer\"]'&gt;&lt;section&gt;&lt;xsl:apply-templates select='node()'/&gt;&lt;/section&gt;&lt;/xsl:template&gt;" +
				"&lt;/xsl:stylesheet&gt;</Template></Container>" +
				"</TemplateContainers>";
			ActivityMessages<string> messages = new ActivityMessages<string>();
			// The templates are read from the context key named here, and any problems are
			// collected in messages.
			TemplateProcessor.InitializeContext("AspTemplatesInfo_Ctx", messages);

			EntityModel model = new EntityModel();
			Entity customer = new Entity("Customer");
			customer.Classes.Add(CreateCustomerClass());
			model.Entities.Add(customer);
			ASPContentPage page = new ASPContentPage("~/Site.master", customer, ASPViewTypes.DetailsView, model, false, "Details", false, "Code", "true", true);
			System.Text.StringBuilder written = new System.Text.StringBuilder();
			using (StringWriter output = new StringWriter(written))
				page.WriteText(output);
			// This is called on the same builder after WriteText; the assertion below expects no
			// "<!-- Register controls -->" marker to remain in the text.
			page.IncludeChildControlsRegistrationMarkUp(written);
			string text = written.ToString();

			Assert.True(page.IsValid);
			Assert.StartsWith("<%@ Page ", text);
			Assert.Contains("MasterPageFile=\"~/Site.master\"", text);
			// The merge adds CssClass="Merged" to the title label, whose ID comes from the entity
			// name and whose ToolTip comes from the class description "A customer".
			Assert.Contains("CssClass=\"Merged\" ID=\"CustomerTitleLabel\" Text=\"Customer\" ToolTip=\"A customer\" />", text);
			Assert.DoesNotContain("<!-- Register controls -->", text);
			// The wrap puts the validation summary where the placeholder stood inside the div.
			Assert.Contains("<div class=\"Wrapped\"><asp:ValidationSummary", text);
			Assert.Contains("<section>", text);
			// The transform replaced the TitleContainer div, so its class name is gone.
			Assert.DoesNotContain("TitleContainer", text);
		}

		[Fact]
		public void ServiceModelSectionListsTheServices()
		{
			Configuration config = CreateManager().Configuration;
			// A comma-separated list of binding names, which GetServiceBindingBehaviors turns into
			// the behaviors passed to ServiceInfo.
			config.ServicesBindingBehaviorList = "basicHttpBinding,wsHttpBinding";
			ServiceModel section = new ServiceModel(new[] { new ServiceInfo("OrderService", "IOrderService", "http://localhost:8731/Shop/", 4.0m, config.GetServiceBindingBehaviors()) });
			StringWriter output = new StringWriter();
			section.WriteText(output);
			string text = output.ToString();

			Assert.Contains("<system.serviceModel>", text);
			Assert.Contains("OrderService", text);
			Assert.Contains("IOrderService", text);
			Assert.Contains("</system.serviceModel>", text);
		}

		[Fact]
		public void SerializableWrittenWithParenthesesIsTheSerializableAttribute()
		{
			// Parsing "Serializable()" returns the shared Serializable instance itself, not a new
			// attribute.
			Assert.Same(CodeAttribute.Serializable, CodeAttribute.Convert(new[] { "Serializable()" })[0]);
		}

		[Fact]
		public void ACodeContextStripsItsRootNamespaceAndOneWithoutARootKeepsTheType()
		{
			// The root "Shop" is stripped from "Shop.Business.Customer", "System.Boolean" is
			// shortened to "Boolean", and a context with no root keeps the full name.
			Assert.Equal("Business.Customer", new CodeExpressionContext("Shop", null).ProccessReturnType("Shop.Business.Customer"));
			Assert.Equal("Boolean", new CodeExpressionContext("Shop", "Shop.Data").ProccessReturnType("System.Boolean"));
			Assert.Equal("Shop.Business.Customer", new CodeExpressionContext(null, null).ProccessReturnType("Shop.Business.Customer"));
		}

		[Fact]
		public void ATableWithoutASchemaGetsNoGroupName()
		{
			CreateManager();
			// Logical groups are built from the database schema, with "dbo" passed as the third
			// argument.
			EntityGroupsManager groups = new EntityGroupsManager(new TableGroupInfo { CreateLogicalGroups = true, UseDBSchemaToCreateLogicalGroups = true },
				new ActivityMessages<string>(), "dbo", KnownGenerators.SqlEntityModelGenerator.ToString());
			Entity entity = new Entity("Customer") { GroupName = "Old" };
			// A table with a null schema clears the entity's existing group name "Old" to null.
			groups.AssignGroupName(new TableView("Customer", null), entity);
			Assert.Null(entity.GroupName);
		}

		[Fact]
		public void NamingHelpersMakeIdentifiers()
		{
			CreateManager();
			// Parameters are camel-cased, and lowered keywords such as "class" and "int" get an
			// "@" prefix. Plurals append "List", and "1st.Name" turns its dot into an underscore
			// and gets a "Param" prefix because it starts with a digit.
			Assert.Equal("orderId", CLRNamingManager.GetIdentifierAsParameter("OrderId"));
			Assert.Equal("@class", CLRNamingManager.GetIdentifierAsParameter("Class"));
			Assert.Equal("@int", CLRNamingManager.GetIdentifierAsParameter("Int"));
			Assert.Equal("OrderLine", CLRNamingManager.GetIdentifierAsClass("orderLine"));
			Assert.Equal("OrderList", CLRNamingManager.GetPluralForm("Order"));
			Assert.Equal("Param1st_Name", CLRNamingManager.GetSafeIdentifier("1st.Name"));
		}
	}
}
