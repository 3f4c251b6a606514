using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;

using AlleNor.Diagnostics;
using AlleNor.Serialization;

// Class of BD & .Net related modelling meta data.
namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Descriptive summary of how the system queries should be formatted e.g. for code 'encapsulations' or 'what ordering columns should be used'.
	/// </summary>
	public class QueryDescriptor : Attribute
	{
		private DataCentricOperationTypes _Type;
    private OrderBy _OrderByClause;
		private Targeting[] _ActionTargeting = null;
		private string _NewQueryName = null;

		public QueryDescriptor()
		{ }

		[XmlAttribute]
		public string NewQueryName
		{
			get { return _NewQueryName; }
			set { _NewQueryName = value; }
		}

		[XmlElement("Targeting")]
		public Targeting[] ActionTargeting
		{
			get { return _ActionTargeting; }
			set { _ActionTargeting = value; }
		}

		[XmlElement("OrderBy")]
    public OrderBy OrderByClause
		{
      get { return _OrderByClause; }
			set { _OrderByClause = value; }
		}

		[XmlAttribute]
		public DataCentricOperationTypes Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

    /// <summary>
    /// Ordering of table results based on specific SQL table column results.
    /// </summary>
    public class OrderBy
    {
      public enum OrderTypes { ASC, DESC }
      
      private List<Attribute> _Columns;
      private OrderTypes _Order;

      [XmlAttribute]
      public OrderTypes Order
      {
        get { return _Order; }
        set { _Order = value; }
      }

      [XmlArray, XmlArrayItem("Column", typeof(Attribute))]
      public List<Attribute> Columns
      {
        get { return _Columns; }
        set { _Columns = value; }
      }
    }


		/// <summary>
		/// Returns top - the first - matching ordering descriptor.
		/// </summary>
    /// <param name="functionName">Will be assigned with any new name or NULL.</param>
		public static QueryDescriptor GetOrderingDescriptor(string queryName, List<QueryDescriptor> queryDescriptors, ActivityMessages<string> messages, ref string functionName)
    {
      QueryDescriptor match = null;

			try
			{
				if (queryDescriptors != null)
				{
          // Name is compared ordinally and case-sensitively here, unlike GetQueryDescriptor, so
          // "ParentChildNaming" and "parentchildnaming" are different queries in this lookup.
          match = queryDescriptors.Find(delegate (QueryDescriptor qd) { return qd.Name != null && qd.Name.Equals(queryName, StringComparison.Ordinal); });

          if (match != null)
					{
            // functionName is assigned as soon as a name matches, even when the descriptor is then
            // discarded for having no ordering columns, so a rename can be returned alongside a
            // null result.
            functionName = string.IsNullOrEmpty(match.NewQueryName) ? null : match.NewQueryName;

						// First look for any named match.
						if (match.OrderByClause == null || match.OrderByClause.Columns == null || match.OrderByClause.Columns.Count == 0)
							match = null;
          }
        }
      }
			catch (Exception exc)
			{
        // Failures are reported through messages rather than thrown; the inner catch keeps a null
        // messages object or a failing writer from escaping this method.
        try {  messages.AddError(ExceptionWriter.GetMessages(exc).ToString()); }
        catch
        {}
      }

			return match;
		}

		/// <summary>
		/// Does what it says, be careful calling this too often. A wrapper for another static method.
		/// </summary>
		public static QueryDescriptor GetParentChildNamingForResolvedQueryDescriptor(List<QueryDescriptor> queryDescriptors)
		{
			return GetQueryDescriptor(queryDescriptors, "ParentChildNaming", DataCentricOperationTypes.ParentChildNaming);
		}

		/// <summary>
		/// Returns the first QueryDescriptor meeting the specified name and type.
		/// </summary>
		public static QueryDescriptor GetQueryDescriptor(List<QueryDescriptor> queryDescriptors, string name, DataCentricOperationTypes type)
		{
			InputValidator.ArgumentNullOrEmptyCheck(name, "name");

			QueryDescriptor match = null;

			try
			{
				if (queryDescriptors != null)
				{
          // A descriptor without a name is skipped, so it cannot match any lookup.
          match = queryDescriptors.Find(delegate (QueryDescriptor qd) { return qd.Name != null && qd.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && qd.Type == type; });

					// A descriptor that matches by name and type but has no Targeting entries
					// counts as not found, so callers can always index ActionTargeting on a
					// non-null result.
					if (match == null || match.ActionTargeting == null || match.ActionTargeting.Length == 0)
						match = null;
				}
			}
			catch (Exception exc)
			{
        // Any failure in the search is swallowed and reported to the caller only as a null result.
        _ = exc.Message;
			}

			return match;
		}

		public static string GetTargetOutputValue(string generatorName, string targetSummary, QueryDescriptor queryDescriptor, out string targetOutputDescription)
		{
			InputValidator.ArgumentNullOrEmptyCheck(generatorName, "generatorName");
			InputValidator.ArgumentNullOrEmptyCheck(targetSummary, "targetSummary");

			string targetOutput = null;
			targetOutputDescription = null;

			if (queryDescriptor != null)
			{
        // Generator names match ordinally and case-sensitively, while target summaries below match
        // case-insensitively.
        var foundTargetPlatform =
          Array.Find(queryDescriptor.ActionTargeting, delegate (QueryDescriptor.Targeting t) { return t.Generator.Equals(generatorName, StringComparison.Ordinal); });
				
				// A generator with no entry for this descriptor yields null, the same as no
				// descriptor at all.
				if (foundTargetPlatform != null)
				{
          // The first Target whose summary matches wins regardless of its Mode;
          // Targeting.GetOutput is the variant that also filters by Mode.
          var found = Array.Find(foundTargetPlatform.Targets,
            delegate (Target t) { return targetSummary.Equals(t.TargetSummary, StringComparison.OrdinalIgnoreCase); });

					if (found != null)
					{
						targetOutput = found.Output;
						targetOutputDescription = found.OutputDescription;
					}
				}
			}

			return targetOutput;
		}

		/// <summary>
		/// Assumes the call only wants a specific 'type' of query, e.g. type 'Naming' belongs to the same target platform, and uses the first one found.
		/// </summary>
		public static string GetTargetOutputValue(List<QueryDescriptor> queryDescriptors, string queryDescriptorName, DataCentricOperationTypes type,
			string generatorName, string targetSummary, out string targetOutputDescription)
		{
			string targetOutput = null;
			targetOutputDescription = null;

			// The descriptor lookup needs both the name and the operation type, and is
			// case-insensitive on the name.
			QueryDescriptor foundAnyMatchByName = QueryDescriptor.GetQueryDescriptor(queryDescriptors, queryDescriptorName, type);

			if (foundAnyMatchByName != null)
				targetOutput = GetTargetOutputValue(generatorName, targetSummary, foundAnyMatchByName, out targetOutputDescription);

			return targetOutput;
		}

		/// <summary>
		/// Takes the input argument as the serialized data of a single QueryDescriptor object - not the whole group.
		/// </summary>
		public static QueryDescriptor Deserialize(string data)
		{
			// The input must hold one serialized QueryDescriptor; a serialized list fails the cast
			// or deserialization.
			object xmlData = AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(QueryDescriptor));

			return (QueryDescriptor)xmlData;
		}

		/// <summary>
		/// Assumes the input data represents a List of QueryDescriptor.
		/// </summary>
		public static List<QueryDescriptor> DeserializeList(string data)
		{
			object xmlData = AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(List<QueryDescriptor>));

			return (List<QueryDescriptor>)xmlData;
		}

		/// <summary>
		/// Takes the input parameters and returns XPath string for identifying the source xml node for the specific XPath actions i.e. post generation meta data updates.
		/// For: Relationship: GetRelatedCollection or GetParentEntity (based on foreign key constraint) and CustomMethodName property (any class).
		/// </summary>
		public static string DeriveTargetSummary(TargetSummaryActions summaryType, string className, ClassTypes classType, MethodSignature mSign)
		{
			StringBuilder sb;
      // summaryType is not consulted; the XPath shape is chosen only from the method signature's
      // query type.
      DataCentricOperationTypes operationType = mSign.QueryType;

			// Deal with repeating method definitions 
			switch (operationType)
			{
				// These types are located by RootQueryId because the same method can appear more
				// than once and only the id tells them apart.
				case DataCentricOperationTypes.GetRelatedCollection:
				case DataCentricOperationTypes.CustomQuery:
					sb = new StringBuilder(128);
					// Values are inserted unescaped, so a name containing a single quote yields an
					// invalid XPath expression.
					sb.AppendFormat("/Entities//Class[@Name='{0}' and @Type='{1}']/MethodSignature[@Id='{2}']", className, classType, mSign.RootQueryId);
					break;
				case DataCentricOperationTypes.ResolvedQuery:
				case DataCentricOperationTypes.GetSingle:
				case DataCentricOperationTypes.ParentChildNaming:
					// These types are located by source entity plus the name of the first input
					// parameter, so InputParameters must hold at least one item.
					sb = new StringBuilder(200);
					sb.AppendFormat("/Entities//Class[@Name='{0}' and @Type='{1}']/MethodSignature[@SourceEntityName='{2}' and InputParameters/InputParameter/@Name='{3}']",
						className, classType, mSign.SourceEntityName, mSign.InputParameters[0].Name);
					break;
				default:
					// Any other query type has no XPath shape defined and is rejected.
					throw new InvalidOperationException(string.Format("This method can only produce a TargetSummary string for {0}, {1}",
						TargetSummaryActions.ClassCustomMethodNameChange, TargetSummaryActions.ClassRelationshipMethodNameChange));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Takes the input parameters and returns XPath string for identifying the source xml node for the specific XPath actions i.e. post generation meta data updates.
		/// For: Property e.g. name change (class propery or relationship method name).
		/// </summary>
		public static string DeriveTargetSummary(TargetSummaryActions summaryType, string className, ClassTypes classType, string encapsulatedMethodName)
		{
			// Only property renames are supported; the method-signature overload handles
			// relationship and custom method renames.
			switch (summaryType)
			{
				case TargetSummaryActions.ClassPropertyNameChange:
					StringBuilder sb = new StringBuilder(150);
					sb.AppendFormat("/Entities//Class[@Name='{0}' and @Type='{1}']/Property[@EncapsulatedMethodName='{2}']",
						className, classType, encapsulatedMethodName);
					return sb.ToString();
			}
			
			throw new InvalidOperationException("This method can only produce a TargetSummary string for ClassPropertyNameChange");
		}

    /// <summary>
    /// Pre- or Post-code generation descriptor for targeting process.
    /// </summary>
		public class Targeting
		{
			private string _Generator;
			private Target[] _Targets = null;
			public enum Modes { Unknown, PreModel, PostModel }

			[XmlArray("Targets"), XmlArrayItem("Target", typeof(Target))]
			public Target[] Targets
			{
				get { return _Targets; }
				set { _Targets = value; }
			}

			[XmlAttribute]
			public string Generator
			{
				get { return _Generator; }
				set { _Generator = value; }
			}

			/// <summary>
			/// Both Mode and a case-insensitive summary must match; the first such Target is
			/// returned, and null means no Targets or no match.
			/// </summary>
			public string GetOutput(string targetSummary, Modes mode)
			{
				string output = null;

				if (_Targets != null)
				{
          // targetSummary must not be null, or Equals throws.
          var found = 
            Array.Find(_Targets, delegate (Target t) { return t.Mode == mode && targetSummary.Equals(t.TargetSummary, StringComparison.OrdinalIgnoreCase); });

					if (found != null)
						output = found.Output;
				}

				return output;
			}
		}

    /// <summary>
    /// Represents an action on the meta data model and its associated output.
    /// </summary>
		public class Target
		{
			private string _TargetSummary;
			private Targeting.Modes _Mode;
			private string _Output;
			private string _OutputDescription;

			[XmlAttribute]
			public string OutputDescription
			{
				get { return _OutputDescription; }
				set { _OutputDescription = value; }
			}

			[XmlAttribute]
			public string Output
			{
				get { return _Output; }
				set { _Output = value; }
			}

			[XmlAttribute]
			public Targeting.Modes Mode
			{
				get { return _Mode; }
				set { _Mode = value; }
			}

			[XmlAttribute]
			public string TargetSummary
			{
				get { return _TargetSummary; }
				set { _TargetSummary = value; }
			}
		}

    /// <summary>
    /// Provides context on the action described by the TargetSummary.
    /// </summary>
		public enum TargetSummaryActions { ClassRelationshipMethodNameChange, ClassCustomMethodNameChange, ClassPropertyNameChange }
	}
}
