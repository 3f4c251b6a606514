using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using AlleNor.Diagnostics;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.TypeMapping;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Represents a single entity in the data model that serves as a data container. This class is meant to serve as a data transfer object (DTO) container but can be be
	/// used to implement a class that performs operations on the data such as persisting and retrieving data from a database.
	/// </summary>
	[XmlInclude(typeof(DataProviderMethodSignature)), XmlInclude(typeof(DataClassField))]
	[Serializable]
    public class RuntimeClass : ClassIdentifier, IInterfaceSource, IMetaDataDescriptorProvider<CommentSummaryElement>
	{
		#region Private Members
        private List<string> _CompulsoryDefinitions;
		private string _ShortName;
		private List<ClassField> _AllFields;
		private List<ClassProperty> _AllProperties;
		private List<ClassProperty> _InheritedProperties;
		private List<ClassProperty> _Properties;
		private List<ClassField> _Fields;
        private List<MethodSignature> _MethodSignatures;
		private string _AccessibilityLevel;
		private List<string> _NamespaceStatements;
		private List<MetaDataDescriptor> _Comment;
        private bool _PrimaryKeyUpdateable;
		private List<CodeAttribute> _ClassAttributes;
		private bool _AttachCodeAttributesToInterface;
		private List<ClassRelationship> _ChildRelationships;
		private List<ClassRelationship> _ParentRelationships;
		private Dictionary<string, RuntimeClass> _RelatedParentClasses;
		private List<QueryDescriptor> _QueryDescriptors;
        private bool _IsRef;
        private StructureTypes _StructureType;
        private List<MethodSignature> _Intercepts;
        private List<string> _InterfaceImplementations;
        private ClassInheritanceHierarchy _InheritanceHierarchy;
        private List<string> _RedefinedFields;
        private bool _HasPrimaryQueryMethod;
        private string _BaseClassName;
        private string _BaseClassNamespace;
        private Dictionary<string, string> _RelatedParentFields;
        private CodeExpressionContext _ExpressionContext;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RuntimeClass" /> type.
		/// </summary>
		public RuntimeClass()
		{
            // The parameterless constructor leaves Fields and Properties null; serialization or
            // callers have to set them.
            _MethodSignatures = new List<MethodSignature>();
            _Intercepts = new List<MethodSignature>();
            _CompulsoryDefinitions = new List<string>(5);
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="RuntimeClass" /> type.
		/// </summary>
		/// <param name="name">The name of the class.</param>
		/// <param name="field">The private data members within the class.</param>
        /// <param name="nameSpace">The namespace of the class.</param>
		/// <param name="classType">The type of class this is.</param>
		/// <param name="accessibilityLevel">The visibility level of the class.</param>
		/// <param name="description">The description of the class.</param>
		/// <param name="shortName">The short name of the class.</param>
		public RuntimeClass(string name, List<ClassField> field, string nameSpace, ClassTypes classType, string accessibilityLevel, string description, string shortName)
			: base(name, nameSpace, classType, description)
		{
            // Name and Description are set again after the base constructor has received them.
            base.Name = name;
            _Fields = field;
            _Properties = new List<ClassProperty>();
			_AccessibilityLevel = accessibilityLevel;
            base.Description = description;
            _MethodSignatures = new List<MethodSignature>();
            _Intercepts = new List<MethodSignature>();
			_ShortName = shortName;
            _CompulsoryDefinitions = new List<string>(5);
		}
		#endregion

		#region Public Properties
        /// <summary>
        /// Gets all the initial methods that were compulsory to be included because certain actions have taken place.
        /// </summary>
        /// <remarks>Requirements include the will to automatically generate a DataProvider class and some default method names.</remarks>
        [XmlIgnore]
        internal List<string> CompulsoryDefinitions
        {
            get { return _CompulsoryDefinitions; }
        }

        /// <summary>
        /// Gets or sets the InterfaceImplementations property obtained in the Domain Model.
        /// This property serves to specify implementations in a separate string (line by line).
        /// </summary>  
        [XmlIgnore]
        internal List<string> InterfaceImplementations
        {
            get { return _InterfaceImplementations; }
            set { _InterfaceImplementations = value; }
        }
        
        /// <summary>
        /// Gets or sets the namespace of the fully qualified name of the base class.
        /// </summary>  
        [XmlAttribute("BCNS")]
        public string BaseClassNamespace
        {
            get { return _BaseClassNamespace; }
            set { _BaseClassNamespace = value; }
        }

        /// <summary>
        /// Gets or sets the name of the base class.
        /// </summary>  
        [XmlAttribute("BCN")]
        public string BaseClassName
        {
            get { return _BaseClassName; }
            set { _BaseClassName = value; }
        }

		/// <summary>
		/// Gets or sets the name of the class.
		/// </summary>
		[XmlAttribute("SName")]
		public string ShortName
		{
			get { return _ShortName; }
			set { _ShortName = value; }
		}

		/// <summary>
		/// Gets or sets whether this class has a SQL query method to
		/// retrieve the data for this class.
		/// </summary>
		[XmlAttribute()]
		public bool HasPrimaryQueryMethod
		{
			get { return _HasPrimaryQueryMethod; }
			set { _HasPrimaryQueryMethod = value; }
		}

		/// <summary>
		/// Gets or sets a list of field names that are being redefined in this class.
		/// This is the negation of the action PreventFieldsInDataProvider.
		/// </summary>
		public List<string> RedefinedFields
		{
			get { return _RedefinedFields; }
			set { _RedefinedFields = value; }
		}

        /// <summary>
        /// Gets or sets the inheritance hierarchy of this <see cref="ClassIdentifier"/>.
        /// </summary>
        /// <remarks>The first element in the hierarchy list is the parent node of the class, note that it could be a class. Next comes the class itself.
        /// Elements between those two are the rest of the list from from left to right.</remarks>
        public ClassInheritanceHierarchy InheritanceHierarchy
        {
            get { return _InheritanceHierarchy; }
            set { _InheritanceHierarchy = value; }
        }

        /// <summary>
        /// Gets or sets the Intercepts for this class.
        /// </summary>
        /// <value>The intercepts.</value>
        [XmlIgnore]
        public List<MethodSignature> Intercepts
        {
            get { return _Intercepts; }
            set { _Intercepts = value; }
        }

		/// <summary>
		/// Gets or sets whether this class is a reference only class. A reference only class
		/// is to be used when allow a many to one relationship from this class
		/// that has several instances of this class in another.
		/// </summary>
		[XmlAttribute()]
		public bool IsRef
		{
			get { return _IsRef; }
			set { _IsRef = value; }
		}

		/// <summary>
		/// Gets or sets the query descriptors for this class.
		/// </summary>
        [XmlArray(), XmlArrayItem("QueryDescriptor", typeof(QueryDescriptor))]
		public List<QueryDescriptor> QueryDescriptors
		{
            get { return _QueryDescriptors; }
            set { _QueryDescriptors = value; }
		}

        /// <summary>
        /// Gets or sets the related parent field name for this property. This should prove useful for ORM-enabled cached bindings collections.
        /// Dictionary uses AlleNor.MetaData.ClassProperty.Name as key, since this object in itself is serializable.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> RelatedParentFields
        {
            get { return _RelatedParentFields; }
            set { _RelatedParentFields = value; }
        }
        
        /// <summary>
        /// Gets or sets the related parent class name for this class.
        /// This should prove useful for ORM-enabled cached bindings collections.
        /// </summary>
        [XmlIgnore]
        protected internal Dictionary<string, RuntimeClass> RelatedParentClasses
        {
            get { return _RelatedParentClasses; }
            set { _RelatedParentClasses = value; }
        }

		/// <summary>
		/// Gets or sets the relationships for this class to other classes.
		/// </summary>
		[XmlArray(), XmlArrayItem("ParentRelationship", typeof(ClassRelationship))]
		public List<ClassRelationship> ParentRelationships
		{
			get { return _ParentRelationships; }
			set { _ParentRelationships = value; }
		}

		/// <summary>
		/// Gets or sets the relationships for this class to other classes.
		/// </summary>
		[XmlArray(), XmlArrayItem("ChildRelationship", typeof(ClassRelationship))]
		public List<ClassRelationship> ChildRelationships
		{
			get { return _ChildRelationships; }
			set { _ChildRelationships = value; }
		}

        /// <summary>
        /// Gets or sets whether to attach class code attributes to the interface or the class that implements
        /// the interface. Default behavior is to attach it to the class not the interface.
        /// </summary>
        /// <value>
        /// 	<c>true</c> to put it on the interface; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        protected internal bool AttachCodeAttributesToInterface
        {
            get { return _AttachCodeAttributesToInterface; }
            set { _AttachCodeAttributesToInterface = value; }
        }

        /// <summary>
        /// Gets or sets the custom attributes for this class.
        /// </summary>
        [XmlIgnore()]
        public List<CodeAttribute> ClassAttributes
        {
            get { return _ClassAttributes; }
            set { _ClassAttributes = value; }
        }

        /// <summary>
        /// Gets or sets whether the primary key for this class can be
        /// updated. Updateable means that many of the associated methods of this
        /// class will have a PK that can be different but have the same state 
        /// as another version in the database.
        /// </summary>
        [XmlAttribute()]
        public bool PrimaryKeyUpdateable
        {
            get { return _PrimaryKeyUpdateable; }
            set { _PrimaryKeyUpdateable = value; }
        }

		/// <summary>
		/// Gets or sets the properties.
		/// </summary>
		/// <value>The properties.</value>
		[XmlArray(), XmlArrayItem("Property", typeof(ClassProperty))]
		public List<ClassProperty> Properties
		{
			get { return _Properties; }
			set { _Properties = value; }
		}

		/// <summary>
		/// Gets the namespace that are to be included within the file to which this class is being generated to.
		/// Custom namespaces configured by the developer on top of the actual namespace of the class, hence,
		/// this field is used in the generation process only.
		/// </summary>
		[XmlArray(), XmlArrayItem("NamespaceStatement", typeof(string))]
		public List<string> NamespaceStatements
		{
			get { return _NamespaceStatements; }
			set { _NamespaceStatements = value; }
		}

		/// <summary>
		/// Gets or sets the accessibility level for this class.
		/// </summary>
		[XmlAttribute()]
		public string AccessibilityLevel
		{
			get { return _AccessibilityLevel; }
			set { _AccessibilityLevel = value; }
		}

		/// <summary>
		/// Gets or sets the type of the structure.
		/// </summary>
		/// <value>The type of the structure.</value>
		[XmlAttribute()]
		public StructureTypes StructureType
		{
			get { return _StructureType; }
			set { _StructureType = value; }
		}

		/// <summary>
		/// Gets the data fields within the class.
		/// </summary>
		[XmlArray(), XmlArrayItem("Field", typeof(DataClassField))]
        [XmlArrayItem("DataField", typeof(ClassField))]
		public List<ClassField> Fields
		{
			get { return _Fields; }
			set { _Fields = value; }
		}

		/// <summary>
		/// Gets the methods within the class. Note that this property is actually an overriden property that ignores the Access element from being serialized to XML.
		/// </summary>
		[XmlArray(), XmlArrayItem("MethodSignature", typeof(MethodSignature)), XmlArrayItem("DataProviderMethodSignature", typeof(DataProviderMethodSignature))]
		public List<MethodSignature> MethodSignatures
		{
			get { return _MethodSignatures; }
			set { _MethodSignatures = value; }
		}

		#endregion

		#region Public Methods
        /// <summary>
        /// Sets the field and property to a state where it would not be included in the XML Schema generation.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        public void SetFieldAndPropertyToInvisible(string fieldName)
        {
            // Both lookups are ordinal and case-sensitive. The property is marked only through its
            // encapsulated field, and only when a field of that name exists.
            ClassField field = Fields.Find(p => p.Name.Equals(fieldName, StringComparison.Ordinal));
            if (field != null)
            {
                field.IsInvisible = true;
                ClassProperty property = Properties.Find(p => p.Name.Equals(fieldName, StringComparison.Ordinal));
                if (property != null && property.EncapsulatedField != null)
                    property.EncapsulatedField.IsInvisible = true;
            }
        }

        /// <summary>
        /// Enables the expression context.
        /// </summary>
        /// <param name="rootNamespace">The root namespace.</param>
        public void EnableExpressionContext(string rootNamespace)
        {
            InputValidator.ArgumentNullOrEmptyCheck(rootNamespace, "rootNamespace");
            // The context pairs the given root namespace with this class's namespace; the root
            // must be non-empty.
            _ExpressionContext = new CodeExpressionContext(rootNamespace, Namespace);
        }

        /// <summary>
        /// Gets method in the entity by query type.
        /// </summary>
        /// <param name="queryType">Query type of the method.</param>
        /// <returns>The method name.</returns>
        public string GetMethodNameByStatementType(DataCentricOperationTypes queryType)
        {
            MethodSignature m = GetMethodByStatementType(queryType);
            if (m != null)
                return m.Name;
            return null;
        }

        /// <summary>
        /// Gets method in the entity by query type.
        /// </summary>
        /// <param name="queryType">Query type of the method.</param>
        /// <returns>The MethodSignature.</returns>
        public MethodSignature GetMethodByStatementType(DataCentricOperationTypes queryType)
        {
            MethodSignature mSig;
            // Only this class's own signatures are searched; the first one in list order with that
            // query type wins.
            List<MethodSignature> ml = GetMethodsByStatementType(queryType, MethodSignatures);
            if (ml != null && ml.Count > 0)
                mSig = ml[0];
            else
                mSig = null;
            return mSig;
        }

        /// <summary>
        /// Finds the parent method for a subject unique type query.
        /// </summary>
        /// <param name="subject">The MethodSignature subject.</param>
        /// <param name="queryType">The query type of both subject and the parent to find.</param>
        /// <returns>The <see cref="MethodSignature" /> that is the parent of the passed in method or
        /// <c>null</c> if no parent is found.</returns>
        public MethodSignature FindParentMethod(MethodSignature subject, DataCentricOperationTypes queryType)
        {
            MethodSignature result = null;

            // Matches the parent by RootQueryId ignoring case, and only among this class's own
            // signatures, never inherited ones.
            if (subject != null && !string.IsNullOrEmpty(subject.ParentRootQueryId) && _MethodSignatures != null)
                result = _MethodSignatures.Find(p => queryType == p.QueryType && subject.ParentRootQueryId.Equals(p.RootQueryId, StringComparison.OrdinalIgnoreCase));
            return result;
        }

		/// <summary>
		/// Finds the child methods for a parent unique type query.
		/// </summary>
		/// <param name="parent">The MethodSignature that will serve as parent.</param>
        /// <param name="queryType">The query type to find the query methods of a specific type.</param>
		/// <returns>The <see cref="MethodSignature" /> list that are children of the passed in method.</returns>
        public List<MethodSignature> FindChildMethods(MethodSignature parent, DataCentricOperationTypes queryType)
        {
            List<MethodSignature> result;
            // A parent without a RootQueryId yields an empty list rather than null, so callers can
            // test Count directly.
            if (parent != null && !string.IsNullOrEmpty(parent.RootQueryId) && _MethodSignatures != null)
                result = _MethodSignatures.FindAll(p => queryType == p.QueryType && parent.RootQueryId.Equals(p.ParentRootQueryId, StringComparison.OrdinalIgnoreCase));
            else
                result = new List<MethodSignature>(0);
            return result;
        }

        /// <summary>
        /// Returns the first count query whose parent id is this parent's root id, or null when
        /// there is none.
        /// </summary>
        public MethodSignature FindQueryCountCompanionMethod(MethodSignature parent)
        {
            MethodSignature result = null;
            List<MethodSignature> mIn = FindChildMethods(parent, DataCentricOperationTypes.EntityCount);
            if (mIn.Count > 0)
                result = mIn[0];
            return result;
        }

        /// <summary>
        /// Flattens the count companions of every parent; a parent with several companions adds all
        /// of them.
        /// </summary>
        internal List<MethodSignature> FindQueryCountCompanionMethod(List<MethodSignature> parents)
        {
            List<MethodSignature> result;
            if (parents != null)
            {
                result = new List<MethodSignature>(parents.Count);
                foreach (MethodSignature m in parents)
                    result.AddRange(FindChildMethods(m, DataCentricOperationTypes.EntityCount));
            }
            else
                result = new List<MethodSignature>(0);
            return result;
        }

        /// <summary>
        /// With no usage types given, every DataCentricOperationTypes value is searched. The result
        /// joins each type's own lookup, so one type may come from this class and another from a
        /// base class. Returns true only when at least one method was found.
        /// </summary>
        public bool GetMethodsInInheritanceHierarchy(EntityModel entityModel, out List<MethodSignature> methods, params DataCentricOperationTypes[] usageTypes)
        {
            methods = new List<MethodSignature>();
            if (usageTypes == null || usageTypes.Length == 0)
                usageTypes = (DataCentricOperationTypes[])Enum.GetValues(typeof(DataCentricOperationTypes));

            List<MethodSignature> currentList;
            foreach (DataCentricOperationTypes type in usageTypes)
                if (GetMethodsInInheritanceHierarchy(type, entityModel, out currentList))
                    methods.AddRange(currentList);
            return methods.Count > 0;
        }

        public bool GetMethodsInInheritanceHierarchy(DataCentricOperationTypes statementType, EntityModel entityModel, out List<MethodSignature> methods)
        {
            bool found;
            return GetMethodsInInheritanceHierarchy(statementType, entityModel, out found, out methods);
        }

        public bool GetMethodsInInheritanceHierarchy(ModelUsageTypes usageType, EntityModel entityModel, out List<MethodSignature> methods)
        {
            bool found;
            return GetMethodsInInheritanceHierarchy(usageType, entityModel, out found, out methods);
        }

        /// <summary>
        /// Looks in this class first and turns to the hierarchy only when nothing matches here.
        /// Index 0 of the hierarchy is skipped because it holds this class. Stops at the first base
        /// that has any match, so results never mix classes; isInherited reports a base-class hit.
        /// </summary>
        private bool GetMethodsInInheritanceHierarchy(ModelUsageTypes usageType, EntityModel entityModel, out bool isInherited, out List<MethodSignature> methods)
        {
            // Initialize all the indication variables and temporary storage.
            bool found = false;
            isInherited = false;
            // First try to find the methods within this class
            methods = GetMethodsByUsageType(usageType, _MethodSignatures);
            found = methods != null && methods.Count != 0;
            // If the methods aren't found...
            if (!found)
            {
                // ... check and see if this class utilizes inheritance...
                if (InheritanceHierarchy != null)
                {
                    List<ClassIdentifier> l = InheritanceHierarchy.ClassHierarchy;
                    if (l.Count > 1)
                    {
                        // ... entity model class is found...
                        for (int i = 1; i < l.Count; i++)
                        {
                            ClassIdentifier identifier = l[i];
                            // Base entries the entity model cannot resolve are skipped rather than
                            // ending the search.
                            RuntimeClass retrievedClass = entityModel.FindClass(identifier.Name, identifier.Namespace, identifier.Type);
                            if (retrievedClass != null && retrievedClass.MethodSignatures != null)
                            {
                                methods = GetMethodsByUsageType(usageType, retrievedClass.MethodSignatures);
                                found = methods != null && methods.Count != 0;
                                if (found)
                                {
                                    isInherited = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Same search order as the usage-type overload, but matches on QueryType equality rather
        /// than usage flags.
        /// </summary>
        private bool GetMethodsInInheritanceHierarchy(DataCentricOperationTypes statementType, EntityModel entityModel, out bool isInherited, out List<MethodSignature> methods)
        {
            // Initialize all the indication variables and temporary storage.
            bool found = false;
            isInherited = false;
            // First try to find the methods within this class
            methods = GetMethodsByStatementType(statementType, _MethodSignatures);
            found = methods != null && methods.Count != 0;
            // If the methods aren't found...
            if (!found)
            {
                // ... check and see if this class utilizes inheritance...
                if (InheritanceHierarchy != null)
                {
                    List<ClassIdentifier> l = InheritanceHierarchy.ClassHierarchy;
                    if (l.Count > 1)
                    {
                        // ... entity model class is found...
                        for (int i = 1; i < l.Count; i++)
                        {
                            ClassIdentifier identifier = l[i];
                            RuntimeClass retrievedClass = entityModel.FindClass(identifier.Name, identifier.Namespace, identifier.Type);
                            if (retrievedClass != null && retrievedClass.MethodSignatures != null)
                            {
                                methods = GetMethodsByStatementType(statementType, retrievedClass.MethodSignatures);
                                found = methods != null && methods.Count != 0;
                                if (found)
                                {
                                    isInherited = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return found;
        }

        private static List<MethodSignature> GetMethodsByStatementType(DataCentricOperationTypes statementType, List<MethodSignature> methodSignatures)
        {
            List<MethodSignature> methods = null;
            if (methodSignatures != null)
                methods = methodSignatures.FindAll(m => m.QueryType == statementType);
            return methods;
        }

        /// <summary>
        /// Returns null, not an empty list, when no signature list is given; callers test for both.
        /// </summary>
        private static List<MethodSignature> GetMethodsByUsageType(ModelUsageTypes usageType, List<MethodSignature> methodSignatures)
        {
            List<MethodSignature> methods = null;
            if (methodSignatures != null)
                methods = methodSignatures.FindAll(m => Flags.Is(m.UsageType, usageType));
            return methods;
        }

		/// <summary>
		/// Gets the primary methods of the entity, and attempts to resolve those methods in an inherited class if necessary.
		/// </summary>
		/// <param name="em">The <see cref="EntityModel" /> of this class.</param>
		/// <param name="bizClass">The class for which to get the method signatures of.</param>
		/// <param name="deleteMethod">Primary delete.</param>
		/// <param name="selectMethod">Primary select.</param>
		/// <param name="updateMethod">Primary update.</param>
		/// <param name="insertMethod">Primary insert.</param>
		/// <param name="countMethod">Primary count.</param>
		public static void GetPrimaryMethods(EntityModel em, RuntimeClass bizClass, ref MethodSignature deleteMethod, ref MethodSignature selectMethod, ref MethodSignature updateMethod, ref MethodSignature insertMethod, ref MethodSignature countMethod)
		{
			// Initialize all the indicator variables.
			bool deleteFound = false, insertFound = false, selectFound = false, updateFound = false, countFound = false;
		
            // Loop through the method signatures...
		    foreach (MethodSignature m in bizClass.MethodSignatures)
            {
                if (!deleteFound && Flags.Is(m.UsageType, ModelUsageTypes.PrimaryDelete))
                {
                    deleteMethod = m;
                    deleteFound = true;
                }
                if (!insertFound && Flags.Is(m.UsageType, ModelUsageTypes.PrimaryInsert))
                {
                    insertMethod = m;
                    insertFound = true;
                }
                if (!selectFound && Flags.Is(m.UsageType, ModelUsageTypes.PrimarySelect))
                {
                    selectMethod = m;
                    selectFound = true;
                }
                if (!updateFound && Flags.Is(m.UsageType, ModelUsageTypes.PrimaryUpdate))
                {
                    updateMethod = m;
                    updateFound = true;
                }
                if (!countFound && Flags.Is(m.UsageType, ModelUsageTypes.PrimaryCount))
                {
                    countMethod = m;
                    countFound = true;
                }
            }

            #region Inheritance related
            // If the Primary methods are not found...
            if (em != null)
            {
                List<MethodSignature> methodsTempContainer;
                if (!deleteFound && bizClass.GetMethodsInInheritanceHierarchy(ModelUsageTypes.PrimaryDelete, em, out methodsTempContainer))
                    deleteMethod = methodsTempContainer[0];
                if (!insertFound && bizClass.GetMethodsInInheritanceHierarchy(ModelUsageTypes.PrimaryInsert, em, out methodsTempContainer))
                    insertMethod = methodsTempContainer[0];
                if (!selectFound && bizClass.GetMethodsInInheritanceHierarchy(ModelUsageTypes.PrimarySelect, em, out methodsTempContainer))
                    selectMethod = methodsTempContainer[0];
                if(!updateFound && bizClass.GetMethodsInInheritanceHierarchy(ModelUsageTypes.PrimaryUpdate, em, out methodsTempContainer))
                    updateMethod = methodsTempContainer[0];
                if(!countFound && bizClass.GetMethodsInInheritanceHierarchy(ModelUsageTypes.PrimaryCount, em, out methodsTempContainer))
                    countMethod = methodsTempContainer[0];

                methodsTempContainer = null;
            }
            #endregion
		}

		/// <summary>
		/// Gets the primary methods of the entity, and attempts to resolve those methods in an inherited class if necessary.
		/// </summary>
		/// <param name="em">The <see cref="EntityModel" /> of this class.</param>
		/// <param name="bizClass">The class for which to get the method names of.</param>
		/// <param name="deleteMethodName">Name of the primary delete method.</param>
		/// <param name="selectMethodName">Name of the primary select method.</param>
		/// <param name="updateMethodName">Name of the primary update method.</param>
		/// <param name="insertMethodName">Name of the primary insert method.</param>
		/// <param name="countMethodName">Name of the primary count method.</param>
		public static void GetPrimaryMethodNames(EntityModel em, RuntimeClass bizClass, ref string deleteMethodName, ref string selectMethodName, ref string updateMethodName, ref string insertMethodName, ref string countMethodName)
		{
			// Initialize all of the variables for the class method usages.
			MethodSignature deleteMethod = null, selectMethod = null, updateMethod = null, insertMethod = null, countMethod = null;
			
			// Finding the methods by usage types is delegated to another method.
			GetPrimaryMethods(em, bizClass, ref deleteMethod, ref selectMethod, ref updateMethod, ref insertMethod, ref countMethod);

			// The names are reset after the lookup, so any name not resolved comes back null
			// whatever the caller passed in.
			deleteMethodName = null;
			selectMethodName = null;
			updateMethodName = null;
			insertMethodName = null;
			countMethodName = null;

			// Retrieve the name of each the methods.
			if (deleteMethod != null)
				deleteMethodName = deleteMethod.Name;

			if (selectMethod != null)
				selectMethodName = selectMethod.Name;

			if (updateMethod != null)
				updateMethodName = updateMethod.Name;

			if (insertMethod != null)
				insertMethodName = insertMethod.Name;

            if (countMethod != null)
                countMethodName = countMethod.Name;
        }

        /// <summary>
        /// Creates the inheritance hierarchy from the base class info stored in this instance.
        /// </summary>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public ClassInheritanceHierarchy CreateInheritanceHierarchyFromBaseClassInfo(EntityModel em)
        {
            ClassInheritanceHierarchy inherits = null;
            if (em != null && _BaseClassName != null)
            {
                // An empty base namespace is filled in with this class's namespace, which also
                // changes the stored field.
                if (string.IsNullOrEmpty(_BaseClassNamespace))
                    _BaseClassNamespace = Namespace;
                inherits = new ClassInheritanceHierarchy();
                inherits.OwnerObject = this;
                inherits.ClassHierarchy = new List<ClassIdentifier>(6);
                inherits.ClassHierarchy.Add(inherits.OwnerObject);
                
                // The base is looked up with this class's own Type, so a base of a different class
                // type is not found.
                RuntimeClass baseClass = em.FindClass(_BaseClassName, _BaseClassNamespace, Type);
                if (baseClass != null && baseClass.InheritanceHierarchy != null)
                {
                    List<ClassIdentifier> hierarchy = baseClass.InheritanceHierarchy.ClassHierarchy;
                    if (hierarchy != null && hierarchy.Count > 0)
                        inherits.ClassHierarchy.AddRange(hierarchy);
                }
                else if(baseClass != null)
                    inherits.ClassHierarchy.Add(baseClass);

                if (inherits.ClassHierarchy.Count < 2)
                    inherits = null;
            }
            return inherits;
        }

        /// <summary>
        /// Checks to see whether this class has the passed in class in its inheritance hierarchy.
        /// </summary>
        /// <param name="classId">The class identifier.</param>
        /// <returns></returns>
        public bool IsInInheritanceHierarchy(ClassIdentifier classId)
        {
            bool found = false;

            if (InheritanceHierarchy != null)
            {
                List<ClassIdentifier> l = InheritanceHierarchy.ClassHierarchy;
                if (l.Count > 0)
                {
                    // ... entity model class is found...
                    for (int i = 0; i < l.Count; i++)
                    {
                        ClassIdentifier identifier = l[i];
                        if (identifier.Type == classId.Type &&
                            identifier.Namespace.Equals(classId.Namespace, StringComparison.Ordinal) &&
                            identifier.Name.Equals(classId.Name, StringComparison.Ordinal))
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Checks to see if the target class which needs related classes have the correct number of related classes available for use in the entity model.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="em">The em.</param>
        /// <param name="type">The type of class that is needed for checking. This should almost always be primary data class.</param>
        /// <returns></returns>
        public static bool CheckForRelationshipRequiredClasses(RuntimeClass target, EntityModel em, ClassTypes type)
        {
            bool result = false;
            InputValidator.ArgumentNullCheck(target, "target");
            InputValidator.ArgumentNullCheck(em, "em");
            
            List<ClassRelationship> crl = target._ParentRelationships;
            if (crl != null)
            {
                int counter = 0;
                foreach (ClassRelationship cr in crl)
                {
                    RuntimeClass b = em.FindClass(cr.OneEntityName, type);
                    if (b != null)
                        counter++;
                    else if (target.Name.Equals(cr.OneEntityName, StringComparison.Ordinal))
                        counter++;
                }
                result = counter == crl.Count;
            }
            return result;
        }

        /// <summary>
        /// Checks whether all the required inherited classes are available in the passed in entity model.
        /// </summary>
        /// <param name="em">The em.</param>
        /// <param name="cih">The cih.</param>
        /// <param name="baseClasses">The returned base classes.</param>
        /// <returns></returns>
        public static bool CheckForInheritanceRequiredClasses(EntityModel em, ClassInheritanceHierarchy cih, out List<RuntimeClass> baseClasses)
        {
            bool result = true;
            baseClasses = new List<RuntimeClass>();            
            if (cih == null || cih.ClassHierarchy == null)
            {
                baseClasses = null;
                return false;
            }

            int hierarchyCount = cih.ClassHierarchy.Count;
            if (hierarchyCount > 1)
            {
                baseClasses = new List<RuntimeClass>();
                baseClasses.Add(null);
                
                // Start at index 1 since index 0 is for the owner of the inheritance hierarchy.
                for (int i = 1; i < cih.ClassHierarchy.Count; i++)
                {
                    ClassIdentifier ci = cih.ClassHierarchy[i];
                    RuntimeClass retrievedClass = em.FindClass(ci.Name, ci.Namespace, ci.Type);

                    if (retrievedClass != null)
                        baseClasses.Add(retrievedClass);
                    else
                    {
                        result = false;
                        break;
                    }
                }

                // A chain with at least one base always has two or more entries here, so this test
                // only catches the failed-lookup case.
                if (!result || baseClasses.Count < 2)
                {
                    baseClasses = null;
                    result = false;
                }
                else
                    result = true;
            }
            else
            {
                baseClasses = null;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Gets the immediate base class of this class by using the inheritance hierarchy stored in the class.
        /// </summary>
        /// <param name="entityModel">The entity model.</param>
        /// <returns></returns>
        public RuntimeClass GetBaseClass(EntityModel entityModel)
        {
            RuntimeClass result;
            // ClassHierarchy must be non-null whenever InheritanceHierarchy is set.
            if (_InheritanceHierarchy == null || _InheritanceHierarchy.ClassHierarchy.Count < 2)
                result = null;
            else
            {
                ClassIdentifier cls = _InheritanceHierarchy.GetBaseClass();
                result = entityModel.FindClass(cls.Name, cls.Namespace, cls.Type);
            }
            return result;
        }

        /// <summary>
        /// Gets all fields in the entire inheritance hierarchy while eliminating duplicate fields.
        /// </summary>
        /// <param name="entityModel">The entity model.</param>
        /// <returns></returns>
        public List<ClassField> GetAllFields(EntityModel entityModel)
        {
            // The merged list is built once and cached; later calls return it unchanged even when
            // a different entity model is passed or Fields changes, so it must be read only after
            // the model and hierarchy are final.
            if (_AllFields == null)
            {
                _AllFields = new List<ClassField>();
                if (Fields != null)
                    _AllFields.AddRange(Fields);

                if (InheritanceHierarchy != null)
                {
                    List<ClassIdentifier> hierarchy = InheritanceHierarchy.ClassHierarchy;
                    // Set the limit at 1 since index zero should be exactly the same as this class.
                    if (hierarchy.Count > 1)
                    {
                        for (int i = 1; i < hierarchy.Count; i++)
                        {
                            ClassIdentifier id = hierarchy[i];
                            RuntimeClass retrievedClass = entityModel.FindClass(id.Name, id.Namespace, id.Type);
                            if (retrievedClass != null && retrievedClass.Fields != null)
                                Attribute.AddUniqueAttributes(_AllFields, retrievedClass.Fields);
                        }
                    }
                }
            }
            return _AllFields;
        }

        /// <summary>
        /// Gets all properties in the entire inheritance hierarchy while eliminating duplicate properties.
        /// </summary>
        /// <param name="entityModel">The entity model.</param>
        /// <param name="inheritedProperties">The inherited properties.</param>
        /// <returns></returns>
        public List<ClassProperty> GetAllProperties(EntityModel entityModel, out List<ClassProperty> inheritedProperties)
        {
            // On a cached call the out value is the list stored by the first call, which stays
            // null when the hierarchy had no base entries.
            inheritedProperties = _InheritedProperties;
            // Cached like GetAllFields, so the entity model passed on later calls is ignored.
            if (_AllProperties == null)
            {
                _AllProperties = new List<ClassProperty>();
                if (Properties != null)
                    _AllProperties.AddRange(Properties);

                if (InheritanceHierarchy != null)
                {
                    List<ClassIdentifier> hierarchy = InheritanceHierarchy.ClassHierarchy;
                    // Set the limit at 1 since index zero should be exactly the same as this class.
                    if (hierarchy.Count > 1)
                    {
                        inheritedProperties = new List<ClassProperty>();
                        for (int i = 1; i < hierarchy.Count; i++)
                        {
                            ClassIdentifier id = hierarchy[i];
                            RuntimeClass retrievedClass = entityModel.FindClass(id.Name, id.Namespace, id.Type);
                            if (retrievedClass != null && retrievedClass.Properties != null)
                            {
                                Attribute.AddUniqueAttributes(_AllProperties, retrievedClass.Properties);
                                // Unlike the merged list, inheritedProperties keeps every base
                                // property, duplicates included.
                                inheritedProperties.AddRange(retrievedClass.Properties);
                            }
                        }
                        _InheritedProperties = inheritedProperties;
                    }
                }
            }
            return _AllProperties;
        }

        /// <summary>
        /// Gets all the fields in the entire inheritance hierarchy while eliminating duplicate fields, ignoring collection fields.
        /// </summary>
        /// <param name="em">The em.</param>
        /// <returns></returns>
        public List<ClassField> GetAllNonCollectionFields(EntityModel em)
        {
            // Copies the cached list before removing entries so the cache in _AllFields is not
            // changed.
            List<ClassField> fields = new List<ClassField>(this.GetAllFields(em));
            // Walks backwards so RemoveAt does not shift the indexes still to be visited.
            for (int i = fields.Count - 1; i >= 0; i--)
            {
                ClassField cf = fields[i];
                if (cf.IsEntityCollection)
                    fields.RemoveAt(i);
            }
            return fields;
        }

        /// <summary>
        /// Gets all fields in the class hierarchy.
        /// </summary>
        /// <param name="classHierarchy">The class hierarchy.</param>
        /// <returns></returns>
        public static List<ClassField> GetAllFields(List<RuntimeClass> classHierarchy)
        {
            List<ClassField> allFields = new List<ClassField>();
            // The first element in the hierarchy should be the calling class which has the accurate set of fields...
            if (classHierarchy != null && classHierarchy.Count > 1)
            {
                if (classHierarchy[0].Fields != null)
                    allFields.AddRange(classHierarchy[0].Fields);

                // Gather all the remaining fields that the class inherits from all classes except itself.
                Attribute.AddUniqueAttributes(allFields, GetInheritedFields(classHierarchy));
            }
            return allFields;
        }

        /// <summary>
        /// Gets all fields in the class hierarchy minus the calling class.
        /// </summary>
        /// <param name="classHierarchy">The class hierarchy.</param>
        /// <returns></returns>
        public static List<ClassField> GetInheritedFields(List<RuntimeClass> classHierarchy)
        {
            List<ClassField> fields = new List<ClassField>();
            // The first element in the hierarchy should be the calling class which has the accurate set of fields...
            if (classHierarchy != null && classHierarchy.Count > 1)
            {
                for (int i = 1; i < classHierarchy.Count; i++)
                {
                    RuntimeClass r = classHierarchy[i];
                    if (r != null && r.Fields != null)
                        Attribute.AddUniqueAttributes(fields, r.Fields);
                }
            }
            return fields;
        }

        /// <summary>
        /// Gets the related parent entity name for a given relationship field name.
        /// </summary>
        /// <param name="relationshipFieldName">The field name to match in a many to many relationship.</param>
        /// <param name="parentField">The parent field name.</param>
        /// <returns></returns>
        public List<string> GetRelatedParentEntityName(string relationshipFieldName, out Dictionary<string, string> parentField)
        {
            parentField = new Dictionary<string, string>(4);
            List<string> parentNames = new List<string>(4);
            
            int index = 0;
            if (_ParentRelationships != null)
            {
                foreach (ClassRelationship classRelationship in _ParentRelationships)
                {
                    foreach (OneToManyFieldPair fieldpair in classRelationship.FieldRelationships)
                    {
                        // Matching is case-sensitive and ordinal against the many-side field name;
                        // relationshipFieldName must not be null.
                        if (relationshipFieldName.Equals(fieldpair.ManyFieldName, StringComparison.Ordinal))
                        {
                            // The indexer overwrites rather than adds, so a repeated match does
                            // not throw.
                            parentField[fieldpair.ManyFieldName] = fieldpair.OneFieldName;
                            parentNames.Add(classRelationship.OneEntityName);
                            index++;
                        }
                    }
                }
            }

            // A field name matched by more than one parent relationship is treated as ambiguous
            // and yields an empty list, while parentField keeps the last pairing written. For
            // example, two relationships both mapping "CustomerId" return no names at all.
            if (index > 1)
                parentNames = new List<string>(0);
            return parentNames;
        }

        /// <summary>
        /// Gets the non collection fields.
        /// </summary>
        /// <returns></returns>
        public List<ClassField> GetNonCollectionFields()
        {
            if (_Fields != null)
            {
                return _Fields.FindAll(delegate(ClassField cf)
                {
                    return !cf.IsEntityCollection;
                });
            }
            else
                return new List<ClassField>(0);
        }

        /// <summary>
        /// Gets the non collection encapsulated fields.
        /// </summary>
        /// <param name="entityModel">The entity model.</param>
        /// <returns></returns>
        public List<ClassField> GetNonCollectionEncapsulatedFields(EntityModel entityModel)
        {
            List<ClassField> fields;
            List<ClassProperty> props;
            List<ClassProperty> properties = GetAllProperties(entityModel, out props);
            if (properties != null && properties.Count > 0)
            {
                fields = new List<ClassField>(properties.Count);
                foreach (ClassProperty cp in properties)
                    if (cp.EncapsulatedField != null && !cp.EncapsulatedField.IsEntityCollection)
                        fields.Add(cp.EncapsulatedField);
            }
            else
                fields = new List<ClassField>(0);

            return fields;
        }

        /// <summary>
        /// Gets the descriptors.
        /// </summary>
        /// <returns></returns>
        public IList<MetaDataDescriptor> GetDescriptors()
        {
            // The descriptor is built on first use and cached, so later changes to Description or
            // Type are not shown.
            if (_Comment == null)
            {
                _Comment = new List<MetaDataDescriptor>(1);
                _Comment.Add(GetDescriptor());
            }
            return _Comment;
        }

        /// <summary>
        /// Derives the primary keys.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="primaryKeyNames">The primary key names.</param>
        /// <returns></returns>
        public static List<ClassProperty> DerivePrimaryKeys(List<ClassProperty> properties, ref string primaryKeyNames)
        {
            List<ClassProperty> props = new List<ClassProperty>(properties.Count);
            StringBuilder names = new StringBuilder(50);
            foreach (ClassProperty cp in properties)
            {
                // Every property must have an EncapsulatedField, and the properties list must not
                // be null.
                if (cp.EncapsulatedField.InPrimaryKey)
                {
                    props.Add(cp);
                    names.Append(cp.Name).Append(',');
                }
            }
            // Each key name adds a trailing comma, which is cut off here. For example, keys "Id"
            // and "Code" build "Id,Code," and return "Id,Code"; with no keys the result is an
            // empty string.
            if (names.Length > 1)
                primaryKeyNames = names.ToString(0, names.Length - 1);
            else
                primaryKeyNames = string.Empty;
            return props;
        }

        /// <summary>
        /// Maps each name to the field in this class's own fields with that exact ordinal name; a
        /// name with no match yields a null entry, so the result always has as many entries as the
        /// input, in the same order.
        /// </summary>
        internal List<ClassField> GetNamedFields(List<string> fieldNames)
        {
            return fieldNames.ConvertAll<ClassField>(delegate(string p)
            {
                return _Fields.Find(delegate(ClassField p1)
                {
                    return p1.Name.Equals(p, StringComparison.Ordinal);
                });
            });
        }

        /// <summary>
        /// For each primary field name, collects every field of this class that RelatedParentFields
        /// maps to that name, so one name can yield several fields or none. Lookups whose key names
        /// no field here add a null entry. Returns an empty list when either input list is null or
        /// empty.
        /// </summary>
        internal List<ClassField> GetRelatedFieldsByPrimaryFieldNames(List<string> primaryFieldNames)
        {
            List<ClassField> fields;
            if (primaryFieldNames != null && primaryFieldNames.Count > 0 && _Fields != null && _Fields.Count > 0)
            {
                fields = new List<ClassField>(primaryFieldNames.Count);
                foreach (string name in primaryFieldNames)
                {
                    // RelatedParentFields is read without a null check once both lists are
                    // non-empty, so it must be set before this call.
                    foreach (KeyValuePair<string, string> kvp in RelatedParentFields)
                    {
                        if (string.Equals(kvp.Value, name, StringComparison.Ordinal))
                            fields.Add(_Fields.Find(p => p.Name.Equals(kvp.Key, StringComparison.Ordinal)));
                    }
                }
            }
            else
                fields = new List<ClassField>(0);
            return fields;
        }

        internal MethodSignature GetPrimarySearchMethod()
        {
            MethodSignature result = null;
            // Only this class's own signatures are searched, and the first flagged as primary
            // search wins.
            foreach (MethodSignature m in MethodSignatures)
            {
                if (Flags.Is(m.UsageType, ModelUsageTypes.PrimarySearch))
                {
                    result = m;
                    break;
                }
            }
            return result;
        }

        internal ClassField GetVersionMarkerField(EntityModel em)
        {
            // Searches the inherited fields too, through the cached GetAllFields.
            return GetAllFields(em).Find(f => f.IsVersionMarker);
        }

        #region Derivative Key/Type computations

        /// <summary>
        /// Derives the primary keys.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="primaryKeyNames">The primary key names.</param>
        /// <returns></returns>
        public static List<ClassField> DerivePrimaryKeys(List<ClassField> fields, ref string primaryKeyNames)
        {
            List<ClassField> flds = new List<ClassField>(fields.Count);
            StringBuilder names = new StringBuilder(50);
            foreach (ClassField cf in fields)
            {
                if (cf.InPrimaryKey)
                {
                    flds.Add(cf);
                    names.Append(cf.Name).Append(',');
                }
            }
            // Same trailing-comma trim as the property overload: fields "A" and "B" give "A,B".
            if (names.Length > 1)
                primaryKeyNames = names.ToString(0, names.Length - 1);
            else
                primaryKeyNames = string.Empty;
            return flds;
        }

        #endregion

        #region Instance Code Generation Helpers

        /// <summary>
        /// Gets the class as its data type as a signature. Eg. NameSpace.ClassName parameterName.
        /// </summary>
        /// <returns></returns>
        public StringBuilder GetAsParameterSignature()
        {
            return GetAsFullName().Append(' ').Append(GetAsDefaultInternalVariableName());
        }

        /// <summary>
        /// Gets the class as its data type source code. Eg. NameSpace.ClassName.
        /// </summary>
        /// <returns></returns>
        public string GetAsDefaultInternalVariableName()
        {
            return CLRNamingManager.GetIdentifierAsParameter(base.Name);
        }

        /// <summary>
        /// Gets the class as its data type as a signature. Eg. NameSpace.ClassName parameterName.
        /// </summary>
        /// <param name="instanceName">The instance name of the variable that will be used to perform initialization.</param>
        /// <returns>The source code representation as a StringBuilder.</returns>
        public StringBuilder GetAsDefaultDeclarationAndInitializationStatement(string instanceName)
        {
            StringBuilder retVal = new StringBuilder(100);
            StringBuilder typeIden = GetAsFullName();
            // Builds text such as "NS.Order order = new NS.Order();", using the full name for both
            // the type and the constructor.
            return retVal.Append(typeIden).Append(' ').Append(instanceName).Append(" = new ").Append(typeIden).Append("();");
        }

        /// <summary>
        /// Gets the class as an instance source code type. Eg.
        /// instance = new NameSpace.ClassName(parameterName);
        /// </summary>
        /// <param name="instanceName">Name of the instance.</param>
        /// <returns></returns>
        public StringBuilder GetAsInitializationStatement(string instanceName)
        {
            StringBuilder retVal = new StringBuilder(100);
            return retVal.Append(instanceName).Append(" = new ").Append(GetAsFullName()).Append("();");
        }

        #endregion

        #region Source Code Generation Helpers

        /// <summary>
        /// Gets the name of the interface.
        /// </summary>
        /// <returns>The interface.</returns>
        public virtual string GetInterfaceName()
        {
            return GetInterfaceName(base.Name);
        }

        #endregion

        #region Delegated Source Code Generation Helpers

        /// <summary>
        /// Gets the name of the interface.
        /// </summary>
        /// <param name="className">The name of the class to derive the interface name from.</param>
        /// <returns>The interface name.</returns>
        public static string GetInterfaceName(string className)
        {
            InputValidator.ArgumentNullOrEmptyCheck(className, "className");
            // Prefixes "I", so "Order" becomes "IOrder"; a null or empty name fails validation
            // first.
            return "I" + className;
        }
        #endregion

        /// <summary>
        /// Gets the comment descriptor for this class.
        /// </summary>
        /// <returns></returns>
        public CommentSummaryElement GetDescriptor()
        {
            List<string> extraDetail = new List<string>(1);
            string currentTypeDescription;
            // Each class type picks its own resource format string; Unknown and any unlisted value
            // fall back to the general format, which is given the type itself as well as the name.
            switch (Type)
            {
                case ClassTypes.PrimaryData:
                    currentTypeDescription = string.Format(Comments.AlleNor_Modelling_MetaData_RuntimeClass_ClassType_Primary, "Data Transfer Object", Name);
                    break;
                case ClassTypes.PrimaryModel:
                    currentTypeDescription = string.Format(Comments.AlleNor_Modelling_MetaData_RuntimeClass_ClassType_Primary, "Primary Domain Model", Name);
                    break;
                case ClassTypes.Model:
                    currentTypeDescription = string.Format(Comments.AlleNor_Modelling_MetaData_RuntimeClass_ClassType_Model, Name);
                    break;
                case ClassTypes.DataProvider:
                    currentTypeDescription = Comments.AlleNor_Modelling_MetaData_RuntimeClass_ClassType_DataProvider;
                    break;
                case ClassTypes.Unknown:
                default:
                    currentTypeDescription = string.Format(Comments.AlleNor_Modelling_MetaData_RuntimeClass_ClassType, Type, Name);
                    break;
            }
            extraDetail.Add(currentTypeDescription);

            return new CommentSummaryElement(Description, null, extraDetail);
        }
		#region IInterfaceSource Members
        /// <summary>
        /// Gets the interface.
        /// </summary>
        /// <param name="exclusionList">Array of elements to exclude from the interface generation if needed.</param>
        /// <returns>The interface source code text as a <see cref="StringBuilder" />.</returns>
		public virtual StringBuilder GetInterface(params InterfaceSections[] exclusionList)
		{
			// estimate a size for us.
			StringBuilder sBuilder = new StringBuilder(500);
			// Exclude (override to prevent) classes from defining methods that are part of this model instance.
			foreach (InterfaceSections s in exclusionList)
			{
				switch (s)
				{
					case InterfaceSections.None:
					case InterfaceSections.Events:	// Delegate to sub-classes since it may not be needed by all.
						break;
					
					case InterfaceSections.Methods:
						if (_MethodSignatures != null)
                            foreach (MethodSignature m in _MethodSignatures)
                            {
                                sBuilder.Append(m.GetInterface()).AppendLine();
                                sBuilder.AppendLine();
                            }
						break;

					case InterfaceSections.Properties:
						if (_Properties != null)
							foreach (ClassProperty f in _Properties)
							{
								sBuilder.Append(f.GetInterface()).AppendLine();
								sBuilder.AppendLine();
							}
						break;
				}
			}
			return sBuilder;
		}

        #endregion

        /// <summary>
        /// Gets the name of the where the intended interface will exist.
        /// </summary>
        /// <returns></returns>
        protected internal StringBuilder GetFullNameAsInterfaceName()
        {
            // The interface name is built from the namespace and an "I" prefix, in the same way
            // GetInterfaceName does for the short form. For example, namespace "Shop" and class
            // "Order" give "Shop.IOrder".
            return new StringBuilder(100).Append(Namespace).Append('.').Append('I').Append(base.Name);
        }
        #endregion
	}
}
