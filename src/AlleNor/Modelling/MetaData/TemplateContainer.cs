using System;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using AlleNor;
using AlleNor.Serialization;
using AlleNor.Serialization.XML;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Specifies an XSLT classification that zones a class that provides a part of a generated XSLT document.
	/// </summary>
	public enum TemplateTypes
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown,
		/// <summary>
		/// Zoned class which merges with another merge class.
		/// </summary>
		Merge,
		/// <summary>
		/// Zoned class which wraps another class around it.
		/// </summary>
		Wrap,
		/// <summary>
		/// Zoned class which transforms a part of the host stylsheet.
		/// </summary>
		Transform,
		/// <summary>
		/// Zoned class which assumes ownership of a data item node within the  host stylsheet.
		/// </summary>
		DataItem
	}

	/// <summary>
	/// Technique to identify the origin ie. what IDE this meta data originated from.
	/// </summary>
	public enum TemplateConsumerTypes
	{
		/// <summary>
		/// An designation that identifies the tool that renders the template isn't known.
		/// </summary>
		Unknown,
		/// <summary>
		/// Aspx used as the ide that renders the template
		/// </summary>
		Aspx,
		/// <summary>
		/// WCF used as the consumer that renders the template
		/// </summary>
		WCF
	}

	/// <summary>
	/// Marks the direction in which posted data flows between a field and a mode
	/// </summary>
	public enum ModeToFieldTypes
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown	=	0,
		/// <summary>
		/// Field To Mode
		/// </summary>
		FieldToMode	=	1,
		/// <summary>
		/// Mode To Field
		/// </summary>
		ModeToField	=	2
	}

	/// <summary>
	/// A template class that describes where and how a template is inserted into a target element.
	/// </summary>
	public class TemplateContainer : Attribute
	{
		#region Attribute Members

		#region Core Attribute Members
		/// <summary>
		/// The target element name
		/// </summary>
		private string _TargetElementName;
		/// <summary>
		/// The classification
		/// </summary>
		private TemplateTypes _Classification;
		/// <summary>
		/// The target element id
		/// </summary>
		private string _TargetElementId;
		/// <summary>
		/// The new element name
		/// </summary>
		private string _NewElementName;
		/// <summary>
		/// The template
		/// </summary>
		private TextData _Template;
		/// <summary>
		/// Will be used for embedding an external stylesheet
		/// </summary>
		private string _NamespaceName;
		/// <summary>
		/// Will be used for embedding an external stylesheet
		/// </summary>
		private string _SrcPath;
		/// <summary>
		/// Used for embedding a fully custom user control.
		/// </summary>
		private string _AssemblyName;
		/// <summary>
		/// Embed Control Markup or Asp.NET prefix
		/// </summary>
		private string _TagPrefix;
		/// <summary>
		/// Embed Control Markup or Asp.NET tag name
		/// </summary>
		private string _TagName;
		/// <summary>
		/// Tells how the template is to be processed by an Xml reading/writing mechanism.
		/// </summary>
		private InformationDisplayTypes _DisplayType;
		/// <summary>
		/// Tells which way to flow the posted in values through after position info is discovered
		/// </summary>
		private ModeToFieldTypes _ModeToFieldType;
		/// <summary>
		/// The container element id
		/// </summary>
		private string _ContainerElementId;
		/// <summary>
		/// Tells how the container is to be processed by an Xml reading/writing mechanism.
		/// </summary>
		private InformationDisplayTypes _ContainerDisplayType;
		#endregion Core Attribute Members
		#endregion Attribute Members

		#region Attribute Properties

		/// <summary>
		/// Gets or sets the target field type. This is typically used for identifying a .NET type.
		/// </summary>
		/// <value>The target type of the field.</value>
		[XmlAttribute]public string TargetFieldType { get; set; }

		
		/// <summary>
		/// Gets or sets the type of the container display.
		/// </summary>
		/// <value>The type of the container display.</value>
		[XmlAttribute]public InformationDisplayTypes ContainerDisplayType
		{
			get{ return _ContainerDisplayType; }
			set { _ContainerDisplayType = value; }
		}
		
		/// <summary>
		/// Gets or sets the container element id.
		/// </summary>
		/// <value>The container element id.</value>
		[XmlAttribute]public string ContainerElementId
		{
			get{ return _ContainerElementId; }
			set { _ContainerElementId = value; }
		}
		
		/// <summary>
		/// Gets or sets the type of the mode to field.
		/// </summary>
		/// <value>The type of the mode to field.</value>
		[XmlAttribute]public ModeToFieldTypes ModeToFieldType
		{
			get{ return _ModeToFieldType; }
			set { _ModeToFieldType = value; }
		}

		/// <summary>
		/// Gets or sets the type of the display.
		/// </summary>
		/// <value>The type of the display.</value>
		[XmlAttribute]public InformationDisplayTypes DisplayType
		{
			get { return _DisplayType; }
			set { _DisplayType = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [retain original attributes].
		/// </summary>
		/// <value><c>true</c> if [retain original attributes]; otherwise, <c>false</c>.</value>
		[XmlAttribute]public bool RetainOriginalAttributes
		{
			// The field starts as true, so a new container and one read from XML without this
			// attribute both keep the original attributes.
			get { return _RetainOriginalAttributes; }
			set { _RetainOriginalAttributes = value; }
		}
		/// <summary>
		/// Tag name of the embedded control markup
		/// </summary>
		[XmlAttribute]public string TagName
		{
			get { return _TagName; }
			set { _TagName = value; }
		}
		/// <summary>
		/// Prefix to a tag name in a namespace... for example 'blah' is the prefix to 'blah:stuff'
		/// </summary>
		[XmlAttribute]public string TagPrefix
		{
			get { return _TagPrefix; }
			set { _TagPrefix = value; }
		}
		/// <summary>
		/// External assembly name
		/// </summary>
		[XmlAttribute]
		public string AssemblyName
		{
			get { return _AssemblyName; }
			set { _AssemblyName = value; }
		}
		/// <summary>
		/// External stylesheet file path
		/// </summary>
		[XmlAttribute]public string SrcPath
		{
			get { return _SrcPath; }
			set { _SrcPath = value; }
		}
		/// <summary>
		/// Gets or sets the name of the namespace.
		/// </summary>
		/// <value>The name of the namespace.</value>
		[XmlAttribute]public string NamespaceName
		{
			get { return _NamespaceName; }
			set { _NamespaceName = value; }
		}
		/// <summary>
		/// Gets or sets the template.
		/// </summary>
		/// <value>The template.</value>
		public TextData Template
		{
			get
			{
				return _Template;
			}
			set
			{
				_Template = value;
			}
		}

		/// <summary>
		/// An important parameter which stipulates what target element the template will be inserted into
		/// </summary>
		[XmlAttribute]public string TargetElementName
		{
			get
			{
				return _TargetElementName;
			}
			set
			{
				_TargetElementName = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of template this instance represents.
		/// </summary>
		/// <value>The type of the template.</value>
		[XmlAttribute]public TemplateTypes Classification
		{
			get
			{
				return _Classification;
			}
			set
			{
				_Classification = value;
			}
		}

		/// <summary>
		/// Gets or sets the target element id.
		/// </summary>
		/// <value>The target element id.</value>
		[XmlAttribute]public string TargetElementId
		{
			get
			{
				return _TargetElementId;
			}
			set
			{
				_TargetElementId = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the new element.
		/// </summary>
		/// <value>The name of the new element.</value>
		[XmlAttribute]public string NewElementName
		{
			get
			{
				return _NewElementName;
			}
			set
			{
				_NewElementName = value;
			}
		}

		#endregion Attribute Properties

		/// <summary>
		/// Set here and not in a constructor, so both constructors get true.
		/// </summary>
		private bool _RetainOriginalAttributes = true;
		#region Construction

		/// <summary>
		/// Intantiates a new instance of this class
		/// </summary>
		public TemplateContainer(){}


		/// <summary>
		/// Intantiates a new instance of this class
		/// </summary>
		/// <param name="targetElementName">Name of target element</param>
		/// <param name="classification">The template type classification</param>
		/// <param name="targetElementId">The id attribute of the target element name to be used as a herustic for identifying the exact node to merged against</param>
		/// <param name="newElementName">Name of the new element.</param>
		/// <param name="template">The associated template that will influence styling and data for which element to act on.</param>
		public TemplateContainer(string targetElementName, TemplateTypes classification, string targetElementId, string newElementName, string template)
		{
			// Only the target name is checked; the Unknown classification is refused later by
			// TemplateContainers.Add, not here.
			AlleNor.InputValidator.ArgumentNullOrEmptyCheck(targetElementName, "targetElementName");

			_TargetElementName = targetElementName;
			_Classification = classification;
			_TargetElementId = targetElementId;
			_NewElementName = newElementName;
			
			// A null or empty template leaves _Template null, so GetTemplate returns null rather
			// than an empty string.
			if(!string.IsNullOrEmpty(template))
				_Template = new TextData(template);
		}
		#endregion Construction

		#region Helper methods

		/// <summary>
		/// Sets the template from a string value; a null value clears the template.
		/// </summary>
		/// <param name="value"></param>
		public void SetTemplate(string value)
		{
			// Unlike the constructor, an empty string is wrapped here, so GetTemplate then returns
			// an empty string and not null.
			if(value != null)
				_Template = new TextData(value);
			else
				_Template = null;
		}
		
		/// <summary>
		/// Erases the current template turning the wrapper reference into null, but returning back to the user the original
		/// value.
		/// </summary>
		/// <returns>Returns the prior value of Template</returns>
		public string ClearTemplate()
		{
			// The value is read before _Template is cleared, so the caller gets the old text back,
			// or null if there was none.
			var value = GetTemplate();

			_Template = null;

			return value;
		}

		/// <summary>
		/// Gets the value of Template as a string
		/// </summary>
		/// <returns>Returns a string</returns>
		public string GetTemplate()
		{
			string temp = null;

			if (_Template != null)
			{
				temp = _Template.Value;
			}

			return temp;
		}
		/// <summary>
		/// Clones the current template container
		/// </summary>
		/// <returns>A clone of the current template container</returns>
		public TemplateContainer Clone()
		{
			// MemberwiseClone copies references, so the clone shares the same TextData instance as
			// the original; setting a new template on one does not change the other.
			return (TemplateContainer)this.MemberwiseClone();
		}
		#endregion Helper methods
	}
}
