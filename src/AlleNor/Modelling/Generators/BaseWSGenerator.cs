/*
 * Generates the source files of a web service layer from an entity model and returns them as
 * OutputStatement items. Execute builds them in a fixed order: one service mapper class; then, for
 * each business service, a service class, an optional interface and a request handler; then one
 * messaging class per primary model class plus the business paging info; and finally a Web.config.
 * Subclasses supply the technology-specific attributes, base classes, handler text and config text
 * through the abstract hooks. Conversion code comes from template strings whose placeholder tokens
 * are replaced with names, field mappings and comments. CreateInternalMethodCall builds each
 * service wrapper, which maps parameters through the mapper's GetBusinessClass and results back
 * through GetMessagingClass.
 */
using System;
using System.IO;
using System.Text;
using System.Data.SqlClient ;
using System.Data.SqlTypes;
using System.Collections.Generic;
using AlleNor;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Execute calls GetAdditionalNamespaces and GetWebConfigText once, GetServiceClassAttributes
    /// once per business service, and the four messaging hooks once per messaging class.
    /// </summary>
    public abstract class BaseWSGenerator: RuntimeStatements
    {

        /// <summary>
        /// These tokens sit inside the service mapper templates, and the two template-filling
        /// methods swap each one for its text with StringBuilder.Replace. Replace changes every
        /// occurrence, so one token may appear several times in a template.
        /// </summary>
        public const string PLACEHOLDER_SERVICEMAPPER_COMMENTS_BUSINESS = "/-*Comments_GetBusiness*-/";
        public const string PLACEHOLDER_SERVICEMAPPER_COMMENTS_MESSAGING = "/-*Comments_GetMessaging*-/";
        public const string PLACEHOLDER_SERVICEMAPPER_FIELDMAPPINGLIST = "/-*FieldMappingList*-/";
        public const string PLACEHOLDER_SERVICEMAPPER_BUSINESS_FULLCLASSNAME = "/-*BussinessOutputFullClassName*-/";
        public const string PLACEHOLDER_SERVICEMAPPER_MESSAGING_CLASSNAME = "/-*MessagingClass*-/";
        public const string PLACEHOLDER_SERVICEMAPPER_INPUTINSTANCENAME = "/-*InputInstance*-/";

        /// <summary>
        /// The paging pair is filled by GetPagingInfoTransformationMethods with the short and full
        /// names of the business paging class.
        /// </summary>
        public const string PLACEHOLDER_CLASSNAME_PAGINGINFO = "/-*PagingInfoClassName*-/";
        public const string PLACEHOLDER_FULLNAME_PAGINGINFO = "/-*PagingInfoFullName*-/";
        public const string PLACEHOLDER_SERVICEINTERFACE_FULLCLASSNAME = "/-*FullServiceInterfaceClassName*-/";
        public const string PLACEHOLDER_SERVICEINTERFACE_CLASSFILENAME = "/-*ServiceInterfaceClassFileName*-/";
        /// <summary>
        /// IncludeWebMethodDescriptionText replaces this token with the text the method signature
        /// writes as its description.
        /// </summary>
        public const string PLACEHOLDER_METHOD_DESCRIPTION = "/*-Desc-*/";

        /// <summary>
        /// These are the names of the two mapper methods the generated service code calls.
        /// GetBusinessTransformationStatements emits calls to the first and
        /// GetMessagingTransformationStatements to the second, so the mapper templates must declare
        /// methods with exactly these names.
        /// </summary>
        public const string NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETBUSINESS = "GetBusinessClass";
        public const string NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETMESSAGING = "GetMessagingClass";

        public const string NAME_DEFAULT_SERVICE_INTERFACE_CLASS = "ServiceInterface";
        /// <summary>
        /// Names the field in each generated service class that holds the business service. The
        /// field is declared in the class, initialized in the generated constructor and passed as
        /// the target of every wrapped call.
        /// </summary>
        public const string NAME_DEFAULT_SERVICEINTERFACE_BUSIESSSERVICE_FIELDNAME = "_BusinessService";
        public const string NAME_DEFAULT_SERVICEMAPPER_CLASSNAME = "ServiceMapper";

        /// <summary>
        /// When true, the service class itself carries the web operation attributes and no
        /// interface is emitted. When false, an interface is generated and listed as required for
        /// the class.
        /// </summary>
        private bool _PublishOnServiceClass;
        private string _ServiceNameSpace;
        private string _ServiceMapperClassName;
        private string _ServiceNamespaceAttribute;
        private string _ServiceDescription;
        private string _ServiceName;
        private string _ServiceInterfaceName;
        private ClassTypes _ServicePublicationType;
        /// <summary>
        /// Holds one entry per business service generated by Execute. The list is created empty in
        /// the constructor and only appended to, so running Execute a second time adds the entries
        /// again.
        /// </summary>
        private List<ServiceInfo> _ServicesInfo;
        /// <summary>
        /// Passed unchanged into every ServiceInfo entry.
        /// </summary>
        private IList<string> _bindingBehaviors;

        /// <summary>
        /// Returns the inheritance list for a service class. Execute passes the single generated
        /// interface name when services are not published on the class and null otherwise, and
        /// always passes null as the base class.
        /// </summary>
        protected internal abstract IList<string> ServiceInterfaceBaseClasses(IList<string> requiredInterfaces, string requiredBaseClass);
        public string ServiceNamespaceAttribute
        {
            get { return _ServiceNamespaceAttribute; }
            set { _ServiceNamespaceAttribute = value; }
        }
        /// <summary>
        /// Appended to the service class name to form the request handler file name.
        /// </summary>
        public abstract string RequestHandlerExtension {get;}
        
        /// <summary>
        /// Execute asks for this text only after every service has been added to ServicesInfo.
        /// </summary>
        protected abstract string GetWebConfigText();

        protected abstract ClassMemberCodeAttributes GetMessagingClassMemberCodeAttributes();
        protected abstract List<CodeAttribute> GetMessagingClassCodeAttributes(RuntimeClass messagingClass);
        protected abstract string[] GetAdditionalNamespaces();
        protected abstract StringBuilder GetRequestHandlerFile(string classFileName, string fullClassName);
        /// <summary>
        /// Returns the attribute lines for one web operation. CreateInternalMethodCall puts them on
        /// the wrapper only when publishing on the service class.
        /// </summary>
        protected abstract string[] GetWebOperationAttribute(MethodSignature ms, string operationName);
        protected abstract List<CodeAttribute> GetServiceClassAttributes();
        protected abstract IList<string> GetMessagingClassInheritance(RuntimeClass bizClass);
        /// <summary>
        /// Receives the non-collection fields of a model class and returns the field list its
        /// messaging class is built from.
        /// </summary>
        protected abstract List<ClassField> IncludeAdditioanlFields(List<ClassField> fields);
        

        public List<ServiceInfo> ServicesInfo
        {
            get { return _ServicesInfo; }
            set { _ServicesInfo = value; }
        }

        public string ServiceNameSpace
        {
            get { return _ServiceNameSpace; }
            set { _ServiceNameSpace = value; }
        }

        public string ServiceMapperClassName
        {
            get { return _ServiceMapperClassName; }
            set { _ServiceMapperClassName = value; }
        }

        public string ServiceDescription
        {
            get { return _ServiceDescription; }
            set { _ServiceDescription = value; }
        }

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



        /// <summary>
        /// Only the namespace and mapper class name must be non-empty, and the binding list
        /// non-null; the other names and descriptions are stored as given.
        /// </summary>
        public BaseWSGenerator(string xmldata, EntityModel eModel, Configuration config,
            string serviceNamespace, 
            string serviceMapperClassName, string serviceInterfaceClassName, string WebServiceName, string WebServiceDescription,
            string namespaceAttribute, bool publishOnServiceClass, ClassTypes servicePublicationType, IList<string> bindingBehaviors)
            : base(xmldata, eModel, config)
        {
            ExceptionGateway.CheckIsNullOrEmpty(serviceNamespace, "serviceNamespace");
            ExceptionGateway.CheckIsNullOrEmpty(serviceMapperClassName, "serviceMapperClassName");
            ExceptionGateway.CheckIsNull(bindingBehaviors, "bindings");
            

            this._ServiceNameSpace = serviceNamespace;
            this._ServiceMapperClassName = serviceMapperClassName;
            this._ServiceName = WebServiceName;
            this._ServiceDescription = WebServiceDescription;
            this._ServiceInterfaceName = serviceInterfaceClassName;
            this._ServicesInfo = new List<ServiceInfo >();
            this._PublishOnServiceClass = publishOnServiceClass;
            this._ServicePublicationType = servicePublicationType;
            this._ServiceNamespaceAttribute = namespaceAttribute;
            this._bindingBehaviors = bindingBehaviors;
        }

        /// <summary>
        /// Requires EntityModel.GetBusinessPagingInfo to return a class, since its Name is read
        /// directly.
        /// </summary>
        public override List<OutputStatement> Execute()
        {
            // This is an initial capacity only: the entity count plus room for the mapper and the
            // Web.config. With 3 entities it starts at 5 and grows as service and messaging files
            // are added.
            List<OutputStatement> ToReturn = new List<OutputStatement>(EntityModel.Entities.Count + 2);
            // These three using lines are passed to every service, interface and messaging class,
            // alongside the subclass namespaces.
            const string NamespaceDBTypeDeclarations = "using System.Data.SqlTypes;"
                , NamespaceSQLClient = "using System.Data.SqlClient;"
                , NamespaceData = "using System.Data;";
            string[] additionalNamespaces = GetAdditionalNamespaces();

            //Do the declaration of the mapper class and its methods
            RuntimeClass sMapperClass = null;
            // The mapper is a single public class in the service namespace. GetClass fills
            // sMapperClass through ref, so its Description can only be set afterwards.
            BaseClassCreator mapperClassCreator = new BaseClassCreator(_ServiceNameSpace, _ServiceMapperClassName, "public", null, true, ServicePublicationType, true, null, this);
            StringBuilder sMapperClassSource = mapperClassCreator.GetClass(ref sMapperClass);
            sMapperClass.Description = "Converts from messaging types to business type and from business types to messaging types";
            // Both comment texts are used as format strings, with a class name as the argument.
            string commentsMessaging = Comments.Comments_ServiceMapper_GetMessaging_Method;
            string commentsBusiness = Comments.Comments_ServiceMapper_GetBusiness_Method;
            //Add conversions from messaging paging info
            RuntimeClass boPagingInfo = EntityModel.GetBusinessPagingInfo();
            string boPagingInfoName = boPagingInfo.Name;
            string boPagingInfoFullName = boPagingInfo.GetFullName();
            //Trasformation to paging info
            StringBuilder PagingInfoMethods = GetPagingInfoTransformationMethods(boPagingInfoFullName, boPagingInfoName,
                   string.Format(commentsMessaging, boPagingInfoName), string.Format(commentsBusiness, boPagingInfoName));

            // The paging conversions are written first, so they come before the per-entity
            // conversions in the mapper.
            BaseClassCreator.ClassMemberWriter(PagingInfoMethods, sMapperClassSource);
            foreach (Entity Ent in EntityModel.Entities)
            {
                foreach (RuntimeClass Class in Ent.Classes)
                {
                    // Only primary model classes get conversion methods. The same filter selects
                    // the messaging classes further down, so each messaging class, paging info
                    // included, has a matching pair of mapper methods.
                    if (Class.Type == ClassTypes.PrimaryModel)
                    {
                        string biztypename = Class.GetFullName();
                        string mesTypeName = Class.Name;
                        // Builds the variable name for the incoming instance; for example,
                        // Customer becomes customer.
                        string InputInstance = CodeCreator.ChangeFirstCharacterToLower(mesTypeName).ToString();
                        // Produces assignment lines for each non-collection field, using val and
                        // the input instance name, indented twelve spaces to sit inside a method
                        // body.
                        string fieldMappingList = BaseClassCreator.MapFields(Class.GetNonCollectionFields(), "val", InputInstance, "            ").ToString();
                        string commentsSampleReturnType = string.Format(commentsBusiness, Class.Name);

                        StringBuilder statements = GetTransformationMethods(biztypename, mesTypeName, InputInstance, fieldMappingList, string.Format(commentsMessaging, string.Format(commentsBusiness, Class.Name)), commentsSampleReturnType);

                        BaseClassCreator.ClassMemberWriter(statements, sMapperClassSource);
                    }
                }
            }
            BaseClassCreator.AddClassComment(sMapperClass, sMapperClassSource);
            // The file name is the mapper class name plus .CodeGen.cs; for example, ServiceMapper
            // gives ServiceMapper.CodeGen.cs.
            StringBuilder filePath = new StringBuilder(_ServiceMapperClassName).Append(".CodeGen").Append(".cs");
            // The source goes through RemovePlaceHolders before it is stored, and every class and
            // interface source below takes the same step.
            RuntimeStatements.ClassStatement<RuntimeClass> mapperStatement = new RuntimeStatements.ClassStatement<RuntimeClass>(sMapperClass, BaseClassCreator.RemovePlaceHolders(sMapperClassSource), filePath, filePath, Config.VirtualLocation);
            mapperStatement.ContainerName = "App_Code";
            ToReturn.Add(mapperStatement);
            
            //Do the declaration of the Service and its methids
            foreach (RuntimeClass runTimeClass in EntityModel.BusinessServices)
            {
                // Both checks are needed: the cast below requires a BusinessServiceClass, and
                // entries of any other type are skipped.
                if (runTimeClass.Type == ClassTypes.BusinessService && runTimeClass is BusinessServiceClass)
                {
                    BusinessServiceClass BizService = (BusinessServiceClass)runTimeClass;
                    RuntimeClass bizServiceClass = null;
                    // The class name is the group name followed by the interface name; for
                    // example, Orders and ServiceInterface give OrdersServiceInterface. The same
                    // name is the base of the .cs file and of the handler file.
                    string curServiceName = new StringBuilder(50).Append(BizService.GroupName).Append(_ServiceInterfaceName).ToString();
                    List<ClassField> boServiceFields = new List<ClassField>(1);
                    // The class holds only this one field, typed by the business service's full
                    // name.
                    boServiceFields.Add(new ClassField(NAME_DEFAULT_SERVICEINTERFACE_BUSIESSSERVICE_FIELDNAME,
                        BizService.GetFullName(), false,false, false, null, false,false,false, Comments.Comments_ServiceMapper_BusinessServiceField, false, -1, false, false, false));

                    IList<string> requiredInterfaces = null;

                    // When not publishing on the class, the service class must implement an
                    // interface derived from its own name, which is generated further down.
                    if (!_PublishOnServiceClass)
                    {
                        requiredInterfaces = new string[] { RuntimeClass.GetInterfaceName(curServiceName) };
                    }
                    BaseClassCreator boClassCreator = new BaseClassCreator(_ServiceNameSpace,
                        curServiceName, "private", 
                        boServiceFields, false, ServicePublicationType, true, 
                        ServiceInterfaceBaseClasses(requiredInterfaces, null), null, _PublishOnServiceClass, this);
                    // The same attribute list is given both to the creator and to the resulting
                    // runtime class.
                    List<CodeAttribute> serviceAttributes = GetServiceClassAttributes();
                    
                    boClassCreator.ClassAttributes = serviceAttributes;
                    // No default constructor is written because a custom one that initializes the
                    // business service field is added next.
                    boClassCreator.WriteDefaultConstructor = false;

                    List<string> namespaces = new List<string>(additionalNamespaces.Length + 1);
                    namespaces.AddRange(additionalNamespaces);
                    
                    // Writes the class skeleton and returns the new runtime class through ref. The
                    // constructor and the wrappers are appended to boClassSource afterwards.
                    StringBuilder boClassSource = boClassCreator.GetClass(ref bizServiceClass, namespaces, new string[] { NamespaceDBTypeDeclarations, NamespaceSQLClient, NamespaceData });
                    bizServiceClass.ClassAttributes = serviceAttributes;

                    
                    //Add the constructor of the service, it must initialize the service field
                    StringBuilder constructorStmnt = boClassCreator.GetConstructor();
                    // The constructor body receives the business service's initialization
                    // statement for the field, indented twelve spaces.
                    boClassCreator.MethodLineWriter(new StringBuilder(50).Append(BizService.GetAsInitializationStatement(NAME_DEFAULT_SERVICEINTERFACE_BUSIESSSERVICE_FIELDNAME)), constructorStmnt, "            ");

                    BaseClassCreator.ClassMemberWriter(constructorStmnt, boClassSource);

                    MemberSignatureManager msManager = new MemberSignatureManager();
                    // Every method gets its Value before any wrapper is built, from one manager
                    // shared by all methods of this service. CreateInternalMethodCall later uses
                    // Value as the operation name.
                    foreach (MethodSignature ms in BizService.MethodSignatures)
                    {
                        List<string> reserved = new List<string>(1);
                        reserved.Add(ms.Name);
                        ms.Value = msManager.GetUniqueSignature(reserved, ms.Name).ToString();
                    }
                    foreach (MethodSignature Methodsignature in BizService.MethodSignatures)
                    {
                        // Each wrapper is written into the service source, and its signature is
                        // recorded on the runtime class. This way the class lists every wrapper
                        // before the interface is generated from it.
                        MethodSignature CallerSignature = CreateInternalMethodCall(boClassSource , Methodsignature, null, false);
                        bizServiceClass.MethodSignatures.Add(CallerSignature);
                    }
                    StringBuilder boFileName = new StringBuilder(curServiceName).Append(".cs");
                    // Service classes are stored under App_Code with the same file name as their
                    // .cs builder.
                    RuntimeStatements.ClassStatement<RuntimeClass> serviceStatement = new RuntimeStatements.ClassStatement<RuntimeClass>(bizServiceClass, BaseClassCreator.RemovePlaceHolders(boClassSource), boFileName, boFileName, Config.VirtualLocation);
                    serviceStatement.ContainerName = "App_Code";
                    ToReturn.Add(serviceStatement);
                    if (!_PublishOnServiceClass)
                    {
                        //Create the interface for this service
                        bizServiceClass.AttachCodeAttributesToInterface = true;
                        // The interface is generated from the runtime class with only its methods
                        // section, and gets its own file named after the interface.
                        StringBuilder boInterface = BaseClassCreator.GetInterface(true, bizServiceClass, additionalNamespaces, new string[] { NamespaceDBTypeDeclarations, NamespaceSQLClient, NamespaceData }, new InterfaceSections[] { InterfaceSections.Methods });
                        string interfaceName = bizServiceClass.GetInterfaceName();

                        StringBuilder interfaceFileName = new StringBuilder(interfaceName).Append(".cs");
                        OutputStatement insterfaceSTmnt = new OutputStatement(BaseClassCreator.RemovePlaceHolders(boInterface), interfaceFileName, interfaceFileName, Config.VirtualLocation);
                        insterfaceSTmnt.ContainerName = "App_Code";
                        ToReturn.Add(insterfaceSTmnt);
                        
                        // Here the contract is the interface's full name. When publishing on the
                        // class, both names are the class's full name.
                        _ServicesInfo.Add(new ServiceInfo(bizServiceClass.GetFullName(), bizServiceClass.GetFullNameAsInterfaceName().ToString(), _bindingBehaviors));
                    }
                    else
                    {
                        string returnValue = bizServiceClass.GetFullName();
                        _ServicesInfo.Add(new ServiceInfo(returnValue, returnValue, _bindingBehaviors));
                    }
                    //Output the request Handler if applicable
                    StringBuilder handlerFileName = new StringBuilder(curServiceName).Append(RequestHandlerExtension);
                    ToReturn.Add(new OutputStatement(GetRequestHandlerFile(boFileName.ToString(), bizServiceClass.GetFullName()), handlerFileName, handlerFileName, Config.VirtualLocation));
                }
            }

            //Do the declaration of the messaging classes required
            List<RuntimeClass> MessagingClassesToGenerate = new List<RuntimeClass> ();
            // Classes are collected in entity order, and paging info is appended last.
            foreach(Entity Ent in EntityModel.Entities)
            {
                foreach (RuntimeClass Class in Ent.Classes)
                {
                    if (Class.Type == ClassTypes.PrimaryModel)
                    {
                        MessagingClassesToGenerate.Add(Class);
                    }
                }
            }
            MessagingClassesToGenerate.Add(boPagingInfo);
            foreach (RuntimeClass Class in MessagingClassesToGenerate)
            {
                List<ClassField> CurClassFields = Class.GetNonCollectionFields();
                // Each messaging class keeps the model class's short name but lives in the service
                // namespace, with fields taken from IncludeAdditioanlFields.
                BaseClassCreator MessageingClassCreator = new BaseClassCreator(_ServiceNameSpace, Class.Name, "public", IncludeAdditioanlFields(CurClassFields), true, ServicePublicationType, true, GetMessagingClassInheritance(Class), GetMessagingClassMemberCodeAttributes(), true, this);
                MessageingClassCreator.WriteDefaultConstructor = false;
                MessageingClassCreator.ClassAttributes = GetMessagingClassCodeAttributes(Class);

                RuntimeClass MessagingClass = null;
                StringBuilder MessageingClassSource = MessageingClassCreator.GetClass(ref MessagingClass, additionalNamespaces, new string[] { NamespaceDBTypeDeclarations, NamespaceSQLClient, NamespaceData });
                BaseClassCreator.AddClassComment(MessagingClass, MessageingClassSource);

                StringBuilder fileName = new StringBuilder(Class.Name).Append(".cs");
                RuntimeStatements.ClassStatement<RuntimeClass> boClass = new RuntimeStatements.ClassStatement<RuntimeClass>(MessagingClass, BaseClassCreator.RemovePlaceHolders(MessageingClassSource), fileName, fileName, Config.VirtualLocation);
                // Messaging classes go into a subfolder of App_Code, apart from the mapper and
                // service classes.
                boClass.ContainerName = "App_Code\\MessagingClasses";
                ToReturn.Add(boClass);
            }
            // Web.config is added last, after ServicesInfo holds every service.
            ToReturn.Add(new OutputStatement(GetWebConfigText(), "Web.config", "Web.config", Config.VirtualLocation));

            return ToReturn;
        }

        /// <summary>
        /// Renames the parameters in place and requires a non-empty prefix.
        /// </summary>
        private void AddPrefixToNonPrimitiveParameters(MethodSignature mSign, string prefix)
        {
            ExceptionGateway.CheckIsNullOrEmpty(prefix);
            foreach (ClassField mParameter in mSign.InputParameters)
            {
                AddPrefixToNonPrimitiveParameter(prefix, mParameter);
            }
        }
        /// <summary>
        /// For example, prefix b and a parameter customer of a model type give bcustomer. A
        /// parameter whose type MetaType.IsInSystem accepts keeps its name.
        /// </summary>
        private static ClassField AddPrefixToNonPrimitiveParameter(string prefix, ClassField cf)
        {
            if (!MetaType.IsInSystem(cf.TypeName))
            {
                cf.Name = prefix + cf.Name;
            }
            return cf;
        }

        /// <summary>
        /// Pairs parameters by index, so both signatures must list their parameters in the same
        /// order and the business one must have at least as many. Each caller parameter of a
        /// non-system type yields one line declaring the prefixed business variable, qualified by
        /// its namespace, assigned from the mapper's GetBusinessClass call on the caller variable,
        /// such as customer. System-typed parameters yield no line, and the list is empty when no
        /// parameter needs conversion.
        /// </summary>
        private List<string> GetBusinessTransformationStatements(MethodSignature caller, MethodSignature businessServiceMethod)
        {
            List<string> statements = new List<string>(2);
            for (int i = 0; i < caller.InputParameters.Count; i++)
            {
                ClassField bsPara = caller.InputParameters[i];
                ClassField boPara = businessServiceMethod.InputParameters[i];

                if (!MetaType.IsInSystem(bsPara.TypeName))
                {
                    string vVariableName = bsPara.Name;
                    statements.Add(new StringBuilder(50)
                        .Append("            ")
                        .Append(boPara.NamespaceName)
                        .Append('.')
                        .Append(boPara.GetDeclaration())
                        .Append(" = ")
                        .Append(_ServiceMapperClassName)
                        .Append('.')
                        .Append(NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETBUSINESS)
                        .Append('(').Append(vVariableName)
                        .Append(");")
                        .ToString());
                }
            }
            return statements;
        }
        /// <summary>
        /// Returns an empty string for primitive value types. Otherwise it returns a line declaring
        /// variableName and assigning a converted result. The generated code reads a variable named
        /// _Val, so it depends on the wrapper holding the business result under that name.
        /// </summary>
        private string GetMessagingTransformationStatements(ReturnType returnValueOfBusinessCall, string variableName)
        {

            string resultMsgStmt;
            if (!MetaType.IsPrimitiveValueType(returnValueOfBusinessCall.TypeName))
            {
                StringBuilder statement = returnValueOfBusinessCall.GetDeclaration(variableName, false).Insert(0, "            ").Append(" = ");
                // Collections are converted item by item with List.ConvertAll and an anonymous
                // delegate that calls the mapper's GetMessagingClass on each element p. A single
                // object gets one direct call on _Val.
                if (returnValueOfBusinessCall.IsCollection)
                {
                    statement.Append("_Val")
                        .Append(".ConvertAll<")
                        .Append(returnValueOfBusinessCall.ItemTypeName).Append(">(")
                        .Append("delegate(")
                        .Append(returnValueOfBusinessCall.GetFullItemTypeName())
                        .Append(" p) { return ")
                        .Append(_ServiceMapperClassName).Append('.').Append(NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETMESSAGING)
                        .Append("(p); });");
                }
                else
                {
                    statement.Append(_ServiceMapperClassName)
                        .Append('.')
                        .Append(NAME_DEFAULT_SERVICEMAPPER_METHODNAME_GETMESSAGING)
                        .Append('(')
                        .Append("_Val")
                        .Append(");");
                }
                resultMsgStmt = statement.ToString();
            }
            else
            {
                resultMsgStmt = string.Empty;
            }
            return resultMsgStmt;
        }

        /// <summary>
        /// Writes a public wrapper that forwards to the business service field into ClassMainLine
        /// and returns the caller signature. The wrapper is named newMethodName when given,
        /// otherwise the business method's name, and is renamed to its Value when publishing on the
        /// service class. Which input and result mappings it gets depends on the query type.
        /// </summary>
        protected internal MethodSignature CreateInternalMethodCall(StringBuilder ClassMainLine, MethodSignature BizServiceMethod, string newMethodName, bool isStatic)
        {
            MethodSignature Caller = new MethodSignature(BizServiceMethod, string.IsNullOrEmpty(newMethodName) ? BizServiceMethod.Name:newMethodName);

            string CurClassAccessModifier = "public";

            string boServiceFieldName = NAME_DEFAULT_SERVICEINTERFACE_BUSIESSSERVICE_FIELDNAME;
            string boReturnValueName = null;
            List<string> incommingParameterMapping = null;
            List<string> returnValueMapping = null;
            // A separate signature for the business call, whose non-system parameters get the b
            // prefix. The declared business variables then do not share names with the incoming
            // messaging parameters they are converted from.
            MethodSignature BusinessServiceMethod = new MethodSignature(BizServiceMethod, BizServiceMethod.Name);
            AddPrefixToNonPrimitiveParameters(BusinessServiceMethod, "b");
            switch (Caller.QueryType)
            {
                // Query types map both the inputs and the result to the variable retval, then jump
                // to the shared Delete branch that writes the wrapper.
                case DBStatementTypes.GetAllQuery:
                case DBStatementTypes.ForeignKeysQuery:
                case DBStatementTypes.PagedResultsetGetAllQuery:
                case DBStatementTypes.PagedResultsetForeignKeysQuery:
                case DBStatementTypes.CustomQuery:
                case DBStatementTypes.ResolvedQuery:
                case DBStatementTypes.PagedCustomQuery:
                case DBStatementTypes.SearchQuery:
                case DBStatementTypes.PagedSearchQuery:
                    incommingParameterMapping = GetBusinessTransformationStatements(Caller, BusinessServiceMethod);

                    returnValueMapping = new List<string>(1);
                    returnValueMapping.Add(GetMessagingTransformationStatements(BusinessServiceMethod.ReturnType, "retval"));
                    boReturnValueName = "retval";
                    goto case DBStatementTypes.Delete;
                // Primary key lookups map only the result, so no input conversion lines are
                // produced.
                case DBStatementTypes.PrimaryKeysQuery :
                    
                    returnValueMapping = new List<string>(1);
                    returnValueMapping.Add(GetMessagingTransformationStatements(BusinessServiceMethod.ReturnType, "retval"));
                    boReturnValueName = "retval";
                    goto case DBStatementTypes.Delete;
                // Insert and optimistic update map only the inputs; no result mapping and no
                // return value name are set.
                case DBStatementTypes.Insert:
                    incommingParameterMapping = GetBusinessTransformationStatements(Caller, BusinessServiceMethod);
                   
                    goto case DBStatementTypes.Delete;
                case DBStatementTypes.OptimisticUpdate:
                    incommingParameterMapping = GetBusinessTransformationStatements(Caller, BusinessServiceMethod);
                   
                    goto case DBStatementTypes.Delete;
                // Delete, primary key delete and entity count arrive with null mappings unless one
                // of the cases above jumped here with its lists already set.
                case DBStatementTypes.Delete :
                case DBStatementTypes.PrimaryKeyDelete:
                case DBStatementTypes.EntityCount:
                    string[] attribs;
                    // Attributes go on the wrapper only when the class itself is published, and
                    // the method name then becomes the Value assigned in Execute.
                    if (_PublishOnServiceClass)
                    {
                        attribs = GetWebOperationAttribute(Caller, Caller.Value);
                        Caller.Name = Caller.Value;
                    }
                    else
                    {
                        GetWebOperationAttribute(Caller, Caller.Value);
                        attribs = null;
                    }
                    StringBuilder returnBuilder = Caller.WrapInternalCall(BusinessServiceMethod, "        ", "            ", CurClassAccessModifier, isStatic, boServiceFieldName, incommingParameterMapping, returnValueMapping, boReturnValueName, attribs, true, false) ;
                    BaseClassCreator.ClassMemberWriter(returnBuilder, ClassMainLine);
                    return Caller;
                // Any other query type stops generation with a NotImplementedException that names
                // the type.
                default:
                    throw new NotImplementedException("The specified DBStatementType was not implemented: " + Caller.QueryType);

            }
        }

       

        /// <summary>
        /// Writes the caller's description into a buffer, then puts it wherever the description
        /// placeholder appears in methodText.
        /// </summary>
        private static void IncludeWebMethodDescriptionText(MethodSignature Caller, StringBuilder methodText)
        {
            StringBuilder descriptionText = new StringBuilder(50);
            using (StringWriter sourceWriter = new StringWriter(descriptionText))
            {
                Caller.WriteDescription(sourceWriter);
            }
            methodText.Replace(PLACEHOLDER_METHOD_DESCRIPTION, descriptionText.ToString());
        }


        /// <summary>
        /// Fills the paging info conversion template. For example, with a class named PagingInfo,
        /// every class-name token becomes PagingInfo and every full-name token becomes its
        /// namespace-qualified name.
        /// </summary>
        private StringBuilder GetPagingInfoTransformationMethods(string PagingInfoFullName, string PagingInfoClassName, string businessComments, string messagingComments)
        {
            return new StringBuilder(100).Append(QueriesAndMethods.METHOD_DEFINITION_BUSINESSSERVICE_SERVICEMAPPER_PAGINGINFO)
                .Replace(PLACEHOLDER_CLASSNAME_PAGINGINFO, PagingInfoClassName)
                .Replace(PLACEHOLDER_FULLNAME_PAGINGINFO, PagingInfoFullName)
                .Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_BUSINESS, businessComments)
                .Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_MESSAGING, messagingComments);
        }

        /// <summary>
        /// Fills the conversion template for one model class. The replacements run in sequence, so
        /// their order matters only if a value passed in itself contained another token.
        /// </summary>
        private StringBuilder GetTransformationMethods(string FullBizClassName, string MessagingClassName, string InputInstance, string FieldMappingList, string businessComments, string messagingComments)
        {
            return new StringBuilder(200).Append(QueriesAndMethods.CODE_TEMPLATE_BUSINESSSERVICE_SERVICEMAPPER_MESSAGING_CONVERTS_METHODS).
                Replace(PLACEHOLDER_SERVICEMAPPER_BUSINESS_FULLCLASSNAME, FullBizClassName).
                Replace(PLACEHOLDER_SERVICEMAPPER_FIELDMAPPINGLIST, FieldMappingList).
                Replace(PLACEHOLDER_SERVICEMAPPER_INPUTINSTANCENAME, InputInstance).
                Replace(PLACEHOLDER_SERVICEMAPPER_MESSAGING_CLASSNAME, MessagingClassName).
                Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_BUSINESS, businessComments).
                Replace(PLACEHOLDER_SERVICEMAPPER_COMMENTS_MESSAGING, messagingComments);
        }
    }
}
