using System;
using System.IO;
using System.Text;
using System.Security;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{
	//
	//	Provides mark-up generation support for XML, HTML and ASP.NET controls.
	//

	#region MarkUpAttribute Class

	[Serializable]
	public class MarkUpAttribute : Attribute
	{
		#region Members and Properties

		/// <summary>
		/// This flag will indicate if to use quote or not for the attribute, for example if you want to write an attribute that
		/// look like this. some-attribute=100, then you should turn this flag off. see MarkUpAttribute constructor with 3 parameters.
		/// </summary>
		public bool UseQuotes
		{
			get { return _UseQuotes; }
			set { _UseQuotes = value; }
		}

		/// <summary>
		/// The symbol written around the attribute value when quotes are used.
		/// </summary>
		public string QuoteSymbol
		{
			get { return _QuoteSymbol; }
			set { _QuoteSymbol = value; }
		}

		public string EquationText
		{
			get { return _EquationSymbol; }
			set { _EquationSymbol = value; }
		}

		#endregion

		#region Data Members

		private string _EquationSymbol = "=";
		private string _QuoteSymbol = "\"";
		private bool _UseQuotes = true;

		#endregion

		#region Construction
		public MarkUpAttribute(string Name, string Value)
			: base(Name, Value)
		{
			// A value that starts with a single quote is written without the default double
			// quotes. The value is expected to carry its own closing quote.
			if (!string.IsNullOrEmpty(Value) && Value[0] == '\'')
			{
				// This is an XML element has a string that starts with ', therefore it should not be surounded by ". It
				// should be surrounded by '
				_UseQuotes = false;
			}
		}

		public MarkUpAttribute(string Name, string Value, bool useQuotes)
			: base(Name, Value)
		{
			// This turns quoting on or off directly and skips the single-quote check in the
			// two-argument constructor.
			_UseQuotes = useQuotes;
		}
		#endregion

		#region Members
		public override string GetText()
		{
			// For instance a Name, Value pair will look like this.
			// <element name=value>
			// watch out for the whitespace between the text.

			StringBuilder output = new StringBuilder(50);

			// A null or empty name writes only the value, with no name and no equals sign, for
			// example "value" instead of name="value".
			if (!string.IsNullOrEmpty(Name))
				output.Append(Name).Append(_EquationSymbol);

			if (_UseQuotes)
				output.Append(_QuoteSymbol);

			// The value is written as it is. Any escaping has to be done by the caller, for
			// example with EncodeXmlAttributeValue.
			output.Append(Value);

			if (_UseQuotes)
				output.Append(_QuoteSymbol);

			return output.ToString();
		}
		#endregion

		#region Support members

		public static T GetAttribute<T>(string attributeName, IEnumerable<T> list) where T : MarkUpAttribute
		{
			T result = null;

			// The loop does not stop at the first match, so the last attribute with the name is
			// returned. MarkUp.GetAttribute returns the first match instead.
			foreach (T item in list)
			{
				// attributeName must not be null, because Equals is called on it. The comparison
				// is ordinal and case-sensitive.
				if (attributeName.Equals(item.Name, StringComparison.Ordinal))
				{
					// ok found it.
					result = item;
				}
			}

			return result;
		}

		public static MarkUpAttribute RemoveAttribute<T>(string attributeName, List<T> list) where T : MarkUpAttribute
		{
			// Only the match found by GetAttribute is removed, which is the last one. Any earlier
			// duplicates stay in the list.
			T attribute = GetAttribute<T>(attributeName, list);
			if (attribute != null)
				list.Remove(attribute);

			return attribute;
		}
		#endregion
	}
	#endregion

	#region MarkUp Class

	[Serializable]
	public abstract class MarkUp : Attribute
	{
		#region Members and Properties

		#region Markup Type identification

		public abstract string MarkUpElementName
		{
			get;
			set;
		}

		/// <summary>
		/// The attribute name used to uniquely identify the element in its assigned context.
		/// For example for XML elements it would be ID, for ASP.NET controls it would be ID (in our case)
		/// for Oracle Columns it would be ORD, for table columns it would be COLUMN_ID.
		/// </summary>
		public abstract string IdentityAttributeName
		{
			get;
		}

		#endregion

		#region Validation Information
		private bool _IsValid = true;
		/// <summary>
		/// Use this member to validate the current markup. This value might be modified by the CheckValidity
		/// method.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool IsValid
		{
			get { return _IsValid; }
			protected set { _IsValid = value; }
		}

		private bool _IsTemplateable = true;
		/// <summary>
		/// Indicates if this striucture is basically templateable, meaning it will or will not accept templates. :-)
		/// </summary>
		protected bool IsTemplateable
		{
			get { return _IsTemplateable; }
			set { _IsTemplateable = value; }
		}
		#endregion

		#region MarkUp character management members

		private char _MarkUpStartChar = '<';
		private string _MarkUpEmptyElementEndString = "/>";
		private char _MarkUpEndChar = '>';

		#endregion

		#region The General Properties
		private string _AttributeSeparator = " ";
		private char _PreAttributeList = ' ';
		private bool _AllowingFormating = true;

		/// <summary>
		/// This markup might actually be the physical child of a different markup from the MarkUpSource perspective. An example of this
		/// is the SqlServerTableFK and its parent. The MarkupSource might be the same however the Physical Parent usually
		/// the constraint owner is actually the table that holds the column - this is known as the Physical Parent.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		internal MarkUp Parent
		{
			get { return _Parent; }
			set { _Parent = value; }
		}

		/// <summary>
		/// The List of Elements that should be written to the output stream immediately after the start tag.
		/// </summary>
		internal virtual List<MarkUp> PostStartTagList
		{
			get { return _PostStartTagList; }
			set { _PostStartTagList = value; }
		}

		/// <summary>
		/// The List of Elements that should be written to the output stream just before writing the start tag. 
		/// You should not write end of line markers.
		/// </summary>
		internal List<MarkUp> PreStartTagList
		{
			get { return _PreStartTagList; }
			set { _PreStartTagList = value; }
		}
		
		/// <summary>
		/// If Activity Messages are assigned then the Process Pipeline is returning Activity Messages should be
		/// written to this collection.
		/// </summary>
		protected internal ActivityMessages<string> ActivityMessages
		{
			get { return _ActivityMessages; }
			set { _ActivityMessages = value; }
		}

		/// <summary>
		/// Sets or Gets if formatting should be used when writing out the object.
		/// </summary>
		public bool AllowingFormatting
		{
			get { return _AllowingFormating; }
			set { _AllowingFormating = value; }
		}

		#endregion

		#region Text Formatting Properties

		/// <summary>
		/// This is the level of the markup in relation to the document.  The outside document has a level of 0.
		/// </summary>
		protected int Level
		{
			get { return _Level; }
			set { _Level = value; }
		}

		private string _IndentationText;

		/// <summary>
		/// Defines the style of formatting the text, this is really a shortcut for the underlying
		/// component stylistic properties
		/// </summary>
		public MarkUp.WritingStyles WritingStyle
		{
			get { return _WritingStyle; }
			set { _WritingStyle = value; }
		}

		/// <summary>
		/// Decides if the indentation should cascade to child items.  This is really just a convenient
		/// method for WritingStyle = MarkUp.WritingStyles.XmlAutoIndent
		/// </summary>
		public bool CascadeIndentation
		{
			get { return _CascadeIndentation; }
			set { _CascadeIndentation = value; }
		}

		/// <summary>
		/// Sets the indentation text written once for each level.
		/// </summary>
		public string IndentationText
		{
			get { return _IndentationText; }
			set { _IndentationText = value; }
		}

		#endregion

		#region Markup Construction Properties

		protected string AttributeSeparator
		{
			get { return _AttributeSeparator; }
			set { _AttributeSeparator = value; }
		}

		protected char PreAttributeList
		{
			get { return _PreAttributeList; }
			set { _PreAttributeList = value; }
		}

		protected char MarkUpStartChar
		{
			get { return _MarkUpStartChar; }
			set { _MarkUpStartChar = value; }
		}

		protected char MarkUpEndChar
		{
			get { return _MarkUpEndChar; }
			set { _MarkUpEndChar = value; }
		}

		protected string MarkUpEmptyElementEndString
		{
			get { return _MarkUpEmptyElementEndString; }
			set { _MarkUpEmptyElementEndString = value; }
		}

		public List<MarkUp> PreWriteList
		{
			get { return _PreWriteList; }
			set { _PreWriteList = value; }
		}

		public List<MarkUpAttribute> InlineAttributes
		{
			get { return _InlineAttributes; }
			set { _InlineAttributes = value; }
		}

		public MarkUpChildren Children
		{
			get { return _Children; }
			set { _Children = value; }
		}

		public virtual string ChildSeparator
		{
			get { return _ChildSeparator; }
			set { _ChildSeparator = value; }
		}

		#endregion

		#region Description and Identity Information
		/// <summary>
		/// When representing an instance of the element in the rendered output this string should represent the
		/// Declarative identity of the markup - an example of this might be the Table name in SQL Server and the value of the
		/// ID attribute in ASP.NET.
		/// </summary>
		public virtual string DeclarativeIdentity
		{
			get { return Id; }
		}

		/// <summary>
		/// Returns a Unique identifier that can be used for this instance.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string InstanceIdentifier
		{
			// The result is null when the type has no identity attribute name, or when that
			// attribute has not been set.
			get { return string.IsNullOrEmpty(IdentityAttributeName) ? null : GetAttributeValue(IdentityAttributeName); }
		}

		/// <summary>
		/// in many cases the determination of the full type name is left to the class invisible to the developer, in this
		/// case the property is readonly, but should be overriden. One such example, is the EntityForm's XamlForm. Use to
		/// set the fully qualified name of the item in CLR terms.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public virtual string FullTypeName
		{
			get { return _FullTypeName; }
			set { _FullTypeName = value; }
		}

		/// <summary>
		/// Set to true if this MarkUp Item does not need additional modification from Matadata. However it is only meaningful in the moment
		/// of sugested by the life process.
		/// </summary>
		public bool RequiresAdditionalCustomProcessing
		{
			get { return _RequiresAdditionalCustomProcessing; }
			set { _RequiresAdditionalCustomProcessing = value; }
		}

		/// <summary>
		/// Decides if there is any information that can be decided to be displayed.
		/// </summary>
		public InformationDisplayTypes DisplayType
		{
			get { return _DisplayType; }
			set { _DisplayType = value; }
		}

		/// <summary>
		/// Accessors to set local metadata (such as GenerationMetaData.Name) but is not computed
		/// </summary>
		public string MetaDataDescription
		{
			get { return GetMetaDataValue("$MetaData_Description$"); }
			// Setting this through the indexer overwrites an existing entry instead of throwing.
			set { AssignedMetaDataList["$MetaData_Description$"] = value; }
		}

		/// <summary>
		/// Assessors to set the current type, if your representing a Table you might want to make this SQLServerTable
		/// in this case the the Type will be SQLServer and the Object type will be table. You can set the MetaDataObjectType
		/// to something else, for example SqlServerQueryTable.
		/// </summary>
		public string MetaDataType
		{
			get { return GetMetaDataValue("$MetaData_Type$"); }
			set { AssignedMetaDataList["$MetaData_Type$"] = value; }
		}

		/// <summary>
		/// AccessMethod to set the source of the information
		/// </summary>
		public string MetaDataSource
		{
			get { return GetMetaDataValue("$FieldName$"); }
			// Setting the source also resets "$MetaData_Name$", which replaces any name that was
			// assigned earlier.
			set { AssignedMetaDataList["$FieldName$"] = value;
					AssignedMetaDataList["$MetaData_Name$"] = value; //default name to source
			}	}

		/// <summary>
		/// The names that apply to the markup along with their values in their parent context.
		/// </summary>
		public Dictionary<string, string> AssignedMetaDataList
		{
			get { return _AssignedMetaDataList; }
			set { _AssignedMetaDataList = value; }
		}
		#endregion

		#region General Data Members

		/// <summary>
		/// The list of attributes that are declared inline with the member element. for instance: &lt;body attr="value"&gt;&lt;/body&gt;
		/// In this case the attribute list will already contain the attr attribute for this element. You must overload the GetText method
		/// if you need more or different formating of the attributes.
		/// </summary>
		private List<MarkUpAttribute> _InlineAttributes;

		/// <summary>
		/// All elements that are declared in the _PreWriteList list will be written out immediately BEFORE the current instance
		/// start tag. 
		/// </summary>
		private List<MarkUp> _PreWriteList;

		/// <summary>
		/// The List of Child Controls. </summary>
		private MarkUpChildren _Children;

		/// <summary>
		/// The String to write between each child item (defaults to string.Empty)
		/// </summary>
		private string _ChildSeparator;

		/// <summary>
		/// The string to write BEFORE writing the first child item (defaults to string.Empty).
		/// This method works only if the XmlAutoIndent method is used
		/// </summary>
		private string _PreChildText;
		
		/// <summary>
		/// The string to write AFTER writing the last child item (defaults to string.Empty).  This method
		/// works only if the XmlAutoInden method is used
		/// </summary>
		private string _PostChildText;

		/// <summary>
		/// This is the level of the markup.  The outside document has a level of 0. Use to support intendations
		/// on write operations.
		/// </summary>
		private int _Level;
		

		private bool _CascadeIndentation;

		/// <summary>
		/// The writing style for the control
		/// </summary>
		private MarkUp.WritingStyles _WritingStyle;

		private ActivityMessages<string> _ActivityMessages;

		/// <summary>
		/// all elements in the list will be written just after the start tag has been called
		/// it will not handle closing the tag.
		/// However it does intiate a new line after the start tag is out.
		/// </summary>
		private List<MarkUp> _PreStartTagList;

		/// <summary>
		/// Write this list after the markup element has written its start tag. Will only
		/// be called after writing white space characters (new line and tab).
		/// The base class does not assign meaning to this list.
		/// </summary>
		private List<MarkUp> _PostStartTagList;

		/// <summary>
		/// This markup might actually be the physical child of a different markup from the MarkUpSource perspective. An example of this
		/// is the SqlServerTableFK and its parent. The MarkupSource might be the same however the Physical Parent usually
		/// the constraint owner is actually the table that holds the column - this is known as the Physical Parent.
		/// </summary>
		private MarkUp _Parent;

		/// <summary>
		/// This is a generic list of names that apply to the markup along with thier values in their parent context.
		/// Some known meta data items are type, source, user and parent.
		/// </summary>
		private Dictionary<string, string> _AssignedMetaDataList;

		/// <summary>
		/// Defines the fully qualified CLR Type that has represented by this instance if possible.
		/// </summary>
		private string _FullTypeName;

		/// <summary>
		/// Will contain the type of display that is requested by the application, we must support used case specific requirements.
		/// </summary>
		private InformationDisplayTypes _DisplayType;

		/// <summary>
		/// Set to true if this MarkUp Item does not need additional modification from Matadata. However it is only meaningful in the moment
		/// of sugested by the life process.
		/// </summary>
		private bool _RequiresAdditionalCustomProcessing;
		
		/// <summary>
		/// Used to support formatting of XML output
		/// </summary>
		public const string SPACING_2_SPACE = "  ";

		/// <summary>
		/// The key of the display mode in the generation manager context.
		/// </summary>
		public const string CONTEXT_KEY_DISPLAYMODE = "_BA4A054DE9A14e238DB157B4548ED43B";

		
		/// <summary>
		/// A value representing mirror of the last element that has been written. This is used
		/// when required formatting of the next item is required - mainly XML formatting.
		/// </summary>
		private MarkUp _ChildFormatMirror;

		/// <summary>
		/// The template associated use to merge changes.
		/// </summary>
		private System.Xml.XmlElement _MergeTemplate;

		/// <summary>
		/// The template used to transform the output.
		/// </summary>
		private System.Xml.XmlElement _TransformTemplate;
		
		/// <summary>
		/// The Wrapping template to use to wrap the output.
		/// </summary>
		private System.Xml.XmlElement _WrapTemplate;
		
		#endregion

		#endregion

		#region Construction
		static MarkUp()
		{
		}

		/// <summary>
		/// The default constructor simply creates collections.
		/// </summary>
		public MarkUp()
		{
			// Every collection is created here except the PostStartTagList backing list. That list
			// stays null until it is assigned, which is why WritePostStartTagList checks for null.
			_Children = new MarkUpChildren(this);
			_InlineAttributes = new List<MarkUpAttribute>(10); // by default we set the attributes size of 10.
			_PreWriteList = new List<MarkUp>(1);
			_PreStartTagList = new List<MarkUp>(1);
			_AssignedMetaDataList = new Dictionary<string, string>(5);

			// If the Manager is active then lets set the current levels of data display.
			GenerationManager man = GenerationManager.ActiveManager;

			if (man != null)
			{
				// The display mode stored in the active manager's context is copied when the
				// instance is constructed. Later changes to the context do not update instances
				// that already exist.
				if (man.Context.ContainsKey(CONTEXT_KEY_DISPLAYMODE))
					_DisplayType = (InformationDisplayTypes)man.Context[CONTEXT_KEY_DISPLAYMODE];
			}
		}
		#endregion

		#region Member functions

		#region Common Helper functions

		/// <summary>
		/// Effectively performs a shallow harvest of all information from the source. In a way merging in the source data
		/// as if it had originated from the instance. This is effectively similar to the InheritedMarkupMetadata method.
		/// All metadata that is already defined is kept intact.
		/// </summary>
		/// <param name="source"></param>
		public void ImportMetadata(Attribute source)
		{
			Dictionary<string, string> data = source.GetAsKeysValues(ExtendedAttribute.GetPropertyToMetadataMap());
			
			foreach (KeyValuePair<string, string> pair in data)
			{
				// Keys that are already assigned take precedence. Imported values only fill in
				// keys that are missing.
				if (!_AssignedMetaDataList.ContainsKey(pair.Key))
					_AssignedMetaDataList.Add(pair.Key, pair.Value);
			}
		}

		public void SetCurrentInformationDisplayTypeToActive()
		{
			SetInformationDisplayTypeToContext(this.DisplayType);
		}

		/// <summary>
		/// Will effectively set the DisplayType in the current context manager if it has one, otherwise does nothing at all.
		/// </summary>
		/// <param name="displayType"></param>
		public static void SetInformationDisplayTypeToContext(InformationDisplayTypes displayType)
		{
			// If the Manager is active then lets set the current levels of data display.
			GenerationManager man = GenerationManager.ActiveManager;

			if (man != null)
			{
				man.Context[MarkUp.CONTEXT_KEY_DISPLAYMODE] = displayType;
			}
		}
		
		#region Template and Metadata Searchers

		/// <summary>
		/// Recursive searcher to find a template for the node requested.
		/// </summary>
		/// <param name="templateType"></param>
		/// <returns></returns>
		internal System.Xml.XmlElement GetTemplate(TemplateProcessor.TemplateTypes templateType)
		{
			#region Argument checking

			// Unknown is rejected as an argument. Any other value that is not handled by the switch
			// falls through to an InvalidOperationException.
			if (templateType == TemplateProcessor.TemplateTypes.Unknown)
				throw new ArgumentException("templateType");

			#endregion

			switch (templateType)
			{
				case TemplateProcessor.TemplateTypes.Merge:
					return this._MergeTemplate;
				case TemplateProcessor.TemplateTypes.Wrap:
					return this._WrapTemplate;
				case TemplateProcessor.TemplateTypes.Transform:
					return this._TransformTemplate;
			}
			
			throw new InvalidOperationException(string.Format("templateType is not known {0}", templateType));
		}

		internal void SetTemplate(TemplateProcessor.TemplateTypes templateType, System.Xml.XmlElement template)
		{
			#region Argument checking

			if (templateType == TemplateProcessor.TemplateTypes.Unknown)
				throw new ArgumentException("templateType");

			#endregion

			switch (templateType)
			{
				case TemplateProcessor.TemplateTypes.Merge :
					this._MergeTemplate = template;
					return;
				case TemplateProcessor.TemplateTypes.Wrap:
					this._WrapTemplate = template;
					return;
				case TemplateProcessor.TemplateTypes.Transform:
					this._TransformTemplate = template;
					return;
			}

			throw new InvalidOperationException(string.Format("templateType is not known {0}", templateType));
		}

		#endregion

		#endregion

		#region Markup (XML/XAML/HTML/ASP.NET) Helper functions
		
		/// <summary>
		/// Returns the raw text of the metadata, using helper functionality to merge with the displayType.
		/// </summary>
		/// <param name="metaDataPlaceholder"></param>
		/// <returns></returns>
		private string GetMetaDataValue(string metaDataPlaceholder)
		{
			if (this.AssignedMetaDataList.ContainsKey(metaDataPlaceholder))
				return this.AssignedMetaDataList[metaDataPlaceholder];

			return null;
		}

		/// <summary>
		/// A scan of both the Children and the Merge Template (if any).
		/// </summary>
		private bool HasTemplateBasedChildren
		{
			get
			{
				// Children that come from a merge template count only when the element accepts
				// templates and the template has child nodes. This lets an element with no real
				// children still be written with a separate end tag.
				return _IsTemplateable && _MergeTemplate != null && _MergeTemplate.HasChildNodes;
			}
		}

		public override string GetText()
		{
			var buffer = new StringBuilder(30);

			using (TextWriter output = new StringWriter(buffer))
			{
				WriteText(output);
			}

			return buffer.ToString();
		}
		#endregion

		#region Attribute handling members

		/// <summary>
		/// Attempt to Find the attribute value from the _InlineAttributes list by matching the Name attribute.
		/// The called should expect a null value and should check to initialize either a new MarkUpAttribute value
		/// and reset the Value of the attribute or create a new one.
		/// </summary>
		/// <param name="Name">The name of the attribute retuen.</param>
		public MarkUpAttribute GetAttribute(string Name)
		{
			MarkUpAttribute value = null;

			#region search for the string and return the value.

			foreach (MarkUpAttribute item in this._InlineAttributes)
			{

				// Matching is ordinal and case-sensitive, and the first match wins.
				// SetAttributeValue relies on this to update an attribute instead of adding a
				// duplicate.
				if (string.Equals(item.Name, Name, StringComparison.Ordinal))
				{
					value = item;
					break;
				}
			}

			#endregion

			return value;
		}

		public void RemoveAttribute(string name)
		{
			var attribute = GetAttribute(name);

			if (attribute != null)
				_InlineAttributes.Remove(attribute);
		}

		public string GetAttributeValue(string Name)
		{
			string value = null;

			MarkUpAttribute att = GetAttribute(Name);

			if (att != null)
				value = att.Value;

			return value;
		}

		public void SetAttributeValue(string Name, string Value)
		{
			MarkUpAttribute att = GetAttribute(Name);

			// The new attribute goes through the two-argument constructor, so a value that starts
			// with a single quote is written unquoted. Updating an existing attribute keeps its
			// original quoting setting.
			if (att == null)
				_InlineAttributes.Add(new MarkUpAttribute(Name, Value));
			else
				att.Value = Value;
		}
		#endregion

		#region Child Item Members
		/// <summary>
		/// Attempts to Find the child item by matching the assigned ID.  The Return object will be null if a match is not found.
		/// </summary>
		/// <param name="Id">The Id to search for.</param>
		/// <returns></returns>
		public MarkUp GetChild(string Id)
		{
			MarkUp childItem = null;

			foreach (MarkUp mu in this._Children)
			{
				// This compares only direct children and does not search deeper; FindDesendantById
				// does the deeper search.
				if (mu.Id == Id)
				{
					childItem = mu;
					break;
				}
			}

			return childItem;
		}

		public MarkUp FindDesendantById(string id)
		{
			if (string.IsNullOrEmpty(id) || this.Children == null || this.Children.Count == 0)
				return null;

			// Direct children are checked first, so a match at a shallower level wins over a
			// deeper one in an earlier branch. A child with a null Id is skipped, because Equals
			// is called on the id argument.
			MarkUp desiredValue = this.Children.Find((p) => { return id.Equals(p.Id, StringComparison.Ordinal); });

			if (desiredValue == null)
			{
				// search a descending level:
				foreach (var child in this.Children)
				{
					desiredValue = child.FindDesendantById(id);
					if (desiredValue != null)
						break;
				}
			}

			return desiredValue;
		}
		#endregion

		#region The Master Control Writer
		/// <summary>
		/// The primary Write Method handler, contains all calls from a sequential perspective.
		/// </summary>
		/// <param name="output">The TextWriter object</param>
		public override void WriteText(TextWriter output)
		{
			// This runs before the cascade step because XmlAutoIndent turns CascadeIndentation on
			// here.
			ConfigureWritingStyle();

			// Process Cascading changes...
			if (this.CascadeIndentation)
			{
				foreach (MarkUp markup in this._Children)
				{
					// Each child is set one level deeper and given XmlAutoIndent, so the cascade
					// repeats in the child's own WriteText. For example, a level-0 root with
					// level-1 children gives level-2 grandchildren, each indented by two spaces
					// per level.
					markup._Level = this._Level + 1;
					markup.WritingStyle = MarkUp.WritingStyles.XmlAutoIndent;
				}
			}

			StringBuilder transformStringBuffer = null;

			#region Merge Template Processing

			MergeTemplateProcessor mergeProcessor = null;
			TransformTemplateProcessor transformProcessor = null;

			#region WrapTemplateProcessor
			// The WrapTemplate Processor does its own writting.
			WrapTemplateProcessor wrapProcessor = null;

			#endregion

			bool hasMergeTemplate = false, hasWrapTemplate = false, hasTransformTemplate = false;

			// The markup is written here; while transforming it is buffered instead.
			TextWriter writer = output;
			bool templatesEnabled = TemplateProcessor.Enabled;

			if (templatesEnabled)
				hasMergeTemplate = TemplateProcessor.HasTemplates(this.MarkUpElementName, TemplateProcessor.TemplateTypes.Merge, out templatesEnabled);
			
			if (templatesEnabled && this._IsTemplateable)
			{
				// The out argument can clear _IsTemplateable for this instance. Once it is
				// cleared, the template blocks below are skipped on this write and on later
				// writes.
				hasWrapTemplate = TemplateProcessor.HasTemplates(this.MarkUpElementName, TemplateProcessor.TemplateTypes.Wrap, out this._IsTemplateable);
				hasTransformTemplate = TemplateProcessor.HasTemplates(this.MarkUpElementName, TemplateProcessor.TemplateTypes.Transform, out this._IsTemplateable);

				if (hasWrapTemplate)
				{
					wrapProcessor = new WrapTemplateProcessor(this);
					// The wrap prefix goes straight to output, so it stays outside any transform
					// buffer.
					wrapProcessor.WritePreMarkUp(output);
				}

				if (hasTransformTemplate)
				{
					transformProcessor = new TransformTemplateProcessor(this);
					if (transformProcessor.IsValid)
					{
						transformStringBuffer = new StringBuilder(100);
						// When the transform is valid, the element is written into a buffer
						// instead of to output. The buffer is transformed after the end tag has
						// been written.
						writer = new StringWriter(transformStringBuffer);
					}
				}
				
				if (hasMergeTemplate)
				{
					mergeProcessor = new MergeTemplateProcessor(this);
					// Attributes are merged before the start tag is written, so the merged
					// attributes appear in the tag.
					mergeProcessor.ProcessAttributes();
				}
			}
			#endregion


			WritePreWriteList(writer);
			WritePreStartTagList(writer);
			WriteStartTag(writer);
			WritePostStartTagList(writer);
			WriteChildElements(writer);

			if (templatesEnabled && this._IsTemplateable)
			{
				if (hasMergeTemplate)
				{
					// Merged elements go to the same writer as the children (the transform buffer
					// when transforming). They are placed after the last child, and
					// _ChildFormatMirror is used for their formatting.
					mergeProcessor.ProcessElements(writer, this._ChildFormatMirror);
					mergeProcessor.RegisterControls();
					mergeProcessor.Dispose();
				}
			}

			// The end tag goes to the same writer as the start tag, which is the buffer when a
			// transform is active.
			WriteEndTag(writer);

			if (templatesEnabled && this._IsTemplateable)
			{
				// Process any transform templating 
				if (hasTransformTemplate)
				{
					if (transformProcessor.IsValid)
					{
						// This disposes the buffer writer and never output, because writer differs
						// from output only when the transform is valid.
						writer.Dispose();
						transformStringBuffer = transformProcessor.Transform(transformStringBuffer);
						output.Write(transformStringBuffer.ToString());
					}
					transformProcessor.Dispose();
				}
				// Wrap the text after it has been transformed (we cannot transform our template and might not want to transform our template)
				if (hasWrapTemplate)
				{
					// The wrap suffix is written after any transformed text, so the wrap
					// template's own text is never transformed.
					wrapProcessor.WritePostMarkUp(output);
					wrapProcessor.Dispose();
				}
			}
		}
		#endregion

		#region Formatted Write methods

		/// <summary>
		/// Writes all elements contained with in the PreWriteList
		/// </summary>
		/// <param name="output"></param>
		public virtual void WritePreWriteList(TextWriter output)
		{
			foreach (MarkUp markup in _PreWriteList)
			{
				markup.WriteText(output);
			}
		}

		/// <summary>
		/// Writes all elements contained with in the PreStartTagList
		/// </summary>
		/// <param name="output"></param>
		public virtual void WritePreStartTagList(TextWriter output)
		{
			foreach (MarkUp markup in _PreStartTagList)
			{
				markup.WriteText(output);
			}
		}

		/// <summary>
		/// Writes all elements contained with in the PostStartTagList
		/// </summary>
		/// <param name="output"></param>
		public virtual void WritePostStartTagList(TextWriter output)
		{
			// The backing list is not created by the constructor and can still be null at this
			// point.
			if (_PostStartTagList == null) return; // exit method;

			foreach (MarkUp markup in _PostStartTagList)
			{
				markup.WriteText(output);
			}
		}
		#endregion

		#region Common Whitespace, Numeric and other text conversion

		/// <summary>
		/// Escapes the value for use as an XML attribute value when it is not valid as it is.
		/// </summary>
		public static string EncodeXmlAttributeValue(string data)
		{
			// Text is escaped only when it is not already a valid attribute value. Null and empty
			// strings are returned unchanged.
			if (!string.IsNullOrEmpty(data) &&
				!SecurityElement.IsValidAttributeValue(data))
			{
				data = SecurityElement.Escape(data);
			}
			return data;
		}

		public static string EncodeXmlTextValue(string data)
		{
			if (!string.IsNullOrEmpty(data) &&
				!SecurityElement.IsValidText(data))
			{
				data = SecurityElement.Escape(data);
			}
			return data;
		}

		public static string EncodeHTMLAttribute(string data)
		{
			return HttpUtility.HtmlEncode(data);
		}

		public static StringBuilder EscapeDoubleQuote(StringBuilder data)
		{
			data.EnsureCapacity(data.Length + 6);
			// Each double quote is doubled, which is how verbatim strings escape quotes. For
			// example, a"b becomes a""b.
			return data.Replace("\"", "\"\"");
		}
		
		/// <summary>
		/// Prepares the string for use in C# and VB.NET mainly. 
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static StringBuilder QuoteVerbatim(string value)
		{
			// The value must not be null. For example, say "hi" becomes @"say ""hi""".
			StringBuilder b = new StringBuilder(value.Length + 6);
			b.Append(value);
			b = EscapeDoubleQuote(b);
			b.Insert(0, "@\"");
			b.Append('\"');
			return b;
		}

		#endregion

		#region validation logic and services
		/// <summary>
		/// Sub classes should override this method to report on the some state of
		/// the data element. Such should encapsulate any validation on the information
		/// contained in the instance. e:g the <code>_IsValid</code> and the engages the
		/// <code>ActivityMessages</code> to detail the validation.
		/// </summary>
		protected internal virtual void CheckValidity()
		{ }
		#endregion

		#region The protected element and attribute writer

		/// <summary>
		/// Writes each child element followed by the child separator.
		/// </summary>
		/// <param name="output"></param>
		protected void WriteChildElements(TextWriter output)
		{
			foreach (MarkUp mu in _Children)
			{
				if (_AllowingFormating)
				{
					mu.WriteIndentation(output);
					// This remembers the last indented child, and the merge processor uses it to
					// format the elements it adds. It is set only when formatting is allowed.
					_ChildFormatMirror = mu;
				}
				mu.WriteText(output);
				// The separator is also written after the last child. When the style is
				// XmlAutoIndent and formatting is allowed, this puts a new line before the end
				// tag.
				output.Write(_ChildSeparator);
			}
		}

		/// <summary>
		/// Writes the start tag along with its attributes.
		/// </summary>
		/// <param name="output"></param>
		protected virtual void WriteStartTag(TextWriter output)
		{
			if (null == output)
				throw new ArgumentNullException("ouput");

			// The element indents its own start tag. This adds to the indentation that the parent
			// writes before calling the child's WriteText.
			WriteIndentation(output);
			WriteStartTagBegin(output);
			WritePreAttributes(output);
			WriteAttributes(output);
			WritePostAttributes(output);
			WriteStartTagEnd(output);

			// This text is written only when formatting is on, the style is XmlAutoIndent and
			// there are real children. Children that come only from a merge template do not
			// trigger it.
			if (_PreChildText != null && this.AllowingFormatting &&
				this._WritingStyle == MarkUp.WritingStyles.XmlAutoIndent &&
				this._Children.Count > 0)
				output.Write(_PreChildText);
		}

		protected virtual void WritePostAttributes(TextWriter output)
		{
		}

		protected virtual void WritePreAttributes(TextWriter output)
		{
		}

		protected virtual void WriteStartTagEnd(TextWriter output)
		{
			// The element is written as self-closing only when it has no real children and no
			// template-based children. WriteEndTag applies the same test, so the start and end
			// tags stay consistent.
			if ((_Children == null || _Children.Count < 1) 
					&& !HasTemplateBasedChildren) 
			{
				output.Write(_MarkUpEmptyElementEndString);
			}
			else 
			{
				output.Write(_MarkUpEndChar);
			}
		}

		protected virtual void WriteStartTagBegin(TextWriter output)
		{
			output.Write(_MarkUpStartChar);
			output.Write(MarkUpElementName);
		}

		protected virtual void WriteEndTag(TextWriter output)
		{
			if (null == output)
				throw new ArgumentNullException("output");

			// A self-closing start tag was already written in this case, so no end tag may follow.
			if (_Children == null || _Children.Count < 1)
			{
				if(! HasTemplateBasedChildren)
					return;
			}

			if (_AllowingFormating)
				WriteIndentation(output);

			output.Write("</");
			output.Write(MarkUpElementName);
			output.Write('>');
		}
		#endregion

		#region convenience functions
		/// <summary>
		/// Writes out the indentation to the current specified level.
		/// </summary>
		/// <param name="output"></param>
		internal void WriteIndentation(TextWriter output)
		{
			// The indentation text is written once for each level. For example, level 3 with
			// two-space indentation writes six spaces, and level 0 or below writes nothing.
			if (this._Level > 0)
			{
				for (int i = 0; i < this._Level; i++)
					output.Write(this._IndentationText);
			}
		}

		/// <summary>
		/// Processes the attributes.
		/// </summary>
		/// <param name="output"></param>
		private void WriteAttributes(TextWriter output)
		{
			if (this._InlineAttributes != null && this._InlineAttributes.Count > 0)
			{
				MarkUpAttribute att = this._InlineAttributes[0];
				// The separator before the list is written only when there is at least one
				// attribute, so an element with no attributes comes out as <name/>.
				output.Write(this._PreAttributeList);
				att.WriteText(output);

				for (int i = 1; i < this._InlineAttributes.Count; i++)
				{
					att = this._InlineAttributes[i];
					output.Write(this._AttributeSeparator);
					att.WriteText(output);
				}
			}
		}

		/// <summary>
		/// The advanced text formatting options that are integral to XML markup.
		/// </summary>
		private void ConfigureWritingStyle()
		{
			if (this._WritingStyle == MarkUp.WritingStyles.XmlAutoIndent)
			{
				// The indentation text is forced to two spaces even when formatting is off. Any
				// IndentationText set before the write is replaced.
				this._IndentationText = MarkUp.SPACING_2_SPACE;

				if (this.AllowingFormatting)
				{
					this._ChildSeparator = Environment.NewLine;
					this._CascadeIndentation = true;
					this._PreChildText = Environment.NewLine;
					this._PostChildText = Environment.NewLine;
				}
				else
				{
					// The separator and child text set earlier are not cleared here. If formatting
					// is turned off later, the values from an earlier write stay in effect.
					this._CascadeIndentation = false;
				}
			}
		}
		#endregion
		#endregion

		#region Inner Types and Enums, (nested for namespace cleanliness)
		/// <summary>
		/// Turns on the advance WritingStyle property.  This is the defacto 
		/// approach for formatting the markup text.
		/// </summary>
		public enum WritingStyles
		{ 
			None = 0,
			XmlAutoIndent = 1
		}

		#endregion
	}
	#endregion

	[Serializable()]
	public class ClassIdentifier : Attribute
	{
		// Our members
		private string _GroupName;
		private ClassTypes _Type;
		private string _Namespace;

		[XmlAttribute()]
		public string GroupName
		{
			get { return _GroupName; }
			set { _GroupName = value; }
		}

		[XmlAttribute()]
		public ClassTypes Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		[XmlAttribute()]
		public string Namespace
		{
			get { return _Namespace; }
			set { _Namespace = value; }
		}

		public ClassIdentifier() { }
		public ClassIdentifier(string name, string nameSpace, ClassTypes classType, string description)
		{
			this.Name = name;
			this._Namespace = nameSpace;
			this._Type = classType;
			this.Description = description;
		}

		public StringBuilder GetAsFullName()
		{
			// A null namespace leaves a leading dot, for example ".Name".
			return new StringBuilder(100).Append(_Namespace).Append('.').Append(Name);
		}

		internal string GetFullName()
		{
			return GetAsFullName().ToString();
		}

		internal string GetExtendedName()
		{
			// When there is no friendly group name, the plain name is returned without a prefix.
			string groupName = EntityGroup.GetFriendlyGroupName(this._GroupName);
			if (string.IsNullOrEmpty(groupName))
				return this.Name;

			return string.Format("{0}.{1}", groupName, this.Name);
		}

		#region Static and support Methods
		/// <summary>
		/// its value gets cleared after each operation.
		/// </summary>
		protected static System.Text.StringBuilder _TextBuilder = new System.Text.StringBuilder(100);

		public static string GetFullName(string className, string classNamespace)
		{
			// The builder is shared by every caller of this static method. It is cleared after
			// each call so the next name starts empty, so concurrent calls can mix their text.
			string result = _TextBuilder.Append(classNamespace).Append('.').Append(className).ToString();
			_TextBuilder.Length = 0;

			return result;
		}

		#endregion
	}
}
