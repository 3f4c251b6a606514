/*
 * Generates the source files of a service layer from the entity model and returns them as an
 * ordered list of OutputStatement objects. Execute drives the work: it builds the service mapper
 * text, then, for each primary business service, a service class, an optional interface, its
 * operations, request/response and data-transfer classes, intercept partials and handler files,
 * and finally the discovery service, routes, global application class, messaging classes,
 * configuration file and the mapper file itself. The private helpers build code text by filling
 * template placeholders and appending members to StringBuilder buffers that Execute owns. Fields
 * set early in Execute, such as the paging info names, are read by later helpers, so that order
 * must hold. Subclasses supply attributes, templates, file names and validation through the
 * abstract members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// The Web Service Generator. Used to generate the .NET WCF service, operation context, and the service and data contract classes and files.
    /// </summary>
    public abstract class WSGenerator
        : RuntimeStatements
    {
        #region Const

        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_FIELDNAME = "/-*FieldName*-/";

        /// <summary>
        /// (string)
        /// </summary>
        protected const string NAME_QUERYRESULT_CLASS = "QueryResult";

        /// <summary>
        /// Looked for, together with "&lt;", by IsTupleType to recognise a generic tuple type name
        /// such as "Tuple&lt;int, string&gt;".
        /// </summary>
        private const string NAME_TUPLE = "Tuple";
        /// <summary>
        /// Statement root handed to CreateInstantiationStatement when several business inputs are
        /// packed into a tuple, giving text such as "Tuple.Create(request.A, request.B)".
        /// </summary>
        private const string NAME_CREATETUPLE_SYSTEMMETHOD = "Tuple.Create";

        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_DECLARATION_OUTPARAMETERS = "/-*DeclarationForOutsAndRefs*-/";
        /// <summary>
        /// Replaced by ServiceNamespace in the durable service mapper template written by
        /// WriteDurableServiceMapper.
        /// </summary>
        public const string PLACEHOLDER_SERVICENAMESPACE = "/*-ServiceNamespace-*/";
        /// <summary>
        /// Replaced by ServiceMapperClassName in the same durable service mapper template.
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPERCLASSNAME = "/*-ServiceMapperClassName-*/";
        public const string PLACEHOLDER_SERVICEROUTES = "/*-ServiceRoutes-*/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMETHODDEFINITIONNAME = "/*-ServiceMethodName-*/";

        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEDATA_TYPENAME = "/-*ServiceDataTypeName*-/";

        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_GETBUSINESSOBJECTSCALL = "/-*GetBusinessObjectsCall*-/";

        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_RESPONSE_TYPENAME = "/-*ResponseTypeName*-/";
        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_REQUEST_TYPENAME = "/-*RequestTypeName*-/";
        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_BUSINESSSERVICE_TYPENAME = "/-*BusinessServiceTypeName*-/";
        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_BUSINESSINPUT_TYPENAME = "/-*BusinessInputTypeName*-/";
        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_TYPENAME = "/-*ServiceMapperTypeName*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_BUSINESSOUTPUT_TYPENAME = "/-*BusinessOutputTypeName*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_BUSINESSMETHODCALL = "/-*BusinessMethodCall*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_CREATERESPONSE_TEMPLATEOUTPUT = "/-*CreateResponseTemplateOutput*-/";

        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_COMMENTS_BUSINESS = "/-*Comments_GetBusiness*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_COMMENTS_MESSAGING = "/-*Comments_GetMessaging*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_FIELDMAPPINGLIST = "/-*FieldMappingList*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_BUSINESS_FULLCLASSNAME = "/-*BussinessOutputFullClassName*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_MESSAGING_CLASSNAME = "/-*MessagingClass*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_INPUTINSTANCENAME = "/-*InputInstance*-/";

        /// <summary>
        /// (String)
        /// </summary>
        public const string PLACEHOLDER_CLASSNAME_PAGINGINFO = "/-*PagingInfoClassName*-/";
        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_FULLNAME_PAGINGINFO = "/-*PagingInfoFullName*-/";

        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_SERVICEINTERFACE_FULLCLASSNAME = "/-*FullServiceInterfaceClassName*-/";
        /// <summary>
        /// (string)
        /// </summary>
        public const string PLACEHOLDER_SERVICEINTERFACE_CLASSFILENAME = "/-*ServiceInterfaceClassFileName*-/";

        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_METHOD_DESCRIPTION = "/*-Desc-*/";

        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_KNOWNTYPES = "/-*CreateKnownTypes*-/";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_KNOWNTYPES_METHODNAME = "/-*KnownTypeMethodName*-/";

        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETBUSINESS = "Convert";
        
        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETMESSAGING = "Convert";

        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_DEFAULT_SERVICE_INTERFACE_CLASS = "ServiceInterface";
        
        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_DEFAULT_SERVICEINTERFACE_BUSIESSSERVICE_FIELDNAME = "businessService";
        
        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_DEFAULT_SERVICEMAPPER_CLASSNAME = "ServiceMapper";

        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_DEFAULT_BUSINESS_INSTANCE_NAME = "businessValue";

        // Begin Proposed settings
        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_CONTAINER_REQUESTCLASSES = "Request";
        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_CONTAINER_RESPONSECLASSES = "Response";
        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_CONTAINER_DATATRANSFERCLASSES = "DataTransfer";

        /// <summary>
        /// (string).
        /// </summary>
        private const string NAME_REQUESTPARAMETER = "Request";
        /// <summary>
        /// (string).
        /// </summary>
        private const string NAME_RESPONSEPARAMETER = "Response";

        /// <summary>
        /// (string).
        /// </summary>
        private const string NAME_SERVICE_RESPONSE_FOR_API = "serviceResponse";
        /// <summary>
        /// (string).
        /// </summary>
        public const string NAME_SERVICE_TMP_RESPONSE = "responseInstance";
        /// <summary>
        /// (string).
        /// </summary>
        private const string NAME_BUSINESSOUTPUT_API = "businessResult";

        /// <summary>
        /// (string).
        /// </summary>
        public const string PATH_REQUEST_CLASSES = "Request";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PATH_RESPONSE_CLASSES = "Response";
        /// <summary>
        /// (string).
        /// </summary>
        public const string PATH_DATATRANSFERCLASSES_CLASSES = "DataTransfer";

        // End Proposed settings
        #endregion


        // Stores classes that have been specified by a model, but then were changed by the generator for some good reason
        private Dictionary<string, MetaType> _AdditionalInheritanceOnlyTypes;

        /// <summary>
        /// Set in the constructor to "Generated" when UseClassLibrary is on and to "_Generated"
        /// otherwise. It is the root folder passed to GetCodeFolder for service classes,
        /// interfaces, messaging classes, query result type files and the mapper file.
        /// </summary>
        private string _GeneratedClassesContainerName; // The folder that that contains the .cs files for auto-generated classes (such as request, response, or service interface classes)
        /// <summary>
        /// Built in the constructor as the generated-classes folder, a backslash and the intercepts
        /// container name; GetInterceptPartialClass writes each service class's intercept partial
        /// there.
        /// </summary>
        private string _GeneratedInterceptsContainerName; // The folder that the "OperationIntercepts.cs" file is to be written to
        /// <summary>
        /// Copied from config.ServiceInterfaceNamespace, which the constructor rejects when null or
        /// empty. Each group's service namespace is this value plus "." and the group name, and it
        /// is the fallback when no group namespace resolves.
        /// </summary>
        private string _ServiceNameSpace; // The namespace that contains all service contracts
        /// <summary>
        /// Copied from config.ServiceMapperClassName, which must be non-empty. It names the mapper
        /// class and its file and prefixes every generated conversion call, e.g.
        /// "ServiceMapper.Convert(order)".
        /// </summary>
        private string _ServiceMapperClassName; // The mapper class that will convert biz to service. Same class is used to create the business DataStatements. Default is ServiceMapper.
        /// <summary>
        /// Set from the constructor's namespaceAttribute argument and exposed through
        /// ServiceNamespaceAttribute; nothing in this class reads it.
        /// </summary>
        private string _ServiceNamespaceAttribute;
        /// <summary>
        /// Used by GetServiceClassAttributes for $Description$ whenever the caller passes an empty
        /// description, which Execute does for every service class.
        /// </summary>
        private string _ServiceDescription; // The service description
        /// <summary>
        /// Used by GetServiceClassAttributes for $ServiceName$ only when the caller passes an empty
        /// service name.
        /// </summary>
        private string _ServiceName; // The name of the main service interface
        /// <summary>
        /// Appended to each group name to form a service class name; for group "Sales" and value
        /// "Service" the class is "SalesService".
        /// </summary>
        private string _ServiceInterfaceName; // The name of the service interface bases classes (this is defaulted)
        /// <summary>
        /// Passed to every BaseClassCreator. CreateMessagingClasses also compares it with each
        /// class type to decide whether the class keeps its own namespace.
        /// </summary>
        private ClassTypes _ServicePublicationType; // Specifies at what level the service will be generated
        /// <summary>
        /// Starts empty in the constructor; Execute adds exactly one ServiceInfo per generated
        /// service class, carrying its full name, contract name, address and binding behaviors.
        /// </summary>
        private List<ServiceInfo> _ServicesInfo; // Used to return service information from the code generation to the calling environment

        /// <summary>
        /// Copied from config.ServiceBindingBehaviors, which must not be null, and handed unchanged
        /// to every ServiceInfo.
        /// </summary>
        private IList<string> _bindingBehaviors;

        /// <summary>
        /// Created only when UseStructuredIntercepts is on and null otherwise.
        /// CreateServiceInterfaceOperation treats null as "no intercepts", and the value is shared
        /// with every class creator.
        /// </summary>
        private StructuredInterceptBuilder _StructuredInterceptBuilder;

        /// <summary>
        /// Reassigned for each service class in Execute: the request handler file name, or an empty
        /// string when the subclass returns none. After Execute it holds the value of the last
        /// service class handled.
        /// </summary>
        private string _DefaultOutputName;

        /// <summary>
        /// Taken from the active generation manager in the constructor; this class only stores it.
        /// </summary>
        private DynamicConstantsProvider _DynamicConstants;

        #region Declaration Segments
        /// <summary>
        /// When this array is non-null, GetServiceClassAttributes builds the service class
        /// attributes from its strings instead of asking InternalGetServiceClassAttributes.
        /// </summary>
        private string[] _ClassAttributeServiceInterfaceClass; // Stores the Class attribute declaration for the Service Interface Class
        private string[] _ClassAttributeMessagingClass; // Stores the Class attribute declaration for the Messaging Classes
        private string[] _ClassAttributePagingInfoClass; // Stores the Class attribute declaration for the Paging Info Class
        /// <summary>
        /// Filled from a keyed lookup in the constructor. The protected setters of these arrays let
        /// a subclass replace any of them before Execute runs.
        /// </summary>
        private string[] _ClassAttributeServiceMapperClass; // Stores the Class attribute declaration for the Service Mapper Class

        private string[] _MethodAttributeServiceInterfaceClass; // Stores the Method attribute declaration for the Service Interface Class methods published as SOAP operations
        private string[] _MethodAttributeServiceMapperClass; // Stores the Method attribute declaration for the Service Mapper Class

        private string[] _MemberAttributeMessagingClass; // Stores the Member attribute declaration for the Messaging Class
        private string[] _MemberAttributePagingInfoClass; // Stores the Member attribute declaration for the Paging Info Class

        #endregion

        /// <summary>
        /// Built in the constructor from the model's entities and the service namespace. It maps
        /// group names to groups for output folders and maps class names to namespaces for
        /// messaging classes.
        /// </summary>
        private EntityGroups _EntityGroups;

        /// <summary>
        /// Set in Execute from the business paging info class.
        /// GetPagingInfoInstanceNameFromBusinessInput compares parameter type names against it, so
        /// it must be set before any operation is generated.
        /// </summary>
        private string _PagingInfoClassName;

        /// <summary>
        /// Set in Execute together with the class name. Both the paging info conversion methods and
        /// WriteDurableServiceMapper substitute it, which is why the mapper template is written
        /// only after the assignment.
        /// </summary>
        private string _BusinessPagingInfoFullName;

        /// <summary>
        /// Assigned from CreateDiscoveryService near the end of the service loop in Execute; null
        /// means no discovery service file or route entry is produced.
        /// </summary>
        private GenericElement _DiscoveryService;

        /// <summary>
        /// Stores the service discovery class.
        /// </summary>
        public GenericElement DiscoveryService
        {
            get { return _DiscoveryService; }
            set { _DiscoveryService = value; }
        }     
      
        #region Protected properties

        /// <summary>
        /// Gets the paging info class name.
        /// </summary>
        protected string PagingInfoClassName
        {
            get { return _PagingInfoClassName; }
        }
       
        /// <summary>
        /// Shows classes that are added to the project for inheritance purposes, but do not exist in the biz.
        /// </summary>
        protected Dictionary<string, MetaType> AdditionalInheritanceOnlyTypes
        {
            get { return _AdditionalInheritanceOnlyTypes; }
        }

        /// <summary>
        /// Gets the name of the container that holds the generated classes.
        /// </summary>
        public string GeneratedClassesContainerName
        {
            get { return _GeneratedClassesContainerName; }
        }

        #endregion

        #region Abstract members

        /// <summary>
        /// Gets or sets whether the service interface methods are included directly on the service class.
        /// </summary>
        protected abstract bool PublishOnServiceClass
        {
            get;
            set;
        }

        /// <summary>
        /// Excludes fields of a business class that must not be published.
        /// </summary>
        protected abstract void ExcludeSpecificFieldsFromPublication(RuntimeClass bizClass);

        /// <summary>
        /// Writes the discovery service to the statements.
        /// </summary>
        protected abstract void WriteDiscoveryService(List<OutputStatement> statements);

        /// <summary>
        /// Creates the discovery service.
        /// </summary>
        protected abstract GenericElement CreateDiscoveryService(out string discoveryServiceFullName);

        /// <summary>
        /// Adds the compulsory definition text to a messaging class.
        /// </summary>
        protected abstract void AddCompulsoryMessagingClassDefinitionText(RuntimeClass bizClass);

        /// <summary>
        /// Gets the namespaces that are removed from the service mapper class.
        /// </summary>
        protected abstract string[] GetNamespacesToRemove();

        /// <summary>
        /// Remaps the return type of a published method.
        /// </summary>
        protected abstract void RemapReturnType(MethodSignature mSign);

        /// <summary>
        /// Remaps the parameters of a method to a complex type.
        /// </summary>
        protected abstract void RemapParametersToComplexType(RuntimeClass serviceMapper, MethodSignature caller);

        /// <summary>
        /// Creates the concluding and error handling statements of an operation.
        /// </summary>
        protected abstract ErrorHandlerInfo ConclusionAndErrorhandlingStatementsForRPC(MethodSignature caller, string returnInstanceName, ref List<string> postStatement);

        /// <summary>
        /// Gets the member attributes of the paging info class.
        /// </summary>
        protected abstract List<CodeAttribute> GetPagingInfoClassMemberAttributes();

        /// <summary>
        /// Gets the class attributes of the paging info class.
        /// </summary>
        protected abstract List<CodeAttribute> GetPagingInfoClassClassAttributes();

        /// <summary>
        /// Gets the class attributes of the service mapper class.
        /// </summary>
        protected abstract List<CodeAttribute> GetServiceMapperClassClassAttributes();

        /// <summary>
        /// Gets the method attributes of the service mapper class.
        /// </summary>
        protected abstract List<CodeAttribute> GetServiceMapperClassMethodAttributes();

        /// <summary>
        /// Gets the base classes and interfaces of a service class.
        /// </summary>
        protected internal abstract IList<string> ServiceInterfaceBaseClasses(IList<string> requiredInterfaces, string requiredBaseClass);

        /// <summary>
        /// Gets the text of the configuration file.
        /// </summary>
        protected abstract string GetConfigFileText();

        /// <summary>
        /// Gets the name of the configuration file.
        /// </summary>
        protected abstract string GetConfigFileName();

        /// <summary>
        /// Gets the member attributes of a messaging class.
        /// </summary>
        protected abstract List<ClassMemberCodeAttributes> GetMessagingClassMemberCodeAttributes(bool isMessageClass);

        /// <summary>
        /// Gets the class attributes of a messaging class.
        /// </summary>
        protected abstract List<CodeAttribute> GetMessagingClassCodeAttributes(RuntimeClass messagingClass, bool isMessageClass);

        /// <summary>
        /// Gets the additional namespaces of the generated classes.
        /// </summary>
        protected abstract string[] GetAdditionalNamespaces();

        /// <summary>
        /// Gets the text of the request handler file.
        /// </summary>
        protected abstract StringBuilder GetRequestHandlerFile(string classFileName, string fullClassName);

        /// <summary>
        /// Gets the attributes of a web operation.
        /// </summary>
        protected abstract string[] GetWebOperationAttribute(MethodSignature ms, string operationName, string serviceNamespace);

        /// <summary>
        /// Gets the default attributes of a service class.
        /// </summary>
        protected abstract List<CodeAttribute> InternalGetServiceClassAttributes(string serviceName, string serviceNamespace, string serviceDescription);

        /// <summary>
        /// Gets the inheritance of a messaging class.
        /// </summary>
        protected abstract IList<string> GetMessagingClassInheritance(RuntimeClass bizClass);

        /// <summary>
        /// Adds additional fields to the fields of a messaging class.
        /// </summary>
        protected abstract List<ClassField> IncludeAdditionalFields(List<ClassField> fields);

        /// <summary>
        /// Checks whether a method can be published as a web method.
        /// </summary>
        protected abstract bool IsValidWebMethod(MethodSignature candidateWebMethod);

        /// <summary>
        /// Gets the name of the request handler file.
        /// </summary>
        protected abstract StringBuilder GetRequestHandlerFileName(string currentServiceClassName);

        /// <summary>
        /// Writes the global application class.
        /// </summary>
        protected abstract void WriteGlobalAsax(List<OutputStatement> statements);

        /// <summary>
        /// Writes the service route manager.
        /// </summary>
        protected abstract void WriteServiceRouteManager(List<OutputStatement> statements, List<string> routes);

        #endregion

        #region Declaration Properties

        #region Class Attributes
        /// <summary>
        /// Gets or sets the attribute of SI class.
        /// </summary>
        protected string[] ClassAttributeServiceInterfaceClass
        {
            get { return _ClassAttributeServiceInterfaceClass; }
            set { _ClassAttributeServiceInterfaceClass = value; }
        }

        /// <summary>
        /// Gets or sets the attribute of the BR interface.
        /// </summary>
        protected string[] ClassAttributeMessagingClass
        {
            get { return _ClassAttributeMessagingClass; }
            set { _ClassAttributeMessagingClass = value; }
        }

        /// <summary>
        /// Gets or sets the attribute of the BR interface.
        /// </summary>
        protected string[] ClassAttributePagingInfoClass
        {
            get { return _ClassAttributePagingInfoClass; }
            set { _ClassAttributePagingInfoClass = value; }
        }

        /// <summary>
        /// Gets or sets the attribute of the SO mapper class.
        /// </summary>
        protected string[] ClassAttributeServiceMapperClass
        {
            get { return _ClassAttributeServiceMapperClass; }
            set { _ClassAttributeServiceMapperClass = value; }
        }
        #endregion

        #region Method Attributes

        /// <summary>
        /// Gets or sets the attribute of SI class.
        /// </summary>
        protected string[] MethodAttributeServiceInterfaceClass
        {
            get { return _MethodAttributeServiceInterfaceClass; }
            set { _MethodAttributeServiceInterfaceClass = value; }
        }

        /// <summary>
        /// Gets or sets the attribute of the SO mapper class.
        /// </summary>
        protected string[] MethodAttributeServiceMapperClass
        {
            get { return _MethodAttributeServiceMapperClass; }
            set { _MethodAttributeServiceMapperClass = value; }
        }
        #endregion

        #region Member Attributes
        /// <summary>
        /// Gets or sets the attribute of the BR interface.
        /// </summary>
        protected string[] MemberAttributeMessagingClass
        {
            get { return _MemberAttributeMessagingClass; }
            set { _MemberAttributeMessagingClass = value; }
        }

        /// <summary>
        /// Gets or sets the attribute of the BR interface.
        /// </summary>
        protected string[] MemberAttributePagingInfoClass
        {
            get { return _MemberAttributePagingInfoClass; }
            set { _MemberAttributePagingInfoClass = value; }
        }
        #endregion

        #endregion

        #region Public properties
        /// <summary>
        /// Overrides the base output name property
        /// </summary>
        public override string DefaultOutputName
        {
            get { return _DefaultOutputName; }
        }

        /// <summary>
        /// Reports this generator as producing the service layer, whatever the subclass.
        /// </summary>
        public override ApplicationLayers ApplicationLayer
        {
            get { return ApplicationLayers.Service; }
        }

        public string ServiceNamespaceAttribute
        {
            get { return _ServiceNamespaceAttribute; }
            set { _ServiceNamespaceAttribute = value; }
        }

        public List<ServiceInfo> ServicesInfo
        {
            get { return _ServicesInfo; }
            set { _ServicesInfo = value; }
        }

        /// <summary>
        /// Gets or sets the Service Namespace.
        /// </summary>
        public string ServiceNamespace
        {
            get { return _ServiceNameSpace; }
            set { _ServiceNameSpace = value; }
        }

        /// <summary>
        /// Gets or sets the service mapper class name.
        /// </summary>
        public string ServiceMapperClassName
        {
            get { return _ServiceMapperClassName; }
            set { _ServiceMapperClassName = value; }
        }

        /// <summary>
        /// Gets or sets the general service description
        /// </summary>
        public string ServiceDescription
        {
            get { return _ServiceDescription; }
            set { _ServiceDescription = value; }
        }

        /// <summary>
        /// Gets or sets the service root name (such as 'SalesOrders)
        /// </summary>
        public string ServiceName
        {
            get { return _ServiceName; }
            set { _ServiceName = value; }
        }

        public string ServiceInterfaceName
        {
            get { return _ServiceInterfaceName; }
            set { _ServiceInterfaceName = value; }
        }

        protected internal ClassTypes ServicePublicationType
        {
            get { return _ServicePublicationType; }
            set { _ServicePublicationType = value; }
        }
        #endregion

        #region Format Strings

        /// <summary>
        /// Format for copying a non-primitive request member into a business input: {0} is the
        /// request parameter name and {1} the member property, giving e.g.
        /// "Convert(request.Order)".
        /// </summary>
        private string _ConvertRequestComponentFormat = "Convert({0}.{1})";
        /// <summary>
        /// Format for primitive members, which are copied without conversion, e.g. "request.Id".
        /// </summary>
        private string _ConvertRequestComponentFormatPrimitive = "{0}.{1}";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the WSGenerator class.
        /// </summary>
        /// <param name="xmldata">The xmldata.</param>
        /// <param name="eModel">The Code model. All the service and  serialization methods, interfaces and classes will be generated out of this model.</param>
        /// <param name="config">The config.</param>
        /// <param name="serviceName">Function applies for Display name of the SO.</param>
        /// <param name="namespaceAttribute">Attribute applies for namespace.</param>
        /// <param name="publishOnServiceClass">When true, the service interface methods are included directly on the service class--this is the typical design. When publishing the service via a ServiceHost class, this value will typically be false. Affects the generated BL code.</param>
        /// <param name="servicePublicationType">Specifies at what level the service will be generated.</param>
        public WSGenerator(string xmldata, EntityModel eModel, Configuration config, string serviceName, string namespaceAttribute, bool publishOnServiceClass, ClassTypes servicePublicationType)
            : base(xmldata, eModel, config)
        {
            // All three checks run before any field is assigned, so a missing service namespace,
            // mapper class name or binding list stops construction before any state is built.
            InputValidator.ArgumentNullOrEmptyCheck(config.ServiceInterfaceNamespace, "serviceNamespace");
            InputValidator.ArgumentNullOrEmptyCheck(config.ServiceMapperClassName, "serviceMapperClassName");
            InputValidator.ArgumentNullCheck(config.ServiceBindingBehaviors, "bindings");

            _ServiceNameSpace = config.ServiceInterfaceNamespace;
            _ServiceMapperClassName = config.ServiceMapperClassName;
            _ServiceName = serviceName;
            _ServiceDescription = config.WebServiceDescription;
            _ServiceInterfaceName = config.ServiceInterfaceClassName;
            _ServicesInfo = new List<ServiceInfo>();
            // Assigned through the abstract property, so the derived setter runs here, before the
            // body of the derived constructor has executed.
            PublishOnServiceClass = publishOnServiceClass;
            _ServicePublicationType = servicePublicationType;
            _ServiceNamespaceAttribute = namespaceAttribute;
            _bindingBehaviors = config.ServiceBindingBehaviors;

            // The builder exists only in structured-intercept mode. Every later consumer receives
            // this possibly null value.
            if (UseStructuredIntercepts)
            {
                _StructuredInterceptBuilder = StructuredInterceptsManager.GetStructuredInterceptBuilder();
            }

            // Initialize all attributes to Default values stored in the ClassLibraryEmbeddedResources class
            _DynamicConstants = GenerationManager.ActiveManager.DynamicConstants;
            TemplateProcessor.InitializeContext("WCFTemplatesInfo_Ctx", this.ActivityMessages); // for WCT model
            #region Attribute Initialization
            // Each lookup fills one attribute array through its out argument. An array left null
            // makes the related step use its fallback; for the service class that is
            // InternalGetServiceClassAttributes.
            GetAttribute("CA_0_GEN_32", out _ClassAttributeServiceInterfaceClass);
            GetAttribute("CA_1_GEN_32", out _ClassAttributeServiceMapperClass);
            GetAttribute("CA_2_GEN_32", out _ClassAttributeMessagingClass);
            GetAttribute("CA_3_GEN_32", out _ClassAttributePagingInfoClass);

            GetAttribute("CM_0_GEN_32", out _MethodAttributeServiceInterfaceClass);
            GetAttribute("MA_2_GEN_32", out _MethodAttributeServiceMapperClass);

            GetAttribute("PA_3_GEN_32", out _MemberAttributeMessagingClass);
            GetAttribute("PA_4_GEN_32", out _MemberAttributePagingInfoClass);
            #endregion


            // Asks EntityGroups for its default grouping when the model does not create logical
            // groups.
            bool useDefault = !EntityModel.CreateLogicalGroups;
            _EntityGroups = new EntityGroups(EntityModel.Entities, _ServiceNameSpace, useDefault);


            // The folder name depends on whether the output is a class library. The intercepts
            // folder below is built from it, so this assignment must come first.
            if (UseClassLibrary)
            {
                _GeneratedClassesContainerName = "Generated";
            }
            else
            {
                _GeneratedClassesContainerName = "_Generated";
            }

            // Produces a relative path such as "Generated\" followed by the intercepts container
            // name.
            _GeneratedInterceptsContainerName = string.Format("{0}\\{1}", _GeneratedClassesContainerName, TEXT_CONTAINERNAME_INTERCEPTS);

            // Starts empty; entries added by other code are drained by
            // WriteClassesForAdditionalInheritanceBasedTypes after they are written.
            _AdditionalInheritanceOnlyTypes = new Dictionary<string, MetaType>();
            
        }
        #endregion Constructor

        #region Template Processing Methods

        /// <summary>
        /// Gets the attributes for a service class. Checks the handler to see if the user has overriden the defaults with specific settings. If the attribues have not been set, they are set here.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="serviceNamespace"></param>
        /// <param name="serviceDescription"></param>
        /// <returns></returns>
        protected List<CodeAttribute> GetServiceClassAttributes(string serviceName, string serviceNamespace, string serviceDescription)
        {
            // Configured attribute strings take priority over the subclass defaults.
            List<CodeAttribute> serviceClassAttributeList;

            if (ClassAttributeServiceInterfaceClass != null)
            {
                // The capacity is only a hint; the list grows to one entry per configured string.
                serviceClassAttributeList = new List<CodeAttribute>(2);
                CodeAttribute sc;
                // Every configured string becomes one CodeAttribute carrying the three $...$
                // substitutions, each falling back to this generator's own value when the argument
                // is null or empty.
                foreach (string serviceDefn in ClassAttributeServiceInterfaceClass)
                {
                    sc = new CodeAttribute(serviceDefn);
                    sc.AssignedMetaDataList.Add("$ServiceNamespace$", string.IsNullOrEmpty(serviceNamespace) ? ServiceNamespace : serviceNamespace);
                    sc.AssignedMetaDataList.Add("$ServiceName$", string.IsNullOrEmpty(serviceName) ? ServiceName : serviceName);
                    sc.AssignedMetaDataList.Add("$Description$", string.IsNullOrEmpty(serviceDescription) ? ServiceDescription : serviceDescription);
                    serviceClassAttributeList.Add(sc);
                }                
            }
            else
            {
                // With no configured strings, the subclass supplies the attributes and receives
                // the raw, possibly empty, arguments.
                serviceClassAttributeList = InternalGetServiceClassAttributes(serviceName, serviceNamespace, serviceDescription);
            }

            return serviceClassAttributeList;
        }        

       
        #endregion

        /// <summary>
        /// The Execute method is called from the WSGeneratorHandler to generates the service interfaces and all ancillary artifacts
        /// </summary>
        public override List<OutputStatement> Execute()
        {
            #region

            //
            // The Generation engine for the service interface, data contracts, and classes
            //

            List<OutputStatement> statements = new List<OutputStatement>(EntityModel.Entities.Count + 2);

            // These namespaces are removed from the using lists of service classes and messaging
            // classes. The mapper uses GetNamespacesToRemove instead.
            string[] namespacesToRemove = BaseClassCreator.DataNamespaces;
            string[] additionalNamespaces = GetAdditionalNamespaces();

            // Create the service mapper and all the operation transformers
            RuntimeClass serviceMapperPrimaryClass = null;

            // CreateClassesSkeletonForMessagingInterfaces the service class         
            BaseClassCreator bhc = new BaseClassCreator(this._ServiceNameSpace,
                                                        this._ServiceMapperClassName,
                                                        "public", null, true, ServicePublicationType,
                                                        StructureTypes.PartialClass, null,
                                                        this, this._ServiceMapperClassName);
            // The mapper creator shares this generator's event and intercept settings so its
            // output matches the service classes.
            bhc.FireOnOperationExecutedEvent = FireOnOperationExecutedEvent;
            bhc.AddOperationExecutedEventDefinition = AddOperationExecutedEventDefinition;
            bhc.UseStructuredIntercepts = this.UseStructuredIntercepts;
            bhc.InterceptBuilder = this._StructuredInterceptBuilder;
            bhc.ClassAttributes = GetServiceMapperClassClassAttributes();

            // GetClass fills serviceMapperPrimaryClass through the ref argument and returns the
            // skeleton text. Every conversion method, GetBusinessObject helper and known-types
            // method is appended into this buffer later, so it must exist first.
            StringBuilder serviceMapperText = bhc.GetClass(ref serviceMapperPrimaryClass, new string[] { "using AlleNor.WS;" }, GetNamespacesToRemove(), false, false);

            // This context relates types in the service namespace to the mapper's namespace. It is
            // later used to shorten data transfer class names inside GetBusinessObjects helpers
            // written into the mapper.
            CodeExpressionContext serviceMapperExpContext = new CodeExpressionContext(_ServiceNameSpace, serviceMapperPrimaryClass.Namespace);
            serviceMapperPrimaryClass.Description = "Converts from messaging types to business types and from business types to messaging types";

            string commentMethod_bpg_Service = Comments.Comments_ServiceMapper_GetMessaging_Method;
            string commentMethod_bpg_Business = Comments.Comments_ServiceMapper_GetBusiness_Method;
            // Generation cannot continue without the paging info class; a null result stops it
            // with the given message.
            RuntimeClass pagingInfo = EntityModel.GetBusinessPagingInfo();
            InputValidator.InvalidOperationIfNullCheck(pagingInfo, "The BusinessPagingInfo class was not found. The Id may be incorrect.");
            // Both names must be set before any operation or mapper template is generated, because
            // later helpers read these fields.
            _PagingInfoClassName = pagingInfo.Name;
            _BusinessPagingInfoFullName = pagingInfo.GetFullName();

            // The first members added to the mapper are the paging info conversions, with each
            // comment format filled with the paging info class name.
            BaseClassCreator.AppendClassMember
            (
                GetPagingInfoTransformationMethods
                (
                _BusinessPagingInfoFullName,
                _PagingInfoClassName,
                string.Format(commentMethod_bpg_Service, _PagingInfoClassName),
                string.Format(commentMethod_bpg_Business, _PagingInfoClassName)), serviceMapperText);

            // Every primary model class across all entities contributes one pair of conversion
            // methods to the mapper. Other class types are skipped.
            foreach (Entity entity in EntityModel.Entities)
            {
                foreach (RuntimeClass bc in entity.Classes)
                {
                    if (bc.Type == ClassTypes.PrimaryModel)
                    {
                        string FullBizClassName = bc.GetFullName();
                        string name = bc.Name;
                        // The parameter-style form of the class name serves as the input instance
                        // name inside the generated mapping code.
                        string inputInstance = CLRNamingManager.GetIdentifierAsParameter(name);
                        // Builds one assignment per non-collection field, reading from "val" and
                        // writing to the input instance, with each line indented by 15 spaces.
                        string fieldMappingList = BaseClassCreator.MapFields(bc.GetAllNonCollectionFields(EntityModel), "val", inputInstance, "               ").ToString();


                        string commentMethod_Serv = string.Format(commentMethod_bpg_Service, name);
                        string commentMethod_Biz = string.Format(commentMethod_bpg_Business, name);
                        //Get
                        BaseClassCreator.AppendClassMember
                        (
                            GetTransformationMethods
                            (
                            FullBizClassName,
                            bc.GetExtendedName(),
                            inputInstance, fieldMappingList,
                            commentMethod_Serv,
                            commentMethod_Biz
                            ),
                            serviceMapperText);
                    }
                }
            }

            //
            // Add the class summary 'Comments' header
            //
            BaseClassCreator.AddClassComment(serviceMapperPrimaryClass, serviceMapperText);

            // Create each service class (named SalesOrders)
            StringBuilder serviceMapperClassFileName = new StringBuilder(_ServiceMapperClassName).Append(Config.GeneratedClassPostFix).Append(".cs");

            // This scratch builder is reused for several names. Its Length is reset to 0 after
            // each use so text does not carry over between groups.
            StringBuilder serviceClassFileName = new StringBuilder(50);

            // Get the metadata for the interface
            List<RuntimeClass> serviceInterfaceClasses = EntityModel.BusinessServices;
            
            // declaration of the name manager
            MemberSignatureManager strucDeclNameManager;

            //
            // Create all necessary details for exposing full or partial serivce contracts 
            //
            {
				// One manager is shared by all service classes, so request and response class
				// names stay unique across the whole run and not only within one service.
				strucDeclNameManager = new MemberSignatureManager();

			    // Each entry has the form "\"Root/Group/Rest;Full.Class.Name\"", quotes included.
			    // The discovery service adds an entry with an empty path, and the whole list goes
			    // to WriteServiceRouteManager.
			    List<string> contractURLS = new List<string>();
			
	            {
	                foreach (RuntimeClass serviceInterface in serviceInterfaceClasses)
	                {
	                    // Only primary business services get a service class; other entries of
	                    // BusinessServices are skipped.
	                    if (serviceInterface.Type == ClassTypes.PrimaryBusinessService)
	                    {


	                        /*
	                         * Foreact operation group (Purchase, SalesOrders, ToDos, ...)
	                         */


	                        // retrieve the group that we are formng the service for
	                        RuntimeClass bizService = serviceInterface;
	                        string groupName = bizService.GroupName;

	                        // Example: group "Sales" with ServiceInterfaceName "Service" gives
	                        // "SalesService", which is used as the class name, the file name root
	                        // and the route key.
	                        string serviceClassName = serviceClassFileName.Append(groupName).Append(
	                                                                          _ServiceInterfaceName)
	                                                      .ToString();
	                        serviceClassFileName.Length = 0;


	                        // An empty group name keeps the root namespace. Group "Sales" under
	                        // root "Acme.Services" gives "Acme.Services.Sales".
	                        string currentSericeFullNamespace;
	                        // this is where r sevice class will eventually live in the (physical) file structure
	                        if (string.IsNullOrEmpty(groupName))
	                        {
	                            currentSericeFullNamespace = _ServiceNameSpace;
	                        }
	                        else
	                        {
	                            currentSericeFullNamespace = serviceClassFileName.AppendFormat("{0}.{1}",
	                                                                                           _ServiceNameSpace, groupName).ToString();
	                        }
	                        serviceClassFileName.Length = 0;

	                        // The group decides the output folder of every file produced for this
	                        // service class.
	                        EntityGroup g = _EntityGroups.GetGroup(groupName);

	                        // An empty core field list, so the service class is created without
	                        // fields of its own.
	                        List<ClassField> serviceGroupCoreFields = new List<ClassField>(1);


	                        #region Service Class Generation - Retieve core pieces

	                        // This do/while(false) block runs exactly once. It only groups the
	                        // steps for one service class.
	                        do
	                        {
	                            // retrieve the group that we are formng the service for
	                            IList<string> interfaces = null;

	                            // When operations are not published on the class itself, the class
	                            // is declared to implement an interface whose name is derived from
	                            // the class name. The subclass has the final say on the base list
	                            // through ServiceInterfaceBaseClasses.
	                            if (!PublishOnServiceClass)
	                            {
	                                interfaces = new string[] { RuntimeClass.GetInterfaceName(serviceClassName) };
	                            }
	                            // SERVICE CALL

	                            BaseClassCreator serviceClassCreator = new BaseClassCreator(currentSericeFullNamespace,
	                                                                                        serviceClassName,
	                                                                       "private", serviceGroupCoreFields,
	                                                                       false, ServicePublicationType,
	                                                                       StructureTypes.PartialClass,
	                                                                       ServiceInterfaceBaseClasses(interfaces, null),
	                                                                       null, PublishOnServiceClass, this,
	                                                                       serviceClassName);

	                            serviceClassCreator.FireOnOperationExecutedEvent = FireOnOperationExecutedEvent;
	                            serviceClassCreator.AddOperationExecutedEventDefinition =
	                                AddOperationExecutedEventDefinition;

	                            serviceClassCreator.UseStructuredIntercepts = this.UseStructuredIntercepts;
	                            serviceClassCreator.InterceptBuilder = this._StructuredInterceptBuilder;

	                            // The description is passed as null, so the configured
	                            // ServiceDescription applies.
	                            List<CodeAttribute> serviceClassAttributeList = GetServiceClassAttributes(serviceClassName, currentSericeFullNamespace,
	                                                                                                      null);

	                            serviceClassCreator.ClassAttributes = serviceClassAttributeList;
	                            serviceClassCreator.WriteDefaultConstructor = false;

	                            RuntimeClass serviceClass = null;
	                            // serviceClass is filled through the ref argument, and skeleton is
	                            // the buffer into which each operation method is appended below.
	                            StringBuilder skeleton = serviceClassCreator.GetClass(ref serviceClass, additionalNamespaces:additionalNamespaces, namespacesToRemove:namespacesToRemove, writePrivateMethodRegion: false, writePublicMethodRegion: false);
	                            // The attributes are also kept on the metadata class so later
	                            // steps that read serviceClass see them, such as interface
	                            // generation when PublishOnServiceClass is false.
	                            serviceClass.ClassAttributes = serviceClassAttributeList;
	                            // For namespace "Acme.Services.Sales" this adds
	                            // "\"Acme/Services/Sales/Rest;Acme.Services.Sales.SalesService\"".
	                            contractURLS.Add(string.Format("\"{0}/{1};{2}\"", currentSericeFullNamespace.Replace('.', '/'), "Rest", serviceClass.GetFullName()));

	                            #endregion


	                            #region Method Renaming According to the Messaging Pattern in use particularly for Rest.
                                // Only methods accepted by IsValidWebMethod are collected.
                                // Rejected ones produce a warning and are left out of this
                                // service.
                                List<MethodSignature> validParameters = new List<MethodSignature>(bizService.MethodSignatures.Count);
	                            // A fresh manager per service class, so operation names are unique
	                            // only within this class.
	                            MemberSignatureManager ServiceMethodSigMan = new MemberSignatureManager();
	                            foreach (MethodSignature ms in bizService.MethodSignatures)
	                            {
                                    if (IsValidWebMethod(ms))
		                            {
		                                List<string> holder = new List<string>(1);
		                                holder.Add(ms.Name);

		                                // The unique name is written into the business method
		                                // signature's Value. Both operation builders later read
		                                // Value as the published operation name, so this pass must
		                                // complete first.
		                                ms.Value = ServiceMethodSigMan.GetUniqueSignature(holder, ms.Name).ToString();
		                                validParameters.Add(ms);
		                            }
		                            else
		                            {
		                                this.ActivityMessages.AddMessage(ActivityMessageTypes.Warning, "method can't be published", 0, "It is not considered a vaild web method", ms.ToString());
		                            }
	                            }
	                        
	                            foreach (MethodSignature ms in validParameters)
	                            {
	                                // The messaging pattern wraps each operation in generated
	                                // request and response classes. Every other pattern produces
	                                // an RPC-style method that takes the converted business
	                                // parameters directly.
	                                switch (Config.ServiceInterfacePattern)
	                                {
	                                    case ServiceInterfacePatterns.Messaging:
	                                        {
	                                                MethodSignature businessMethodCall;
	                                                MethodSignature getBusinessObjectsMSign;
	                                                CreateMessagingPatternMethodsAndComponents(serviceMapperExpContext, g, currentSericeFullNamespace, statements, namespacesToRemove, additionalNamespaces, serviceMapperPrimaryClass, serviceMapperText, strucDeclNameManager, bizService, serviceClass, skeleton, ms, out businessMethodCall, out getBusinessObjectsMSign);
	                                                // The returned signature, which takes one request
	                                                // parameter, is recorded on the service class so
	                                                // that the interface, if one is generated, lists it.
	                                                serviceClass.MethodSignatures.Add(businessMethodCall); 
	                                            }
	                                            break;

	                                    default:
	                                        {
	                                                // A null new name makes the operation keep the
	                                                // signature's own name until publishing renames it
	                                                // to Value.
	                                                MethodSignature serviceMS = CreateServiceInterfaceOperation(currentSericeFullNamespace, bizService, serviceMapperPrimaryClass, serviceClass, skeleton, ms, null, false);
	                                                serviceClass.MethodSignatures.Add(serviceMS);
	                                        }
	                                        break;

	                                }
	                            }
	                            

#endregion


	                            // for each Additional MetaType (such as Contoso.V1.Contoso_DerivedSalesOrderHeaderQueryResult) that needs to be added to 
	                            // the Service Namespace because it inherits from an entity-generated class (such as Contoso.V1.Contoso_DerivedSalesOrderHeader), 
	                            // created a class of the new type manually

	                            WriteClassesForAdditionalInheritanceBasedTypes(statements, serviceClass, g);


	                            // The operation-executed event definition is appended once per
	                            // service class, after all its operations.
	                            if (AddOperationExecutedEventDefinition)
	                            {
	                                BaseClassCreator.AppendClassMember(QueriesAndMethods.OperationExecutedEventSegment,
	                                                                   skeleton);
	                            }

	                            // CreateClassesSkeletonForMessagingInterfaces the output
	                            StringBuilder serviceClassCSFileName =
	                                new StringBuilder(serviceClassName).Append(".cs");

	                            // The service class file is named after the class and placed in
	                            // the group's folder under the generated-classes root.
	                            statements.Add
	                                (
	                                    new ClassStatement<RuntimeClass>(
	                                                                     serviceClass,
	                                                                     BaseClassCreator.NormalizeContent(skeleton),
	                                                                     serviceClassCSFileName, serviceClassCSFileName,
	                                                                     Config.VirtualLocation,
	                                                                     GetCodeFolder(_GeneratedClassesContainerName, g))
	                                    );


	                            ClassStatement<RuntimeClass> interceptPartialClass;

	                            // this will generate fragments that flow into the structured intercepts of the file
	                            if (this.GetInterceptPartialClass<RuntimeClass>(serviceClass, out interceptPartialClass, serviceClass,
	                                                     GetCodeFolder(_GeneratedInterceptsContainerName, g), ".cs",
	                                                     interceptMethodAccessibility: "private", alternateFileName: null))
	                            {
	                                statements.Add(interceptPartialClass);
	                            } 


	                            // The class name is supplied twice, as {0} and {1}, to the
	                            // configured address format.
	                            string additionalURLInfo = string.Format(Config.WebServiceBaseAddressFormat, serviceClassName, serviceClassName);

	                            // create an interface from the canvas
	                            if (!PublishOnServiceClass)
	                            {
	                                // Interface mode: the class attributes move to the interface,
	                                // and ServiceInfo receives the class full name and the
	                                // interface full name separately.
	                                serviceClass.AttachCodeAttributesToInterface = true;
	                                StringBuilder serviceInterfaceText = BaseClassCreator.GetInterface(true, serviceClass, additionalNamespaces,
	                                                                                                   namespacesToRemove,
	                                                                                                   InterfaceSections.
	                                                                                                       Methods);
	                                string serviceInterfaceName = serviceClass.GetInterfaceName();
	                                StringBuilder serviceInterfaceFileName = new StringBuilder(serviceInterfaceName)
	                                    .Append(".cs");
	                                statements.Add
	                                (
	                                    new OutputStatement(
	                                                        BaseClassCreator.NormalizeContent(serviceInterfaceText),
	                                                        serviceInterfaceFileName, serviceInterfaceFileName,
	                                                        Config.VirtualLocation,
	                                                        GetCodeFolder(_GeneratedClassesContainerName, g))
	                                );


	                                _ServicesInfo.Add(new ServiceInfo(serviceClass.GetFullName(),
	                                                                  serviceClass.GetFullNameAsInterfaceName().ToString(),
	                                                                  additionalURLInfo,
	                                                                  Config.FrameworkMajorMinorVersionNumber,
	                                                                  this._bindingBehaviors));


	                            }
	                            else
	                            {
	                                // Class mode: the class itself is the contract, so its full
	                                // name fills both ServiceInfo name slots.
	                                string interfaceName = serviceClass.GetFullName();
	                                _ServicesInfo.Add(new ServiceInfo(interfaceName, interfaceName, additionalURLInfo,
	                                                                  Config.FrameworkMajorMinorVersionNumber,
	                                                                  this._bindingBehaviors));
	                            }


								// The request handler file is optional; the subclass returns null
								// or an empty name to skip it.
								StringBuilder serviceGlobalHandlerFileName = GetRequestHandlerFileName(serviceClassName);
								if (serviceGlobalHandlerFileName != null && serviceGlobalHandlerFileName.Length > 0)
								{
									statements.Add(new OutputStatement(
																GetRequestHandlerFile(serviceClassCSFileName.ToString(), serviceClass.GetFullName()),
																serviceGlobalHandlerFileName,
																serviceGlobalHandlerFileName,
																Config.VirtualLocation)
										);

									_DefaultOutputName = serviceGlobalHandlerFileName.ToString();
								}
								else
								{
									_DefaultOutputName = string.Empty;
								}
	                        }
	                        while (false);

	                    }
	                }

				} // end of for each 
								
				{
					// The discovery service is created only after all service classes. Its route
					// entry has an empty path before the ";", unlike the service entries.
					_DiscoveryService = CreateDiscoveryService(out string discoveryServiceFullName);
					if (_DiscoveryService != null)
					{
	    				WriteDiscoveryService(statements);
						contractURLS.Add(string.Format("\";{0}\"", discoveryServiceFullName));
					}

				    // CreateClassesSkeletonForMessagingInterfaces the service mapper class
                    WriteDurableServiceMapper(statements);	
				}

				// create routes setup if neede
				WriteServiceRouteManager(statements, contractURLS);

				//
				// add the global asax class that will forward to either the discovery location or the service host (document file request)
				//
				WriteGlobalAsax(statements);

			}

            // CreateClassesSkeletonForMessagingInterfaces the messaging classes
            List<RuntimeClass> businessClassInformation = new List<RuntimeClass>();

            // This second pass over the entities edits each primary model class before its
            // messaging class is generated, so the compulsory definition text and field exclusions
            // show up in the generated code.
            List<Entity> entities = EntityModel.Entities;
            foreach (Entity e in entities)
            {
                foreach (RuntimeClass bc in e.Classes)
                {
                    if (bc.Type == ClassTypes.PrimaryModel)
                    {
                        businessClassInformation.Add(bc);

                        // additional required extensions
                        AddCompulsoryMessagingClassDefinitionText(bc);

                        ExcludeSpecificFieldsFromPublication(bc);

                    }
                }
            }

            // Hiding TotalCount makes CreateMessagingClasses, which drops invisible fields, leave
            // it out of the paging info messaging class.
            pagingInfo.SetFieldAndPropertyToInvisible("TotalCount");
            businessClassInformation.Add(pagingInfo);
            // A null container sends each messaging class to its own group's folder. false selects
            // the non-message-contract member and class attributes.
            CreateMessagingClasses(statements, namespacesToRemove, additionalNamespaces, businessClassInformation, null, false);

			// add the configuration file to the resutls
			string configOutputFileName = GetConfigFileName();
			// The configuration file name is used for both name arguments and written without a
			// container folder.
			statements.Add(new OutputStatement(GetConfigFileText(), configOutputFileName,configOutputFileName, Config.VirtualLocation));

            // CreateClassesSkeletonForMessagingInterfaces the ServiceMapper.cs file.
            // NOTE: This step can take some time because entity classes for both queries and CUD and supporting classes are included

            
                statements.Add
                (
                    new ClassStatement<RuntimeClass>(serviceMapperPrimaryClass,
                                                     BaseClassCreator.NormalizeContent(serviceMapperText),
                                                     serviceMapperClassFileName, serviceMapperClassFileName,
                                                     Config.VirtualLocation, GetCodeFolder(_GeneratedClassesContainerName))
                );
           
            // The mapper file is added last because operation generation appends GetBusinessObject
            // helpers into serviceMapperText, and its content is normalized only when the
            // statement is created.
            return statements;
            #endregion
        }

        /// <summary>
        /// Only when remapped query result types exist, this appends a
        /// GetQueryResultTypesFor&lt;ServiceClass&gt; method listing them to the mapper, and builds
        /// a ServiceKnownType attribute that names that method and the mapper class.
        /// </summary>
        private void CreateAndAppendServiceKnownTypesAtrribute
        (
        RuntimeClass serviceMapperPrimaryClass,
        StringBuilder serviceMapperText,
        RuntimeClass serviceClass,
        StringBuilder scText,
        List<MetaType> remappedQueryResultsReturnTypes
        )
        {
            if (remappedQueryResultsReturnTypes != null && remappedQueryResultsReturnTypes.Count > 0)
            {
                BaseClassCreator.AppendClassMember(GetKnownTypes(remappedQueryResultsReturnTypes, serviceClass), serviceMapperText);
                StringBuilder sb = new StringBuilder().AppendFormat("[ServiceKnownType(\"{0}\", typeof({1}))]", DeriveGetKnownTypeMethodName(serviceClass.Name), serviceMapperPrimaryClass.Name);
                // The attribute goes into the class source only when operations are published on
                // the class. It is always recorded on the metadata, so an interface generated from
                // that metadata can carry it.
                if (PublishOnServiceClass)
                {
                    BaseClassCreator.AppendClassAttribute(sb, scText);
                }
                // The attribute list is created lazily because the class may have none yet.
                if (serviceClass.ClassAttributes == null)
                {
                    serviceClass.ClassAttributes = new List<CodeAttribute>();
                }
                serviceClass.ClassAttributes.Add(new CodeAttribute(sb.ToString()));
            }
        }

        /// <summary>
        /// Writes all pending additional types into one file named after the current service class,
        /// e.g. "SalesServiceQueryResultTypes.cs". Types added before the next service class go
        /// into that class's file.
        /// </summary>
        private void WriteClassesForAdditionalInheritanceBasedTypes(List<OutputStatement> statements, RuntimeClass serviceClass, EntityGroup group)
        {
            if (_AdditionalInheritanceOnlyTypes.Count > 0)
            {
                // Grouping the types by namespace opens each namespace block only once, however
                // many types it holds.
                Dictionary<string, List<MetaType>> nsDictionary = new Dictionary<string, List<MetaType>>();
                List<string> addnlTypeKeys = new List<string>();

                foreach (KeyValuePair<string, MetaType> kvp in _AdditionalInheritanceOnlyTypes)
                {
                    MetaType key = kvp.Value;
                    string ns = key.ItemNamespace;

                    if (!nsDictionary.ContainsKey(ns))
                    {
                        nsDictionary[ns] = new List<MetaType>();
                    }

                    nsDictionary[ns].Add(key);

                    // Add this type to a list so we can remove it later from the _AdditionalInheritanceTypes dictionary
                    addnlTypeKeys.Add(kvp.Key);
                }

                StringBuilder statementContent = new StringBuilder();

                statementContent.AppendLine("using AlleNor.WS;");

                foreach (KeyValuePair<string, List<MetaType>> kvp in nsDictionary)
                {
                    string namespaceAsString = kvp.Key;
                    List<MetaType> values = kvp.Value;

                    // Each block reads "namespace A.B", a newline, "{", and then one line per type
                    // such as "    public partial class X : Y { }".
                    string closeBracesDividerString = Environment.NewLine;

                    statementContent.AppendFormat("namespace {0}{1}{{{2}",
                                               namespaceAsString,
                                               closeBracesDividerString,
                                               closeBracesDividerString);

                    foreach (MetaType type in values)
                    {
                        // The generated class derives from the type's UserDefinedType and is named
                        // by its TypeName.
                        string bizBaseTypeName = type.UserDefinedType;
                        string typeName = type.TypeName;

                        // CreateClassesSkeletonForMessagingInterfaces class

                        statementContent.AppendFormat("{0}public partial class {1} : {2} ",
                                                   "    ",
                                                   typeName,
                                                   bizBaseTypeName
                            )
                            .Append("{ }")
                            .AppendLine()
                            .AppendLine();
                    }

                    statementContent.AppendLine("}").AppendLine(); //close out the NS
                }

                // Remove the additional types from the list managed by the Entity model
                addnlTypeKeys.ForEach(p => _AdditionalInheritanceOnlyTypes.Remove(p));

                StringBuilder fileName = new StringBuilder().AppendFormat("{0}{1}Types.cs", serviceClass.Name, NAME_QUERYRESULT_CLASS);
                string container = GetCodeFolder(_GeneratedClassesContainerName, group);


                OutputStatement statement = new OutputStatement(statementContent, fileName, fileName, Config.VirtualLocation, container);

                statements.Add(statement);
            }
        }

        /// <summary>
        /// Messaging-pattern counterpart of CreateServiceInterfaceOperation. It builds the
        /// operation method through CreateInternalMethodCallForMessaging, then writes that
        /// operation's request class, response class and optional data-transfer class into the
        /// group's Request, Response and DataTransfer folders.
        /// </summary>
        private void CreateMessagingPatternMethodsAndComponents
        (
            CodeExpressionContext serviceMapperExpContext,
            EntityGroup group,
            string currentServiceNamespace,
            List<OutputStatement> statements,
            string[] namespacesToRemove,
            string[] additionalNamespaces,
            RuntimeClass serviceMapperPrimaryClass,
            StringBuilder serviceMapperText,
            MemberSignatureManager reqRespClassnameNameManager,
            RuntimeClass businessService,
            RuntimeClass serviceClass,
            StringBuilder scText,
            MethodSignature ms,
            out MethodSignature serviceInterfaceMethod,
            out MethodSignature GetBusinessObjectsMSign)
        {
            RuntimeClass requestMessagingClass;
            RuntimeClass responseMessagingClass;
            StringBuilder getBusinessObjectsCallText;
            StringBuilder dataTransferClassText;
            StringBuilder dataTransferClassName;

            // perform the main business call builds the underlying service skeleton, and REQUEST/RESPONSE message classes within
            serviceInterfaceMethod = CreateInternalMethodCallForMessaging(serviceMapperExpContext, currentServiceNamespace, businessService, serviceClass, serviceMapperPrimaryClass, scText, ms, false, reqRespClassnameNameManager, out GetBusinessObjectsMSign, out requestMessagingClass, out responseMessagingClass, out getBusinessObjectsCallText, out dataTransferClassText, out dataTransferClassName);
            // Null when the business method has no in-parameters; otherwise the
            // GetBusinessObject(s) helper is placed into the mapper.
            if (getBusinessObjectsCallText != null)
            {
                BaseClassCreator.AppendClassMember(getBusinessObjectsCallText, serviceMapperText);
            }

            // create the messaging classes that were defined in the 'main' service interface
            List<RuntimeClass> requestClasses = new List<RuntimeClass>(new RuntimeClass[] { requestMessagingClass });
            List<RuntimeClass> responseClasses = new List<RuntimeClass>(new RuntimeClass[] { responseMessagingClass });
            CreateMessagingClasses(statements, namespacesToRemove, additionalNamespaces, requestClasses, GetCodeFolder(_GeneratedClassesContainerName, group, NAME_CONTAINER_REQUESTCLASSES), true);
            CreateMessagingClasses(statements, namespacesToRemove, additionalNamespaces, responseClasses, GetCodeFolder(_GeneratedClassesContainerName, group, NAME_CONTAINER_RESPONSECLASSES), true);
            // A data-transfer class exists only for two or more inputs when a tuple is not used,
            // e.g. eight inputs, or any count below framework 4.0.
            if(dataTransferClassName != null && dataTransferClassName.Length > 0)
            {
                    // ".cs" is appended to the same builder that supplies both file name
                    // arguments.
                    dataTransferClassName.Append(".cs"); 
                    OutputStatement dtOutput = new OutputStatement(BaseClassCreator.NormalizeContent(dataTransferClassText), dataTransferClassName, dataTransferClassName, Config.VirtualLocation, GetCodeFolder(_GeneratedClassesContainerName, group, NAME_CONTAINER_DATATRANSFERCLASSES));
                    statements.Add(dtOutput);
            }
        }

        /// <summary>
        /// Chooses the advanced template when service context is included and fills three
        /// placeholders. The file name is fixed as "ServiceMapper.cs", and the folder depends on
        /// UseClassLibrary. It must run after Execute has set _BusinessPagingInfoFullName.
        /// </summary>
        private void WriteDurableServiceMapper(List<OutputStatement> statements)
        {
            string sbServiceMapper = Config.IncludeServiceContext ? WSFiles.ServiceMapper_Adv_AlleNor_WS : WSFiles.ServiceMapper_AlleNor_WS;

            string completed = sbServiceMapper.Replace(PLACEHOLDER_SERVICEMAPPERCLASSNAME, ServiceMapperClassName)
                                .Replace(PLACEHOLDER_SERVICENAMESPACE, ServiceNamespace)
                                .Replace(PLACEHOLDER_FULLNAME_PAGINGINFO, _BusinessPagingInfoFullName);


            statements.Add(new OutputStatement(completed, "ServiceMapper.cs", "ServiceMapper.cs", Config.VirtualLocation, GetCodeFolder(UseClassLibrary ? TEXT_DURABLE_PATH : TEXT_WEB_DURABLE_PATH)));
        }

        /// <summary>
        /// Creates the underlying classes that can be messaged using the business interface
        /// </summary>
        /// <param name="statements"></param>
        /// <param name="namespacesToRemove"></param>
        /// <param name="additionalNamespaces"></param>
        /// <param name="bizClasses"></param>
        /// <param name="container"></param>
        /// <param name="usesMessagingContract"></param>
        private List<RuntimeClass> CreateMessagingClasses(List<OutputStatement> statements, string[] namespacesToRemove, string[] additionalNamespaces, List<RuntimeClass> bizClasses, string container, bool usesMessagingContract)
        {
            // Writes one class file per input class and returns the metadata of each class
            // written, in input order.
            List<RuntimeClass> createdClasses = new List<RuntimeClass>(bizClasses.Count);

            List<ClassField> fields;

            foreach (RuntimeClass c in bizClasses)
            {

                // all ClassLibrary classes should have core fields, but some infrastrture classes do not, so check that we have fields
                fields = c.GetNonCollectionEncapsulatedFields(EntityModel);

                // Request classes built by GetRequestClass are ServiceInfrastructure with their
                // input parameters as fields, so they fall back to their raw field list. Response
                // classes are created without fields and so reach the creator with null.
                if (fields == null || fields.Count == 0)
                {
                    if (c.Type == ClassTypes.ServiceInfrastructure)
                    {
                        fields = c.Fields;
                    }
                }

                // Invisible fields are dropped, e.g. TotalCount on the paging info class. A null
                // list is passed on as null.
                if (fields != null)
                {
                    fields = fields.FindAll(p => !p.IsInvisible);
                }

                string schemaName;


                string currentSericeFullNamespace;
                // Infrastructure classes and classes of the publication type keep their own
                // namespace. Others are placed by entity group lookup, with the root service
                // namespace as the fallback when that yields nothing.
                if (c.Type == ClassTypes.ServiceInfrastructure || c.Type == ServicePublicationType)
                {
                    currentSericeFullNamespace = c.Namespace;
                }
                else
                {
                    currentSericeFullNamespace = _EntityGroups.GetNamespaceAndFullTypeName(c.Name, out schemaName);
                }

                currentSericeFullNamespace = string.IsNullOrEmpty(currentSericeFullNamespace) ? _ServiceNameSpace : currentSericeFullNamespace;

                // Write the service Request Classes
                BaseClassCreator mc = new BaseClassCreator(currentSericeFullNamespace,
                                                            c.Name, "public",
                                                            IncludeAdditionalFields(fields), true,
                                                            ServicePublicationType, StructureTypes.PartialClass,
                                                            GetMessagingClassInheritance(c),
                                                            GetMessagingClassMemberCodeAttributes(
                                                                usesMessagingContract), true, this, c.Name);

                mc.FireOnOperationExecutedEvent = FireOnOperationExecutedEvent;
                mc.AddOperationExecutedEventDefinition = AddOperationExecutedEventDefinition;

                #region Set up the .NET specific values for the managing messaging class
                mc.WriteDefaultConstructor = false;

                // The metadata is fetched before GetClass so the compulsory definitions copied
                // from the source class and the class attributes are set before the text is
                // produced.
                RuntimeClass returnedRClass = mc.GetMetaDataClass();
                //  CreateClassesSkeletonForMessagingInterfaces the Compulsory definitions (if any)
                returnedRClass.CompulsoryDefinitions.AddRange(c.CompulsoryDefinitions);
                mc.ClassAttributes = GetMessagingClassCodeAttributes(returnedRClass, usesMessagingContract);
                #endregion
                StringBuilder sskeleton = mc.GetClass(ref returnedRClass, additionalNamespaces: additionalNamespaces, namespacesToRemove: namespacesToRemove, writePrivateMethodRegion: false, writePublicMethodRegion: false);

                createdClasses.Add(returnedRClass);

                BaseClassCreator.AddClassComment(returnedRClass, sskeleton);

                StringBuilder serverClassCSFileName = new StringBuilder(returnedRClass.Name).Append(".cs");
                ClassStatement<RuntimeClass> csClassFile = (new ClassStatement<RuntimeClass>(returnedRClass, BaseClassCreator.NormalizeContent(sskeleton), serverClassCSFileName, serverClassCSFileName, Config.VirtualLocation));  // BizLayer group
                // With no explicit container, each class goes to its group's folder. Callers pass
                // a container to place request and response classes in subfolders.
                if (string.IsNullOrEmpty(container))
                {
                    EntityGroup g = _EntityGroups.GetGroup(c.GroupName);
                    csClassFile.ContainerName = GetCodeFolder(_GeneratedClassesContainerName, g);
                }
                else
                {
                    // a blank container name will create a single service class
                    csClassFile.ContainerName = container;
                }

                statements.Add(csClassFile);
            }

            return createdClasses;
        }

        /// <summary>
        /// To define the method parameter with prefix
        /// </summary>
        /// <param name="mSign"></param>
        /// <param name="prefix"></param>
        private void PrepareComplexInputsParameters(MethodSignature mSign, string prefix, bool implementsIntercepts, ref CodeExpressionContext currentExpressionContext)
        {
            // The prefix must be non-empty. Each non-system parameter of the business method copy
            // is renamed in place, so prefix "b" turns "order" into "b" followed by the property
            // form of "order".
            InputValidator.ArgumentNullOrEmptyCheck(prefix);
            foreach (ClassField classField in mSign.InputParameters)
            {
                // Set the dataaccesName as "request." to get the input parameter for each method call
                AddPrefixToNonPrimitiveParameter(prefix, classField);

                // With intercepts, paged results remapped to the query result type, and a paged
                // query, the paging info parameter is recorded as a cross-intercept field.
                // GetBusinessTransformationStatements then assigns it without declaring it.
                if (implementsIntercepts && classField.TypeName == Config.PagingInfoClassName && Config.RemapPagedResultsToQueryResultType && mSign.IsPagedQuery)
                {
                    List<ClassField> fields = currentExpressionContext.CrossInterceptFields;

                    if (fields == null)
                    {
                        fields = new List<ClassField>(3);
                        currentExpressionContext.CrossInterceptFields = fields;
                    }

                    fields.Add(classField);

                }
            }
        }

        /// <summary>
        /// Only types outside the system namespaces are renamed. The field is changed in place, and
        /// the same instance is returned.
        /// </summary>
        private static ClassField AddPrefixToNonPrimitiveParameter(string prefix, ClassField cf)
        {
            if (!MetaType.IsInSystem(cf.TypeName))
            {
                cf.Name = prefix + CLRNamingManager.GetIdentifierAsProperty(cf.Name);
            }
            return cf;
        }

        /// <summary>
        /// Gets the Biz Method Parameters
        /// </summary>
        /// <param name="caller"></param>  
        /// <param name="businessServiceMethod"></param>
        /// <returns></returns>
        private List<string> GetBusinessTransformationStatements(MethodSignature caller, MethodSignature businessServiceMethod)
        {
            // Produces the statements that convert each non-system service parameter into its
            // business counterpart through the mapper's Convert method. Parameters are paired by
            // index, so the business method needs at least as many inputs as the caller.
            StringBuilder strBizMethodCall = new StringBuilder(50);

            List<string> outputStatements = new List<string>(5);

            // Service Parameters
            List<ClassField> serviceParameters = caller.InputParameters;

            // A complex-type remapper first recreates the complex object, so that statement comes
            // before the conversions.
            if (caller.ComplexTypeRemapper != null)
            {
                outputStatements.Add(strBizMethodCall.Append("            ").Append(caller.ComplexTypeRemapper.ComplexObjectRecreationStatement).ToString());
                strBizMethodCall.Length = 0;
            }

            for (int i = 0; i < serviceParameters.Count; i++)
            {
                ClassField svcParam = serviceParameters[i];
                ClassField bizParam = businessServiceMethod.InputParameters[i];

                {
                    if (!MetaType.IsInSystem(svcParam.TypeName))
                    {
                        string instanceName = svcParam.Name;
                        // A cross-intercept field already exists as a variable, so it is only
                        // assigned. Every other parameter is declared with its namespace-qualified
                        // declaration, giving text of the form "Ns.<declaration> =
                        // ServiceMapper.Convert(order);".
                        if (caller.ExpressionContext.IsCrossInterceptField(bizParam))
                        {
                            // Transform and insert
                            outputStatements.Add(strBizMethodCall.Append("            ").Append(bizParam.NameAsParam).Append(" = ").Append(_ServiceMapperClassName).Append('.').Append(NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETBUSINESS).Append('(').Append(instanceName).Append(");").ToString());
                        }
                        else
                        {
                            // Transform and insert
                            outputStatements.Add(strBizMethodCall.Append("            ").Append(bizParam.NamespaceName).Append('.').Append(bizParam.GetDeclaration()).Append(" = ").Append(_ServiceMapperClassName).Append('.').Append(NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETBUSINESS).Append('(').Append(instanceName).Append(");").ToString());
                        }
                        // The builder is cleared so the next statement starts empty.
                        strBizMethodCall.Length = 0;
                    }
                }
            }

            return outputStatements;
        }

        /// <summary>
        /// Returns "" for void, system XML and system return types, which need no conversion.
        /// Otherwise it returns one indented assignment, optionally with a declaration, that
        /// converts the business result into the service type.
        /// </summary>
        private string GetMessagingTransformationStatements(ReturnType returnValueOfBusinessCall, ReturnType returnValueOfServiceCall, string variableName, string businessInstanceName, bool includeDeclaration)
        {
            string fmtStr;
            if (!ReturnsSystemType(returnValueOfBusinessCall))
            {
                StringBuilder tranforStatementPrefix;
                if (includeDeclaration)
                {
                    tranforStatementPrefix = returnValueOfBusinessCall.GetDeclaration(variableName, false, true, null).Insert(0, "            ").Append(" = ");
                }
                else
                {
                    tranforStatementPrefix = new StringBuilder("            ").Append(variableName).Append(" = ");
                }

                // Framework 4.0 or later uses a lambda, e.g. "businessResult.ConvertAll(p =>
                // ServiceMapper.Convert(p))". Older targets get an anonymous delegate with an
                // explicit generic argument.
                bool transformSupportsMap = Config.IsSpecifiedFrameworkOrGreater(4.0m);
                string fm;
                if (transformSupportsMap)
                {
                    fm = string.Format("{0}.ConvertAll(p => {1}.{2}(p))", businessInstanceName, _ServiceMapperClassName, NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETMESSAGING);
                }
                else
                {
                    fm = string.Format("{0}.ConvertAll<{1}>(delegate({2} p) {{ return {3}.{4}(p); }})", businessInstanceName, returnValueOfBusinessCall.ItemTypeName, returnValueOfBusinessCall.GetFullItemTypeName(), _ServiceMapperClassName, NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETMESSAGING); // cSharp specific
                }

                // Collections with subtypes wrap the converted list in a constructor of the
                // service return type. Other collections assign the ConvertAll result directly,
                // and single objects use one Convert call.
                if (returnValueOfBusinessCall.IsCollection)
                {
                    if (returnValueOfBusinessCall.SubTypes != null && returnValueOfBusinessCall.SubTypes.Count > 0)
                    {
                        // sets the subtypes where needed
                        tranforStatementPrefix.AppendFormat("new {0}( {1} )", returnValueOfServiceCall.TypeName, fm);

                    }
                    else
                    {
                        // no special processing is needed, a simple conversion is in order
                        tranforStatementPrefix.Append(fm);
                    }
                }
                else
                {
                    // simple inline conversion (handles both - and + 1 issues
                    tranforStatementPrefix.AppendFormat("{0}.{1}({2})", _ServiceMapperClassName, NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETMESSAGING, businessInstanceName); // CS-specific
                }

                tranforStatementPrefix.Append(";");
                fmtStr = tranforStatementPrefix.ToString();
            }
            else
            {
                fmtStr = string.Empty;
            }

            return fmtStr;
        }

        /// <summary>
        /// Creates a MethodSignature from a service operation
        /// </summary>
        /// <param name="businessService"></param>
        /// <param name="ownerClass"></param>
        /// <param name="bizServiceMethod"></param>
        /// <param name="isStatic"></param>
        /// <returns></returns>
        protected internal MethodSignature CreateServiceInterfaceOperation(string serviceClassNamespace, RuntimeClass businessService, RuntimeClass serviceMapper, RuntimeClass ownerClass, StringBuilder classMainLine, MethodSignature bizServiceMethod, string newMethodName, bool isStatic)
        {
            // Builds an RPC-style operation that calls the business method with converted
            // parameters and converts its result. The method text is appended to classMainLine,
            // and the returned signature describes the service operation.
            MethodSignature serviceMethod = new MethodSignature(bizServiceMethod, string.IsNullOrEmpty(newMethodName) ? bizServiceMethod.Name : newMethodName);
            // The return type is moved into the service namespace, resolved through the entity
            // groups.
            serviceMethod.ReturnType = ReturnType.GetReturnTypeForNewNamespace(bizServiceMethod.ReturnType, this._ServiceNameSpace, this._EntityGroups);


            #region Set up the input parameters for the appropriate namespaces + Complex Type
            // Parameter types are moved into the service namespace before the subclass may replace
            // them with a complex type.
            MethodSignature.ProcessParametersForNewNamespace(this._ServiceNameSpace, this._EntityGroups, serviceMethod);
            RemapParametersToComplexType(serviceMapper, serviceMethod);
            #endregion

            List<string> bodyStatements = null;
            List<string> additionalBodyStatements = null;

            string visibility = "public";

            string serviceResponseName = NAME_SERVICE_RESPONSE_FOR_API;
            string businessOutput;

            // retain the orignal method signature, as this is used for  to call the BuildIterceptsMethodCallStatement method
            MethodSignature bizMethod = new MethodSignature(bizServiceMethod, bizServiceMethod.Name);

            // The business result variable defaults to "businessResult". The switch below may
            // instead point it at the response variable or at the inserted input.
            businessOutput = NAME_BUSINESSOUTPUT_API;
            string msgTypeStatement;

            //
            // The Expressioncontexts of the return value of the method needs to be changed since the new method is in the ServiceClass and
            // the old is in the biz class
            //
            CodeExpressionContext exp = new CodeExpressionContext(this._ServiceNameSpace, ownerClass.Namespace);
            // Intercept handling applies only when structured intercepts are on and an owner class
            // is given.
            bool implementsIntercepts = this._StructuredInterceptBuilder != null && ownerClass != null;
            // Renames the business method copy's complex parameters with the "b" prefix, keeping
            // them distinct from the service parameters they are converted from.
            PrepareComplexInputsParameters(bizMethod, "b", implementsIntercepts, ref exp);

            // The service signature and the business signature share one expression context, so
            // names in both resolve relative to the owner class.
            serviceMethod.ExpressionContext = exp;
            serviceMethod.ReturnType.MethodExpressionContext = exp;

            bizServiceMethod.ExpressionContext = exp;
            bizServiceMethod.ReturnType.MethodExpressionContext = exp;


            ReturnType returnTypeForService = serviceMethod.ReturnType;

            // The query type decides how the business result is declared, whether parameters are
            // converted, and whether a conversion back to the service type is needed.
            switch (serviceMethod.QueryType)
            {
                case DataCentricOperationTypes.CustomQuery:
                case DataCentricOperationTypes.PrimaryKeys:
                case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
                case DataCentricOperationTypes.GetAll:
                case DataCentricOperationTypes.ForeignKeys:
                case DataCentricOperationTypes.CustomSearchQuery:
                case DataCentricOperationTypes.ForeignKeysPaged:
                case DataCentricOperationTypes.GetAllPaged:
                case DataCentricOperationTypes.CustomSearchQueryPaged:
                    {
                        // When the service returns a system type, the business call writes
                        // straight into the response variable and no conversion is needed.
                        if (ReturnsSystemType(returnTypeForService))
                        {
                            businessOutput = serviceResponseName;
                        }

                        bodyStatements = GetBusinessTransformationStatements(serviceMethod, bizMethod);
                        bodyStatements.Add(string.Empty);
                        // A separate business result variable is declared only for a non-void,
                        // non-system business return type.
                        if (!bizServiceMethod.ReturnType.IsVoid && !ReturnsSystemType(bizServiceMethod.ReturnType))
                        {
                            bodyStatements.Add(bizServiceMethod.ReturnType.GetDeclaration(businessOutput, false, true, null).Append(';').Insert(0, "            ").ToString());
                        }

                        msgTypeStatement = GetMessagingTransformationStatements(bizMethod.ReturnType, serviceMethod.ReturnType, serviceResponseName, businessOutput, false);
                        if (!string.IsNullOrEmpty(msgTypeStatement))
                        {
                            additionalBodyStatements = new List<string>(1);
                            additionalBodyStatements.Add(msgTypeStatement);
                        }
                    }
                    break;

                case DataCentricOperationTypes.CustomNonQueryWithRowCount:
                case DataCentricOperationTypes.Update:
                case DataCentricOperationTypes.OptimisticUpdate:
                case DataCentricOperationTypes.Delete:
                case DataCentricOperationTypes.PrimaryKeyDelete:
                case DataCentricOperationTypes.CustomNonQueryWithRowsAffected:
                    {
                        // These non-query operations write the business result directly into the
                        // response variable. Parameters are converted only when at least one is
                        // not primitive, XmlDocument or XmlReader.
                        businessOutput = serviceResponseName;
                        // Body-level additional parameter tranformation

                        if (!ContainsOnlySystemParameters(serviceMethod))
                        {
                            // Transform the parameters before calling the biz method
                            bodyStatements = GetBusinessTransformationStatements(serviceMethod, bizMethod);
                        }
                    }
                    break;

                // An insert returns the inserted object. The first business input, already
                // prefixed, is the business result, and the service return type becomes that
                // input's type in the service namespace. This requires at least one input
                // parameter.
                case DataCentricOperationTypes.Insert:
                    {
                        bodyStatements = GetBusinessTransformationStatements(serviceMethod, bizMethod);

                        ClassField ic = bizMethod.InputParameters[0];
                        businessOutput = ic.NameAsParam;

                        ReturnType rt = new ReturnType(new MetaType(ic.TypeName, ic.NamespaceName));
                        serviceMethod.ReturnType = ReturnType.GetReturnTypeForNewNamespace(rt, this._ServiceNameSpace, this._EntityGroups);

                        msgTypeStatement = GetMessagingTransformationStatements(rt, serviceMethod.ReturnType, serviceResponseName, businessOutput, false);
                        if (!string.IsNullOrEmpty(msgTypeStatement))
                        {
                            additionalBodyStatements = new List<string>(1);
                            additionalBodyStatements.Add(msgTypeStatement);
                        }
                    }
                    break;


                // Count-style operations return their value unchanged, so the response variable
                // receives it directly after the parameters are converted.
                case DataCentricOperationTypes.EntityCount:
                case DataCentricOperationTypes.PrimaryKeysBinaryColumn:
                    {

                        // Body-level additional parameter tranformation
                        bodyStatements = GetBusinessTransformationStatements(serviceMethod, bizMethod);

                        // Update DataAccess Name to be used by the Template to Call Right method	
                        businessOutput = serviceResponseName;
                    }
                    break;

                // Declares only the business result; no parameter conversion statements are
                // generated for this query type.
                case DataCentricOperationTypes.CustomNonQuery:
                    {
                        // Build Business layer method and  assign return value

                        bodyStatements = new List<string>(new string[] { bizServiceMethod.ReturnType.GetDeclaration(businessOutput, false, true, null).Append(';').Insert(0, "            ").ToString() });

                        msgTypeStatement = GetMessagingTransformationStatements(bizMethod.ReturnType, serviceMethod.ReturnType, serviceResponseName, businessOutput, false);
                        if (!string.IsNullOrEmpty(msgTypeStatement))
                        {
                            additionalBodyStatements = new List<string>(1);
                            additionalBodyStatements.Add(msgTypeStatement);
                        }
                    }
                    break;


                // Any query type not listed above stops generation with NotImplementedException.
                default:
                    throw new NotImplementedException("The specified DBStatementType was not implemented: " + serviceMethod.QueryType.ToString());

            }


            // Modify the return type for System/API only. Internal functions still work for derived types.
            RemapReturnType(serviceMethod);

            string[] webMethodStringArray;
            // When publishing on the class, the method is renamed to its unique Value and carries
            // the returned attributes. Otherwise GetWebOperationAttribute is still called, but its
            // result is not used.
            if (PublishOnServiceClass)
            {
                webMethodStringArray = GetWebOperationAttribute(serviceMethod, serviceMethod.Value, serviceClassNamespace);
                serviceMethod.Name = serviceMethod.Value;
            }
            else
            {
                GetWebOperationAttribute(serviceMethod, serviceMethod.Value, serviceClassNamespace);
                webMethodStringArray = null;
            }

            // Some query types leave the body list null, so an empty list is created before the
            // init statement is added.
            if (bodyStatements == null)
            {
                bodyStatements = new List<string>(1);
            }

            // The business service initialization is added after the conversion statements. In
            // publish mode it uses the renamed method name.
            bodyStatements.Add(GetBusinessServiceInit(serviceMethod.Name,  businessService, serviceMapper).Insert(0,"            ").ToString()) ;

            // generate inline error handling if needed          
            ErrorHandlerInfo errorHandlingInfo = ConclusionAndErrorhandlingStatementsForRPC(serviceMethod, serviceResponseName, ref additionalBodyStatements);

            // create the entire mehtod
            StringBuilder method = serviceMethod.WrapInternalCall(bizMethod,
                                                                  "        ", "            ",
                                                  visibility, isStatic, NAME_DEFAULT_SERVICEINTERFACE_BUSIESSSERVICE_FIELDNAME,
                                                  bodyStatements, additionalBodyStatements, serviceResponseName,
                                                  webMethodStringArray, true, false,
                                                  MethodSignature.ParameterInputTypes.Parameter, businessOutput,
                                                  this._StructuredInterceptBuilder, ownerClass, null, FireOnOperationExecutedEvent, ownerClass, false, false, errorHandlingInfo);

            // Add boilerplate classes
            BaseClassCreator.AppendClassMember(method, classMainLine);

            // Return a Method signature for the service call
            return serviceMethod;
        }


        /// <summary>
        /// Chooses the context-aware template when service context is included, then fills the
        /// business service full name, the mapper class name and the operation name.
        /// </summary>
        private StringBuilder GetBusinessServiceInit(string serviceMethodName, RuntimeClass businessService, RuntimeClass serviceMapper)
        {
            string template;

            if (Config.IncludeServiceContext)
            {
                template = ServicePublicationResources.TEMPLATE_BUSINESSSERVICE_INIT_CONTEXT_API;
            }
            else
            {
                template = ServicePublicationResources.TEMPLATE_BUSINESSSERVICE_INIT_API;
            }

            Dictionary<string, string> replaceMap = new Dictionary<string, string>();

            replaceMap.Add(PLACEHOLDER_BUSINESSSERVICE_TYPENAME, businessService.GetAsFullName().ToString());
            replaceMap.Add(PLACEHOLDER_SERVICEMAPPER_TYPENAME, serviceMapper.Name);
            replaceMap.Add(PLACEHOLDER_SERVICEMETHODDEFINITIONNAME, serviceMethodName);

            return OutputStatement.ReplaceTemplatePlaceholders(template, replaceMap);

        }

        /// <summary>
        /// Builds a messaging-pattern operation that takes one request object and returns one
        /// response object. It creates the request and response class metadata, any
        /// GetBusinessObject(s) helper and data-transfer class, and appends the operation text to
        /// classMainLine.
        /// </summary>
        protected internal MethodSignature CreateInternalMethodCallForMessaging(
            CodeExpressionContext serviceMapperExpContext, 
            string serviceNamespace, 
            RuntimeClass businessService, 
            RuntimeClass siClass, 
            RuntimeClass serviceMapper, 
            StringBuilder classMainLine, 
            MethodSignature bizServiceMethod, 
            bool isStatic, 
            MemberSignatureManager reqRespClassnameNameManager, 
            out MethodSignature getBusinessObjectsMSign,
            out RuntimeClass requestMessagingClass,
            out RuntimeClass responseMessagingClass,
            out StringBuilder getBusinessObjectsCallText,
            out StringBuilder dataTransferClassText,
            out StringBuilder dataTransferClassName)
        {
            // Value holds the unique name assigned in Execute; when it is empty, the method's own
            // name is used.
            string operationName = bizServiceMethod.Value;
            CodeExpressionContext exp = new CodeExpressionContext(this._ServiceNameSpace, siClass.Namespace);

            MethodSignature serviceInterfaceMethod = new MethodSignature(bizServiceMethod, string.IsNullOrEmpty(operationName) ? bizServiceMethod.Name : operationName);
            serviceInterfaceMethod.ReturnType = ReturnType.GetReturnTypeForNewNamespace(bizServiceMethod.ReturnType, _ServiceNameSpace, this._EntityGroups);


            #region Set up the input parameters for the appropriate namespaces + Complex Type
            MethodSignature.ProcessParametersForNewNamespace(this._ServiceNameSpace, this._EntityGroups, serviceInterfaceMethod);
            #endregion

            ReturnType bizServiceMethodReturnType = serviceInterfaceMethod.ReturnType;


            List<ExtendedAttribute> tupleToParamMap;

            // The shared name manager keeps request and response class name roots unique across
            // all services in the run.
            string className = reqRespClassnameNameManager.GetUniqueSignature(serviceInterfaceMethod.Name).ToString();

            // Create the request/response messaging classes that will be transported by the service interface messaging signitaures
            requestMessagingClass = GetRequestClass(className, serviceInterfaceMethod, siClass, exp, out tupleToParamMap);

            List<ClassField> outParameters;
            // GetResponseClass may add an entry to the map that GetRequestClass created, for a
            // void method with out or ref parameters, so this call must follow the request class.
            responseMessagingClass = GetResponseClass(serviceInterfaceMethod, siClass, className, tupleToParamMap, exp, out outParameters);

            // Service (messaging contract pattern) contains Request/Response classes, which are returned
            ClassField request = new ClassField(NAME_REQUESTPARAMETER, requestMessagingClass.Name, false, false, false, null, false, false, false, "The Service operation request", false, 0, false, false, false, false, false, false, false);
            // Both synthetic fields live in the service class's namespace, matching the namespace
            // given to the request and response classes.
            ClassField response = new ClassField(NAME_RESPONSEPARAMETER, responseMessagingClass.Name, false, false, false, null, false, false, false, "The Service operation response", false, 0, false, false, false, false, false, false, false);

            request.NamespaceName = siClass.Namespace;
            response.NamespaceName = siClass.Namespace;
            
            // clear any previously defined method parameters
            serviceInterfaceMethod.InputParameters.Clear();

            // The original parameters are replaced by the single request parameter, and the return
            // type becomes the response class.
            serviceInterfaceMethod.InputParameters.Add(request);

            serviceInterfaceMethod.ReturnType = new ReturnType(responseMessagingClass.Name, responseMessagingClass.Namespace, false);

            // set the appropriate expression contexts
            serviceInterfaceMethod.ExpressionContext = exp;
            serviceInterfaceMethod.ReturnType.MethodExpressionContext = exp;
            // The request and response classes, the service signature and the business signature
            // all resolve names through the same context.
            requestMessagingClass.EnableExpressionContext(_ServiceNameSpace);
            responseMessagingClass.EnableExpressionContext(_ServiceNameSpace);
            bizServiceMethodReturnType.MethodExpressionContext = exp;
            bizServiceMethod.ExpressionContext = exp;
            bizServiceMethod.ReturnType.MethodExpressionContext = exp;

            //BuildIntercepts
            StringBuilder bizMethodCall = bizServiceMethod.GetMethodCallStatement(null, tupleToParamMap, null, MethodSignature.ParameterInputTypes.None);

            // Add the return type to the Dictionary for mapping
            StringBuilder outIdentifierSB = new StringBuilder();
            bool isReturnType = false;
            // Out parameters are declared without initialization, and ref parameters are declared
            // with a default initialization. Each declaration gets its own line with 15-space
            // indentation for the template.
            if (outParameters != null && outParameters.Count > 0)
            {
                outIdentifierSB = new StringBuilder();
                foreach (ClassField param in outParameters)
                {
                    if (param.IsOutput)
                    {
                        // Declaring the OutParameter
                        outIdentifierSB.AppendFormat("{0}{1};", "               ", param.GetDeclaration());
                    }
                    else if (param.IsRef)
                    {
                        MetaType mt = new MetaType(param.TypeName, param.NamespaceName);
                        // Declaring the RefParameter
                        outIdentifierSB.AppendFormat(
                            "{0}{1};",
                            "               ",
                            mt.GetDeclarationAndDefaultInitialization(param.NameAsParam, !MetaType.IsInSystemNamespace(mt.Namespace))
                            );
                    }
                    outIdentifierSB.AppendLine();
                }

                isReturnType = true;
            }
            else
            {
                outIdentifierSB = new StringBuilder(0);
            }

            #region Assigning variables

            // boilerplate variables used when creating statements for messaging call setup
            Dictionary<string, string> tps = new Dictionary<string, string>();
            // These placeholders fill the operation template. Several entries are overwritten
            // below, depending on the inputs and the return type.
            tps.Add(PLACEHOLDER_SERVICEMETHODDEFINITIONNAME, serviceInterfaceMethod.Name);
            tps.Add(PLACEHOLDER_RESPONSE_TYPENAME, responseMessagingClass.Name);
            tps.Add(PLACEHOLDER_REQUEST_TYPENAME, requestMessagingClass.Name);
            tps.Add(PLACEHOLDER_BUSINESSSERVICE_TYPENAME, businessService.GetAsFullName().ToString());
            tps.Add(PLACEHOLDER_SERVICEMAPPER_TYPENAME, serviceMapper.Name);
            // GetServiceInterfaceBusinessCallInput returns "var" here;
            // OverrideBusinessInputTypeName may replace it below.
            tps.Add(PLACEHOLDER_BUSINESSINPUT_TYPENAME, GetServiceInterfaceBusinessCallInput(bizServiceMethod, tupleToParamMap));  // now a string, and need to type in the subblocks where needed
            tps.Add(PLACEHOLDER_BUSINESSOUTPUT_TYPENAME, bizServiceMethod.ReturnType.GetFullTypeName());
            tps.Add(PLACEHOLDER_DECLARATION_OUTPARAMETERS, outIdentifierSB.ToString());
            #endregion

            RuntimeClass businessInputClassMetadata;

            // Only in-parameters count; out and ref parameters are handled by the response.
            int counter = bizServiceMethod.FilterParameterList(MethodSignature.ParameterProcessingTypes.InParameters).Count;

            #region CreateClassesSkeletonForMessagingInterfaces input parameters + Get Business Objects call
            // Any in-parameter needs a helper that extracts business objects from the request:
            // GetBusinessObject for one input, GetBusinessObjects for several.
            if (counter > 0)
            {
                string businessInputFullTypeName;

                // Create Data Transfer Class if multi-input for business method
                getBusinessObjectsMSign = GetBusinessObjectsCallSignature(serviceMapperExpContext, request, siClass, requestMessagingClass, bizServiceMethod, out businessInputClassMetadata, out dataTransferClassText, out getBusinessObjectsCallText, out dataTransferClassName, out businessInputFullTypeName);
                tps[PLACEHOLDER_BUSINESSINPUT_TYPENAME] = OverrideBusinessInputTypeName(tps[PLACEHOLDER_BUSINESSINPUT_TYPENAME], businessInputFullTypeName, exp);
            }
            else
            {
                getBusinessObjectsCallText = null;
                getBusinessObjectsMSign = null;
                dataTransferClassText = null;
                dataTransferClassName = null;
            }
            #endregion

            // The template is chosen by the input count (0, 1, or more) and receives the input
            // type name and the mapper class name.
            tps[PLACEHOLDER_GETBUSINESSOBJECTSCALL] = GetBusinessObjectsCall(bizServiceMethod, tps[PLACEHOLDER_BUSINESSINPUT_TYPENAME], tps[PLACEHOLDER_SERVICEMAPPER_TYPENAME], counter);

            #region CreateClassesSkeletonForMessagingInterfaces output parameters

            // A void business method uses the void call and response templates. When out or ref
            // parameters exist, the first of them becomes the response payload instead.
            if (bizServiceMethod.ReturnType.IsVoid)
            {
                // void
                tps[PLACEHOLDER_BUSINESSMETHODCALL] = CreateServiceInterfaceBusinessCall(ServicePublicationResources.TEMPLATE_CREATE_BUSINESSCALL_VOIDTYPE, null, bizMethodCall.ToString());
                tps[PLACEHOLDER_CREATERESPONSE_TEMPLATEOUTPUT] = CreateResponseCall(ServicePublicationResources.TEMPLATE_CREATE_RESPONSE_VOIDTYPE, tps[PLACEHOLDER_BUSINESSOUTPUT_TYPENAME], tps[PLACEHOLDER_RESPONSE_TYPENAME], tps[PLACEHOLDER_SERVICEMAPPER_TYPENAME], string.Empty);

                if (isReturnType)
                {
                    ProcessResponseForAlternateReturnType(outParameters, tps);
                }
            }
            else
            {
                string serviceDataTypeName;
                string fullBusinessMethodOutputTypeName;

                ReturnType rt = bizServiceMethod.ReturnType;

                // Collections are described by their item type, and other types by their full type
                // name.
                fullBusinessMethodOutputTypeName = rt.IsCollection ? rt.GetFullItemTypeName().ToString() : rt.GetFullTypeName(false, true);

                // System return types use their short type name and the primitive response
                // template. Complex types use the full name and the complex template, plus the
                // service data type name.
                if (bizServiceMethod.ReturnType.IsInSystem())
                {
                    // Use full type name of the return type
                    tps[PLACEHOLDER_BUSINESSOUTPUT_TYPENAME] = rt.TypeName;
                    tps[PLACEHOLDER_BUSINESSMETHODCALL] = CreateServiceInterfaceBusinessCall(ServicePublicationResources.TEMPLATE_CREATE_BUSINESSCALL, tps[PLACEHOLDER_BUSINESSOUTPUT_TYPENAME], bizMethodCall.ToString());
                    tps[PLACEHOLDER_CREATERESPONSE_TEMPLATEOUTPUT] = CreateResponseCall(ServicePublicationResources.TEMPLATE_CREATE_RESPONSE_PRIMITIVETYPE, fullBusinessMethodOutputTypeName, tps[PLACEHOLDER_RESPONSE_TYPENAME], tps[PLACEHOLDER_SERVICEMAPPER_TYPENAME], string.Empty);

                }
                else
                {
                    serviceDataTypeName = GetServiceDataTypeName(bizServiceMethodReturnType);

                    // Herein, use a hybrid "qualified" - The namespace statement is changed to the Entity Schema Namespace if needed, but the .cs DOM will handle using that reference
                    tps[PLACEHOLDER_BUSINESSOUTPUT_TYPENAME] = rt.GetFullTypeName(false, true);
                    tps[PLACEHOLDER_BUSINESSMETHODCALL] = CreateServiceInterfaceBusinessCall(ServicePublicationResources.TEMPLATE_CREATE_BUSINESSCALL, tps[PLACEHOLDER_BUSINESSOUTPUT_TYPENAME], bizMethodCall.ToString());
                    tps[PLACEHOLDER_CREATERESPONSE_TEMPLATEOUTPUT] = CreateResponseCall(ServicePublicationResources.TEMPLATE_CREATE_RESPONSE_COMPLEXTYPE, fullBusinessMethodOutputTypeName, tps[PLACEHOLDER_RESPONSE_TYPENAME], tps[PLACEHOLDER_SERVICEMAPPER_TYPENAME], serviceDataTypeName);

                }
            }
            #endregion

            // Only paged queries in advanced mode rewrite the SetContextInfo call to also pass the
            // paging info input.
            bool paged = serviceInterfaceMethod.IsPagedQuery;
            bool advanced = Config.IncludeServiceContext;
            string activeTemplate = advanced ? ServicePublicationResources.TEMPLATE_SERVICEINTERFACE_OPERATION_MSGING_ADVANCED : ServicePublicationResources.TEMPLATE_SERVICEINTERFACE_OPERATION_MSGING_SIMPLE;

            if (paged)
            {

                if (advanced)
                {
                    // take the context information and reset it to include the paging info as well
                     activeTemplate = ChangeSetContextInfoToIncludePagingInfo(activeTemplate, tupleToParamMap);
                }
            }

            StringBuilder method = OutputStatement.ReplaceTemplatePlaceholders(activeTemplate, tps);


            // 3. Add attribue to the method

            string[] webMethodStringArray;
            if (PublishOnServiceClass)
            {
                webMethodStringArray = GetWebOperationAttribute(serviceInterfaceMethod, serviceInterfaceMethod.Value, serviceNamespace);
                serviceInterfaceMethod.Name = serviceInterfaceMethod.Value;
            }
            else
            {
                GetWebOperationAttribute(serviceInterfaceMethod, serviceInterfaceMethod.Value, serviceNamespace);
                webMethodStringArray = null;
            }

            // add method attribute if any
            if (webMethodStringArray != null && webMethodStringArray.Length > 0)
            {
                // Inserting at position 0 from the last attribute to the first leaves the
                // attributes in array order above the method.
                int k = webMethodStringArray.Length - 1;
                for (; k >= 0; k--)
                {
                    method.Insert(0, string.Format("{0}{1}{2}", "        ", webMethodStringArray[k], Environment.NewLine));
                }
            }

            // Insert description
            method.Insert(0, CodeDescriptor.GetCommentText((IMetaDataDescriptorProvider<CommentSummaryElement>)serviceInterfaceMethod, "        "));
            // The finished method, with its description comment placed first, is appended to the
            // service class text.
            BaseClassCreator.AppendClassMember(method, classMainLine);
            return serviceInterfaceMethod;
        }


        /// <summary>
        /// Rewrites ".SetContextInfo(response)" into ".SetContextInfo(response, X)", where X is the
        /// name recorded for the paging info input. The template is returned unchanged when no
        /// paging info input exists.
        /// </summary>
        private string ChangeSetContextInfoToIncludePagingInfo(string activeTemplate,  List<ExtendedAttribute> allBusinessInputs)
        {
            string newappendToTemplate = activeTemplate;
            string pagingInfoInstanceName = GetPagingInfoInstanceNameFromBusinessInput(allBusinessInputs);

            if (!string.IsNullOrEmpty(pagingInfoInstanceName))
            {
                string appendToTemplate =  string.Format(".SetContextInfo(response, {0})", pagingInfoInstanceName);
                newappendToTemplate = activeTemplate.Replace(".SetContextInfo(response)", appendToTemplate);
            }

            return newappendToTemplate;
        }

        /// <summary>
        /// Below framework 3.5, the "var" value is replaced by the business input type name
        /// resolved through the method context, unless that type is a tuple. Otherwise the original
        /// value is kept.
        /// </summary>
        private string OverrideBusinessInputTypeName(string originalValue, string businessInputFullTypeName, CodeExpressionContext methodContext)
        {
            string result = originalValue;

            if (!string.IsNullOrEmpty(businessInputFullTypeName) && !Config.IsSpecifiedFrameworkOrGreater(3.5m) && !IsTupleType(businessInputFullTypeName))
            {
                result = methodContext.ProccessReturnType(businessInputFullTypeName);
            }

            return result;
        }

        /// <summary>
        /// "System.Tuple&lt;int, string&gt;" counts as a tuple; "TupleData" does not, since it has
        /// no "&lt;".
        /// </summary>
        private bool IsTupleType(string businessInputFullTypeName)
        {
            return businessInputFullTypeName.Contains(NAME_TUPLE) && businessInputFullTypeName.Contains("<");
        }

        /// <summary>
        /// Used for void methods with out or ref parameters. The first of them, already renamed to
        /// "businessOutput" by GetResponseClass, decides between the primitive and complex response
        /// templates. The list must not be empty.
        /// </summary>
        private void ProcessResponseForAlternateReturnType(List<ClassField> outParameters, Dictionary<string, string> tps)
        {
            ClassField returnField = outParameters[0];

            ReturnType rt = new ReturnType(new MetaType(returnField.TypeName, returnField.NamespaceName));

            string templateReturnTypeName = rt.GetFullTypeName(false, true);
            if (rt.IsInSystem())
            {
                tps[PLACEHOLDER_CREATERESPONSE_TEMPLATEOUTPUT] = CreateResponseCall(ServicePublicationResources.TEMPLATE_CREATE_RESPONSE_PRIMITIVETYPE, templateReturnTypeName, tps[PLACEHOLDER_RESPONSE_TYPENAME], tps[PLACEHOLDER_SERVICEMAPPER_TYPENAME], string.Empty);
            }
            else
            {
                tps[PLACEHOLDER_CREATERESPONSE_TEMPLATEOUTPUT] = CreateResponseCall(ServicePublicationResources.TEMPLATE_CREATE_RESPONSE_COMPLEXTYPE, templateReturnTypeName, tps[PLACEHOLDER_RESPONSE_TYPENAME], tps[PLACEHOLDER_SERVICEMAPPER_TYPENAME], rt.TypeName);
            }
        }

        /// <summary>
        /// Collections yield the item type name and other types the full type name, shortened
        /// through the method's expression context when it is defined. Void yields "".
        /// </summary>
        private string GetServiceDataTypeName(ReturnType rt)
        {
            string result;
            if (!rt.IsVoid)
            {
                if (rt.IsCollection)
                {
                    result = rt.GetFullItemTypeName().ToString();
                }
                else
                {
                    result = rt.GetFullTypeName(false, true);
                }

                // Get the identity declaration as it is in the calling service
                if (rt.MethodExpressionContext.IsDefined)
                {
                    result = rt.MethodExpressionContext.ProccessReturnType(result);
                }

            }
            else
            {
                result = string.Empty; // not used for void
            }

            return result;
        }


        /// <summary>
        /// Builds the mapper helper that turns a request into business inputs. Two or more inputs
        /// become a tuple or a generated data-transfer class, and one input is returned as is. The
        /// caller runs this only when at least one in-parameter exists, since parameters[0] is
        /// read.
        /// </summary>
        private MethodSignature GetBusinessObjectsCallSignature(
            CodeExpressionContext serviceMapperExpContext, 
            ClassField requestParameter, 
            RuntimeClass siClass, 
            RuntimeClass requestClass, 
            MethodSignature bizMethod,
            out RuntimeClass dataTransferClass,
            out StringBuilder dataTransferClassText, 
            out StringBuilder getBusinessObjectsCallText,
            out StringBuilder dataTransferClassName,
            out string businessInputFullTypeName)
        {
            List<ClassField> parameters = bizMethod.FilterParameterList(MethodSignature.ParameterProcessingTypes.InParameters);

            dataTransferClass = null;
            dataTransferClassText = null;
            dataTransferClassName = null;
            // Use the service request class name
            ReturnType returnType;
            string functionName;
            string statement;
            int count = parameters.Count;

            if (count > 1)
            {
                // From framework 4.0, two to seven inputs use a System.Tuple. More inputs, or
                // older frameworks, get a generated data-transfer class.
                if (UseTupleForDataTransfer(count))
                {
                    returnType = new ReturnType(CreateTupleType(parameters), "System", false, null, null);
                    statement = CreateInstantiationStatement(requestParameter, parameters, NAME_CREATETUPLE_SYSTEMMETHOD);
                    businessInputFullTypeName = returnType.GetFullTypeName();
                }
                else
                {
                    // The fields are copied so renaming them Item1..ItemN leaves the business
                    // method's parameters unchanged.
                    List<ClassField> fieldsCloned = ClassField.CopyClassFields(parameters);

                    // create classesSkeletonHolder names ( which will look like this: Item1, Item2.  ...
                    for (int i = 0; i < fieldsCloned.Count; i++)
                    {
                        ClassField cf = fieldsCloned[i];
                        cf.Name = string.Format("Item{0}", i + 1);
                    }

                    // Example: the request class "SaveRequest" gives a class named "SaveRequestData",
                    // and later the file "SaveRequestData.cs"; a second "Save" operation has the
                    // request class "Save1Request" and so "Save1RequestData".
                    dataTransferClassName = new StringBuilder().AppendFormat("{0}Data", requestClass.Name);
                    dataTransferClassText = BaseClassCreator.GetClassFromFieldsList(fieldsCloned, dataTransferClassName.ToString(), null, siClass, this, true, true, out dataTransferClass);
                    
                    returnType = new ReturnType(dataTransferClass.Name, dataTransferClass.Namespace, false );
                    businessInputFullTypeName = returnType.GetFullTypeName();
                    // The data-transfer constructor receives the request members in parameter
                    // order, e.g. "new Ns.SaveRequestData(request.Id, Convert(request.Order))".
                    statement = CreateInstantiationStatement(requestParameter, parameters, string.Format("new {0}", serviceMapperExpContext.ProccessReturnType(dataTransferClass.GetFullName())));
                }

                functionName = "GetBusinessObjects";
            }
            else
            {
                // single value
                ClassField cf1 = parameters[0];
                returnType = new ReturnType(cf1.GetTypeDefinitionName(), cf1.NamespaceName, false );
                functionName = "GetBusinessObject";
                // A null statement root makes the single input a bare expression, e.g.
                // "request.Id" or "Convert(request.Order)".
                statement = CreateInstantiationStatement(requestParameter, parameters, null);
                     businessInputFullTypeName = returnType.GetFullTypeName();
            }

            // The generated helper takes the request message as its only parameter. It is labelled
            // PrimaryKeys only to give the signature a query type.
            MethodSignature getBusinessObjectsCallSig = new MethodSignature(returnType, functionName, new List<ClassField>(new ClassField[] { requestParameter }), DataCentricOperationTypes.PrimaryKeys, ModelUsageTypes.Unknown);
            getBusinessObjectsCallSig.ExpressionContext = serviceMapperExpContext;
            
            // The return type counts as complex whenever its namespace is outside System. This
            // flag is passed to the method definition builder.
            bool isComplexType = !MetaType.IsInSystemNamespace(returnType.Namespace);

            StringBuilder headerText;
            // The helper is generated as "internal static" in the mapper, with the request as its
            // only parameter.
            getBusinessObjectsCallText = getBusinessObjectsCallSig.GetConcreteClassDefinition("internal static", null, null, null,out headerText, true, isComplexType, true);
            
            getBusinessObjectsCallText.Insert(0, "        ");

            // Adds the body: an opening brace, one "return ...;" line with the instantiation
            // statement, and a closing brace, indented to match the class.
            getBusinessObjectsCallText.AppendLine()
                .Append("        ").AppendLine("{")
                .AppendFormat("{0}{1}{2};", "            ", "return ", statement).AppendLine()
                .Append("        ").AppendLine("}")
                ;

            return getBusinessObjectsCallSig;
        }

        /// <summary>
        /// Needs at least one parameter. With root "Tuple.Create", an int Id and a complex Order,
        /// it yields "Tuple.Create(request.Id, Convert(request.Order))". Parentheses are added only
        /// when a root is given.
        /// </summary>
        private string CreateInstantiationStatement(ClassField requestParameter, List<ClassField> parameters, string statementRoot)
        {
            int count = parameters.Count;
            bool isExplicitConstructor = !string.IsNullOrEmpty(statementRoot);

            StringBuilder rtn = new StringBuilder(statementRoot);

            if (isExplicitConstructor)
            {
                // add the opening paren
                rtn.Append('(');
            }

            rtn.AppendFormat(GetConvertRequestComponentFormat(parameters[0]), requestParameter.NameAsParam, parameters[0].NameAsProperty);

            for (int i = 1; i < count; i++)
            {
                rtn.Append(", ");

                rtn.AppendFormat(GetConvertRequestComponentFormat(parameters[i]), requestParameter.NameAsParam, parameters[i].NameAsProperty);
            }

            if (isExplicitConstructor)
            {
                // add the closing paren
                rtn.Append(')');
            }

            return rtn.ToString();
        }

        /// <summary>
        /// Fields with no namespace, or in System or Microsoft namespaces, are copied directly. All
        /// others go through the mapper's Convert.
        /// </summary>
        private string GetConvertRequestComponentFormat(ClassField fieldToConvert)
        {
            string result;

            if (string.IsNullOrEmpty(fieldToConvert.NamespaceName) || 
                MetaType.IsInSystemNamespace(fieldToConvert.NamespaceName) || 
                MetaType.IsInMicrosoftNamespace(fieldToConvert.NamespaceName))
            {
                result = _ConvertRequestComponentFormatPrimitive;
            }
            else
            {
                result = _ConvertRequestComponentFormat;
            }

            return result;
        }

        /// <summary>
        /// Joins the full type definition names of the fields, e.g. two fields give "Tuple&lt;A,
        /// B&gt;". At least one field is required.
        /// </summary>
        private string CreateTupleType(List<ClassField> fields)
        {
            StringBuilder rtn = new StringBuilder("Tuple<");

            rtn.AppendFormat(fields[0].GetFullTypeDefinitionName(false));


            for (int i = 1; i < fields.Count; i++)
            {
                ClassField cf = fields[i];
                rtn.Append(", ").Append(cf.GetFullTypeDefinitionName(false));
            }

            rtn.Append(">");
            return rtn.ToString();
        }

        /// <summary>
        /// A flat Tuple&lt;...&gt; takes at most seven type arguments, because the eighth position
        /// of System.Tuple is the nested remainder. For example, count 7 on 4.0 gives true, count 8
        /// gives false, and any count below 4.0 gives false.
        /// </summary>
        private bool UseTupleForDataTransfer(int fieldsCount)
        {
            bool rtn;
            if (Config.IsSpecifiedFrameworkOrGreater(4m))
            {
                if (fieldsCount > 7)
                {
                    rtn = false;
                }
                else
                {
                    rtn = true;
                }
            }
            else
            {
                rtn = false;
            }

            return rtn;
        }

        /// <summary>
        /// Picks the no-input, single or multi template from the input count. A null or empty
        /// template result becomes "".
        /// </summary>
        private string GetBusinessObjectsCall(MethodSignature bizServiceMethod, string businessInputTypeName, string serviceMapperTypeName, int inputCount)
        {
            #region Create Get BusinessObject method call
            string template;
            switch (inputCount)
            {
                case 0:
                    template = ServicePublicationResources.TEMPLATE_CREATE_GETBUSINESSOBJECTCALL_NOINPUT;
                    break;
                case 1:
                    template = ServicePublicationResources.TEMPLATE_CREATE_GETBUSINESSOBJECTCALL_SINGULAR;
                    break;

                default:
                    template = ServicePublicationResources.TEMPLATE_CREATE_GETBUSINESSOBJECTCALL_MULTI;
                    break;
            }

            Dictionary<string, string> keyValuePair = new Dictionary<string, string>(3);
            keyValuePair[PLACEHOLDER_BUSINESSINPUT_TYPENAME] = businessInputTypeName;
            keyValuePair[PLACEHOLDER_SERVICEMAPPER_TYPENAME] = serviceMapperTypeName;

            StringBuilder sb = OutputStatement.ReplaceTemplatePlaceholders(template, keyValuePair);
            string result;
            if (sb == null || sb.Length == 0)
            {
                result = string.Empty;
            }
            else
            {
                result = sb.ToString();
            }
            #endregion

            return result;
        }

        /// <summary>
        /// Fills a response template with the mapper, response, business output and service data
        /// type names; primitive templates receive "" for the data type.
        /// </summary>
        private string CreateResponseCall(string template, string businessOutputTypeName, string responseTypeName, string serviceMapperTypeName, string serviceDataTypeName)
        {

            Dictionary<string, string> tps = new Dictionary<string, string>(5);
            tps[PLACEHOLDER_SERVICEMAPPER_TYPENAME] = serviceMapperTypeName;
            tps[PLACEHOLDER_RESPONSE_TYPENAME] = responseTypeName;
            tps[PLACEHOLDER_BUSINESSOUTPUT_TYPENAME] = businessOutputTypeName;
            tps[PLACEHOLDER_SERVICEDATA_TYPENAME] = serviceDataTypeName;

            string result = OutputStatement.ReplaceTemplatePlaceholders(template, tps).ToString();
            return result;

        }

        /// <summary>
        /// Fills a business-call template with the business result type and the business method
        /// call text; void callers pass null for the type.
        /// </summary>
        private string CreateServiceInterfaceBusinessCall(string template, string returnType, string methodCallStatement)
        {
            Dictionary<string, string> tps = new Dictionary<string, string>(5);
            tps[PLACEHOLDER_BUSINESSOUTPUT_TYPENAME] = returnType;
            tps[PLACEHOLDER_BUSINESSMETHODCALL] = methodCallStatement;
            string result = OutputStatement.ReplaceTemplatePlaceholders(template, tps).ToString();
            return result;
        }


        /// <summary>
        /// Returns "var" for every count of entries; the map must not be null because its Count is
        /// read.
        /// </summary>
        private string GetServiceInterfaceBusinessCallInput(MethodSignature bizServiceMethod,  List<ExtendedAttribute> tupleToParamMap)
        {
            int count = tupleToParamMap.Count;

            string result;
            switch (count)
            {
                default:
                    result = "var";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Creates field-less response metadata named root plus "Response", which implements
        /// ServiceResponse&lt;T&gt;. T is the return type name, the first out or ref parameter's
        /// type for a void method that has one, and "String" for a plain void method.
        /// </summary>
        private RuntimeClass GetResponseClass(MethodSignature caller, RuntimeClass siClass, string classRootName, List<ExtendedAttribute> tupleToParamMap, CodeExpressionContext currentExpressionContext, out List<ClassField> outParameters)
        {
            string returnClassName = string.Format("{0}{1}", classRootName, "Response");
            RuntimeClass returnClass = new RuntimeClass(returnClassName, null, siClass.Namespace, ClassTypes.ServiceInfrastructure, "public", string.Format("The response message for the {0} operation", caller.Name), returnClassName);
            outParameters = caller.InputParameters.FindAll(p => p.IsOutput || p.IsRef);

            string responseMessage;
            if (caller.ReturnType.IsVoid)
            {
                // Similar stnadard approach like Out and Ref for return type
                if (outParameters != null && outParameters.Count > 0)
                {
                    // In this case we are returning a rturn Type instead of void..
                    tupleToParamMap.Add(new ExtendedAttribute(new Attribute("businessOutput", outParameters[0].Name), "", outParameters[0].TypeName));
                    responseMessage = outParameters[0].TypeName;
                    outParameters[0].Name = "businessOutput";
                }
                else
                {
                    responseMessage = "String";
                }
            }
            else
            {
                responseMessage = caller.ReturnType.TypeName;
            }

            string[] iArray = new string[] { string.Format("ServiceResponse<{0}>", responseMessage) };
            returnClass.InterfaceImplementations = new List<string>(iArray);

            return returnClass;
        }

        /// <summary>
        /// Creates request metadata named root plus "Request", holding the in-parameters as fields
        /// and implementing ServiceRequest. It also records how each parameter is read from the
        /// business input.
        /// </summary>
        private RuntimeClass GetRequestClass(string classRootName, MethodSignature serviceInterfaceMethod, RuntimeClass siClass, CodeExpressionContext currentExpressionContext, out List<ExtendedAttribute> tupleToParamMap)
        {

            List<ClassField> parameters = serviceInterfaceMethod.FilterParameterList(MethodSignature.ParameterProcessingTypes.InParameters);
            tupleToParamMap = new List<ExtendedAttribute>(parameters.Count);
            // One input is read as "businessInput". Several are read as "businessInput.Item1",
            // "businessInput.Item2" and so on, matching the Item names of the tuple or
            // data-transfer class. No inputs leave the map empty.
            if (parameters.Count == 1)
            {
                ClassField cf = parameters[0];
                tupleToParamMap.Add(new ExtendedAttribute(new Attribute("businessInput", cf.Name), "", cf.TypeName));
            }
            else
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    tupleToParamMap.Add(new ExtendedAttribute(new Attribute(string.Format("businessInput.Item{0}", i + 1), parameters[i].Name), "", parameters[i].TypeName));
                }
            }

            string requestClassName = string.Format("{0}{1}", classRootName, "Request");
            RuntimeClass requestClass = new RuntimeClass(requestClassName, parameters, siClass.Namespace, ClassTypes.ServiceInfrastructure, "public", string.Format("The request message for the {0} operation", classRootName), requestClassName);
            string[] iArray = new string[] { "ServiceRequest" };
            requestClass.InterfaceImplementations = new List<string>(iArray);
      
            return requestClass;
        }


        
        #region Additional Logic For Merge of Previous Methods

        /// <summary>
        /// Returns the name recorded for the first entry whose data equals the paging info class
        /// name, compared ordinally, or null when there is none or the map is empty.
        /// </summary>
        private string GetPagingInfoInstanceNameFromBusinessInput(List<ExtendedAttribute> tupleToParamMap)
        {
            string result; 
            
            result = null;


            if (tupleToParamMap != null && tupleToParamMap.Count > 0)
            {
                ExtendedAttribute pagingInfoTupe = tupleToParamMap.Find(p => p.Data.ToString().Equals(_PagingInfoClassName, StringComparison.Ordinal));

                if (pagingInfoTupe != null)
                {
                    result = pagingInfoTupe.Name;
                }
            }

            return result;
        }





        /// <summary>
        /// Checks to see if a method signature makes use of external classes. Used to prevent the appending of 'using' statements of unneeded calsses
        /// </summary>
        /// <param name="Caller"></param>
        /// <returns></returns>
        private bool ContainsOnlySystemParameters(MethodSignature Caller)
        {
            // An empty parameter list counts as system-only. Any parameter that is not a primitive
            // value type, XmlDocument or XmlReader makes the result false.
            bool rtn = true;
            // all bizmethod input parameters            
            foreach (ClassField svcParam in Caller.InputParameters)
            {
                if (!(MetaType.IsPrimitiveValueType(svcParam.TypeName) || MetaType.IsXmlDocument(svcParam.TypeName) || MetaType.IsXmlReader(svcParam.TypeName)))
                {
                    rtn = false;
                }
            }

            return rtn;
        }

        /// <summary>
        /// Void, system XML and other system types need no messaging conversion.
        /// </summary>
        private bool ReturnsSystemType(ReturnType returnType)
        {
            return returnType.IsVoid || returnType.IsInSystemXml() || returnType.IsInSystem();
        }

        #endregion

        #region Create The Particular MethodSignature for a Service Class

        /// <summary>
        /// Writes the method's description into a buffer and substitutes it for the description
        /// placeholder in the method text.
        /// </summary>
        private static void IncludeWebMethodDescriptionText(MethodSignature Caller, StringBuilder methodText)
        {
            StringBuilder sb = new StringBuilder(50);
            using (StringWriter sw = new StringWriter(sb))
            {
                Caller.WriteDescription(sw);
            }
            methodText.Replace(PLACEHOLDER_METHOD_DESCRIPTION, sb.ToString());
        }

        #region Support for ServiceMapper
        #region Paging Info Type Conversion Methods
        /// <summary>
        /// Fills the paging info conversion template with the class name, the full name and the two
        /// comment texts.
        /// </summary>
        private StringBuilder GetPagingInfoTransformationMethods(string pagingInfoFullName, string pagingInfoClassName, string businessComments, string messagingComments)
        {
            StringBuilder returnValue = new StringBuilder(100).Append(QueriesAndMethods.METHOD_DEFINITION_BUSINESSSERVICE_SERVICEMAPPER_PAGINGINFO)
                .Replace(PLACEHOLDER_CLASSNAME_PAGINGINFO, pagingInfoClassName)
                .Replace(PLACEHOLDER_FULLNAME_PAGINGINFO, pagingInfoFullName)
                .Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_BUSINESS, businessComments)
                .Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_MESSAGING, messagingComments);


            return returnValue;
        }

        #endregion
        /// <summary>
        /// Fills the conversion template for one business class. Execute passes the class's
        /// extended name as the messaging class name and the mapped field assignments as the body.
        /// </summary>
        private StringBuilder GetTransformationMethods(string FullBizClassName, string MessagingClassName, string InputInstance, string FieldMappingList, string businessComments, string messagingComments)
        {
            StringBuilder returnValue = new StringBuilder(200)
                .Append(QueriesAndMethods.CODE_TEMPLATE_BUSINESSSERVICE_SERVICEMAPPER_MESSAGING_CONVERTS_METHODS)
                .Replace(PLACEHOLDER_SERVICEMAPPER_BUSINESS_FULLCLASSNAME, FullBizClassName)
                .Replace(PLACEHOLDER_SERVICEMAPPER_FIELDMAPPINGLIST, FieldMappingList)
                .Replace(PLACEHOLDER_SERVICEMAPPER_INPUTINSTANCENAME, InputInstance)
                .Replace(PLACEHOLDER_SERVICEMAPPER_MESSAGING_CLASSNAME, MessagingClassName)
                .Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_BUSINESS, businessComments)
                .Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_MESSAGING, messagingComments);


            return returnValue;
        }

        /// <summary>
        /// Emits one "knownTypes.Add(typeof(T));" line per type, each after a newline and 12
        /// spaces, inside a method named by DeriveGetKnownTypeMethodName. A null list gives an
        /// empty body.
        /// </summary>
        private StringBuilder GetKnownTypes(List<MetaType> knownTypes, RuntimeClass serviceClass)
        {
            StringBuilder sb = new StringBuilder();
            if (knownTypes != null)
            {
                knownTypes.ForEach(p => sb.AppendLine().AppendFormat("{0}knownTypes.Add(typeof({1}));", "            ", p.TypeName));
            }
            return new StringBuilder(100).Append(QueriesAndMethods.METHOD_DEFINITION_GETKNOWNTYPES)
                .Replace(PLACEHOLDER_SERVICEMAPPER_KNOWNTYPES, sb.ToString())
                .Replace(PLACEHOLDER_SERVICEMAPPER_KNOWNTYPES_METHODNAME, DeriveGetKnownTypeMethodName(serviceClass.Name));
        }

        /// <summary>
        /// "SalesService" gives "GetQueryResultTypesForSalesService". The known-types method and
        /// the ServiceKnownType attribute both use this, so their names always match.
        /// </summary>
        private string DeriveGetKnownTypeMethodName(string serviceName)
        {
            return string.Format("GetQueryResultTypesFor{0}", serviceName);
        }

        #endregion

        #endregion
    }
}
