/*
 * Tests the DBMS metadata layer without a database. It covers property storage in XML files read
 * back by a second manager, the numbering of property activities, enrichment of a data view and
 * its column from Oxy_ processing requests, and ObjectName as a dictionary key. Inputs are built
 * in memory or in a temporary folder that is deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlleNor;
using AlleNor.DBMS;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.Configuration.Managers;
using AlleNor.DBMS.MetaData;
using Xunit;
using ObjectName = AlleNor.DBMS.ObjectName;

namespace BackEnd.Tests
{
	public class DbmsMetaDataTests
	{
		/// <summary>
		/// Builds an activity on server SRV and catalog Shop. The sub argument names a column (Id
		/// below), or is null for a property of the object itself.
		/// </summary>
		static PropertyActivityInfo Activity(string obj, string sub, string name, string value)
		{
			return new PropertyActivityInfo { ServerName = "SRV", CatalogName = "Shop", ObjectName = obj, SubObjectName = sub, Name = name, TextValue = value };
		}

		[Fact]
		public void XmlPropertyManager_StoresPropertiesInFilesThatASecondManagerReads()
		{
			string folder = Path.Combine(Path.GetTempPath(), "xpm-" + Guid.NewGuid().ToString("N"));
			try
			{
				var first = new XmlPropertyManager();
				first.StoreLocation = folder;
				// Loading from a folder that is still empty sets HasFailedToLoadAny. The second
				// manager, loading after Flush, no longer reports it.
				first.Initialize();
				first.Load();
				Assert.True(first.HasFailedToLoadAny);

				first.Save(new List<PropertyActivityInfo>
				{
					Activity("dbo.Orders", null, "Oxy_Cacheable", "true"),
					Activity("dbo.Orders", null, "Oxy_EntityName", "Order"),
					Activity("dbo.Orders", "Id", "Oxy_FieldName", "OrderId")
				});
				// Removing Oxy_EntityName before Flush leaves Oxy_Cacheable as the only
				// table-level property that the second manager reads.
				first.RemoveProperty("SRV", "Shop", "dbo.Orders", null, "Oxy_EntityName");
				Assert.True(first.HasPendingChanges);
				List<Exception> errors;
				Assert.True(first.Flush(out errors));
				Assert.Null(errors);

				var second = new XmlPropertyManager();
				second.StoreLocation = folder;
				second.Initialize();
				second.Load();

				Assert.False(second.HasFailedToLoadAny);
				var tableProps = second.GetProperties("SRV", "Shop", "dbo.Orders", null);
				Assert.Equal(new[] { "Oxy_Cacheable" }, tableProps.Select(p => p.Name).ToArray());
				Assert.Equal("true", tableProps[0].TextValue);
				var columnProps = second.GetProperties("SRV", "Shop", "dbo.Orders", "Id");
				Assert.Equal("OrderId", columnProps.Single().TextValue);
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void PropertyActivityManager_NumbersActivitiesAcrossClears()
		{
			var manager = new PropertyActivityManager();
			manager.Add(Activity("dbo.Orders", null, "Oxy_Cacheable", "true"));
			// A Property is accepted as well; the two additions get sequence ids 1 and 2 in the
			// order they were added.
			manager.Add(new Property(0, "Oxy_EntityName", null, 1, 1, 1, 0, "Order", null, 0));

			var activities = manager.GetActivities();
			Assert.Equal(new[] { 1, 2 }, activities.Select(a => a.SequenceId).ToArray());
			Assert.Equal("dbo.Orders", activities[0].ObjectName);
			Assert.Equal("Order", activities[1].TextValue);

			// Clearing empties the list but keeps the counter, so the next activity gets sequence
			// id 3, not 1.
			manager.ClearActivities();
			Assert.Empty(manager.GetActivities());
			manager.Add(Activity("dbo.Orders", null, "Oxy_Search_1", "x"));
			Assert.Equal(3, manager.GetActivities().Single().SequenceId);
		}

		/// <summary>
		/// Turns a property name and value into a request. The processed name also decides the
		/// request type, and the raw value is passed alongside its string form.
		/// </summary>
		static ProcessingRequest FromProperty(string propertyName, string value, ProcessingRequest.Targets target)
		{
			string name = ProcessingRequest.ProcessExtendedPropertyName(propertyName);
			return new ProcessingRequest(name, ProcessingRequest.GetExtendedPropertyValueAsString(value), value, target, ProcessingRequest.GetType(name));
		}

		[Fact]
		public void DataView_IsEnrichedFromOxyProcessingRequests()
		{
			var view = new DataView<DataColumn>("Customer", "dbo") { IdentifierQuoteOpen = '[', IdentifierQuoteClose = ']' };
			var column = new DataColumn("Id", "int", 4, false, true, true, false, "Id", false, false, SimpleSearchabilityTypes.Equals, "dbo", "Customer", null, null, null, false);
			column.ProcessingRequests = new List<ProcessingRequest> { FromProperty("Oxy_PersistentStorage", "false|true|true", ProcessingRequest.Targets.Column) };
			view.Columns.Add(column);
			// A parent relationship to Person, which the Oxy_Inheritance request naming dbo.Person
			// is expected to mark as table inheritance.
			view.ParentRelationships.Add(new DBRelationship("FK_Customer_Person", "1", "Person", "dbo", TableRelationshipTypes.One, "Person"));
			// The select value is "column~method"; the search value is '|'-separated, and its
			// filters are comma-separated.
			view.ProcessingRequests = new List<ProcessingRequest>
			{
				FromProperty("Oxy_Select_ByCity", "City~GetByCity", ProcessingRequest.Targets.Table),
				FromProperty("Oxy_InsteadOfInsert", "dbo.CustomerInsert", ProcessingRequest.Targets.Table),
				FromProperty("Oxy_PersistentStorage", "true|false|true", ProcessingRequest.Targets.Table),
				FromProperty("Oxy_Search_1", "Union|ByName|First,Last|Name search", ProcessingRequest.Targets.Table),
				FromProperty("Oxy_Inheritance", "dbo.Person", ProcessingRequest.Targets.Table)
			};
			var messages = new ActivityMessages<string>();

			// Table requests are applied first, then a post-processing pass that is given every
			// view (here only this one), then the column's own requests. None of them is expected
			// to add a message.
			view.EnrichTableWithProcessingRequests(messages);
			view.PostProcessEnrichTableWithProcessingRequests(messages, new List<DataView<DataColumn>> { view });
			column.EnrichColumnWithProcessingRequests(messages);

			var select = view.ProcessingRequests[0];
			Assert.Equal(ProcessingRequest.Types.Select, select.Type);
			Assert.Equal("City", select.Value);
			Assert.Equal("GetByCity", SelectProcessingRequest.GetPreferredMethodName(select.OriginalValue));
			// Insert resolves to the Oxy_InsteadOfInsert procedure, while queries keep the view's
			// own name quoted with the configured brackets.
			Assert.Equal("dbo.CustomerInsert", view.GetQueryExpressionName(DBStatementClassifications.Insert).ToString());
			Assert.Equal("[dbo].[Customer]", view.GetQueryExpressionName(DBStatementClassifications.Query).ToString());
			// Each '|' part reads as "permitted", so the table's true|false|true gives insert,
			// update and delete disabled as false, true, false. The column's false|true|true
			// likewise disables insert only.
			Assert.Equal(new bool?[] { false, true, false }, new[] { view.InsertDisabled, view.UpdateDisabled, view.DeleteDisabled });
			Assert.Equal(new bool?[] { true, false }, new[] { column.InsertDisabled, column.UpdateDisabled });
			Assert.Equal(new[] { "First", "Last" }, view.SearchDefinitions.Single().SearchFilters);
			Assert.Equal("Person", view.InheritanceInfo.InheritedTable.SchemaObject);
			Assert.Equal(RelationshipReasonTypes.TableInheritance, view.InheritanceInfo.Relationship.Reason);
			Assert.Empty(messages.Messages);
		}

		[Fact]
		public void ObjectName_IsACaseInsensitiveKeyThatParsesItsOwnText()
		{
			// The key is stored in upper case with the type PROCEDURE. A lower-case name, turned
			// into text and parsed back, must still find it, so equality and hashing ignore case.
			var procedures = new Dictionary<ObjectName, string> { { new ObjectName(null, null, "APP", "ADD_EMP", null, "PROCEDURE"), "found" } };

			ObjectName parsed;
			Assert.True(ObjectName.TryParse(new ObjectName("add_emp", "app").ToString(), out parsed));
			Assert.Equal("found", procedures[parsed]);
			// A name with five dot-separated parts is rejected.
			Assert.False(ObjectName.TryParse("a.b.c.d.e", out parsed));
		}
	}
}
