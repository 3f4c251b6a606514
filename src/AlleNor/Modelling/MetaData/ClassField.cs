/*
 * Describes one field of a generated class: its type, nullability, key, identity and range flags,
 * its naming variants and its XML-serialized metadata. From these it produces declaration text and
 * documentation descriptors. Setting Name derives the parameter, property and private-field
 * spellings through the naming manager. The copy constructor and CopyClassFields duplicate fields,
 * each copy getting its own inherited-option list. HasInheritedProperty checks the field's own
 * flag first and then a lazily created list of inherited option names. GetDescriptor turns the
 * flags into remark text, and GetDescriptors caches the param form. DataClassField adds an ordinal
 * and a data source name.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

using AlleNor;
using AlleNor.Diagnostics;
using AlleNor.Data;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling.TypeMapping;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Class for class field items.
    /// </summary>
    public class ClassField : Attribute, IMetaDataDescriptorProvider<CommentParamElement>, IMetaDataDescriptorProvider<CommentSummaryElement>
    {
        /// <summary>
        /// Members are stored in the inherited-option list as their ToString text. Renaming a
        /// member therefore changes which stored entries match it.
        /// </summary>
        public enum OptionNames
        {
            Unknown,
            InPrimaryKey,
            IsIdentity,
            IsComputed
        }


        private const string KEYWORD_OUT = "out ";
        /// <summary>
        /// Filled on the first call to GetTargetFieldAsParameter and reused afterwards, even if
        /// TargetFieldName is set later.
        /// </summary>
        private string _TargetFieldAsParameter;

        #region Serializable Properties

        #region XSD ClassFieldDefinition

        private string _TypeName;
        private bool _IsNullable;
        private bool _IsOutput;
        private bool _IsValueCopy;
        private string _ContainingInstanceName;
        private string _TargetFieldName;
        private bool _InPrimaryKey;
        private bool _IsForeignKey;
        private bool _IsEntityCollection;
        private bool _IsIdentity;
        /// <summary>
        /// Descriptor list built on the first GetDescriptors call and returned unchanged on later
        /// calls.
        /// </summary>
        private List<MetaDataDescriptor> _Comment;

        private bool _IsComputed;
        private int _MaxLength;
        private bool _IsFullTextIndexed;
        private RangeRoles _RangeRole;
        private InstanceClassifications _InstanceClassification;
        private string _NamespaceName;
        private bool _IsIDField;
        private bool _IsNameField;
        private string _NameAsParam;
        private string _NameAsProperty;
        private string _NameAsPrivateField;
        private MethodSignature.ParameterInputTypes _ParameterOverride;
        private bool _IsRef;
        private Nullable<bool> _IsValueType;
        private bool _IsInsertDisabled;
        private bool _IsUpdateDisabled;
        private bool _IsInvisible;
        private bool _IsVersionMarker;
        private string _FriendlyName;
        private string _OriginalAlias;
        private List<string> _InheritedOptions;
        #endregion
        #endregion

        #region Public Properties
        /// <summary>
        /// Stays null until an option is added or a list is assigned. ContainsOption treats null as
        /// an empty list.
        /// </summary>
        public List<string> InheritedOptions
        {
            get { return _InheritedOptions; }
            set { _InheritedOptions = value; }
        }

        /// <summary>
        /// Serialized under the short name OAlias. Changing that name changes which XML attribute
        /// is read and written.
        /// </summary>
        [XmlAttribute("OAlias")]
        public string OriginalAlias
        {
            get { return _OriginalAlias; }
            set { _OriginalAlias = value; }
        }

        [XmlAttribute("FrN")]
        public string FriendlyName
        {
            get { return _FriendlyName; }
            set { _FriendlyName = value; }
        }
        
        [XmlAttribute("IsVer")]
        public bool IsVersionMarker
        {
            get { return _IsVersionMarker; }
            set { _IsVersionMarker = value; }
        }

        /// <summary>
        /// Not serialized and only reachable within the assembly, so it is lost across an XML round
        /// trip and not taken by the copy constructor.
        /// </summary>
        [XmlIgnore]
        internal bool IsInvisible
        {
            get { return _IsInvisible; }
            set { _IsInvisible = value; }
        }

        /// <summary>
        /// Existing XML stores this flag as IDis, and IsInsertDisabled below as UDis. These
        /// attribute names decide which stored value fills each property.
        /// </summary>
        [XmlAttribute("IDis")]
        public bool IsUpdateDisabled
        {
            get { return _IsUpdateDisabled; }
            set { _IsUpdateDisabled = value; }
        }
        [XmlAttribute("UDis")]
        public bool IsInsertDisabled
        {
            get { return _IsInsertDisabled; }
            set { _IsInsertDisabled = value; }
        }

        /// <summary>
        /// XmlSerializer cannot write a Nullable&lt;bool&gt; as an attribute, so this value is
        /// serialized as an element.
        /// </summary>
        [XmlElement("IVT")]
        /// <summary>
        /// Gets or sets the boolean value indicating whether or not the target property is a value type.
        /// </summary>
        public Nullable<bool> IsValueType
        {
            get { return _IsValueType; }
            set { _IsValueType = value; }
        }

        /// <summary>
        /// Gets or sets flag that determines whether the target type is a reference type.
        /// </summary>
        [XmlAttribute]
        public bool IsRef
        {
            get { return _IsRef; }
            set { _IsRef = value; }
        }

        /// <summary>
        /// Not serialized and settable only within the assembly. Neither constructor that copies a
        /// field carries it over.
        /// </summary>
        [XmlIgnore]
        public MethodSignature.ParameterInputTypes ParameterOverride
        {
            get { return _ParameterOverride; }
            internal set { _ParameterOverride = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public new string Name
        {
            // The spellings below are derived only in the setter, so they always follow the last
            // value assigned here.
            get { return base.Name; }
            set
            {
                base.Name = value;

                // For a null or empty name only the parameter spelling is reset. The property and
                // private-field spellings keep whatever they held before.
                if (string.IsNullOrEmpty(value))
                {
                    _NameAsParam = value;
                    return;
                }

                //resolve the differing names
                _NameAsParam = CLRNamingManager.GetIdentifierAsParameter(value);
                _NameAsProperty = CLRNamingManager.GetIdentifierAsProperty(value);
                _NameAsPrivateField = CLRNamingManager.GetIdentifierAsPrivateField(value);
            }
        }

        /// <summary>
        /// Read-only. It changes only when Name is assigned.
        /// </summary>
        [XmlIgnore]
        public string NameAsPrivateField
        {
            get { return _NameAsPrivateField; }
        }

        /// <exclude/>
        [XmlIgnore]
        public string NameAsParam
        {
            get { return _NameAsParam; }
        }

        [XmlIgnore]
        public string NameAsProperty
        {
            get { return _NameAsProperty; }
        }

        [XmlAttribute]
        public bool IsIDField
        {
            get { return _IsIDField; }
            set { _IsIDField = value; }
        }

        /// <summary>
        /// Gets or sets value that indicates whether or not the field is
        /// considered to represent the "name" of the class.
        /// </summary>
        [XmlAttribute]
        public bool IsNameField
        {
            get { return _IsNameField; }
            set { _IsNameField = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public string NamespaceName
        {
            get { return _NamespaceName; }
            set { _NamespaceName = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public InstanceClassifications InstanceClassification
        {
            get { return _InstanceClassification; }
            set { _InstanceClassification = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public RangeRoles RangeRole
        {
            get { return _RangeRole; }
            set { _RangeRole = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public bool IsFullTextIndexed
        {
            get { return _IsFullTextIndexed; }
            set { _IsFullTextIndexed = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public int MaxLength
        {
            get { return _MaxLength; }
            set { _MaxLength = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public bool IsComputed
        {
            get { return _IsComputed; }
            set { _IsComputed = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public bool IsIdentity
        {
            get { return _IsIdentity; }
            set { _IsIdentity = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public bool IsEntityCollection
        {
            get { return _IsEntityCollection; }
            set { _IsEntityCollection = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public bool InPrimaryKey
        {
            get { return _InPrimaryKey; }
            set { _InPrimaryKey = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public bool IsForeignKey
        {
            get { return _IsForeignKey; }
            set { _IsForeignKey = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public string TargetFieldName
        {
            get { return _TargetFieldName; }
            set { _TargetFieldName = value; }
        }

        /// <exclude/>
        [XmlIgnore]
        public string ContainingInstanceName
        {
            get { return _ContainingInstanceName; }
            set { _ContainingInstanceName = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        /// <summary>
        /// Gets or sets the field that represents a return value.
        /// For all intents and purposes, this field represents an
        /// instance that is of a reference type.  Further extensions
        /// that support other types will need to make this property readonly.
        /// </summary>
        public bool IsOutput
        {
            get { return _IsOutput; }
            set { _IsOutput = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        /// <summary>
        /// Gets or sets a value that indicates whether or not the field can
        /// contain null values and thus be typed with the "?" character.
        /// </summary>
        public bool IsNullable
        {
            get { return _IsNullable; }
            set { _IsNullable = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public string TypeName
        {
            get { return _TypeName; }
            set { _TypeName = value; }
        }

        /// <exclude/>
        [XmlAttribute]
        public bool IsValueCopy
        {
            get { return _IsValueCopy; }
            set { _IsValueCopy = value; }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The parameterless form is needed for XML deserialization. The derived spellings stay
        /// null until Name is assigned.
        /// </summary>
        public ClassField()
        {
        }

        public ClassField(
            string name, 
            string typeName, 
            bool isNullable, 
            bool isOutput, 
            bool isValueCopy, 
            string targetFieldName, 
            bool inPrimaryKey, 
            bool isForeignKey,
            bool isIdentity,
            string description,
            bool isComputed,
            int dataLength,
            bool isFullTextIndexed,
            bool isNameField,
            bool isIDField,
            bool isRef,
            bool isInsertDisabled,
            bool isUpdateDisabled,
            bool isVersionMarker)
        {

            // Name is assigned through the property so that its derived spellings are computed.
            // Namespace, range role, classification, Id and inherited options keep their defaults.
            this.Name = name;
            _TypeName = typeName;
            _IsNullable = isNullable;
            _IsOutput = isOutput;
            _IsValueCopy = isValueCopy;
            _TargetFieldName = targetFieldName;
            _InPrimaryKey = inPrimaryKey;
            _IsForeignKey = isForeignKey;
            _IsIdentity = isIdentity;
            this.Description = description;
            _IsComputed = isComputed;
            _MaxLength = dataLength;
            _IsFullTextIndexed = isFullTextIndexed;
            _IsNameField = isNameField;
            _IsIDField = isIDField;
            _IsRef = isRef;
            _IsInsertDisabled = isInsertDisabled;
            _IsUpdateDisabled = isUpdateDisabled;
            _IsVersionMarker = isVersionMarker;
        }



        public ClassField(ClassField copy)
            :
            this(
                copy.Name,
                copy.TypeName,
                copy.IsNullable,
                copy.IsOutput,
                copy.IsValueCopy,
                copy.TargetFieldName,
                copy.InPrimaryKey,
                copy.IsForeignKey,
                copy.IsIdentity,
                copy.Description,
                copy.IsComputed,
                copy.MaxLength,
                copy.IsFullTextIndexed,
                copy.IsNameField,
                copy.IsIDField,
                copy.IsRef,
                copy.IsInsertDisabled,
                copy.IsUpdateDisabled,
                copy.IsVersionMarker
                )
        {
            // The chained constructor does not take these values, so they are copied here.
            // FriendlyName, IsValueType, IsInvisible and ParameterOverride are not copied.
            this.Id = copy.Id;
            _ContainingInstanceName = copy._ContainingInstanceName;
            _RangeRole = copy.RangeRole;
            _InstanceClassification = copy.InstanceClassification;
            _NamespaceName = copy.NamespaceName;
            this.Value = copy.Value;
            this.OriginalAlias = copy.OriginalAlias;

            // The list is copied into a new one, so adding an option to either field later does
            // not change the other.
            if (copy.InheritedOptions != null)
            {
                _InheritedOptions = new List<string>(copy.InheritedOptions);
            }
        }
        #endregion

        /// <summary>
        /// Returns true when the field's own flag for the option is set, and otherwise whether that
        /// option name was inherited. For example, a field with IsIdentity false but "IsIdentity"
        /// in its list returns true. Unknown has no own flag, so only the list decides.
        /// </summary>
        public bool HasInheritedProperty(OptionNames optionName)
        {
            bool retVal = false;

            switch (optionName)
            {
                case OptionNames.InPrimaryKey:
                    retVal = this.InPrimaryKey;
                    break;
                case OptionNames.IsIdentity:
                    retVal = this.IsIdentity;
                    break;
                case OptionNames.IsComputed:
                    retVal = this.IsComputed;
                    break;
            }

            return retVal ? retVal : ContainsOption(optionName);
        }

        /// <summary>
        /// Adds each source option to the target. Options the target already has are skipped and
        /// its list is created if needed. Only the option list moves; the source's own flags are
        /// not read.
        /// </summary>
        public static void TransferInheritedOptions(ClassField source, ClassField target)
        {
            if (source.InheritedOptions != null)
            {
                source.InheritedOptions.ForEach(p => target.AddInheritedOption(p));
            }
        }

        private bool ContainsOption(OptionNames optionName)
        {
            return ContainsOption(optionName.ToString());
        }

        private bool ContainsOption(string optionName)
        {
            InputValidator.ArgumentNullOrEmptyCheck(optionName, "optionName");
            // A null list means nothing has been inherited, so the answer is false.
            return (_InheritedOptions == null ? false : _InheritedOptions.Contains(optionName));
        }

        public void AddInheritedOption(OptionNames optionName)
        {
            AddInheritedOption(optionName.ToString());
        }

        public void AddInheritedOption(string optionName)
        {
            if (_InheritedOptions == null)
            {
                // Created on the first add, so fields that never inherit anything keep a null
                // list.
                _InheritedOptions = new List<string>(4);
            }

            // Duplicates are ignored, so adding the same option twice leaves one entry.
            if (!_InheritedOptions.Contains(optionName))
            {
                _InheritedOptions.Add(optionName);
            }
        }

        /// <summary>
        /// Creates XML string representation of a ClassField object.
        /// </summary>
        /// <param name="fieldName">The name of the handle.</param>
        /// <param name="namespaceName">The namespace targeted for the handle.</param>
        /// <param name="description">The description (typically for comment generation). </param>
        /// <returns></returns>
        public static string CreateXml(
            string fieldName,
            string typeName,
            string namespaceName,
            string description,
            int maxLength,
            Nullable<bool> isValueType)
        {
            // Builds a stand-alone field with CreateDetachedClassField's defaults and returns its
            // XML serialization.
            ClassField field = ClassField.CreateDetachedClassField(fieldName, typeName, namespaceName, description, maxLength, isValueType);
            return XmlCreator.CreateXml<ClassField>(field);
        }



        /// <summary>
        /// Builds a field that belongs to no class. Every flag is false, the target field name
        /// equals the field name, and only NamespaceName and IsValueType are set on top of the
        /// constructor arguments.
        /// </summary>
        public static ClassField CreateDetachedClassField(
            string fieldName,
            string typeName,
            string namespaceName,
            string description,
            int maxLength,
            Nullable<bool> isValueType)
        {
            InputValidator.ArgumentNullOrEmptyCheck(fieldName, "fieldName");
            InputValidator.ArgumentNullOrEmptyCheck(typeName, "typeName");
            InputValidator.ArgumentNullOrEmptyCheck(namespaceName, "namespaceName");

            return new ClassField(
                fieldName, 
                typeName, 
                false, 
                false, 
                false, 
                fieldName, 
                false, 
                false, 
                false, 
                description, 
                false, 
                maxLength, 
                false, 
                false, 
                false, 
                false, 
                false, 
                false, 
                false)
            {
                NamespaceName = namespaceName,
                IsValueType = isValueType
            };
        }

        /// <summary>
        /// Range-role remarks name the target field, not this one, so its parameter spelling is
        /// derived once and cached.
        /// </summary>
        private string GetTargetFieldAsParameter()
        {
            if (_TargetFieldAsParameter == null)
            {
                _TargetFieldAsParameter = CLRNamingManager.GetIdentifierAsParameter(this.TargetFieldName);
            }

            return _TargetFieldAsParameter;
        }

        #region IMetaDataDescriptorProvider<CommentParamElement,CommentSummaryElement> Members

        /// <summary>
        /// Returns a one-item list holding the param-form descriptor. Because the list is cached,
        /// later changes to the field's flags or description are not reflected in it.
        /// </summary>
        public IList<MetaDataDescriptor> GetDescriptors()
        {
            if (_Comment == null)
            {
                _Comment = new List<MetaDataDescriptor>(1);
                _Comment.Add(this.GetDescriptor());
            }
            return _Comment;
        }
        #endregion
        /// <summary>
        /// Gets the field declaration for this instance.
        /// </summary>
        /// <returns></returns>
        public StringBuilder GetDeclaration()
        {
            // Starts a fresh builder. Callers that already hold a builder can use WriteDeclaration
            // directly.
            StringBuilder decBuilder = new StringBuilder(100);
            return WriteDeclaration(decBuilder);
        }

        /// <summary>
        /// Writes the field declaration for this instance to a given target.
        /// </summary>
        /// <param name="target">StringBuilder instance to use as the target of this operation.</param>
        /// <returns></returns>
        public StringBuilder WriteDeclaration(StringBuilder target)
        {
            // Appends the type name, in nullable form when IsNullable is set, then a space, then
            // the parameter spelling of Name. The builder passed in is returned for chaining.
            return target.Append(this.GetTypeDefinitionName()).Append(' ').Append(NameAsParam);
        }

        /// <summary>
        /// Copies each of the class field contents into a new array of equally sized class field.
        /// </summary>
        /// <param name="cfList"></param>
        /// <returns></returns>
        public static List<ClassField> CopyClassFields(List<ClassField> cfList)
        {
            // Copies each field through the copy constructor and keeps the original order. A null
            // list fails when Count is read.
            List<ClassField> copies = new List<ClassField>(cfList.Count);

            foreach (ClassField cf in cfList)
            {
                copies.Add(new ClassField(cf));
            }

            return copies;

        }

        /// <summary>
        /// Gets the fully qualified type name from the given name space.
        /// </summary>
        /// <returns></returns>
        public string GetFullTypeDefinitionName(bool includeNameSpaceForSystemTypes)
        {
            // The namespace is prefixed unconditionally, so a null or empty NamespaceName produces
            // a name with a leading dot.
            if (includeNameSpaceForSystemTypes)
                return string.Format("{0}.{1}", NamespaceName, GetTypeDefinitionName());

            // Types in a system namespace, or with no namespace, get the bare name. Any other
            // namespace is prefixed with a dot.
            return (MetaType.IsInSystemNamespace(NamespaceName) || string.IsNullOrEmpty(NamespaceName)) ? GetTypeDefinitionName() : string.Format("{0}.{1}", NamespaceName, GetTypeDefinitionName());
        }

        /// <summary>
        /// Gets a definition for a type, taking into accoutn if the field is 
        /// a nullable type.
        /// </summary>
        /// <returns></returns>
        public string GetTypeDefinitionName()
        {
            // The nullable spelling comes from MetaType.GetNullableType. The stored _TypeName
            // itself is never changed.
            return IsNullable ? MetaType.GetNullableType(_TypeName) : _TypeName;
        }

        #region Public Methods for code generation
        /// <summary>
        /// Builds remarks in a fixed order: range role, value copy, output or ref, identity,
        /// nullable and computed. The comments list is never filled here and stays empty. The flag
        /// decides whether a param element or a summary element is returned.
        /// </summary>
        protected internal MetaDataDescriptor GetDescriptor(bool asParamElement)
        {
            List<string> comments = new List<string>(1);
            List<string> remarks = new List<string>(5);

            // The range-role checks are separate ifs, but RangeRole holds a single value, so at
            // most one of these three remarks is added.
            if (RangeRole == RangeRoles.Start)
            {
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_RangeRoleStart, GetTargetFieldAsParameter()));
            }
            if (RangeRole == RangeRoles.End)
            {
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_RangeRoleEnd, GetTargetFieldAsParameter()));
            }
            if (RangeRole == RangeRoles.Middle)
            {
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_RangeRoleMiddle, GetTargetFieldAsParameter()));
            }
            if (IsValueCopy)
            {
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_IsValueCopy, this._NameAsParam));
            }
            if (IsOutput || IsRef)
            {
                // this means it's passed as a ref (probably as an output value but it will be a ref value)
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_IsOutput, this._NameAsParam));
            }
            if (IsIdentity)
            {
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_IsIdentity));
            }
            if (IsNullable)
            {
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_IsNullable));
            }
            if (IsComputed)
            {
                remarks.Add(string.Format(Modelling.Comments.AlleNor_Modelling_MetaData_ClassField_IsComputed));
            }

            

            if (asParamElement)
            {
                // The param form is named with NameAsParam so that it lines up with the parameter
                // written by WriteDeclaration.
                CommentParamElement retVal = new CommentParamElement(Description,comments, remarks);
                retVal.name = this.NameAsParam;
                if (!retVal.Exclude)
                {
                   // Exclusion is only ever switched on, never off. It is set when there is no
                   // remark, no comment and no description, so a plain undescribed field adds no
                   // documentation text.
                   retVal.Exclude = remarks.Count == 0 && comments.Count == 0 && string.IsNullOrEmpty(Description);
                }
                return retVal;
            }
            else
            {
                CommentSummaryElement retVal = new CommentSummaryElement(Description, comments, remarks);
                if (!retVal.Exclude)
                {
                    retVal.Exclude = remarks.Count == 0 && comments.Count == 0 && string.IsNullOrEmpty(Description);
                }
                return retVal;
            }
        }

        #endregion

        #region IMetaDataDescriptorProvider<CommentParamElement,CommentSummaryElement> Members

        /// <summary>
        /// The public GetDescriptor serves the param interface. The summary form is reached only
        /// through the explicit interface member below.
        /// </summary>
        public CommentParamElement GetDescriptor()
        {
            return (CommentParamElement)GetDescriptor(true);
        }


        CommentSummaryElement IMetaDataDescriptorProvider<CommentSummaryElement>.GetDescriptor()
        {
            return (CommentSummaryElement)GetDescriptor(false);
        }


        #endregion


        public bool IsSortable
        {
            get
            {
                // Only string and primitive value types qualify. The length check that follows
                // narrows this further.
                bool retVal = (MetaType.IsString(this.TypeName) || MetaType.IsPrimitiveValueType(this.TypeName));
                if (retVal)
                {
                    // A MaxLength of -1 fails, and so does anything from 256 up. For example, 50
                    // is sortable while 300 is not. Zero and values below -1 pass.
                    retVal = this._MaxLength != -1 && this._MaxLength < 256;
                }

                return retVal;
            }
        }
    }

    #region DataClassField
    /// <summary>
    /// Adds a column ordinal, which is -1 until set, and the name of the data source.
    /// </summary>
    [Serializable]
    public class DataClassField : ClassField
    {
        private int _Ordinal = -1;
        private string _DataSourceName;

        [XmlAttribute]
        public int Ordinal
        {
            get { return _Ordinal; }
            set { _Ordinal = value; }
        }

        [XmlAttribute]
        public string DataSourceName
        {
            get { return _DataSourceName; }
            set { _DataSourceName = value; }
        }

        public DataClassField()
            : base() { }

        /// <summary>
        /// Takes only the values the main constructor accepts from cf. Id, namespace, range role,
        /// classification, value and inherited options are not copied, unlike the ClassField copy
        /// constructor.
        /// </summary>
        public DataClassField(ClassField cf, string dataSourceName)
            : base(cf.Name, cf.TypeName, cf.IsNullable, cf.IsOutput, cf.IsValueCopy, cf.TargetFieldName, cf.InPrimaryKey, cf.IsForeignKey, cf.IsIdentity, cf.Description, cf.IsComputed, cf.MaxLength, cf.IsFullTextIndexed, cf.IsNameField, cf.IsIDField, cf.IsRef, cf.IsInsertDisabled, cf.IsUpdateDisabled, cf.IsVersionMarker)
        {
            _DataSourceName = dataSourceName;
        }
    }

    #endregion
}
