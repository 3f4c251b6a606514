/*
 * Holds metadata types for code generation. ClassMemberCodeAttributes decides which code
 * attributes a generated member receives: either one default attribute for every member not
 * excluded, or a per-member-name lookup. ClassInheritanceHierarchy records an owner class plus an
 * ordered class list under short XML names, and Convert rebuilds it for another class type and
 * root namespace. ASPPage and ASPMethodViewPage keep page directive values in the inherited
 * attribute store through GetAttributeValue and SetAttributeValue. ASPMethodViewPage adds its
 * method control only when that control reports itself valid.
 */
using System;
namespace AlleNor.Modelling.MetaData
{

	using System.Collections.Generic;
	using AlleNor.Diagnostics;

	using AlleNor.DBMS;
	using AlleNor.DBMS.MetaData;
	using AlleNor.DBMS.Oracle;
	using AlleNor.DBMS.SqlServer;

	#region ClassMemberCodeAttributes

    /// <summary>
    /// Stores attributes copy attributes from Meta data (or other sources) to generated entity fields
    /// </summary>
    public class ClassMemberCodeAttributes : Attribute
    {
        #region Private Members

        /// <summary>
        /// Selects the mode: the CodeAttribute constructor sets it true, and the dictionary
        /// constructor sets it false.
        /// </summary>
        private bool _AllMembers;
        private CodeAttribute _DefaultAttribute;
        private Dictionary<string, CodeAttribute> _Associations;
        /// <summary>
        /// Copied into each placeholder-bearing attribute only when it holds entries.
        /// </summary>
        private Dictionary<string, string> _AssignedMetaDataList = new Dictionary<string, string>(3);
        /// <summary>
        /// Created only by the CodeAttribute constructor, and read only in AllMembers mode.
        /// </summary>
        private List<string> _ExcludedMembers;
        #endregion

        #region Public Properties
        /// <summary>
        /// PlaceHolder meta-data that is set on the ASPX web control from outside(i.e. from within the ASPMethodViewControl)
        /// and is used for PlaceHolder substitution in the attribute string
        /// </summary>
        public Dictionary<string, string> AssignedMetaDataList
        {
            get { return _AssignedMetaDataList; }
            set { _AssignedMetaDataList = value; }
        }
        /// <summary>
        /// The membere that are to be excluded from the attribute copying mechanism
        /// </summary>
        public List<string> ExcludedMembers
        {
            get { return _ExcludedMembers; }
            set { _ExcludedMembers = value; }
        }
        /// <summary>
        /// Gets or sets the default attribute.
        /// </summary>
        /// <value>The default attribute.</value>
        public CodeAttribute DefaultAttribute
        {
            get { return _DefaultAttribute; }
            set { _DefaultAttribute = value; }
        }

        /// <summary>
        /// Gets or sets the associations.
        /// </summary>
        /// <value>The associations.</value>
        public Dictionary<string, CodeAttribute> Associations
        {
            get { return _Associations; }
            set { _Associations = value; }
        }

        /// <summary>
        /// Returns true if a single attribute is to be copied to all field
        /// </summary>
        public bool AllMembers
        {
            get { return _AllMembers; }
            set { _AllMembers = value; }
        }

        #endregion

        #region Public Methods & Static Methods
        /// <summary>
        /// Gets the member code attributes.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <returns></returns>
        public List<CodeAttribute> GetMemberCodeAttributes(Attribute member)
        {
            // The result holds at most one attribute. It is empty when the member is excluded or
            // has no association.
            List<CodeAttribute> results = new List<CodeAttribute>();

            if (AllMembers)
            {
                if (DefaultAttribute == null)
                {
                    // AllMembers and DefaultAttribute can both be changed through their setters
                    // after construction, so the pairing is checked on each call.
                    throw new InvalidOperationException("the 'AllMembers' property was set to true, yet the 'DefaultAttrbute' property is null");
                }
                if (!_ExcludedMembers.Contains(member.Name))
                {
                    // A copy is made so that metadata imported for one member does not change the
                    // shared default. Without placeholders, every member gets the same
                    // DefaultAttribute instance.
                    if (DefaultAttribute.ContainsPlaceHolders)
                    {
                        CodeAttribute ca = CodeAttribute.CopyAttribute(DefaultAttribute);
                        if (_AssignedMetaDataList.Count > 0)
                        {
                            // The dictionary is copied so later changes to AssignedMetaDataList do
                            // not reach attributes already handed out.
                            ca.AssignedMetaDataList = new Dictionary<string, string>(_AssignedMetaDataList);
                            ca.ImportMetadata(member);
                        }

                        results.Add(ca);
                    }
                    else
                    {
                        results.Add(DefaultAttribute);
                    }
                }
            }
            else
            {
                #region Validation
                // The member name is checked only in this mode, where it serves as the dictionary
                // key.
                InputValidator.ArgumentNullCheck(member.Name, "memberName");

                #endregion
                Dictionary<string, CodeAttribute> assoc = this.Associations;
                if (assoc.ContainsKey(member.Name))
                {
                    results.Add(assoc[member.Name]);
                }
            }

            return results;
        }

        /// <summary>
        /// Converts the specified attributes.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public static List<ClassMemberCodeAttributes> Convert(IList<string> attributes)
        {
            // Null and empty strings are skipped, so the result can be shorter than the input.
            // Each other string becomes its own instance in AllMembers mode with no exclusions.
            InputValidator.ArgumentNullCheck(attributes, "attributes");

            List<ClassMemberCodeAttributes> results = new List<ClassMemberCodeAttributes>(attributes.Count);

            foreach (string attrib in attributes)
            {
                if (!string.IsNullOrEmpty(attrib))
                {
                    results.Add(new ClassMemberCodeAttributes(new CodeAttribute(attrib)));
                }
            }

            return results;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="defaultAttribute">The default attribute.</param>
        public ClassMemberCodeAttributes(CodeAttribute defaultAttribute)
        {
            #region validation
            InputValidator.ArgumentNullCheck(defaultAttribute, "defaultAttribute");
            #endregion
            this._AllMembers = true;
            _DefaultAttribute = defaultAttribute;

            // Starts empty, so no member is excluded until names are added.
            _ExcludedMembers = new List<string>(2);
        }

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="attributeAssociations">The attribute associations.</param>
        public ClassMemberCodeAttributes(Dictionary<string, CodeAttribute> attributeAssociations)
        {
            #region validation
            InputValidator.ArgumentNullCheck(attributeAssociations, "attributeAssociations");
            #endregion

            _AllMembers = false;
            // The caller's dictionary is stored by reference, so later changes to it affect
            // lookups here.
            _Associations = attributeAssociations;
        }

        #endregion
    }

	#endregion

	#region class ClassInheritanceHierarchy

    /// <summary>
    /// Serializes to XML under the short element names "Own", "ClsH" and "Name".
    /// </summary>
    [Serializable]
    public class ClassInheritanceHierarchy
    {
        #region Private Members[]
        private List<ClassIdentifier> _ClassHierarchy;
        private ClassIdentifier _OwnerObject;
        #endregion

        #region Public Properties
        [System.Xml.Serialization.XmlElement("Own")]
        public ClassIdentifier OwnerObject
        {
            get { return _OwnerObject; }
            set { _OwnerObject = value; }
        }

        [System.Xml.Serialization.XmlArrayItem("Name", typeof(ClassIdentifier))]
        [System.Xml.Serialization.XmlArray("ClsH")]
        public List<ClassIdentifier> ClassHierarchy
        {
            get { return _ClassHierarchy; }
            set { _ClassHierarchy = value; }
        }

        #endregion 
        #region Constructor(s)
        public ClassInheritanceHierarchy(IEnumerable<ClassIdentifier> classHierarchy, ClassIdentifier ownerObject)
        {
            // The sequence is copied into a new list owned by this instance.
            _ClassHierarchy = new List<ClassIdentifier>(classHierarchy);
            _OwnerObject = ownerObject;
        }
        public ClassInheritanceHierarchy()
        {
            // Leaves OwnerObject null. XmlSerializer needs this parameterless constructor to
            // deserialize instances.
            _ClassHierarchy = new List<ClassIdentifier>(0);
        }
        #endregion 

        #region Public Members

        /// <summary>
        /// Element 1 is the base class. A hierarchy with fewer than two entries throws instead of
        /// returning null.
        /// </summary>
        public ClassIdentifier GetBaseClass()
        {
            if (_ClassHierarchy == null || _ClassHierarchy.Count < 2)
            {
                throw new InvalidOperationException("This class heirarchy is invalid");
            }

            return _ClassHierarchy[1];
        }

        /// <summary>
        /// Returns a new hierarchy with the same names, group names, descriptions and order. Each
        /// identifier, including the owner, gets newType and a namespace built from rootNamespace
        /// and its group name. target, its OwnerObject and its ClassHierarchy must be non-null.
        /// </summary>
        public static ClassInheritanceHierarchy Convert(ClassTypes newType, ClassInheritanceHierarchy target, string rootNamespace)
        {
            ClassInheritanceHierarchy result = new ClassInheritanceHierarchy();
            result.ClassHierarchy = new List<ClassIdentifier>();
            string ns = EntityGroup.GetNamespace(rootNamespace, target.OwnerObject.GroupName);
            result.OwnerObject = new ClassIdentifier(target.OwnerObject.Name, ns, newType, target.OwnerObject.Description);
            result.OwnerObject.GroupName = target.OwnerObject.GroupName;

            string rns;
            ClassIdentifier cid;
            foreach (ClassIdentifier cls in target.ClassHierarchy)
            {
                rns = EntityGroup.GetNamespace(rootNamespace, cls.GroupName);
                cid = new ClassIdentifier(cls.Name, rns, newType, cls.Description);
                cid.GroupName = cls.GroupName;
                result.ClassHierarchy.Add(cid);
            }

            return result;
        }

        #endregion
    }

	#endregion

	#region Web Controls



	#region class ASPPage

	/// <summary>
	/// Each directive property below is excluded from XML serialization and reads or writes a named
	/// entry in the inherited attribute store rather than a field.
	/// </summary>
	public class ASPPage : ExternalControlContainer
	{
		#region Member Properties

		[System.Xml.Serialization.XmlIgnore]
		public string ValidateRequest
		{
			get { return GetAttributeValue("validateRequest"); }
			set { SetAttributeValue("validateRequest", value); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public string Language
		{
			get { return GetAttributeValue("Language"); }
			set { SetAttributeValue("Language", value); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public string AutoEventWireup
		{
			get { return GetAttributeValue("AutoEventWireup"); }
			set { SetAttributeValue("AutoEventWireup", value); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public string Inherits
		{
			get { return GetAttributeValue("Inherits"); }
			set { SetAttributeValue("Inherits", value); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public string Title
		{
			get { return GetAttributeValue("Title"); }
			set { SetAttributeValue("Title", value); }
		}

		[System.Xml.Serialization.XmlIgnore]
		public string Debug
		{
			get { return GetAttributeValue("Debug"); }
			set {SetAttributeValue("Debug", value);}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// "Page" is passed to the base constructor. Debug is set only for a non-empty value, while
		/// Language, AutoEventWireup and ValidateRequest always get the fixed values below.
		/// </summary>
		public ASPPage(string debugValue, bool assignCodeToCodeFile)
			: base("Page", assignCodeToCodeFile)
		{
			if (!string.IsNullOrEmpty(debugValue))
			{
				this.Debug = debugValue;
			}

			this.Language = "C#";
			this.AutoEventWireup = "true";
			this.ValidateRequest = "false";
		}

		#endregion

		#region Methods
		/// <summary>
		/// For example, "Customer" gives "Customer.aspx.cs".
		/// </summary>
		public static string InferCodeBehindFileName(string entityName)
		{
			return entityName + ".aspx.cs";
		}
		#endregion
	}

	#endregion

    #region class ASPMethodViewPage
    public class ASPMethodViewPage : ASPPage
    {
        #region Member Properties

        public string MasterPageFile
        {
            get { return GetAttributeValue("MasterPageFile"); }
            set { SetAttributeValue("MasterPageFile", value); }
        }
        public string MaintainScrollPositionOnPostback
        {
            get { return GetAttributeValue("MaintainScrollPositionOnPostback"); }
            set { SetAttributeValue("MaintainScrollPositionOnPostback", value); }
        }
        /// <summary>
        /// Defaults to true, so a page built with the two-argument constructor is valid.
        /// </summary>
        public bool IsValid
        {
            get { return _IsValid; }
            set { _IsValid = value; }
        }
        private bool _IsValid = true;
        #endregion
        #region Constructors & Events

        /// <summary>
        /// Initializes a new instance of the <see cref="ASPMethodViewPage"/> class.
        /// </summary>
        /// <param name="debugValue">The debug value.</param>
        /// <param name="assignCodeToCodeFile">if set to <c>true</c> [assign code to code file].</param>
        public ASPMethodViewPage(string debugValue, bool assignCodeToCodeFile)
            : base(debugValue, assignCodeToCodeFile)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ASPMethodViewPage"/> class.
        /// </summary>
        /// <param name="masterPage">The master page.</param>
        /// <param name="classHierarchy">The class hierarchy.</param>
        /// <param name="bizClass">The biz class.</param>
        /// <param name="isPagingEnabled">if set to <c>true</c> [is paging enabled].</param>
        /// <param name="searchMethod">The search method.</param>
        /// <param name="em">The em.</param>
        /// <param name="instanceNumber">The instance number.</param>
		/// <param name="addfloatinDivScript">if set to <c>true</c> [addfloatin div script].</param>
		/// <param name="debugValue">The debug value.</param>
        /// <param name="assignCodeToCodeFile">if set to <c>true</c> [assign code to code file].</param>
        public ASPMethodViewPage(string masterPage, List<RuntimeClass> classHierarchy, RuntimeClass bizClass, bool isPagingEnabled, MethodSignature searchMethod, EntityModel em, int instanceNumber, bool addfloatinDivScript, string debugValue, bool assignCodeToCodeFile)
            : base(debugValue, assignCodeToCodeFile)
        {
			// Replaces the message collection with one named after bizClass.Name, which requires
			// bizClass to be non-null, then copies in the messages the control produced.
			ActivityMessages = new ActivityMessages<string>(bizClass.Name);
            // This newline child is added before the validity check, so even an invalid page keeps
            // it.
            this.Children.Add(new TEXTNewLine());
            ASPMethodViewControl method = new ASPMethodViewControl(classHierarchy, bizClass, isPagingEnabled, searchMethod, em, instanceNumber, addfloatinDivScript);
            this.ActivityMessages.AddRange(method.ActivityMessages);
            _IsValid = method.IsValid;
            // An invalid control leaves the page without the control, master page, title and
            // scroll setting, and adds a warning instead.
            if (_IsValid)
            {
                this.Children.Add(method);
                MasterPageFile = masterPage;
                // The title is set only for a non-empty name; for example, "Order" gives "Order
                // class method UI".
                if (!string.IsNullOrEmpty(bizClass.Name))
                {
                    Title = bizClass.Name + " class method UI";
                }
                MaintainScrollPositionOnPostback = "True";
            }
            else
            {
                this.ActivityMessages.AddWarning("Page body not generated", "ASPContentControl is invalid");
            }
        }

        #endregion
    }
    #endregion


	#endregion
}
