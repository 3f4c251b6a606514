/*
 * Builds C# source text for classes, structs and interfaces as StringBuilder buffers whose
 * templates carry textual placeholder markers, and fills those markers step by step. An instance
 * holds one type's name, fields, modifiers, attributes and base list. GetClass assembles the using
 * block, the namespace container and the class container, then writes fields, encapsulating
 * properties, a default constructor and optional empty regions into the class-members marker.
 * Static helpers write statements, method shells, call expressions and logging lines into markers
 * of other buffers. Once a file is complete, NormalizeContent strips the leftover markers and
 * collapses runs of blank lines. GetClass must run before GetMetaDataClass returns namespace
 * statements, because only GetClass sets _NamespaceList.
 */
#region Directives

using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Reflection;
using System.Text;
using AlleNor;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.TypeMapping;
using AlleNor.Modelling.GenerationManagement;

#endregion

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// An instance describes one type to generate; the constructors fix its name, fields and
    /// modifiers, and the property setters tune the output before GetClass is called. The static
    /// members need no instance and are used to write text into buffers produced elsewhere, keyed
    /// on the marker constants below.
    /// </summary>
    internal class BaseClassCreator : CodeCreator
    {
        #region Constants

        //needed by internal call validation to identify the interception code
        protected internal const string NAME_LOG_ACTIVITY_METHOD = "LogActivity";
        //needed by internal call validation to identify the interception code
        protected internal const string NAME_APP_SERVICE_CLASS = "ApplicationManager";
        /// <summary>
        /// Each marker is plain text embedded in a generated template. A writer inserts text into a
        /// buffer by targeting one of these strings, and RemovePlaceHolders deletes what is left,
        /// so each marker must stay unique and must not occur in real generated code.
        /// </summary>
        protected internal const string TEXT_PLACEHOLDER_NAMESPACE_DECLARATION = "/-*NAMESPACE DECLARATION*-/";
        protected internal const string TEXT_PLACEHOLDER_METHOD_ATTRIBUTE = "//Method Attribute 00";
        protected internal const string TEXT_PLACEHOLDER_CLASS_ATTRIBUTE = "//Class Attribute 00";
        protected internal const string TEXT_PLACEHOLDER_CLASS_MEMBERS = "//Declarations";
        protected internal const string TEXT_PLACEHOLDER_METHOD_STATEMENTS = "//Statement";
        protected internal const string TEXT_PLACEHOLDER_CLASS_MEMBERSFIELDS = "//End Fields 00";
        protected internal const string TEXT_PLACEHOLDER_CLASS_MEMBERSPROPERTIES = "//End Properties 00";
        protected internal const string TEXT_PLACEHOLDER_CLASS_COMMENT = "//Start Comments 00";
        protected internal const string TEXT_PLACEHOLDER_BASE_INTERFACE = "//Classes and Interfaces 00";
        /// <summary>
        /// Unlike the other markers, this one is not in the list that RemovePlaceHolders deletes,
        /// so any occurrence left in a buffer survives NormalizeContent.
        /// </summary>
        public const string TEXT_PLACEHOLDER_GET_COUNT_METHODNAME = "/*-GetCountMethodName-*/";
        protected internal const string TEXT_PLACEHOLDER_CLASS_MEMBERSPRIVATE_METHODS = "//End PrivateMethods 00";
        protected internal const string TEXT_PLACEHOLDER_CLASS_MEMBERSPUBLIC_METHODS = "//End PublicMethods 00";

        /// <summary>
        /// Variable names that appear in the generated code itself. GetEntityInstantiationStatement
        /// reads dataEntity, the collection-population overload defaults to
        /// businessEntityCollection, dataEntityCollection and val, and CreateGetInstanceMethod
        /// declares businessEntityCollection and val.
        /// </summary>
        protected internal const string NAME_DATA_SINGLE_INSTANCE = "dataEntity";
        protected internal const string NAME_DATA_COLLECTION = "dataEntityCollection";
        protected internal const string NAME_ITEM_COLLECTION = "businessEntityCollection";
        protected internal const string NAME_ITEM_MULTISET = "businessEntityMultiset";
        protected internal const string NAME_ITEM = "val";
        protected internal const string NAME_METHOD_RETURN_VARIABLE = "methodReturnVal";

        /// <summary>
        /// A fixed snippet with hard-coded indentation and "\r\n" breaks that copies the first
        /// element of businessEntityCollection into val when the list is not empty. It names the
        /// variables that CreateGetInstanceMethod declares from NAME_ITEM_COLLECTION and NAME_ITEM,
        /// so renaming either constant means editing this literal as well.
        /// </summary>
        protected internal const string TEXT_GETSINGLE_INSTANCE_FROM_COLLECTION = "            if (businessEntityCollection.Count > 0)\r\n            {\r\n                val = businessEntityCollection[0];\r\n            }";

        #endregion Constants

        #region Members

        /// <summary>
        /// Falls back to the full class name when the constructor receives no short name, and is
        /// passed on to the RuntimeClass built by GetMetaDataClass.
        /// </summary>
        private string _ShortClassName;
        private ActivityMessages<string> _ActivityMessages;
        /// <summary>
        /// Accessibility given to the generated properties. Only the constructor sets it, to
        /// public, and only when fields are encapsulated.
        /// </summary>
        private string _FieldModifier;
        private string _ClassName;
        /// <summary>
        /// The field list that GetClass walks. GetClass overwrites each field's Value with the name
        /// that was actually declared.
        /// </summary>
        private List<ClassField> _FieldDefinitions;
        private bool _EncapsulateFields;
        /// <summary>
        /// Modifier written in front of each generated field declaration. Encapsulation forces it
        /// to private whatever the caller passed.
        /// </summary>
        private string _InternalFieldModifier;
        private bool _WriteDefaultConstructor;
        private ClassTypes _ClassType;
        private IList<string> _InterfacesImplemented;
        private List<CodeAttribute> _ClassAttributes;
        private List<ClassMemberCodeAttributes> _MemberCodeAttributes;
        private bool _WriteCodeAttributes;
        private IPersistanceAttributesProvider<EntityModel> _ParentGenerator;
        private bool _DelayInterfaceImplementation;
        private StructureTypes _StructureType;
        private List<CodeAttribute> _MethodAttributes;
        private bool _UseStructuredIntercepts;
        private StructuredInterceptBuilder _InterceptBuilder;
        private bool _IsStatic;
        /// <summary>
        /// Field names whose generated properties are flagged as redefinitions, compared
        /// case-sensitively by IsRedefined.
        /// </summary>
        private List<string> _RedefinedFields;
        private bool _FireOnOperationExecutedEvent;
        private bool _AddOperationExecutedEventDefinition;
        private bool _UseFullyQualifiedTypeNameForFields;
        /// <summary>
        /// Set by GetClass to the final using list and read by GetMetaDataClass, so it is null
        /// until GetClass has run.
        /// </summary>
        private List<string> _NamespaceList;
        /// <summary>
        /// Member texts taken from the RuntimeClass passed into GetClass and appended verbatim
        /// after every generated region.
        /// </summary>
        private List<string> _CompulsoryDefinitions;

        /// <summary>
        /// Complete using lines, not bare namespace names, so callers can add them to a using list
        /// unchanged.
        /// </summary>
        private static readonly string[] _DataNameSpaces = new string[] { "using System.Data.SqlTypes;", "using System.Data.SqlClient;", "using System.Data;", "using System.Data.Common;" };
        /// <summary>
        /// Each stub is a marker preceded by Environment.NewLine. RemovePlaceHolders deletes these
        /// first, so a marker goes together with the line break in front of it and leaves no empty
        /// line. The literals repeat the marker texts instead of referencing the constants, so a
        /// change to a constant needs the same change here.
        /// </summary>
        private static readonly string _NamespaceDeclarationPlaceHolderStub = string.Concat(Environment.NewLine, "/-*NAMESPACE DECLARATION*-/");
        private static readonly string _MethodAttributePlaceHolderStub = string.Concat(Environment.NewLine, "//Method Attribute 00");
        private static readonly string _ClassAttributePlaceHolderStub = string.Concat(Environment.NewLine, "//Class Attribute 00");
        private static readonly string _ClassMembersPlaceHolderStub = string.Concat(Environment.NewLine, "//Declarations");
        private static readonly string _MethodStatementsPlaceHolderStub = string.Concat(Environment.NewLine, "//Statement");
        private static readonly string _ClassMembersFieldsPlaceHolderStub = string.Concat(Environment.NewLine, "//End Fields 00");
        private static readonly string _ClassMembersPropertiesPlaceHolderStub = string.Concat(Environment.NewLine, "//End Properties 00");
        private static readonly string _ClassCommentPlaceHolderStub = string.Concat(Environment.NewLine, "//Start Comments 00");
        private static readonly string _BaseInterfacePlaceHolderStub = string.Concat(Environment.NewLine, "//Classes and Interfaces 00");
        private static readonly string _FileHeaderCommentPlaceHolderStub = string.Concat(Environment.NewLine, "//Fileheader Comments 00");
        private static readonly string _TypeDefinitionsPlaceHolderStub = string.Concat(Environment.NewLine, "//Type declarations");
        private static readonly string _ClassMembersPrivateMethodsPlaceHolderStub = string.Concat(Environment.NewLine, "//End PrivateMethods 00");
        private static readonly string _ClassMembersPublicMethodsPlaceHolderStub = string.Concat(Environment.NewLine, "//End PublicMethods 00");
        /// <summary>
        /// Precomputed for the common AdjustNewlines case that turns three consecutive newlines
        /// into two.
        /// </summary>
        private static readonly string _DoubleNewline = string.Concat(Environment.NewLine, Environment.NewLine);
        private static readonly string _TripleNewline = string.Concat(Environment.NewLine, Environment.NewLine, Environment.NewLine);

        #endregion Members

        #region Properties

        public bool UseFullyQualifiedTypeNameForFields
        {
            get { return _UseFullyQualifiedTypeNameForFields; }
            set { _UseFullyQualifiedTypeNameForFields = value; }
        }

        public ActivityMessages<string> ActivityMessages
        {
            get { return _ActivityMessages; }
        }

        public bool FireOnOperationExecutedEvent
        {
            get { return _FireOnOperationExecutedEvent; }
            set { _FireOnOperationExecutedEvent = value; }
        }

        public bool AddOperationExecutedEventDefinition
        {
            get { return _AddOperationExecutedEventDefinition; }
            set { _AddOperationExecutedEventDefinition = value; }
        }

        public List<string> RedefinedFields
        {
            get { return _RedefinedFields; }
            set { _RedefinedFields = value; }
        }

        public bool IsStatic
        {
            get { return _IsStatic; }
            set { _IsStatic = value; }
        }

        /// <summary>
        /// Returns the shared static array itself, not a copy.
        /// </summary>
        public static string[] DataNamespaces
        {
            get { return _DataNameSpaces; }
        }

        /// <summary>
        /// Passed to WrapInternalCall when CreateInternalInstanceBasedMethodCall generates a
        /// wrapper method.
        /// </summary>
        protected internal StructuredInterceptBuilder InterceptBuilder
        {
            get { return _InterceptBuilder; }
            internal set { _InterceptBuilder = value; }
        }

        public bool UseStructuredIntercepts
        {
            get { return _UseStructuredIntercepts; }
            set { _UseStructuredIntercepts = value; }
        }

        protected internal List<CodeAttribute> MethodAttributes
        {
            get { return _MethodAttributes; }
            set { _MethodAttributes = value; }
        }

        internal StructureTypes StructureType
        {
            get { return _StructureType; }
            set { _StructureType = value; }
        }

        /// <summary>
        /// When true, GetClassContainer leaves the base-interface marker after the type name
        /// instead of writing the base list, so InsertImplementationList can fill it later.
        /// </summary>
        internal bool DelayInterfaceImplementation
        {
            get { return _DelayInterfaceImplementation; }
            set { _DelayInterfaceImplementation = value; }
        }

        internal IPersistanceAttributesProvider<EntityModel> ParentGenerator
        {
            get { return _ParentGenerator; }
            set { _ParentGenerator = value; }
        }

        /// <summary>
        /// Class attributes reach the class header only when this is true; GetClassContainer passes
        /// null otherwise.
        /// </summary>
        public bool WriteCodeAttributes
        {
            get { return _WriteCodeAttributes; }
            set { _WriteCodeAttributes = value; }
        }

        protected internal List<CodeAttribute> ClassAttributes
        {
            get { return _ClassAttributes; }
            set { _ClassAttributes = value; }
        }

        protected internal IList<string> InterfacesImplemented
        {
            get { return _InterfacesImplemented; }
            set { _InterfacesImplemented = value; }
        }

        public ClassTypes ClassType
        {
            get { return _ClassType; }
            set { _ClassType = value; }
        }

        /// <summary>
        /// Starts out true in the constructor. GetInterceptClassText sets it to false and never
        /// resets it, so that change lasts for the rest of this instance's life.
        /// </summary>
        public bool WriteDefaultConstructor
        {
            get { return _WriteDefaultConstructor; }
            set { _WriteDefaultConstructor = value; }
        }

        public bool EncapsulateFields
        {
            get { return _EncapsulateFields; }
            set { _EncapsulateFields = value; }
        }

        public string FieldModifier
        {
            get { return _InternalFieldModifier; }
            set { _InternalFieldModifier = value; }
        }

        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        /// <summary>
        /// Replacing this list after construction changes the fields GetClass writes, but the list
        /// is not copied the way the constructor copies its argument.
        /// </summary>
        public List<ClassField> FieldDefinitions
        {
            get { return _FieldDefinitions; }
            set { _FieldDefinitions = value; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Shorthand for the main constructor with encapsulation on, no member attribute providers
        /// and code attributes off.
        /// </summary>
        public BaseClassCreator(string namespaceName, string className, string fieldModifier, List<ClassField> fieldDefinitions, ClassTypes classType, StructureTypes structureType, IList<string> baseClassAndInterfaces, IPersistanceAttributesProvider<EntityModel> parentGenerator, string shortName)
            : this(namespaceName, className, fieldModifier, fieldDefinitions, true, classType, structureType, baseClassAndInterfaces, null, false, parentGenerator, shortName)
        {
        }

        /// <summary>
        /// Like the shorter overload, but the caller decides whether fields are wrapped in
        /// properties.
        /// </summary>
        public BaseClassCreator(string namespaceName, string className, string fieldModifier, List<ClassField> fieldDefinitions, bool EncapsulateFields, ClassTypes classType, StructureTypes structureType, IList<string> baseClassAndInterfaces, IPersistanceAttributesProvider<EntityModel> parentGenerator, string shortName)
            : this(namespaceName, className, fieldModifier, fieldDefinitions, EncapsulateFields, classType, structureType, baseClassAndInterfaces, null, false, parentGenerator, shortName)
        {
        }

        /// <summary>
        /// Validates the names, normalizes null or empty inputs and copies the caller's lists into
        /// fresh List instances, so later changes to the caller's interface or attribute lists do
        /// not reach this instance. No output text is built here; that happens in GetClass.
        /// </summary>
        public BaseClassCreator(string namespaceName, string className, string fieldModifier, List<ClassField> fieldDefinitions, bool EncapsulateFields, ClassTypes classType, StructureTypes structureType, IList<string> baseClassAndInterfaces, List<ClassMemberCodeAttributes> classMemberCodeAttributes, bool writeCodeAttributes, IPersistanceAttributesProvider<EntityModel> parentGenerator, string shortName)
            : base(namespaceName)
        {
            // An empty or null fieldModifier is rejected even when encapsulation will replace it
            // with private later on.
            if (string.IsNullOrEmpty(className)) throw new ArgumentException("className");
            if (string.IsNullOrEmpty(fieldModifier)) throw new ArgumentException("fieldModifier");
            if(string.IsNullOrEmpty(shortName))
            {
                shortName = className;
            }

            _ShortClassName = shortName;
            // A null field list becomes an empty one, so GetClass can read Count without a null
            // check and simply writes no Fields region.
            if (fieldDefinitions == null) fieldDefinitions = new List<ClassField>(0);
            _StructureType = structureType;
            _ClassType = classType;
            _ClassName = className;
            _FieldDefinitions = ClassField.CopyClassFields(fieldDefinitions);
            _InternalFieldModifier = fieldModifier;
            _WriteDefaultConstructor = true;
            _EncapsulateFields = EncapsulateFields;

            // Null stays null here, and the container builders treat null as "no base list".
            _InterfacesImplemented = baseClassAndInterfaces == null ? null : new List<string>(baseClassAndInterfaces);
            _MemberCodeAttributes = classMemberCodeAttributes == null ? null : new List<ClassMemberCodeAttributes>(classMemberCodeAttributes);
            _WriteCodeAttributes = writeCodeAttributes;
            _ParentGenerator = parentGenerator;
            // Encapsulation overrides the caller's modifier. For example, fieldModifier "internal"
            // with EncapsulateFields true gives private fields and public properties.
            if (_EncapsulateFields)
            {
                _InternalFieldModifier = KEYWORD_PRIVATE;
                _FieldModifier = KEYWORD_PUBLIC;
            }

            // Messages are keyed by the namespace-qualified class name.
            _ActivityMessages = new ActivityMessages<string>(ClassIdentifier.GetFullName(className, namespaceName));
        }

        #endregion Constructors

        #region Shared Methods

        /// <summary>
        /// Builds the declaration with this instance's field modifier and member attributes, then
        /// writes it at the fields-end marker. The target must therefore still contain
        /// TEXT_PLACEHOLDER_CLASS_MEMBERSFIELDS, which GetClass writes only when fields exist or
        /// writeFieldsRegion is true.
        /// </summary>
        public void WriteAdditionalField(Attribute field, string typeName, string fieldName, StringBuilder target, string assigmentValue)
        {
            StatementWriter(GetFieldDefinition(field, typeName, fieldName, assigmentValue), target, TEXT_PLACEHOLDER_CLASS_MEMBERSFIELDS);
        }

        /// <summary>
        /// Writes one call to ApplicationManager.LogActivity, qualified by a namespace chosen from
        /// the layer. For example, spacing "    ", DataManager, "a, b" and a non-static method give
        /// "    AlleNor.Business.ApplicationManager.LogActivity(this,
        /// System.Reflection.MethodBase.GetCurrentMethod(), a, b);" followed by a line break.
        /// </summary>
        public static void WriteDefaultLoggingStatement(string spacing, string parameterListAsText, ApplicationLayers AppLayer, StringBuilder mainline, bool isContaingMethodStatic)
        {
            string classNameSpace = null;
            switch (AppLayer)
            {
                case ApplicationLayers.BusinessClass:
                    classNameSpace = CodeCreator.NAME_NAMESPACE_MULTIRESULTSET_OF_ENTITY;
                    break;
                case ApplicationLayers.DataClass:
                    classNameSpace = CodeCreator.NAME_NAMESPACE_MULTIRESULTSET_OF_ENTITY;
                    break;
                case ApplicationLayers.DataManager:
                    classNameSpace = "AlleNor.Business";
                    break;
                case ApplicationLayers.BusinessManager:
                    classNameSpace = "AlleNor.Business";
                    break;
                case ApplicationLayers.Controller:
                    classNameSpace = "AlleNor.Business";
                    break;
                case ApplicationLayers.Service:
                    classNameSpace = "AlleNor.Business";
                    break;
                case ApplicationLayers.BusinessForm:
                    classNameSpace = "AlleNor.WS";
                    break;
                case ApplicationLayers.DataForm:
                    classNameSpace = "AlleNor.WS";
                    break;
                case ApplicationLayers.ContractForm:
                    classNameSpace = "AlleNor.WS";
                    break;
                case ApplicationLayers.DataCentricBusinessClass:
                    classNameSpace = "AlleNor.UI";
                    break;
                case ApplicationLayers.DataCentricBusinessController:
                    classNameSpace = "AlleNor.UI";
                    break;
                case ApplicationLayers.DataCentricDataClass:
                    classNameSpace = "AlleNor.UI";
                    break;

                // Layers missing from the switch leave classNameSpace null, so the call is written
                // unqualified and must resolve through the generated file's using statements.
                default:
                    break;
            }

            mainline.Append(spacing);

            if (!string.IsNullOrEmpty(classNameSpace))
            {
                mainline.Append(classNameSpace).Append('.');
            }

            mainline.Append(NAME_APP_SERVICE_CLASS).Append('.').Append(NAME_LOG_ACTIVITY_METHOD).Append("(");

            // A static method has no instance, so the literal null is passed where an instance
            // method passes this.
            if (isContaingMethodStatic)
            {
                mainline.Append("null");
            }
            else
            {
                mainline.Append("this");
            }

            mainline.Append(", System.Reflection.MethodBase.GetCurrentMethod()");

            // With no parameter text the call ends after the MethodBase argument, so no trailing
            // comma is written.
            if (!string.IsNullOrEmpty(parameterListAsText))
            {
                mainline.Append(", ");
                mainline.Append(parameterListAsText);
            }
            mainline.AppendLine(");");
        }

        /// <summary>
        /// The three writers below target the properties-end, private-methods and public-methods
        /// markers. Those markers exist only when GetClass wrote the region: properties when
        /// encapsulating or with writePropertiesRegion, methods with their region flags.
        /// </summary>
        public static void WriteAdditionalProperty(StringBuilder propertyText, StringBuilder target)
        {
            CodeCreator.StatementWriter(propertyText, target, TEXT_PLACEHOLDER_CLASS_MEMBERSPROPERTIES);
        }

        public static void WritePrivateMethod(StringBuilder privateMethodText, StringBuilder target)
        {
            CodeCreator.StatementWriter(privateMethodText, target, TEXT_PLACEHOLDER_CLASS_MEMBERSPRIVATE_METHODS);
        }

        public static void WritePublicMethod(StringBuilder publicMethodText, StringBuilder target)
        {
            CodeCreator.StatementWriter(publicMethodText, target, TEXT_PLACEHOLDER_CLASS_MEMBERSPUBLIC_METHODS);
        }

        /// <summary>
        /// Writes one property-to-property copy per field, using NameAsProperty on both sides. For
        /// example, fields Id and Name with "target", "source" and "    " give "    target.Id =
        /// source.Id;" and "    target.Name = source.Name;" on separate lines. A null or empty list
        /// returns an empty builder.
        /// </summary>
        public static StringBuilder MapFields(List<ClassField> fieldsToMap, string instanceNameLeftHS, string instanceNameRightHS, string includedSpace)
        {
            StringBuilder builder;

            if (fieldsToMap != null && fieldsToMap.Count > 0)
            {
                builder = new StringBuilder(100);

                foreach (ClassField field in fieldsToMap)
                {
                    builder
                    .Append(includedSpace)
                    .Append(instanceNameLeftHS)
                    .Append('.')
                    .Append(field.NameAsProperty)
                    .Append(" = ")
                    .Append(instanceNameRightHS)
                    .Append('.')
                    .Append(field.NameAsProperty)
                    .AppendLine(";");
                }
            }
            else
            {
                builder = new StringBuilder(0);
            }

            return builder;
        }

        /// <summary>
        /// Generates an assignment statement of the form:
        /// LHS = RHS   where LHS is an instance of  TargetFields or SourceFields (both List of ClassField)
        /// and RHS is the other of TargetFields or SourceFields
        /// </summary>
        /// <param name="sourceFields">The source fields.</param>
        /// <param name="targetFields">The target fields.</param>
        /// <param name="instanceNameLeftHS">The instance name for the LHS.</param>
        /// <param name="instanceNameRightHS">The instance name for the RHS.</param>
        /// <param name="pitLHS">The pit LHS.</param>
        /// <param name="pitRHS">The pit RHS.</param>
        /// <param name="includedSpace">The included space.</param>
        /// <returns></returns>
        public static StringBuilder GetFieldAssignmentStatement(List<ClassField> sourceFields, List<ClassField> targetFields, string instanceNameLeftHS, string instanceNameRightHS, MethodSignature.ParameterInputTypes pitLHS, MethodSignature.ParameterInputTypes pitRHS, string includedSpace)
        {
            // Fields are paired by index, so both lists must be in matching order; unequal counts
            // throw before any text is written.
            InputValidator.ArgumentNullCheck(sourceFields, "sourceFields");
            InputValidator.ArgumentNullCheck(targetFields, "targetFields");

            if (sourceFields.Count != targetFields.Count)
            {
                throw new InvalidOperationException("The count of source fields must be equal to the count target fields");
            }

            StringBuilder builder;

            // A non-empty result starts with a line break, so it can be appended straight after a
            // preceding statement.
            if (targetFields != null && targetFields.Count > 0)
            {
                builder = new StringBuilder(200);
                builder.AppendLine();

                // The dot is added only to a non-empty instance name, so a null or empty name
                // yields bare member names, for example "x = y;".
                if (!string.IsNullOrEmpty(instanceNameLeftHS))
                {
                    instanceNameLeftHS += ".";
                }

                if (!string.IsNullOrEmpty(instanceNameRightHS))
                {
                    instanceNameRightHS += ".";
                }

                for (int i = 0; i < sourceFields.Count; i++)
                {
                    ClassField sourceField = sourceFields[i];
                    ClassField targetField = targetFields[i];

                    string sourceFieldName;
                    string targetFieldName;

                    // The LHS input type picks which name form of the target field is written; any
                    // other enum value falls back to the raw Name. For example, PrivateField on
                    // the left and Parameter on the right write the target's private-field name
                    // and the source's parameter name.
                    switch (pitLHS)
                    {
                        case MethodSignature.ParameterInputTypes.Parameter:
                            targetFieldName = targetField.NameAsParam;
                            break;
                        case MethodSignature.ParameterInputTypes.PrivateField:
                            targetFieldName = targetField.NameAsPrivateField;
                            break;
                        case MethodSignature.ParameterInputTypes.PublicProperty:
                            targetFieldName = targetField.NameAsProperty;
                            break;
                        default:
                            targetFieldName = targetField.Name;
                            break;
                    }

                    switch (pitRHS)
                    {
                        case MethodSignature.ParameterInputTypes.Parameter:
                            sourceFieldName = sourceField.NameAsParam;
                            break;
                        case MethodSignature.ParameterInputTypes.PrivateField:
                            sourceFieldName = sourceField.NameAsPrivateField;
                            break;
                        case MethodSignature.ParameterInputTypes.PublicProperty:
                            sourceFieldName = sourceField.NameAsProperty;
                            break;
                        default:
                            sourceFieldName = sourceField.Name;
                            break;
                    }

                    builder
                    .Append(includedSpace)
                    .Append(instanceNameLeftHS)
                    .Append(targetFieldName)
                    .Append(" = ")
                    .Append(instanceNameRightHS)
                    .Append(sourceFieldName)
                    .AppendLine(";");
                }
            }
            else
            {
                builder = new StringBuilder(0);
            }

            return builder;
        }

        /// <summary>
        /// Gets the interface declared by the <paramref name="implementingClass"/> to the given <paramref name="interfaceName"/> parameter.
        /// The returned file is declared within a specific namespace folder and with a specific name
        /// </summary>
        /// <param name="implementingClass">The class whose interface is being requested for</param>
        /// <param name="interfaceName">The name of the interface</param>
        /// <param name="interfacesections">The sections of the interface</param>
        /// <returns></returns>
        public static StringBuilder GetInterface(RuntimeClass implementingClass, out string interfaceName, params InterfaceSections[] interfacesections)
        {
            // The out value is the interface name with ".cs" appended, for use as a file name; the
            // text comes from the overload below.
            interfaceName = implementingClass.GetInterfaceName() + ".cs";

            return GetInterface(implementingClass, interfacesections);
        }

        /// <summary>
        /// Gets the interface declared by the <paramref name="implementingClass"/>.
        /// The returned interface is declared within a specific namespace. Is up to the called to write this into a file
        /// </summary>
        /// <param name="implementingClass">The class whose interface is being requested for</param>
        /// <param name="interfacesections">The sections of the interface</param>
        /// <returns></returns>
        public static StringBuilder GetInterface(RuntimeClass implementingClass, params InterfaceSections[] interfacesections)
        {
            // Uses the default using list unchanged and no code attributes.
            return GetInterface(false, implementingClass, null, null, interfacesections);
        }

        /// <summary>
        /// Builds the using block with the file header filled in, a namespace container, and an
        /// interface container holding the body from implementingClass.GetInterface. The body goes
        /// into the interface container before that container goes into the namespace, so each
        /// insertion still finds its marker.
        /// </summary>
        public static StringBuilder GetInterface(bool writeCodeAttributes, RuntimeClass implementingClass, IEnumerable<string> additionalNamespaces, IEnumerable<string> namespacesToRemove, params InterfaceSections[] interfaceSections)
        {
            StringBuilder entireFileContent = GetUsingStatements(GetUsingStatementList(additionalNamespaces, namespacesToRemove));
            entireFileContent.Replace(TEXT_PLACEHOLDER_FILEHEADER_COMMENT, GetUniversalClassHeader());

            StringBuilder nameSpaceContent = GetNameSpaceContainer(implementingClass.Namespace);

            StringBuilder interfaceContent = GetInterfaceContainer("public partial", implementingClass.GetInterfaceName(), implementingClass.AttachCodeAttributesToInterface, implementingClass.ClassAttributes, writeCodeAttributes);
            StringBuilder interfaceBody = implementingClass.GetInterface(interfaceSections);
            AppendClassMember(interfaceBody, interfaceContent);
            AddTypeDefinitionToNameSpace(interfaceContent, nameSpaceContent);

            entireFileContent.Append(nameSpaceContent);

            return entireFileContent;
        }

        /// <summary>
        /// Produces a line evaluating the OnOperationExecutedMethod(). This line can then be written to the desired parent calling method
        /// to enable the conditional firing of the OnOperationExecuted() event
        /// </summary>
        /// <param name="spacing">The spacing to be given to this statement</param>
        /// <param name="bizClass">The class container for the method whose name will be given to the OnOperationExecutedMethod call</param>
        /// <param name="target">the buffer to take the text</param>
        /// <param name="returnValueName">the desired name of the method call return value. Can be null or empty, implying that no return value elements will be generated</param>
        /// <param name="operation">the MethodSignature of the method parent method which is write (not the OnOperationExecuted method)</param>
        /// <param name="isStatic"></param>
        /// <param name="write">whether to write the implied method or not</param>
        public static void WriteOnOperationExecutedMethod(string spacing, RuntimeClass bizClass, StringBuilder target, string returnValueName, MethodSignature operation, bool isStatic, bool write)
        {
            // Derives the out-parameter list from the operation's signature through
            // GetMethodCallParts; the call statement and the input list it also produces are not
            // used here.
            if (write)
            {
                StringBuilder methodCallStatement;
                string outParamList, inputParamList;
                GetMethodCallParts(operation, out methodCallStatement, out outParamList, out inputParamList);
                WriteOnOperationExecutedMethod(spacing, bizClass, target, outParamList, returnValueName, operation, isStatic, write);
            }
        }

        /// <summary>
        /// Produces a line evaluating the OnOperationExecutedMethod(). This line can then be written to the desired parent calling method
        /// to enable the conditional firing of the OnOperationExecuted() event
        /// </summary>
        /// <param name="spacing">The spacing to be given to this statement</param>
        /// <param name="bizClass">The class container for the method whose name will be given to the OnOperationExecutedMethod call</param>
        /// <param name="target">the buffer to take the text</param>
        /// <param name="outParamList">the name of the variable that holds the out parameter list.</param>
        /// <param name="returnValueName">the desired name of the method call return value. Can be null or empty, implying that no return value elements will be generated</param>
        /// <param name="operation">the MethodSignature of the method parent method which is write (not the OnOperationExecuted method)</param>
        /// <param name="isStatic"></param>
        /// <param name="write">whether to write the implied method or not</param>
        public static void WriteOnOperationExecutedMethod(string spacing,  RuntimeClass bizClass, StringBuilder target, string outParamList,  string returnValueName, MethodSignature operation, bool isStatic, bool write)
        {
            // Builds the quoted method identifier as the class's full name, a dot and the
            // operation name, then delegates to the string-based overload.
            if (write)
            {
                StringBuilder builder = new StringBuilder(50);
                builder.Append(bizClass.GetFullName()).Append('.').Append(operation.Name);

                WriteOnOperationExecutedMethod(spacing, target, outParamList, returnValueName, builder.ToString(), isStatic, write);
            }            
        }

        /// <summary>
        /// Writes one call to OnOperationExecuted, or to OnStaticOperationExecuted for static
        /// operations, passing the method name and the values to report. With neither a return
        /// value nor out parameters it passes null instead of an array.
        /// </summary>
        public static void WriteOnOperationExecutedMethod(string spacing, StringBuilder target, string outParamList, string returnValueName, string fullMethodName, bool isStatic, bool write)
        {
            if (write)
            {
                string methodName = isStatic ? "OnStaticOperationExecuted" : "OnOperationExecuted";

                target.Append(spacing);

                if (string.IsNullOrEmpty(returnValueName) && string.IsNullOrEmpty(outParamList))
                {
                    target.Append(methodName).Append("(\"").Append(fullMethodName).AppendLine("\", null); ");
                }
                else
                {
                    // For example, "Ns.Cls.Op" with returnValueName "methodReturnVal" and
                    // outParamList ", p1" gives OnOperationExecuted("Ns.Cls.Op", new object[] {
                    // methodReturnVal, p1 } );.
                    target.Append(methodName).Append("(\"").Append(fullMethodName).Append("\", new object[] { ").Append(returnValueName);

                    if (!string.IsNullOrEmpty(outParamList))
                    {
                        // outParamList arrives with a leading ", " from
                        // GetParameterListForMethodCall, which is correct after a return value but
                        // not at the start of the array. Without a return value, ", p1" is trimmed
                        // to "p1".
                        if (string.IsNullOrEmpty(returnValueName))
                        {
                            outParamList = outParamList.TrimStart(new char[] { ',', ' ' });
                        }
                        target.Append(outParamList);
                    }

                    target.AppendLine(" } );");
                }
            }
        }

        #endregion Shared Methods

        #region Methods

        /// <summary>
        /// Action first, then entity; for example "Get" and "Customer" give "GetCustomer".
        /// </summary>
        public string GetActionBasedMethodName(string entityName, string actionName)
        {
            return new StringBuilder(100).Append(actionName).Append(entityName).ToString();
        }

        /// <summary>
        /// Retuns the entity declaration text including its declaring containers
        /// </summary>
        /// <returns></returns>
        public virtual StringBuilder GetClass(ref RuntimeClass rClass)
        {
            // Uses the default using list and writes no empty method regions.
            return GetClass(ref rClass, null, null, false, false);
        }

        /// <summary>
        /// Retuns the entity declaration text including its declaring containers
        /// </summary>
        /// <returns></returns>
        public virtual StringBuilder GetClass(ref RuntimeClass rClass, IEnumerable<string> additionalNamespaces, IEnumerable<string> namespacesToRemove, bool writePrivateMethodRegion, bool writePublicMethodRegion)
        {
            return GetClass(ref rClass, additionalNamespaces, namespacesToRemove, writePrivateMethodRegion, writePublicMethodRegion, false, false);
        }

        /// <summary>
        /// Retuns the entity declaration text including its declaring containers
        /// </summary>
        /// <returns></returns>
        public virtual StringBuilder GetClass(ref RuntimeClass rClass, IEnumerable<string> additionalNamespaces, IEnumerable<string> namespacesToRemove,
            bool writePrivateMethodRegion, bool writePublicMethodRegion, bool writeFieldsRegion, bool writePropertiesRegion)
        {
            // The incoming rClass is read only for its compulsory definitions; it is replaced by
            // GetMetaDataClass below and is passed back to the caller through ref with Properties
            // filled in.
            _CompulsoryDefinitions = rClass == null ? new List<string>() : rClass.CompulsoryDefinitions;

            List<string> usingStatementList = GetUsingStatementList(additionalNamespaces, namespacesToRemove);
            // Stored before GetMetaDataClass runs so the returned RuntimeClass carries this using
            // list; calling GetMetaDataClass before this assignment would leave
            // NamespaceStatements unset.
            _NamespaceList = usingStatementList;
            StringBuilder entireFileContent = GetUsingStatements(usingStatementList);
            entireFileContent.Replace(TEXT_PLACEHOLDER_FILEHEADER_COMMENT, GetUniversalClassHeader());

            StringBuilder nameSpaceContent = GetNameSpaceContainer();
            rClass = GetMetaDataClass();
            
            // Class Attributes must be processed for Templates, passing in the entity as well
            _ClassAttributes = CodeAttribute.ProcessForTemplates(rClass, _ClassAttributes);

            // Built after the attributes are processed, so the header receives the processed list.
            StringBuilder classContent = GetClassContainer();

            List<ClassProperty> properties = new List<ClassProperty>(_FieldDefinitions.Count);

            bool fieldsWritten = false;
            bool propertiesWritten = false;

            // The Fields region, and the Properties region that depends on it, are written only
            // when fields exist; otherwise the empty-region flags below decide.
            if (_FieldDefinitions.Count > 0)
            {
                AppendClassMember(GetStartRegion("Fields"), classContent);
                foreach (ClassField field in _FieldDefinitions)
                {
                    // Value records the identifier actually declared, because the property text
                    // below and later generators refer to it.
                    if (_EncapsulateFields)
                    {
                        field.Value = field.NameAsPrivateField;
                    }
                    else
                    {
                        field.Value = field.Name;
                    }

                    // A member cannot share its enclosing type's name, so a clash gets "1"
                    // appended and spaces become underscores. For example, class "Order" with an
                    // unencapsulated field "Order" declares "Order1", and "Order Date" becomes
                    // "Order_Date".
                    field.Value = SafeRuntimeName.GetSafeName(field.Value, _ClassName);
                    AppendClassMember(GetFieldDefinition(field, GetTypeDefinition(field), field.Value), classContent);
                    fieldsWritten = true;
                }

                // Left in place so WriteAdditionalField can add fields to this region later.
                AppendClassMember(new StringBuilder(TEXT_PLACEHOLDER_CLASS_MEMBERSFIELDS), classContent);

                AppendClassMember(GetEndRegion(), classContent);
                if (_EncapsulateFields)
                {
                    AppendClassMember(GetStartRegion("Properties"), classContent);

                    foreach (ClassField field in _FieldDefinitions)
                    {
                        // Each property reads from and writes to field.Value, the backing name
                        // chosen above, with the same type text as the field.
                        ReturnType rt = new ReturnType(new MetaType(GetTypeDefinition(field), null));
                        rt.Description = rt.DeriveDescription();
                        ClassProperty cp = new ClassProperty(rt, field.NameAsProperty, field.Value, _FieldModifier, false, false);
                        cp.IsRedefinition = IsRedefined(field.Name);
                        cp.EncapsulatedField = field;

                        // Every provider shares one metadata dictionary whose $FieldName$ entry is
                        // overwritten per field, so each field's attributes are generated right
                        // after its entry is set.
                        if (_MemberCodeAttributes != null && _MemberCodeAttributes.Count > 0)
                        {
                            cp.CodeAttributes = new List<CodeAttribute>();
                            foreach (ClassMemberCodeAttributes mca in _MemberCodeAttributes)
                            {
                                mca.AssignedMetaDataList["$FieldName$"] = field.NameAsProperty;
                                cp.CodeAttributes.AddRange(mca.GetMemberCodeAttributes(cp));
                            }
                        }
                        AppendClassMember(cp.CreateText(), classContent);
                        properties.Add(cp);
                    }

                    // Left in place so WriteAdditionalProperty can add properties to this region
                    // later.
                    AppendClassMember(TEXT_PLACEHOLDER_CLASS_MEMBERSPROPERTIES, classContent);
                    propertiesWritten = true;

                    AppendClassMember(GetEndRegion(), classContent);
                }
            }

            // Empty regions are written only on request, to give the marker-based writers a target
            // even in a class with no fields.
            if (!fieldsWritten)
            {
                if (writeFieldsRegion)
                {
                    AppendClassMember(GetStartRegion("Fields"), classContent);
                    AppendClassMember(TEXT_PLACEHOLDER_CLASS_MEMBERSFIELDS, classContent);
                    AppendClassMember(GetEndRegion(), classContent);
                }
            }
            if (!propertiesWritten)
            {
                if (writePropertiesRegion)
                {
                    AppendClassMember(GetStartRegion("Properties"), classContent);
                    AppendClassMember(TEXT_PLACEHOLDER_CLASS_MEMBERSPROPERTIES, classContent);
                    AppendClassMember(GetEndRegion(), classContent);
                }
            }

            // Structs and partial structs never get a default constructor, whatever
            // WriteDefaultConstructor says.
            if (WriteDefaultConstructor && _StructureType != StructureTypes.Struct && _StructureType != StructureTypes.PartialStruct)
            {
                AppendClassMember(GetStartRegion("Default Constructor"), classContent);
                AppendClassMember(GetConstructor(), classContent);
                AppendClassMember(GetEndRegion(), classContent);
            }

            if (writePrivateMethodRegion)
            {
                AppendClassMember(GetStartRegion("Private Methods"), classContent);
                AppendClassMember(TEXT_PLACEHOLDER_CLASS_MEMBERSPRIVATE_METHODS, classContent);
                AppendClassMember(GetEndRegion(), classContent);
            }
            if (writePublicMethodRegion)
            {
                AppendClassMember(GetStartRegion("Public Methods"), classContent);
                AppendClassMember(TEXT_PLACEHOLDER_CLASS_MEMBERSPUBLIC_METHODS, classContent);
                AppendClassMember(GetEndRegion(), classContent);
            }

            // Compulsory definitions are appended last as raw member text, after every region.
            if (_CompulsoryDefinitions != null && _CompulsoryDefinitions.Count > 0)
            {
                foreach (string definition in _CompulsoryDefinitions)
                {
                    AppendClassMember(definition, classContent);
                }
            }

            AddTypeDefinitionToNameSpace(classContent, nameSpaceContent);

            entireFileContent.Append(nameSpaceContent);

            // Stays empty when fields are not encapsulated, since only the Properties loop adds to
            // it.
            rClass.Properties = properties;

            return entireFileContent;
        }

        /// <summary>
        /// Creates a new RuntimeClass from the current settings on every call; NamespaceStatements
        /// stays null until GetClass has stored the using list.
        /// </summary>
        public RuntimeClass GetMetaDataClass()
        {
            return new RuntimeClass(_ClassName, FieldDefinitions, NamespaceName, _ClassType, KEYWORD_PUBLIC, null, _ShortClassName)
                   {
                       StructureType = _StructureType,
                       NamespaceStatements = _NamespaceList
                   };
        }

        /// <summary>
        /// Fully qualified names are used when UseFullyQualifiedTypeNameForFields is set, which
        /// avoids ambiguous type names when the generated file's using list is reduced.
        /// </summary>
        private string GetTypeDefinition(ClassField classField)
        {
            string fieldTypeDefinition = _UseFullyQualifiedTypeNameForFields ? classField.GetFullTypeDefinitionName(false) : classField.GetTypeDefinitionName();
            return fieldTypeDefinition;
        }

        /// <summary>
        /// Writes one "property = parameter" statement per field into the method-statements marker
        /// of targetContainer, reusing a single buffer that is cleared after each write. A null
        /// list throws when the loop starts.
        /// </summary>
        public static void WriteFieldAssignments(StringBuilder targetContainer, List<ClassField> fieldDefinitions)
        {
            StringBuilder bldr = new StringBuilder(200);
            foreach (ClassField field in fieldDefinitions)
            {
                bldr.AppendFormat(GetDataAssignmentStatement(field.NameAsProperty, field.NameAsParam));
                MethodBodyWriter(bldr, targetContainer);
                bldr.Length = 0;
            }
        }

        #endregion Methods

        #region Private helper methods

        /// <summary>
        /// For example, "Id" and "id" give the method-statement spacing followed by "Id = id;".
        /// </summary>
        private static string GetDataAssignmentStatement(string fieldName, string parameterName)
        {
            return string.Format("{0}{1} = {2};", SPACING_METHODSTATEMENT, fieldName, parameterName);
        }

        /// <summary>
        /// The out list has its "out " and the input list its "ref " keywords removed, so they can
        /// be used as values, for example in an object array.
        /// </summary>
        protected static void GetMethodCallParts(MethodSignature method, out StringBuilder methodCallStatement, out string outParamList, out string inputParameterList)
        {
            List<string> callParams;
            StringBuilder textBuilder = new StringBuilder(50);
            methodCallStatement = method.GetMethodCallStatement(null, MethodSignature.ParameterInputTypes.Parameter, null, out callParams);
            // Given the call parameters "a", "ref b" and "out c", the input list becomes ", a, b"
            // and the out list ", c"; both keep the leading separator.
            inputParameterList = GetParameterListForMethodCall(callParams, textBuilder, out outParamList).Replace("ref ", "");
            outParamList = outParamList.Replace("out ", "");
        }

        /// <summary>
        /// Splits call parameters on the exact prefix "out ". Every item, in either list, is
        /// preceded by ", ", which callers depend on when they append a list straight after another
        /// value.
        /// </summary>
        protected static string GetParameterListForMethodCall(List<string> callParams, StringBuilder textBuilder, out string outParams)
        {
            string ret;

            StringBuilder outBuilder = new StringBuilder(20);

            for (int i = 0; i < callParams.Count; i++)
            {
                string item = callParams[i];

                if (!item.StartsWith("out ", StringComparison.Ordinal))
                {
                    textBuilder.Append(", ");
                    textBuilder.Append(item);
                }
                else
                {
                    outBuilder.Append(", ");
                    outBuilder.Append(item);
                }
            }
            outParams = outBuilder.ToString();

            ret = textBuilder.ToString();
            // The shared builder is cleared after it is read, so the caller can reuse it.
            textBuilder.Length = 0;

            return ret;
        }

        /// <summary>
        /// Exact, case-sensitive match against the redefined list; a null list means nothing is
        /// redefined.
        /// </summary>
        private bool IsRedefined(string fieldName)
        {
            bool isRedefined = false;
            if (_RedefinedFields != null)
            {
                foreach (string key in _RedefinedFields)
                {
                    if (fieldName.Equals(key, StringComparison.Ordinal))
                    {
                        isRedefined = true;
                        break;
                    }
                }
            }

            return isRedefined;
        }

        /// <summary>
        /// Writes parameter names separated by ", " for a base(...) call. A null or empty list
        /// writes nothing.
        /// </summary>
        protected internal void WritePreConstructParameters(List<ClassField> baseFieldsList, StringBuilder target)
        {
            if (baseFieldsList != null && baseFieldsList.Count > 0)
            {
                target.Append(baseFieldsList[0].NameAsParam);
                for (int i = 1; i < baseFieldsList.Count; i++)
                {
                    target.Append(", ").Append(baseFieldsList[i].NameAsParam);
                }
            }
        }

        /// <summary>
        /// Builds an intercept class with no empty regions and no default constructor, then appends
        /// each intercept method as a member. This permanently turns off WriteDefaultConstructor
        /// for this instance.
        /// </summary>
        protected internal StringBuilder GetInterceptClassText(ApplicationLayers appLayer, bool useDefaultLogging, List<MethodSignature> interceptMethods, IEnumerable<string> additionalNamespaces, IEnumerable<string> namespacesToRemove, string interceptMethodAccessibility)
        {
            RuntimeClass dataClass = null;
            WriteDefaultConstructor = false;

            StringBuilder interceptClassText = GetClass(ref dataClass, additionalNamespaces, namespacesToRemove, false, false, false, false);
            
            StringBuilder bldr = new StringBuilder(100);

            foreach (MethodSignature method in interceptMethods)
            {
                // Partial methods get a definition only; out parameters are changed to ref first.
                if (method.IsPartial)
                {
                    method.SetOutParametersToRef();
                    //Definition only - no body, since this is a partial class
                    MethodSignature.WritePartialMethodDefinition(SPACING_CLASSMEMBER, method.IsStatic, bldr, method, true, true);
                }
                else
                {
                    //Default implementation logging included
                    MethodSignature.WriteConcreteClassDefinitionWithDefaultBody(appLayer, useDefaultLogging, SPACING_CLASSMEMBER, SPACING_METHODSTATEMENT, interceptMethodAccessibility, method.IsStatic, bldr, method, true, true);
                }

                // Each method starts on a new line. Non-partial methods are wrapped in the
                // "//Start00Inter" and "//End00Inter" marker lines, which RemovePlaceHolders does
                // not delete, so they remain in normalized output.
                bldr.Insert(0, Environment.NewLine);

                if (!method.IsPartial)
                {
                    bldr.Insert(0, "//Start00Inter");
                    bldr.AppendLine().Append("//End00Inter");
                }

                AppendClassMember(bldr, interceptClassText);
                // The buffer is reused for the next method.
                bldr.Length = 0;
            }

            return interceptClassText;
        }

        /// <summary>
        /// Produces a declaration shell with the same name, namespace, using list and structure
        /// kind but no fields, no attributes and no base list. The out class mirrors that shell.
        /// </summary>
        protected internal static StringBuilder GetEmptyClassDeclaration(RuntimeClass runtimeClass, out RuntimeClass emptyClass)
        {
            emptyClass = new RuntimeClass(runtimeClass.Name, new List<ClassField>(), runtimeClass.Namespace, runtimeClass.Type,
                                          KEYWORD_PUBLIC, null, runtimeClass.ShortName);
            emptyClass.NamespaceStatements = runtimeClass.NamespaceStatements;
            emptyClass.StructureType = runtimeClass.StructureType;

            StringBuilder entireFileContent = GetUsingStatements(runtimeClass.NamespaceStatements);
            entireFileContent.Replace(TEXT_PLACEHOLDER_FILEHEADER_COMMENT, GetUniversalClassHeader());

            StringBuilder nameSpaceContent = GetNameSpaceContainer(runtimeClass.Namespace);

            StringBuilder classContainer = GetClassContainer(runtimeClass.AccessibilityLevel, runtimeClass.Name, null, null, false, runtimeClass.StructureType);
            
            AddTypeDefinitionToNameSpace(classContainer, nameSpaceContent);
            entireFileContent.Append(nameSpaceContent);

            return entireFileContent;
        }

        /// <summary>
        /// Generates an internal-field struct with no encapsulation, always writing the Fields and
        /// Properties regions. The template is consulted only for its namespace when classNamespace
        /// is null or empty.
        /// </summary>
        protected internal static StringBuilder GetClassFromFieldsList(List<ClassField> fields, string className, string classNamespace,
                                                                       RuntimeClass template,
            IPersistanceAttributesProvider<EntityModel> generator, bool includeAllFieldsConstructor, bool useFullTypeNameForFields,
            out RuntimeClass outputClass)
        {
            InputValidator.ArgumentNullOrEmptyCheck(className, "className");
            if (string.IsNullOrEmpty(classNamespace))
            {
                classNamespace = template.Namespace;
            }

            BaseClassCreator creator = new BaseClassCreator(classNamespace, className, "internal", fields, false, ClassTypes.Unknown, StructureTypes.Struct,
                                                            null, null, false, generator, null);
            creator.UseFullyQualifiedTypeNameForFields = useFullTypeNameForFields;

            outputClass = null;
            StringBuilder structureText;
            structureText = creator.GetClass(ref outputClass, null, null, false, false, true, true);

            // The optional constructor always takes fully qualified parameter types, independent
            // of useFullTypeNameForFields, and its body assigns each property from the parameter
            // of the same field. Because the creator is a Struct, GetConstructor adds ":this()".
            if (includeAllFieldsConstructor)
            {
                List<string> parameters = fields.ConvertAll(
                    delegate(ClassField p)
                    {
                        return string.Format("{0} {1}", p.GetFullTypeDefinitionName(false), p.NameAsParam);
                    });

                StringBuilder constructor = creator.GetConstructor(parameters, "internal", null);
                WriteFieldAssignments(constructor, fields);
                AppendClassMember(constructor, structureText);
            }

            return structureText;
        }

        /// <summary>
        /// Wraps methodToWrap in a public method, optionally renamed, whose body calls the inner
        /// method through the instance name chosen by query type. WrapInternalCall writes the text,
        /// including the out and ref copy statements built for inserts.
        /// </summary>
        protected internal MethodSignature CreateInternalInstanceBasedMethodCall(RuntimeClass methodOwner, MethodSignature methodToWrap,
            RuntimeClass internalMethodOwner, string newMethodName, bool isStatic, string internalMethodOutputName, string returnInstanceName,
            RuntimeClass interceptContainer, bool useReturnTypeFullName, bool useParameterTypeFullName, CodeExpressionContext callerExpressionContext, out StringBuilder methodText)
        {
            MethodSignature intercept = new MethodSignature(methodToWrap, string.IsNullOrEmpty(newMethodName) ? methodToWrap.Name : newMethodName);
            string accessLvl = KEYWORD_PUBLIC;

            string internalMethodInstanceName;
            List<string> preparatoryParams = null, postoperativeParams = null;

            switch (intercept.QueryType)
            {
                // Collection populators call through their first input parameter, so such a method
                // must have at least one.
                case DataCentricOperationTypes.CollectionPopulator:
                    internalMethodInstanceName = intercept.InputParameters[0].Name;
                    break;
                // For inserts, each out or ref parameter gets a statement before the call that
                // declares a local from the entity's property and one after the call that copies
                // the local back. For example, ContainingInstanceName "entity", NameAsProperty
                // "Id" and Name "id" give "... = entity.Id;" before and "entity.Id = id;" after.
                case DataCentricOperationTypes.Insert:
                    preparatoryParams = new List<string>(1);
                    postoperativeParams = new List<string>(1);

                    StringBuilder bld = new StringBuilder(50);

                    foreach (ClassField parameter in methodToWrap.InputParameters)
                    {
                        if (parameter.IsOutput || parameter.IsRef)
                        {
                            // The builder is cleared before each statement because it is reused
                            // for both statements of every parameter.
                            bld.Length = 0;
                            bld.Append(SPACING_METHODSTATEMENT);
                            parameter.WriteDeclaration(bld).Append(" = ");
                            if (string.IsNullOrEmpty(parameter.ContainingInstanceName))
                            {
                                bld.Append(parameter.NameAsProperty);
                            }
                            else
                            {
                                bld.Append(parameter.ContainingInstanceName).Append('.').Append(parameter.NameAsProperty);
                            }
                            bld.Append(';');
                            preparatoryParams.Add(bld.ToString());

                            bld.Length = 0;
                            bld.Append(SPACING_METHODSTATEMENT);
                            if (string.IsNullOrEmpty(parameter.ContainingInstanceName))
                            {
                                bld.Append(parameter.NameAsProperty);
                            }
                            else
                            {
                                bld.Append(parameter.ContainingInstanceName).Append('.').Append(parameter.NameAsProperty);
                            }
                            bld.Append(" = ").Append(parameter.Name).Append(';');
                            postoperativeParams.Add(bld.ToString());
                        }
                    }

                    internalMethodInstanceName = internalMethodOwner.Name;
                    break;

                case DataCentricOperationTypes.CustomNonQueryWithRowCount:
                case DataCentricOperationTypes.CustomQuery:
                case DataCentricOperationTypes.CustomNonQuery:
                case DataCentricOperationTypes.GetAll:
                case DataCentricOperationTypes.EntityCount:
                case DataCentricOperationTypes.ForeignKeys:
                case DataCentricOperationTypes.ResolvedQuery:
                case DataCentricOperationTypes.Delete:
                case DataCentricOperationTypes.Update:
                case DataCentricOperationTypes.PrimaryKeyDelete:
                case DataCentricOperationTypes.PrimaryKeys:
                case DataCentricOperationTypes.CustomNonQueryWithRowsAffected:
                    // These query types call through the name of the owning RuntimeClass.
                    internalMethodInstanceName = internalMethodOwner.Name;
                    break;
                // Any other type calls through the first input parameter, or through no instance
                // when there are no parameters.
                default:
                    if (intercept.InputParameters != null && intercept.InputParameters.Count > 0)
                    {
                        internalMethodInstanceName = intercept.InputParameters[0].Name;
                    }
                    else
                    {
                        internalMethodInstanceName = null;
                    }
                    break;
            }

            intercept.ExpressionContext = callerExpressionContext;

            methodText = intercept.WrapInternalCall(methodToWrap, SPACING_CLASSMEMBER, SPACING_METHODSTATEMENT, accessLvl,
                isStatic, internalMethodInstanceName, preparatoryParams, postoperativeParams, returnInstanceName, null, true, false,
                MethodSignature.ParameterInputTypes.Parameter, internalMethodOutputName, InterceptBuilder, methodOwner, null,
                FireOnOperationExecutedEvent, interceptContainer, useReturnTypeFullName, useParameterTypeFullName, null);

            return intercept;
        }

        /// <summary>
        /// Assigns each field's parameter from an object array with a cast, with indexes offset by
        /// startIndex. For example, fields a:int and b:string, array "values" and start 1 give "a =
        /// (int)values[1];" and "b = (string)values[2];".
        /// </summary>
        protected void IncludeAssignFromObjectArrayText(List<ClassField> fields, string arrayName, int startIndex, StringBuilder target, string LineSpacing)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                ClassField field = fields[i];
                target.Append(LineSpacing);
                target.Append(field.NameAsParam)
                    .Append(" = ")
                    .Append('(').Append(field.TypeName).Append(')').Append(arrayName).Append('[')
                    .Append(i + startIndex)
                    .AppendLine("];");
            }
        }

        /// <summary>
        /// Starts from a copy of the base UsingStatementList, so the shared list is never changed.
        /// Removals run first and drop every ordinal-equal entry; additions are appended afterwards
        /// without a duplicate check, so an entry found in both inputs ends up present.
        /// </summary>
        protected internal static List<string> GetUsingStatementList(IEnumerable<string> additionalNamespaces, IEnumerable<string> namespacesToRemove)
        {
            List<string> namespaceList = new List<string>(UsingStatementList);

            if (namespacesToRemove != null)
            {
                int j;
                string item;

                foreach (string nameSpaceToRemove in namespacesToRemove)
                {
                    // Walks backwards so that removing an entry does not shift the entries still
                    // to be checked.
                    for (j = namespaceList.Count - 1; j >= 0; j--)
                    {
                        item = namespaceList[j];

                        if (nameSpaceToRemove.Equals(item, StringComparison.Ordinal))
                        {
                            namespaceList.Remove(item);
                        }
                    }
                }
            }

            if (additionalNamespaces != null)
            {
                foreach (string additional in additionalNamespaces)
                {
                    namespaceList.Add(additional);
                }
            }

            return namespaceList;
        }

        #endregion Private helper methods

        #region Protected internal methods for creating predefined structures of program code

        /// <summary>
        /// Builds the class header from instance state: "public static" when IsStatic is set,
        /// attributes only when WriteCodeAttributes is on, and the base list written immediately
        /// unless interface implementation is delayed.
        /// </summary>
        protected internal StringBuilder GetClassContainer()
        {
            return GetClassContainer(_IsStatic ? "public static" : KEYWORD_PUBLIC, _ClassName, _InterfacesImplemented, _WriteCodeAttributes ? _ClassAttributes : null, !_DelayInterfaceImplementation, StructureType);
        }

        protected internal StringBuilder GetFieldDefinition(Attribute field, string FieldType, string FieldName)
        {
            return GetFieldDefinition(field, FieldType, FieldName, null);
        }

        /// <summary>
        /// Field-level attributes are written only for unencapsulated fields, since GetClass
        /// attaches attributes to the properties instead when encapsulating. Only providers marked
        /// AllMembers contribute, and such a provider without a DefaultAttribute throws. The output
        /// looks like "internal int Count = 0;" with class-member spacing.
        /// </summary>
        protected internal StringBuilder GetFieldDefinition(Attribute field, string fieldType, string fieldName, string assignmentValue)
        {
            StringBuilder content = new StringBuilder(100);

            if (!_EncapsulateFields && _MemberCodeAttributes != null && _MemberCodeAttributes.Count > 0)
            {
                foreach (ClassMemberCodeAttributes attr in _MemberCodeAttributes)
                {
                    // The shared metadata dictionary is updated before each provider generates its
                    // attributes, so the attributes name this field.
                    attr.AssignedMetaDataList["$FieldName$"] = fieldName;
                    if (attr.AllMembers)
                    {
                        if (attr.DefaultAttribute == null) throw new InvalidOperationException("in the instance of ClassMemberCodeAttributes, the 'AllMembers' property was set to true, yet the 'DefaultAttrbute' property is null");

                        CodeAttribute.WriteCodeAttributes(content, attr.GetMemberCodeAttributes(field), SPACING_CLASSMEMBER);
                    }
                }
            }

            content.Append(SPACING_CLASSMEMBER).Append(_InternalFieldModifier).Append(" ").Append(fieldType).Append(" ").Append(fieldName);

            if (! string.IsNullOrEmpty(assignmentValue))
            {
                content.Append(" = ").Append(assignmentValue);
            }

            content.Append(';');
            return content;
        }

        /// <summary>
        /// Both names are passed as SafeRuntimeName, so they already had spaces and exclusions
        /// resolved when constructed.
        /// </summary>
        protected internal StringBuilder GetPropertyDefinition(string FieldType, SafeRuntimeName FieldName, SafeRuntimeName PropertyName, out ClassProperty cp)
        {
            ReturnType rt = new ReturnType(new MetaType(FieldType, null));
            rt.Description = rt.DeriveDescription();
            cp = new ClassProperty(rt, PropertyName.SafeName, FieldName.SafeName, _FieldModifier, false, false);

            return cp.CreateText();
        }

        protected internal StringBuilder GetConstructor()
        {
            return GetConstructor(null, false, null);
        }

        protected internal StringBuilder GetConstructor(IList<string> parameters, bool isPrivate, string preConstructParamList)
        {
            return GetConstructor(parameters, isPrivate ? KEYWORD_PRIVATE : KEYWORD_PUBLIC, preConstructParamList);
        }

        /// <summary>
        /// Builds a constructor shell whose body holds only the method-statements marker, for
        /// MethodBodyWriter to fill. For example, parameters "int a" and "string b", "internal",
        /// class Point as a Struct give "internal Point(int a, string b):this()". A null or empty
        /// accessibility means private.
        /// </summary>
        protected internal StringBuilder GetConstructor(IList<string> Parameters, string accessibilityLevel, string preConstructParamList)
        {
            if (string.IsNullOrEmpty(accessibilityLevel)) accessibilityLevel = KEYWORD_PRIVATE;

            StringBuilder constructor = new StringBuilder(200);
            constructor.AppendLine();
            constructor.Append(SPACING_CLASSMEMBER).Append(accessibilityLevel).Append(' ');
            constructor.Append(_ClassName).Append('(');

            if (Parameters != null && Parameters.Count > 0)
            {
                foreach (string param in Parameters)
                {
                    constructor.Append(param);
                    constructor.Append(", ");
                }

                // Removes the ", " written after the last parameter.
                constructor.Remove(constructor.Length - 2, 2);
            }

            constructor.Append(')');

            // Only StructureTypes.Struct gets ":this()", not PartialStruct.
            if (_StructureType == StructureTypes.Struct)
            {
                constructor.Append(":this()");
            }

            constructor.AppendLine();

            // When base parameters are given, a ": base(...)" line follows the signature.
            if (!string.IsNullOrEmpty(preConstructParamList))
            {
                constructor.Append(SPACING_CLASSMEMBER).Append(SPACING_CLASSMEMBER).Append(": base(").Append(preConstructParamList).Append(")").AppendLine();
            }

            constructor.Append(SPACING_CLASSMEMBER).Append('{').AppendLine();
            constructor.Append(TEXT_PLACEHOLDER_METHOD_STATEMENTS).AppendLine();
            constructor.Append(SPACING_CLASSMEMBER).Append('}').AppendLine();

            return constructor;
        }

        /// <summary>
        /// Builds a method shell with an indented statements marker. Parameters are joined with ",
        /// " and the trailing separator is removed. Null or empty names and return types throw.
        /// </summary>
        protected internal StringBuilder GetMethodContainer(string methodname, string returnType, List<string> parameters, bool isPrivate)
        {
            if (string.IsNullOrEmpty(methodname)) throw new ArgumentException("methodname");
            if (string.IsNullOrEmpty(returnType)) throw new ArgumentException("returnType");

            StringBuilder methodContent = new StringBuilder(500);

            methodContent.AppendLine();

            if (isPrivate)
            {
                methodContent.Append(SPACING_CLASSMEMBER).Append("private ");
            }
            else
            {
                methodContent.Append(SPACING_CLASSMEMBER).Append("public ");
            }

            methodContent.Append(returnType)
            .Append(' ')
            .Append(methodname)
            .Append('(');

            if (parameters != null && parameters.Count > 0)
            {
                foreach (string param in parameters)
                {
                    methodContent.Append(param);
                    methodContent.Append(", ");
                }

                methodContent.Remove(methodContent.Length - 2, 2);
            }

            methodContent.Append(')')
            .AppendLine()
            .Append(SPACING_CLASSMEMBER).AppendLine("{")
            .Append(SPACING_METHODSTATEMENT).AppendLine(TEXT_PLACEHOLDER_METHOD_STATEMENTS)
            .Append(SPACING_CLASSMEMBER).AppendLine("}").AppendLine();

            return methodContent;
        }

        protected internal StringBuilder GetMethodContainer(string methodname, bool isPrivate)
        {
            return GetMethodContainer(methodname, "void", null, isPrivate);
        }

        protected internal StringBuilder GetMethodContainer(string methodname)
        {
            return GetMethodContainer(methodname, "void", null, false);
        }

        /// <summary>
        /// The braces use fixed eight-space indentation rather than the spacing constants; the flag
        /// decides whether the marker line is indented.
        /// </summary>
        protected internal StringBuilder GetMethodStatementContainer(bool UseInitialSpacing)
        {
            StringBuilder methodContent = new StringBuilder(100);
            methodContent.AppendLine().AppendLine("        {");

            if (UseInitialSpacing)
            {
                methodContent.Append(SPACING_METHODSTATEMENT);
            }

            methodContent.AppendLine(TEXT_PLACEHOLDER_METHOD_STATEMENTS)
            .AppendLine("        }");

            return methodContent;
        }

        protected internal StringBuilder GetMethodStatementContainer()
        {
            return GetMethodStatementContainer(true);
        }

        /// <summary>
        /// Inserts at the method-statements marker. Since MethodBodyWriter does not touch the
        /// marker itself, calls can repeat on the same buffer.
        /// </summary>
        protected internal static StringBuilder MethodBodyWriter(StringBuilder statementToAdd, StringBuilder ContainingMethod)
        {
            return CodeCreator.StatementWriter(statementToAdd, ContainingMethod, TEXT_PLACEHOLDER_METHOD_STATEMENTS);
        }

        /// <summary>
        /// Adds spacing in front of the line unless the marker already sits after a space, so a
        /// line placed at an indented marker is not indented twice.
        /// </summary>
        protected internal StringBuilder AppendMethodLine(StringBuilder LineToAdd, StringBuilder ContainingMethod, string spacing)
        {
            string method = ContainingMethod.ToString();
            int idx = method.IndexOf(TEXT_PLACEHOLDER_METHOD_STATEMENTS);

            if (idx != 0 && method[idx - 1] != ' ')
            {
                LineToAdd.Insert(0, spacing);
            }
            return CodeCreator.StatementWriter(LineToAdd, ContainingMethod, TEXT_PLACEHOLDER_METHOD_STATEMENTS);
        }

        protected internal StringBuilder TypeDefinitionWriter(StringBuilder statementToAdd, StringBuilder ContainingNamespace)
        {
            return CodeCreator.StatementWriter(statementToAdd, ContainingNamespace, TEXT_PLACEHOLDER_TYPE_DEFINITIONS);
        }

        /// <summary>
        /// Reuses instanceMethod when given, otherwise clones the list method under newMethodName.
        /// The return type is then set to the list's item type, so the generated method returns one
        /// element.
        /// </summary>
        protected internal static MethodSignature CreateReturnFirstItemFromMethodCall(MethodSignature listMethod, MethodSignature instanceMethod,
            string newMethodName, string description, bool isStatic, string accessibilityLevel, out StringBuilder methodText,
            ModelUsageTypes usageType, MethodSignature.ParameterInputTypes inputType, List<ExtendedAttribute> inputParameterNameMap, string declaringTypeName)
        {
            MethodSignature getInstanceMethod = instanceMethod == null ? new MethodSignature(listMethod, newMethodName) : instanceMethod;
            getInstanceMethod.Description = description;
            string itemTypeName = listMethod.ReturnType.ItemTypeName;
            string itemNamespace = listMethod.ReturnType.ItemNamespace;

            getInstanceMethod.ReturnType = new ReturnType(itemTypeName, itemNamespace, false, itemTypeName, itemNamespace);
            methodText = CreateGetInstanceMethod(listMethod, getInstanceMethod, isStatic, accessibilityLevel, usageType, inputType, inputParameterNameMap,
                declaringTypeName);

            return getInstanceMethod;
        }

        /// <summary>
        /// Generated body: declare val as null, declare businessEntityCollection from a call to
        /// internalMethod (qualified by declaringTypeName when given), copy the first element if
        /// any, return val and close the brace. The item type must accept null because val starts
        /// as null.
        /// </summary>
        protected internal static StringBuilder CreateGetInstanceMethod(MethodSignature internalMethod, MethodSignature getInstanceMethod,
            bool isStatic, string accessibilityLevel, ModelUsageTypes usageType, MethodSignature.ParameterInputTypes inputType,
            List<ExtendedAttribute> inputParameterNameMap, string declaringTypeName)
        {
            StringBuilder methodText = new StringBuilder(100);

            // The requested usage flag is added to the method's existing flags, not assigned in
            // their place.
            getInstanceMethod.UsageType = Flags.Set(getInstanceMethod.UsageType, usageType);
            MethodSignature.WriteConcreteClassDefinitionForMethodBody(SPACING_CLASSMEMBER, accessibilityLevel, isStatic, methodText, getInstanceMethod, false, false);

            methodText.Append(SPACING_METHODSTATEMENT).Append(getInstanceMethod.ReturnType.TypeName).Append(' ').Append(NAME_ITEM).AppendLine(" = null;");

            methodText.Append(SPACING_METHODSTATEMENT);
            StringBuilder bldr = internalMethod.ReturnType.WriteDeclaration(methodText, NAME_ITEM_COLLECTION, false).Append(" = ");
            if (!string.IsNullOrEmpty(declaringTypeName))
            {
                bldr.Append(declaringTypeName).Append('.');
            }
            bldr.Append(internalMethod.GetMethodCallStatement(null, inputType, inputParameterNameMap)).AppendLine(";");

            methodText.AppendLine(TEXT_GETSINGLE_INSTANCE_FROM_COLLECTION);

            methodText.Append(SPACING_METHODSTATEMENT).Append(getInstanceMethod.ReturnType.GetReturnStatement(NAME_ITEM)).AppendLine();
            methodText.Append(SPACING_CLASSMEMBER);
            methodText.AppendLine("}");

            return methodText;
        }

        /// <summary>
        /// Must run before NormalizeContent, which deletes the comment marker this method replaces.
        /// </summary>
        protected internal static void AddClassComment(RuntimeClass metaClass, StringBuilder singleClassDefinitionContent)
        {
            string class_comment = CodeDescriptor.GetCommentText<CommentSummaryElement>(metaClass, SPACING_TAB).ToString();
            singleClassDefinitionContent.Replace(TEXT_PLACEHOLDER_CLASS_COMMENT, class_comment);
        }

        protected internal static string GetUniversalClassHeader()
        {
            // An empty or unset header (Configuration.UniversalClassHeader) is returned as it is, so
            // the header marker is replaced with nothing.
            string content = GenerationManager.ActiveManager.UniversalClassHeader;

            // A non-empty header is rendered as a file-header comment with no indentation.
            if (!string.IsNullOrEmpty(content))
            {
                CommentFileheaderElement commentElement = new CommentFileheaderElement(content, null, null);
                content = CodeDescriptor.GetCommentText(new MetaDataDescriptor[] { commentElement }, string.Empty).ToString();
            }

            return content;
        }

        /// <summary>
        /// Deletes the markers first so that lines emptied by that step can be merged by the
        /// newline pass.
        /// </summary>
        protected internal static string NormalizeContent(string content)
        {
            return NormalizeContent(new StringBuilder(content)).ToString();
        }

        protected internal static StringBuilder NormalizeContent(StringBuilder content)
        {
            RemovePlaceHolders(content);

            // StringBuilder.Replace makes one left-to-right pass without rescanning, so three
            // newlines become two, but four become three (the first three are replaced and the
            // fourth is kept).
            AdjustNewlines(content, 3, 2);

            return content;
        }
        
        /// <summary>
        /// Uses the cached strings for the 3-to-2 case and builds repeated Environment.NewLine
        /// strings otherwise. Spaces on otherwise blank lines are removed first, so lines holding
        /// only spaces count as empty.
        /// </summary>
        protected internal static void AdjustNewlines(StringBuilder content, int targetNewlineCount, int desiredNewlineCount)
        {
            string oldChange;
            string newChange;
            if (targetNewlineCount == 3 && desiredNewlineCount == 2)
            {
                oldChange = _TripleNewline;
                newChange = _DoubleNewline;
            }
            else
            {
                string nl = Environment.NewLine;
                StringBuilder triple = new StringBuilder(targetNewlineCount * 2);
                StringBuilder dbl = new StringBuilder(desiredNewlineCount * 2);
                for (int i = 0; i < targetNewlineCount; i++)
                {
                    triple.Append(nl);
                }
                for (int j = 0; j < desiredNewlineCount; j++)
                {
                    dbl.Append(nl);
                }

                oldChange = triple.ToString();
                newChange = dbl.ToString();
            }

            content = RemoveSpaceBtwnNewlines(content);
            content.Replace(oldChange, newChange);
        }

        #endregion Protected Internal Methods

        /// <summary>
        /// Scans the buffer in place. After each newline it counts spaces, and when the next
        /// non-space character starts another newline it deletes those spaces. For example, "a",
        /// newline, three spaces, newline, "b" becomes "a", two newlines, "b". Tabs are not counted
        /// as spaces, and indented code lines are kept.
        /// </summary>
        private static StringBuilder RemoveSpaceBtwnNewlines(StringBuilder content)
        {
            string nl = Environment.NewLine;
            int nlLength = nl.Length;
            bool startNl = false;
            int spaceCount = 0;

            for (int i = 0; i < content.Length; i++)
            {
                char ch = content[i];
                if (startNl)
                {
                    if (ch == ' ')
                    {
                        spaceCount++;
                    }
                    else
                    {
                        if (IsNewlineContent(content, nl, i) && spaceCount > 0)
                        {
                            // After the deletion, the index moves back to the newline now at the
                            // deleted position, so the check below marks it as the start of a new
                            // blank-line candidate.
                            int startIdx = i - spaceCount;

                            content.Remove(startIdx, spaceCount);

                            i = startIdx;
                            spaceCount = 0;
                            startNl = false;
                        }
                        else
                        {
                            spaceCount = 0;
                            startNl = false;
                        }
                    }
                }

                int newLineEnd = FindNewlineEndIndex(content, nl, i);

                if (newLineEnd != -1)
                {
                    startNl = true;

                    // Stops when the newline reaches the end of the buffer; otherwise it skips the
                    // rest of the newline sequence so "\r\n" is counted once.
                    if (content.Length - 1 <= i + nlLength)
                    {
                        break;
                    }
                    else
                    {
                        i = i + (nlLength - 1);
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Returns i itself, the start of the sequence, when a full newline sequence begins at i,
        /// and -1 otherwise.
        /// </summary>
        private static int FindNewlineEndIndex(StringBuilder content, string nl, int i)
        {
            int idx = -1;
            if (content[i] == nl[0])
            {
                if (IsNewlineContent(content, nl, i))
                {
                    idx = i;
                }
                else
                {
                    idx = -1;
                }
            }

            return idx;
        }

        /// <summary>
        /// Checks bounds first, so a newline sequence cut off at the end of the buffer does not
        /// match.
        /// </summary>
        private static bool IsNewlineContent(StringBuilder content, string nl, int i)
        {
            bool validNewline = true;
            for (int j = 0; j < nl.Length; j++)
            {
                if (content.Length - 1 < i + j)
                {
                    validNewline = false;
                    break;
                }
                else if (content[i + j] != nl[j])
                {
                    validNewline = false;
                    break;
                }
            }

            return validNewline;
        }

        /// <summary>
        /// Each parameter is written with a leading space.
        /// </summary>
        protected internal static StringBuilder WriteMethodParameterDefinition(StringBuilder target, string FieldType, string FieldName)
        {
            return target.Append(" ").Append(FieldType).Append(" ").Append(FieldName);
        }

        /// <summary>
        /// Joins parameter declarations and removes the final ", ". Because each entry starts with
        /// a space, "int a" and "string b" produce " int a,  string b". The flag selects
        /// NameAsParam over the raw Name.
        /// </summary>
        protected internal static StringBuilder GetMethodParametersDefinition(List<ClassField> cfs, bool usePascalCase, bool useFullyTypeName)
        {
            StringBuilder ParameterBuilder = new StringBuilder(500);
            if (cfs.Count > 0)
            {
                string fieldTypeDefinition;
                string fieldName;

                foreach (ClassField cf in cfs)
                {
                    fieldTypeDefinition = useFullyTypeName ? cf.GetFullTypeDefinitionName(false) : cf.GetTypeDefinitionName();
                    fieldName = cf.Name;
                    if (usePascalCase)
                    {
                        fieldName = cf.NameAsParam;
                    }

                    WriteMethodParameterDefinition(ParameterBuilder, fieldTypeDefinition, fieldName);
                    ParameterBuilder.Append(", ");
                }

                ParameterBuilder.Remove(ParameterBuilder.Length - 2, 2);
            }

            return ParameterBuilder;
        }

        /// <summary>
        /// Maps database parameters to fields with system types. Passing false for useSystemType
        /// throws on the first parameter, but an empty list returns an empty result without
        /// checking the flag.
        /// </summary>
        protected internal static List<ClassField> ConvertToClassFields(List<DBParameter> dbParams, bool useSystemType, string[] fieldNameExclusionList)
        {
            List<ClassField> fields = new List<ClassField>(dbParams.Count);
            if (dbParams.Count > 0)
            {
                string dataTypeName;
                foreach (DBParameter dataParam in dbParams)
                {
                    if (useSystemType)
                    {
                        dataTypeName = TypeMapper.CommonDBTypeToSystemType(dataParam.DataType);
                    }
                    else
                    {
                        throw new InvalidOperationException("ConvertToClassFields(): The SqlClientType is no longer supported");
                    }

                    // Value-copy parameters take their ValueCopyName, others their Alias. The
                    // target field name uses TargetFieldName when set, else Alias, and both names
                    // pass through the exclusion check. Null insert and update flags become false.
                    ClassField newField = new ClassField(
                        SafeRuntimeName.GetSafeName(dataParam.IsValueCopy ? dataParam.ValueCopyName() : dataParam.Alias, fieldNameExclusionList),
                        dataTypeName, dataParam.IsNullable, dataParam.IsOutput, dataParam.IsValueCopy,
                        SafeRuntimeName.GetSafeName(dataParam.TargetFieldName == null ? dataParam.Alias : dataParam.TargetFieldName, fieldNameExclusionList),
                        dataParam.InPrimaryKey, dataParam.IsForeignKey, dataParam.IsIdentity, dataParam.Description, dataParam.IsComputed,
                        MetaEngine.GetVersionNeutralMaxLength(dataParam), dataParam.IsFullTextIndexed, dataParam.IsNameField, dataParam.IsIDField,
                        false, dataParam.InsertDisabled.GetValueOrDefault(), dataParam.UpdateDisabled.GetValueOrDefault(), false);

                    newField.RangeRole = dataParam.RangeRole;
                    newField.InstanceClassification = dataParam.InstanceClassification;
                    fields.Add(newField);
                }
            }
            return fields;
        }

        /// <summary>
        /// Every member writer funnels here, inserting at the class-members marker.
        /// </summary>
        protected internal static StringBuilder AppendClassMember(StringBuilder statementToAdd, StringBuilder containingClass)
        {
            return CodeCreator.StatementWriter(statementToAdd, containingClass, TEXT_PLACEHOLDER_CLASS_MEMBERS);
        }

        protected internal static StringBuilder AppendClassAttribute(StringBuilder statementToAdd, StringBuilder containingClass)
        {
            return CodeCreator.StatementWriter(statementToAdd, containingClass, TEXT_PLACEHOLDER_CLASS_ATTRIBUTE);
        }

        protected internal static StringBuilder AppendClassMember(string statementToAdd, StringBuilder ContainingClass)
        {
            return AppendClassMember(new StringBuilder(statementToAdd), ContainingClass);
        }

        /// <summary>
        /// Replaces the base-interface marker with " : A, B" for a list of A and B. An empty or
        /// null list leaves the marker for RemovePlaceHolders to delete, so the type ends up with
        /// no base list.
        /// </summary>
        protected static void InsertImplementationList(IList<string> implementationList, StringBuilder mainline)
        {
            if (implementationList != null && implementationList.Count > 0)
            {
                StringBuilder implementationText = new StringBuilder(50);

                implementationText.Append(" : ").Append(implementationList[0]);

                for (int i = 1; i < implementationList.Count; i++)
                {
                    implementationText.Append(", ");
                    implementationText.Append(implementationList[i]);
                }

                mainline.Replace(TEXT_PLACEHOLDER_BASE_INTERFACE, implementationText.ToString());
            }
        }

        /// <summary>
        /// Code attributes are written only when the list is non-null and the write flag is set.
        /// </summary>
        protected internal static StringBuilder GetInterfaceContainer(string AccessLevel, string interfaceName, bool attachAttributes, IEnumerable<CodeAttribute> codeAttributes,
             bool writeCodeAttributes)
        {
            StringBuilder interfaceContent = new StringBuilder(1000);
            interfaceContent.AppendLine();

            if (codeAttributes != null)
            {
                if (writeCodeAttributes)
                {
                    CodeAttribute.WriteCodeAttributes(interfaceContent, codeAttributes, SPACING_TAB);
                }
            }

            interfaceContent
            .Append(SPACING_TAB)
            .Append(AccessLevel)
            .Append(" interface ")
            .Append(interfaceName).AppendLine()
            .Append(SPACING_TAB).Append('{').AppendLine()
            .Append(TEXT_PLACEHOLDER_CLASS_MEMBERS).AppendLine()
            .Append(SPACING_TAB).Append('}').AppendLine();

            return interfaceContent;
        }

        /// <summary>
        /// Lays out a line break, the comment marker, any attributes, a line break, the attribute
        /// marker, then the header and braces around the members marker. When implementInterfaces
        /// is false, the base-interface marker follows the type name for InsertImplementationList
        /// to fill later.
        /// </summary>
        protected internal static StringBuilder GetClassContainer(string accessLevel, string structureName, IList<string> implementationList,
            List<CodeAttribute> classAttributes, bool implementInterfaces, StructureTypes structureType)
        {
            StringBuilder classContent = new StringBuilder(500);

            classContent.AppendLine();
            classContent.Append(TEXT_PLACEHOLDER_CLASS_COMMENT);
            if (classAttributes != null && classAttributes.Count > 0)
            {
                WriteCodeAttributesText(classContent, classAttributes);
            }

            classContent.AppendLine()
            .Append(TEXT_PLACEHOLDER_CLASS_ATTRIBUTE);

            classContent.Append(SPACING_TAB).Append(accessLevel).Append(' ').Append(GetStructureTypeText(structureType)).Append(' ').Append(structureName);

            if (implementInterfaces)
            {
                IncludeImplementationList(implementationList, classContent);
            }
            else
            {
                classContent.Append(" ").Append(TEXT_PLACEHOLDER_BASE_INTERFACE);
            }

            classContent.AppendLine().Append(SPACING_TAB).Append('{').AppendLine()
            .Append(TEXT_PLACEHOLDER_CLASS_MEMBERS).AppendLine()
            .Append(SPACING_TAB).Append('}').AppendLine();

            return classContent;
        }

        /// <summary>
        /// Generates a statement creating a generic list sized to the source's Count, then a
        /// foreach that adds new Output(item) for each source item. The output type must have a
        /// constructor that takes one source item.
        /// </summary>
        internal static StringBuilder GetCollectionPopulationStatement(StringBuilder SourceEntityClassName, string OutputEntityClassName, string spacing,
            string outputCollectionName, string sourceCollectionName, string enumerationItemName)
        {
            StringBuilder builder = new StringBuilder(300);

            builder.Append(SPACING_SUBMETHODSTATEMENT).Append(spacing)
                .Append(outputCollectionName).Append(" = new ");
            WriteGenericListOfItemTypeText(builder, OutputEntityClassName, null).Append("(")
                .Append(sourceCollectionName).Append(".Count);").AppendLine();

            builder.Append(SPACING_SUBMETHODSTATEMENT).Append(spacing)
                .Append("foreach(").Append(SourceEntityClassName).Append(" ")
                .Append(enumerationItemName).Append(" in ")
                .Append(sourceCollectionName).Append(")");

            builder.AppendLine();
            builder.Append(SPACING_SUBMETHODSTATEMENT).Append(spacing).Append('{').AppendLine();
            builder.Append(SPACING_SUBMETHODSTATEMENT).Append(spacing).Append(SPACING_TAB)
            .Append("").Append(outputCollectionName).Append(".Add(");
            builder.Append("new ");
            builder.Append(OutputEntityClassName);
            builder.Append("(");
            builder.Append(enumerationItemName);
            builder.Append("));").AppendLine();
            builder.Append(SPACING_SUBMETHODSTATEMENT).Append(spacing).Append("}").AppendLine();

            return builder;
        }

        internal static StringBuilder GetCollectionPopulationStatement(StringBuilder SourceEntityClassName, string OutputEntityClassName, string spacing)
        {
            return GetCollectionPopulationStatement(SourceEntityClassName, OutputEntityClassName, spacing, NAME_ITEM_COLLECTION, NAME_DATA_COLLECTION, NAME_ITEM);
        }

        /// <summary>
        /// Generates "name = new Output(dataEntity);", so a variable named by
        /// NAME_DATA_SINGLE_INSTANCE must be in scope in the generated method.
        /// </summary>
        internal static StringBuilder GetEntityInstantiationStatement(StringBuilder SourceEntityClassName, string OutputEntityClassName, string spacing, string newInstanceName)
        {
            StringBuilder builder = new StringBuilder(300);
            builder.Append(SPACING_METHODSTATEMENT).Append(SPACING_TAB).Append(spacing)
            .Append(newInstanceName).Append(" = new ").Append(OutputEntityClassName)
            .Append("(").Append(NAME_DATA_SINGLE_INSTANCE).Append(");").AppendLine();

            return builder;
        }

        /// <summary>
        /// Appends the base list straight after the type name, unlike InsertImplementationList,
        /// which replaces the marker.
        /// </summary>
        private static void IncludeImplementationList(IList<string> implementationList, StringBuilder mainline)
        {
            if (implementationList != null && implementationList.Count > 0)
            {
                mainline.Append(" : ").Append(implementationList[0]);

                for (int i = 1; i < implementationList.Count; i++)
                {
                    mainline.Append(", ");
                    mainline.Append(implementationList[i]);
                }
            }
        }

        private static void WriteCodeAttributesText(StringBuilder destination, List<CodeAttribute> classAttributes)
        {
            CodeAttribute.WriteCodeAttributes(destination, classAttributes, SPACING_TAB);
        }

        /// <summary>
        /// Removes all placeholders as defined in this class. This ensures that unwanted text/
        /// placeholders are not saved.
        /// Each of the stubs used internally when generating content is being compared with 
        /// values existing in the <paramref name="content"/> parameter. If any
        /// of the stubs exist in teh input string, it will effeciently be removed accordingly
        /// </summary>
        /// <param name="content">Input string that was produced when generating source code.</param>
        /// <returns>Input string that is void of all of any  place holders</returns>
        private static StringBuilder RemovePlaceHolders(StringBuilder content)
        {
            if (content == null) throw new ArgumentNullException("content");

            // Stubs go first so each marker is removed together with the line break before it. The
            // bare markers that follow catch markers at the start of a buffer or not on their own
            // line. Doing the bare pass first would leave those line breaks behind as empty lines.
            content.Replace(_ClassMembersPlaceHolderStub, string.Empty);
            content.Replace(_MethodStatementsPlaceHolderStub, string.Empty);
            content.Replace(_ClassMembersFieldsPlaceHolderStub, string.Empty);
            content.Replace(_ClassCommentPlaceHolderStub, string.Empty);
            content.Replace(_ClassMembersPropertiesPlaceHolderStub, string.Empty);
            content.Replace(_TypeDefinitionsPlaceHolderStub, string.Empty);
            content.Replace(_MethodAttributePlaceHolderStub, string.Empty);
            content.Replace(_ClassAttributePlaceHolderStub, string.Empty);
            content.Replace(_BaseInterfacePlaceHolderStub, string.Empty);
            content.Replace(_FileHeaderCommentPlaceHolderStub, string.Empty);
            content.Replace(_ClassMembersPrivateMethodsPlaceHolderStub, string.Empty);
            content.Replace(_ClassMembersPublicMethodsPlaceHolderStub, string.Empty);

            content.Replace(TEXT_PLACEHOLDER_CLASS_MEMBERS, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_METHOD_STATEMENTS, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_CLASS_MEMBERSFIELDS, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_CLASS_COMMENT, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_CLASS_MEMBERSPROPERTIES, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_TYPE_DEFINITIONS, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_METHOD_ATTRIBUTE, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_CLASS_ATTRIBUTE, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_BASE_INTERFACE, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_FILEHEADER_COMMENT, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_CLASS_MEMBERSPUBLIC_METHODS, string.Empty);
            content.Replace(TEXT_PLACEHOLDER_CLASS_MEMBERSPRIVATE_METHODS, string.Empty);

            return content;
        }

        #region Nested Types
        /// <summary>
        /// Turns a candidate identifier into one without spaces and outside an exclusion list,
        /// computed once when an instance is constructed.
        /// </summary>
        protected internal class SafeRuntimeName
        {
            private string _SafeName;
            private readonly string[] _ExcludedNames;

            public string SafeName { get { return _SafeName; } }

            internal SafeRuntimeName(string name, params string[] ExcludedNames)
            {
                _ExcludedNames = ExcludedNames;
                _SafeName = GetSafeName(name, ExcludedNames);
            }

            /// <summary>
            /// Appends "1" until the candidate matches no excluded name, using exact,
            /// case-sensitive comparison. For example, excluding "Order" and "Order1" turns "Order"
            /// into "Order11". Each pass makes the candidate longer and the list is finite, so the
            /// loop ends.
            /// </summary>
            private static string HandleExcludedNames(string candidateName, string[] excludedNames)
            {
                bool itNamesSafe = false;

                StringBuilder digitFinder = new StringBuilder(50);

                if (excludedNames != null && excludedNames.Length > 0)
                {
                    while (!itNamesSafe)
                    {
                        bool conf = false;
                        foreach (string name in excludedNames)
                        {
                            if (candidateName.Equals(name, StringComparison.Ordinal))
                            {
                                candidateName = digitFinder.Append(candidateName).Append(1).ToString();
                                digitFinder.Length = 0;
                                conf = true;
                                break;
                            }
                        }

                        if (conf)
                        {
                            itNamesSafe = false;
                        }
                        else
                        {
                            itNamesSafe = true;
                        }
                    }
                }

                return candidateName;
            }

            /// <summary>
            /// Only space characters become underscores; other characters are left unchanged.
            /// </summary>
            private static string Handle2PartName(string candidateName)
            {
                return candidateName.Replace(' ', '_');
            }

            public override string ToString()
            {
                return _SafeName;
            }

            #region
            /// <summary>
            /// Null or empty candidates throw. Spaces are replaced before the exclusion check, so
            /// excluded names are compared against the underscored form.
            /// </summary>
            public static string GetSafeName(string candidateName, params string[] excludedNames)
            {
                InputValidator.ArgumentNullOrEmptyCheck(candidateName, "candidateName");
                return HandleExcludedNames(Handle2PartName(candidateName), excludedNames);
            }
            #endregion
        }
        #endregion
    }
}
