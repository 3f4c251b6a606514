/*
 * Generates the WCF publication of an entity model, in either a plain SOAP-style mode or a REST
 * mode (GenerateWcfRest or GenerateWcfRestCustomSerialization). The base WSGenerator drives
 * generation and calls the overrides here to pick attributes, inheritance, extra fields,
 * return-type and parameter remapping, and output files such as config, Global.asax, route manager
 * and ServiceHostFactory. The constructor has to run first: it merges the default REST class and
 * operation attribute templates into the configured attribute arrays, which
 * GetWebOperationAttribute and the service class attributes later read. Nearly every override
 * branches on the same two REST flags, so the two modes stay consistent only if each check tests
 * both.
 */
using System;
using System.Text;
using System.Linq;
using System.Data;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Remoting.Contexts;
using AlleNor;
using AlleNor.Data;

using AlleNor.Modelling.GenerationManagement;

using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.MetaData.WCF;
using AlleNor.DBMS;
using System.Xml.Serialization;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// WCF flavour of WSGenerator; its settings come from Config, and the configured attribute
    /// arrays it inherits are rewritten in the constructor when REST is on.
    /// </summary>
    public class WCFGenerator : WSGenerator
    {
        /// <summary>
        /// Marker in the default config template that is replaced by the framework 4 startup
        /// section, or by an empty string.
        /// </summary>
        private const string PLACEHOLDER_CONFIG_STARTUP_SECTION = "[Configuration.StartUp]";
        /// <summary>
        /// Marker in both config templates where the serialized service model, or the discovery
        /// service fragment in REST mode, is inserted.
        /// </summary>
        private const string PLACEHOLDER_CONFIG_SERVICEMODEL_SECTION = "[System.ServiceModel]";
        private const string PLACEHOLDER_CONFIG_APPSETTINGS = "/-*appSettings*-/";
        /// <summary>
        /// Marker in the ServiceHostFactory template that receives the service namespace.
        /// </summary>
        private const string PLACEHOLDER_SERVICEHOSTFACTORY_NAMESPACE = "/-*ServiceNamespace*-/";
        /// <summary>
        /// Name of the extra field added by IncludeAdditionalFields outside REST mode; it is also
        /// excluded from DataMember tagging.
        /// </summary>
        private const string NAME_EXTENSIONDATA = "ExtensionData";
        private const string TYPENAME_EXTENSIONDATAOBJECT = "ExtensionDataObject";

        /// <summary>
        /// Class name that GetRequestHandlerFile joins to ServiceNamespace, so it must match the
        /// class in the ServiceHostFactory template written by Execute.
        /// </summary>
        public const string NAME_SERVICEHOST_FACTORY = "ServiceHostFactory";
        public const string NAME_DEFAULT_SERVICENAME = "WCFDefaultHttpWebsite";

        private const string DESCRIPTION_WCF_REST_FORMATFIELD = "The format of the data that should be returned like 'xml', 'json', 'jsonp', 'text'";
        private const string DESCRIPTION_WCF_REST_WRAPPERFIELD = "A client provided text that will wrap the resulting string. To return the data as a call-back method call 'ObjectCallback', pass the following string 'ObjectCallback($)'.";

        #region Public properties

        /// <summary>
        /// Set only by the constructor, and true only in REST mode; GetWebOperationAttribute then
        /// also returns the operation attribute strings for use on the service class.
        /// </summary>
        private bool _PublishOnServiceClass;
        protected override bool PublishOnServiceClass
        {
            get { return _PublishOnServiceClass; }
            set { _PublishOnServiceClass = value; }
        }
        #endregion

        /// <summary>
        /// Template that replaces a configured DataContract class attribute when message contracts
        /// are used; its $ClassName$ and $ServiceNamespace$ keys are filled from the metadata that
        /// GetMessagingClassCodeAttributes attaches.
        /// </summary>
        private string _MessageContractAttribute = "[MessageContract(WrapperName = \"$ClassName$\", WrapperNamespace = \"$ServiceNamespace$\")]";
        /// <summary>
        /// Template that replaces a configured DataMember member attribute when message contracts
        /// are used.
        /// </summary>
        private string _MessageBodyMember = "[MessageBodyMember(Name = \"$FieldName$\")]";

        #region Constructor

        /// <summary>
        /// ServiceName and ServiceNamespaceAttribute come from config.WCFServiceName and
        /// config.WCFNamespaceAttribute through the base constructor; an empty name falls back to
        /// NAME_DEFAULT_SERVICENAME.
        /// </summary>
        public WCFGenerator(string xmldata, EntityModel eModel, Configuration config)
            : base(xmldata, eModel, config, config.WCFServiceName, config.WCFNamespaceAttribute, false, ClassTypes.ServicePublicationWCF)
        {
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                _PublishOnServiceClass = true;
            }

            if (string.IsNullOrEmpty(ServiceName))
            {
                ServiceName = NAME_DEFAULT_SERVICENAME;
            }

            // The two merges must happen here, before the base Execute reads
            // MethodAttributeServiceInterfaceClass and ClassAttributeServiceInterfaceClass; in
            // REST mode they leave both arrays non-empty.
            ProcessForWcfRestOperationAttributes();
            ProcessForWcfRestServiceAttributes();
        }
        #endregion

        /// <summary>
        /// Custom serialization mode: every non-void operation is published as returning a Stream,
        /// and the operation gains Format and Wrapper parameters that tell the stream writer how to
        /// shape the output.
        /// </summary>
        void RemapAllReturnTypesToStream(MethodSignature mSign, ReturnType queryResultReturnType)
        {
            ReturnType rt = mSign.ReturnType;
            if (!rt.IsVoid)
            {
                // The conversion statements wrap the original result, or the query result when the
                // method is paged, into HttpServiceMapper.GetStream.
                ReturnTypeRemappingInfo rth = new ReturnTypeRemappingInfo(new ReturnType(MetaType.GetStream()),
                    GetConversionStringFormat(queryResultReturnType, mSign, true),
                    ClassField.CreateDetachedClassField("Format", "String", "System", DESCRIPTION_WCF_REST_FORMATFIELD, -1, false),
                    ClassField.CreateDetachedClassField("Wrapper", "String", "System", DESCRIPTION_WCF_REST_WRAPPERFIELD, -1, false));

                // Keeps the original type name in the new description, so documentation still says
                // which type the stream carries.
                rth.RemappedReturnType.Description = string.Format("Serialized '{0}'.{1}{2} ", rt.TypeName, Environment.NewLine, rt.Description);
                rt.ReMappedReturnTypeInfo = rth;
            }
        }

        /// <summary>
        /// Non-custom mode: only paged methods are remapped, and only when RemapReturnType built a
        /// query result type; otherwise the return type stays as it is.
        /// </summary>
        void RemapPagedReturnTypesToQueryResult(MethodSignature mSign, ReturnType queryResultReturnType)
        {
            if (queryResultReturnType != null)
            {
                ReturnType rt = mSign.ReturnType;
                ReturnTypeRemappingInfo rth = new ReturnTypeRemappingInfo(queryResultReturnType,
                    GetConversionStringFormat(queryResultReturnType, mSign, false));

                rth.RemappedReturnType.Description = string.Format("Query Result containing a list of '{0}' and the total count of items returnable by the query.{1}{2} ", rt.ItemTypeName, Environment.NewLine, rt.Description);
                rt.ReMappedReturnTypeInfo = rth;
            }
        }

        /// <summary>
        /// Builds the generic query-result base for the method's item type in AlleNor.WS, then
        /// derives a concrete, non-generic type from it.
        /// </summary>
        ReturnType CreateQueryResultBasedReturnType(ReturnType returnType)
        {
            MetaType bt = MetaType.ConstructGenericType(WSGenerator.NAME_QUERYRESULT_CLASS, "AlleNor.WS", returnType.ItemTypeName, returnType.ItemNamespace, true);
            ReturnType rt = CreateQueryResultReturnTypeBasedOnInheritance(bt);
            return rt; ;
        }

        /// <summary>
        /// Caches the derived type in AdditionalInheritanceOnlyTypes, keyed by the generic base
        /// type name, so that each paged method with the same item type shares one derived class.
        /// For item type Customer the new type is named Customer followed by
        /// NAME_QUERYRESULT_CLASS, in the item's namespace, and it records the generic base in
        /// UserDefinedType.
        /// </summary>
        ReturnType CreateQueryResultReturnTypeBasedOnInheritance(MetaType baseType)
        {
            string typeToInheritName = baseType.TypeName;
            MetaType mtt;
            if (!AdditionalInheritanceOnlyTypes.ContainsKey(typeToInheritName))
            {
                string typeName = string.Format("{0}{1}", baseType.ItemTypeName, WSGenerator.NAME_QUERYRESULT_CLASS);
                mtt = new MetaType(typeName, baseType.ItemNamespace);
                mtt.UserDefinedType = typeToInheritName;

                AdditionalInheritanceOnlyTypes[typeToInheritName] = mtt;
            }
            else
            {
                mtt = AdditionalInheritanceOnlyTypes[typeToInheritName];
            }

            // BaseType keeps the generic type, which GetConversionStringFormat reads as the
            // conversion source.
            return new ReturnType(mtt) { BaseType = baseType };
        }

        /// <summary>
        /// Returns the statements that turn the service result into the published return value. In
        /// them, $ stands for the result of the underlying call and # is the placeholder for the
        /// format input that GetStream receives. Without a query result there is one statement,
        /// either $ or GetStream(#, $); with one there are two: a declaration of the temporary
        /// response that converts $ with bPagingInfo, then either that temporary or its stream.
        /// </summary>
        string[] GetConversionStringFormat(ReturnType queryResultReturnType, MethodSignature mSign, bool returnStream)
        {
            List<string> reMappingStatements;
            if (queryResultReturnType != null)
            {
                string tmpResponseObject = WSGenerator.NAME_SERVICE_TMP_RESPONSE;
                reMappingStatements = new List<string>(2);

                // The source type of the conversion is the full name of the generic base item
                // type; a defined expression context may rewrite it.
                string functionOutput = queryResultReturnType.BaseType.GetFullItemTypeName().ToString();
                var ec = mSign.ExpressionContext;
                if (ec.IsDefined)
                {
                    functionOutput = mSign.ExpressionContext.ProccessReturnType(functionOutput);
                }
                reMappingStatements.Add(string.Format("{0} {1} = {2}", queryResultReturnType.TypeName, tmpResponseObject, string.Format("ServiceMapper.Convert<{0},{1}>($, bPagingInfo)", functionOutput, queryResultReturnType.TypeName)));
                if (returnStream)
                {
                    reMappingStatements.Add(string.Format("HttpServiceMapper.GetStream(#, {0})", tmpResponseObject));
                }
                else
                {
                    reMappingStatements.Add(tmpResponseObject);
                }
            }
            else
            {
                reMappingStatements = new List<string>(1);
                if (returnStream)
                {
                    reMappingStatements.Add("HttpServiceMapper.GetStream(#, $)");
                }
                else
                {
                    reMappingStatements.Add("$");
                }
            }
            return reMappingStatements.ToArray();
        }

        /// <summary>
        /// Fills the namespace into the ServiceHostFactory class template; only Execute uses it,
        /// and only in plain (non-library, non-REST) mode.
        /// </summary>
        private string GetServiceHostFactoryClass()
        {
            return new StringBuilder(ServicePublicationResources.TEMPLATE_CLASS_SERVICEHOSTFACTORY)
                .Replace(PLACEHOLDER_SERVICEHOSTFACTORY_NAMESPACE, ServiceNamespace)
                .ToString();
        }

        /// <summary>
        /// Serializes a config element tree to text; the writer is disposed before the builder is
        /// returned, so all output has been written.
        /// </summary>
        private StringBuilder GetServiceModelFragment(GenericElement serviceModel)
        {
            StringBuilder sb = new StringBuilder(100);
            using (StringWriter sw = new StringWriter(sb))
            {
                serviceModel.WriteText(sw);
            }
            return sb;
        }
        #region GetMessagingClassMemberCodeAttributes methods

        /// <summary>
        /// Fallback when no member attributes are configured: every member gets DataMember except
        /// the ExtensionData field.
        /// </summary>
        private List<ClassMemberCodeAttributes> InternalGetMessagingClassMemberCodeAttributes()
        {
            ClassMemberCodeAttributes cmc = new ClassMemberCodeAttributes(new CodeAttribute("DataMember"));
            cmc.ExcludedMembers.Add(WCFGenerator.NAME_EXTENSIONDATA);
            return new List<ClassMemberCodeAttributes>(1) { cmc };
        }
        #endregion

        #region GetMessagingClassCodeAttributes methods
        /// <summary>
        /// Fallback when no class attributes are configured: a DataContract attribute with the
        /// class's name and namespace.
        /// </summary>
        private List<CodeAttribute> InternalGetMessagingClassCodeAttributes(RuntimeClass messagingClass)
        {
            CodeAttribute dcAtt = new CodeAttribute("DataContract");
            dcAtt.AddParameter("Name", messagingClass.Name, true);
            dcAtt.AddParameter("Namespace", messagingClass.Namespace, true);

            return new List<CodeAttribute>(new CodeAttribute[] { dcAtt });
        }
        #endregion

        #region GetWebOperationAttribute methods

        /// <summary>
        /// Fallback for non-REST mode with no configured operation attributes: it attaches
        /// OperationContract, with the SOAP action namespace/operationName, and a wrapped-request
        /// WebInvoke directly to the signature. It returns null, so nothing is put on the service
        /// class.
        /// </summary>
        private string[] InternalGetWebOperationAttribute(MethodSignature ms, string operationName, string serviceClassNamespace)
        {
            ms.AttachCodeAttributesToInterface = true;

            CodeAttribute singleWebAtt = new CodeAttribute("WebInvoke");
            singleWebAtt.AddParameter("BodyStyle", "WebMessageBodyStyle.WrappedRequest", false);

            CodeAttribute operationAtt = new CodeAttribute("OperationContract");
            operationAtt.AddParameter("Name", operationName, true);

            string soapAction = string.Format("{0}/{1}", serviceClassNamespace, operationName);
            operationAtt.AddParameter("Action", soapAction, true);
            ms.CodeAttributes = new List<CodeAttribute>(new CodeAttribute[] { operationAtt, singleWebAtt });
            return null;
        }
        #endregion

        #region GetServiceClassAttributes methods
        /// <summary>
        /// An empty namespace or name falls back to the generator's configured value, and a
        /// parameter is omitted when that is empty as well, so the attribute can be a bare
        /// ServiceContract.
        /// </summary>
        protected override List<CodeAttribute> InternalGetServiceClassAttributes(string serviceName, string serviceNamespace, string serviceDescription)
        {
            List<CodeAttribute> atts = new List<CodeAttribute>(1);
            CodeAttribute wsAtt = new CodeAttribute("ServiceContract");
            serviceNamespace = string.IsNullOrEmpty(serviceNamespace) ? ServiceNamespaceAttribute : serviceNamespace;
            serviceName = string.IsNullOrEmpty(serviceName) ? ServiceName : serviceName;
            if (!string.IsNullOrEmpty(serviceNamespace))
            {
                wsAtt.AddParameter("Namespace", serviceNamespace, true);
            }

            if (!string.IsNullOrEmpty(serviceName))
            {
                wsAtt.AddParameter("Name", serviceName, true);
            }

            atts.Add(wsAtt);
            return atts;
        }
        #endregion

        protected override void ExcludeSpecificFieldsFromPublication(RuntimeClass bizClass)
        {
        }

        /// <summary>
        /// Only REST mode has a discovery service; its full name is
        /// ServiceNamespace.DiscoveryService. In other modes both the out name and the returned
        /// model are null.
        /// </summary>
        protected override GenericElement CreateDiscoveryService(out string discoveryServiceFullName)
        {
            DirEnabledRestSrvModel dsm = null;
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                discoveryServiceFullName = string.Format("{0}.{1}", ServiceNamespace, "DiscoveryService");
                dsm = new DirEnabledRestSrvModel(discoveryServiceFullName);
            }
            else
            {
                discoveryServiceFullName = null;
            }
            return dsm;
        }

        /// <summary>
        /// Gives REST model classes the bodies of IKeyNamesProvider and, optionally,
        /// IVersionMarker. GetMessagingClassInheritance adds those interfaces to primary model
        /// classes, so the two lists must change together.
        /// </summary>
        protected override void AddCompulsoryMessagingClassDefinitionText(RuntimeClass bizClass)
        {
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                string companionTypeName = null;
                // Builds a query-string pattern from the primary key fields: for keys id and code
                // the loop yields {id}=id&{code}=code& and the trailing & is removed. With no keys
                // the URI template placeholder becomes an empty string.
                List<ClassField> keys = RuntimeClass.DerivePrimaryKeys(bizClass.Fields, ref companionTypeName);
                StringBuilder sb = new StringBuilder();
                if (keys.Count > 0)
                {
                    foreach (ClassField cf in keys)
                    {
                        string keyName = cf.NameAsParam;
                        sb.AppendFormat("{{{0}}}={0}&", keyName);
                    }
                    if (sb.Length > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }
                    else
                    {
                        sb.Append("string.Empty");
                    }
                }
                string keyContent = ServicePublicationResources.TEMPLATE_IKEYNAMESPROVIDER_IMPLEMENTATION.Replace("/-UriTemplate-/", sb.ToString());
                bizClass.CompulsoryDefinitions.Add(keyContent);

                // The version marker body is added only when the class has a marker field and row
                // versioning is enabled, the same test GetMessagingClassInheritance uses before
                // adding AlleNor.IVersionMarker.
                ClassField marker = bizClass.GetVersionMarkerField(EntityModel);
                if (marker != null && Config.ImplementRowVersion)
                {
                    string markerContent = ServicePublicationResources.TEMPLATE_IVERSIONMARKER_IMPLEMENTATION
                        .Replace(PLACEHOLDER_FIELDNAME, marker.Name);
                    bizClass.CompulsoryDefinitions.Add(markerContent);
                }
            }
        }
        #region WriteGlobalAsax
        /// <summary>
        /// REST only: the code-behind goes into the generated classes code folder, and the markup
        /// goes to the virtual location root.
        /// </summary>
        protected override void WriteGlobalAsax(List<OutputStatement> statements)
        {
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                string content = WSFiles.Global_asax_cs;
                string spns = content.Replace(PLACEHOLDER_SERVICENAMESPACE, ServiceNamespace);
                statements.Add(new OutputStatement(spns, "Global.asax.cs", "Global.asax.cs", Config.VirtualLocation, GetCodeFolder(GeneratedClassesContainerName)));

                content = WSFiles.Global_asax;
                spns = content.Replace(PLACEHOLDER_SERVICENAMESPACE, ServiceNamespace);
                statements.Add(new OutputStatement(spns, "Global.asax", "Global.asax", Config.VirtualLocation));
            }
        }
        #endregion

        #region WriteDiscoveryService
        protected override void WriteDiscoveryService(List<OutputStatement> statements)
        {
            // The discovery service source is written in every mode; only the namespace is
            // substituted.
            string spns = WSFiles.DiscoveryService.Replace(PLACEHOLDER_SERVICENAMESPACE, ServiceNamespace);
            statements.Add(new OutputStatement(spns, "DiscoveryService.cs", "DiscoveryService.cs", Config.VirtualLocation, GetCodeFolder(GeneratedClassesContainerName)));
        }
        #endregion

        #region WriteServiceRouteManager
        /// <summary>
        /// REST only: each route goes on its own indented line, separated by commas, and fills the
        /// route placeholder of the ServiceRouteManager template.
        /// </summary>
        protected override void WriteServiceRouteManager(List<OutputStatement> statements, List<string> routes)
        {
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                string seperator = "," + Environment.NewLine;
                StringBuilder routesText = new StringBuilder();
                routesText.AppendLine();
                routes.ForEach(p =>
                {
                    routesText.AppendFormat("{0}{1}{2}", "            ", p, seperator);
                });
                // Removes the separator after the last route; an empty routes list has none.
                if (routes.Count > 0)
                    routesText.Remove(routesText.Length - seperator.Length, seperator.Length);

                string content = WSFiles.ServiceRouteManager;
                string spns = content.Replace(PLACEHOLDER_SERVICEROUTES, routesText.ToString())
                    .Replace(PLACEHOLDER_SERVICENAMESPACE, ServiceNamespace);
                statements.Add(new OutputStatement(spns, "ServiceRouteManager.cs", "ServiceRouteManager.cs", Config.VirtualLocation, GetCodeFolder(GeneratedClassesContainerName)));

                // The route info view and item classes are written with the route manager and use
                // the same namespace substitution.
                statements.Add(new OutputStatement(WSFiles.RouteInfoCollectionView.Replace(PLACEHOLDER_SERVICENAMESPACE, ServiceNamespace), "RouteInfoCollectionView.cs", "RouteInfoCollectionView.cs", Config.VirtualLocation, GetCodeFolder(GeneratedClassesContainerName)));
                statements.Add(new OutputStatement(WSFiles.RouteInfo.Replace(PLACEHOLDER_SERVICENAMESPACE, ServiceNamespace), "RouteInfo.cs", "RouteInfo.cs", Config.VirtualLocation, GetCodeFolder(GeneratedClassesContainerName)));
            }

        }
        #endregion

        #region RemapReturnType
        /// <summary>
        /// Void methods are never remapped. Paged methods get a query result type only when
        /// RemapPagedResultsToQueryResultType is set; custom serialization then remaps every return
        /// type to Stream, and the other modes remap only the paged ones.
        /// </summary>
        protected override void RemapReturnType(MethodSignature mSign)
        {
            if (!mSign.ReturnType.IsVoid)
            {
                ReturnType queryResultReturnType = null;
                if (Config.RemapPagedResultsToQueryResultType && mSign.IsPagedQuery)
                {
                    queryResultReturnType = CreateQueryResultBasedReturnType(mSign.ReturnType);
                }

                if (Config.GenerateWcfRestCustomSerialization)
                {
                    RemapAllReturnTypesToStream(mSign, queryResultReturnType);
                }
                else
                {
                    RemapPagedReturnTypesToQueryResult(mSign, queryResultReturnType);
                }
            }
        }
        #endregion

        /// <summary>
        /// REST only: a parameter whose type is the paging info class is published as separate page
        /// number and page size parameters. The generated method rebuilds the object with a
        /// statement like PagingInfo pagingInfo = ServiceMapper.CreatePagingInfo(pageNr,pageSize);
        /// built from the paging type, the parameter names and the service mapper class name.
        /// </summary>
        protected override void RemapParametersToComplexType(RuntimeClass serviceMapper, MethodSignature caller)
        {
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                ClassField pagingInfo = caller.InputParameters.Find(p => p.TypeName == PagingInfoClassName);
                if (pagingInfo != null)
                {
                    FieldListToComplexTypeMappingInfo ftcm = new FieldListToComplexTypeMappingInfo();
                    ClassField pageNr = DataPaging.GetPageNrClassParameter();
                    ClassField pageSize = DataPaging.GetPageSizeClassParameter();
                    ftcm.FieldsToConsolidate.Add(pageNr);
                    ftcm.FieldsToConsolidate.Add(pageSize);

                    ftcm.TypeName = pagingInfo.TypeName;
                    ftcm.ComplexObjectRecreationStatement = string.Format("{0} {1} = {2}.CreatePagingInfo({3},{4});", pagingInfo.TypeName, pagingInfo.NameAsParam
                        , serviceMapper.Name, pageNr.NameAsParam, pageSize.NameAsParam);
                    caller.ComplexTypeRemapper = ftcm;
                }
            }
        }
        #region ConclusionAndErrorhandlingStatementsForRPC

        /// <summary>
        /// REST only: the result's error handler calls HttpServiceMapper.ConcludeRequest with the
        /// exception, and a conclusion call is appended to postStatement (created if null). For a
        /// non-void GetCustomer published over GET this gives ConcludeRequest(result,"GET",
        /// OperationTypes.X, "GetCustomer"), with result as returnInstanceName and X as the query
        /// type. In other modes it returns null and leaves postStatement untouched.
        /// </summary>
        protected override ErrorHandlerInfo ConclusionAndErrorhandlingStatementsForRPC(MethodSignature caller, string returnInstanceName, ref List<string> postStatement)
        {
            ErrorHandlerInfo errorHandlerInfo = null;
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                errorHandlerInfo = new ErrorHandlerInfo();
                string webMethod = ProtocolMethodManager.GetProtocolMethod(caller, "HTTP");
                // The generated text refers to a variable literally named exception, which the
                // surrounding generated catch block has to declare.
                errorHandlerInfo.ErrorHandlingText = string.Format("{0}HttpServiceMapper.ConcludeRequest(\"{1}\", OperationTypes.{2}, \"{3}\", {4});"
                    , "            ", webMethod, caller.QueryType, caller.Name, "exception");

                string conclusionStatement;
                if (caller.ReturnType.IsVoid)
                {
                    conclusionStatement = string.Format("{0}HttpServiceMapper.ConcludeRequest(\"{1}\", OperationTypes.{2}, \"{3}\");"
                        , "            ", webMethod, caller.QueryType, caller.Name);
                }
                else
                {
                    conclusionStatement = string.Format("{0}HttpServiceMapper.ConcludeRequest({1},\"{2}\", OperationTypes.{3}, \"{4}\");"
                        , "            ", returnInstanceName, webMethod, caller.QueryType, caller.Name);
                }
                if (postStatement == null)
                {
                    postStatement = new List<string>(1);
                }
                postStatement.Add(conclusionStatement);
            }

            return errorHandlerInfo;
        }

        #endregion

        /// <summary>
        /// A .svc file name is produced only in plain hosted mode (no REST, no class library); REST
        /// relies on the routes written by WriteServiceRouteManager instead.
        /// </summary>
        protected override StringBuilder GetRequestHandlerFileName(string currentServiceClassName)
        {
            StringBuilder sb;
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                sb = null;
            }
            else if (!Config.UseClassLibraryForWCF)
            {
                sb = new StringBuilder(currentServiceClassName).Append(".svc");
            }
            else
            {
                sb = null;
            }
            return sb;
        }

        /// <summary>
        /// A class library is used when UseClassLibraryForWCF is set, and otherwise exactly when
        /// the output is a web application project; GetRequestHandlerFile passes the inverse to the
        /// .svc directive.
        /// </summary>
        public override bool UseClassLibrary
        {
            get
            {
                bool useClassLibrary;
                if (Config.UseClassLibraryForWCF)
                {
                    useClassLibrary = true;
                }
                else
                {
                    useClassLibrary = Config.GenerateWcfAsWebAppProject;
                }
                return useClassLibrary;
            }
        }

        /// <summary>
        /// The next four overrides each read their own configured attributes, and return null when
        /// none are configured.
        /// </summary>
        protected override List<CodeAttribute> GetPagingInfoClassClassAttributes()
        {
            List<CodeAttribute> attributes;
            if (ClassAttributePagingInfoClass != null)
            {
                attributes = CodeAttribute.Convert(ClassAttributePagingInfoClass);
            }
            else
            {
                attributes = null;
            }
            return attributes;
        }

        protected override List<CodeAttribute> GetPagingInfoClassMemberAttributes()
        {
            List<CodeAttribute> attributes;
            if (MemberAttributePagingInfoClass != null)
            {
                attributes = CodeAttribute.Convert(MemberAttributePagingInfoClass);
            }
            else
            {
                attributes = null;
            }
            return attributes;
        }

        protected override List<CodeAttribute> GetServiceMapperClassClassAttributes()
        {
            List<CodeAttribute> attributes;
            if (ClassAttributeServiceMapperClass != null)
            {
                attributes = CodeAttribute.Convert(ClassAttributeServiceMapperClass);
            }
            else
            {
                attributes = null;
            }
            return attributes;
        }

        protected override List<CodeAttribute> GetServiceMapperClassMethodAttributes()
        {
            List<CodeAttribute> attributes;
            if (MethodAttributeServiceMapperClass != null)
            {
                attributes = CodeAttribute.Convert(MethodAttributeServiceMapperClass);
            }
            else
            {
                attributes = null;
            }
            return attributes;
        }

        /// <summary>
        /// Decides which model methods become service operations. Custom related parents are always
        /// excluded. In REST mode primary-key methods qualify only with GetInstance usage, the
        /// listed bulk, dataset and XML kinds are rejected, custom queries qualify unless they are
        /// instance-based copies, and anything left over must not have ref or out parameters.
        /// Outside REST only object member retrieval and paged XML queries are rejected.
        /// </summary>
        protected override bool IsValidWebMethod(MethodSignature candidateWebMethod)
        {
            bool isValid;
            if (candidateWebMethod.IsCustomRelatedParent())
            {
                isValid = false;
            }
            else if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                switch (candidateWebMethod.QueryType)
                {
                    case DataCentricOperationTypes.PrimaryKeys:
                        {
                            if (Flags.Is(candidateWebMethod.UsageType, ModelUsageTypes.GetInstance))
                            {
                                isValid = true;
                            }
                            else
                            {
                                isValid = false;
                            }
                        }
                        break;
                    case DataCentricOperationTypes.DataSetRetrieval:
                    case DataCentricOperationTypes.CustomInstance:
                    case DataCentricOperationTypes.BatchExecution:
                    case DataCentricOperationTypes.ConnectionLessInsert:
                    case DataCentricOperationTypes.ConncetionLessUpdate:
                    case DataCentricOperationTypes.ConnectionLessDeletion:
                    case DataCentricOperationTypes.Union:
                    case DataCentricOperationTypes.XMLQuery:
                    case DataCentricOperationTypes.PagedXMLQuery:
                        {
                            isValid = false;
                        }
                        break;
                    case DataCentricOperationTypes.CustomQuery:
                        {
                            if (candidateWebMethod.IsInstanceBasedCopy)
                            {
                                isValid = false;
                            }
                            else
                            {
                                isValid = true;
                            }
                        }
                        break;
                    default:
                        {
                            isValid = true;
                        }
                        break;
                }

                if (isValid && candidateWebMethod.HasRefOrOutParams()) //REST methods do not support REF or OUT parameters
                {
                    isValid = false;
                }
            }
            else
            {
                switch (candidateWebMethod.QueryType)
                {
                    case DataCentricOperationTypes.ObjectMemberRetrieval:
                    case DataCentricOperationTypes.PagedXMLQuery:
                        isValid = false;
                        break;
                    default:
                        isValid = true;
                        break;
                }
            }
            return isValid;
        }

        public override KnownGenerators EngineName
        {
            get
            {
                return KnownGenerators.WCFPublicationEngine;
            }
        }

        /// <summary>
        /// After the base output, plain hosted mode adds ServiceHostFactory.cs, the factory that
        /// the .svc directive from GetRequestHandlerFile names; it is placed in the generated
        /// classes code folder.
        /// </summary>
        public override List<OutputStatement> Execute()
        {
            List<OutputStatement> statements = base.Execute();

            if (!Config.UseClassLibraryForWCF && !Config.GenerateWcfRest && !Config.GenerateWcfRestCustomSerialization)
            {
                var serviceHostFactory = "ServiceHostFactory.cs";
                OutputStatement serviceHostStmnt = new OutputStatement(GetServiceHostFactoryClass(), serviceHostFactory, serviceHostFactory, Config.VirtualLocation);
                serviceHostStmnt.ContainerName = GetCodeFolder(GeneratedClassesContainerName);
                statements.Add(serviceHostStmnt);
            }
            return statements;
        }

        /// <summary>
        /// The service interface inherits only the required interfaces; requiredBaseClass is not
        /// used.
        /// </summary>
        protected internal override IList<string> ServiceInterfaceBaseClasses(IList<string> requiredInterfaces, string requiredBaseClass)
        {
            return requiredInterfaces;
        }

        #region GetConfigFileText
        /// <summary>
        /// In REST mode on framework 4 or later, the REST config template is used, with the
        /// discovery service fragment, or an empty string, in the service model slot. Every other
        /// case uses the default template with the service model serialized from ServicesInfo. The
        /// startup section is only filled for non-REST framework 4 or later and is empty below
        /// that.
        /// </summary>
        protected override string GetConfigFileText()
        {
            string text = null;
            string appStartups = string.Empty;

            if (Config.IsSpecifiedFrameworkOrGreater(4))
            {
                if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
                {
                    string discoveryService = string.Empty;
                    if (this.DiscoveryService != null)
                    {
                        discoveryService = GetServiceModelFragment(this.DiscoveryService).ToString();
                    }
                    text = ProcessConfigAppSettingsFile(ServicePublicationResources.TEMPLATE_WCF_WEB_CONFIG_REST).Replace(PLACEHOLDER_CONFIG_SERVICEMODEL_SECTION, discoveryService);
                }
                else
                {
                    appStartups = AppConfigElements.ConfigurationStartup_40;
                }
            }

            if (text == null)
            {
                text = new StringBuilder(ProcessConfigAppSettingsFile(ServicePublicationResources.TEMPLATE_WCF_WEB_CONFIG_DEFAULT_2))
                    .Replace(PLACEHOLDER_CONFIG_SERVICEMODEL_SECTION, GetServiceModelFragment(new ServiceModel(ServicesInfo)).ToString())
                    .Replace(PLACEHOLDER_CONFIG_STARTUP_SECTION, appStartups).ToString();
            }
            return text;
        }
        #endregion

        #region GetMessagingClassMemberCodeAttributes
        /// <summary>
        /// Each configured member attribute becomes one entry; any that starts with DataMember
        /// (with or without the bracket) is swapped for the MessageBodyMember template under
        /// message contracts, and DataMember-based entries skip the ExtensionData field. With
        /// nothing configured the DataMember fallback is used.
        /// </summary>
        protected override List<ClassMemberCodeAttributes> GetMessagingClassMemberCodeAttributes(bool usesMessageContract)
        {
            List<ClassMemberCodeAttributes> memberAtts;
            if (MemberAttributeMessagingClass != null)
            {
                memberAtts = new List<ClassMemberCodeAttributes>(MemberAttributeMessagingClass.Length);
                foreach (string m in MemberAttributeMessagingClass)
                {
                    string mContent;
                    bool isDataMember = false;
                    if (m.StartsWith("[DataMember", StringComparison.Ordinal) || m.StartsWith("DataMember", StringComparison.Ordinal))
                    {
                        isDataMember = true;
                    }

                    if (usesMessageContract && isDataMember != false)
                    {
                        mContent = _MessageBodyMember;
                    }
                    else
                    {
                        mContent = m;
                    }
                    ClassMemberCodeAttributes cmc = new ClassMemberCodeAttributes(new CodeAttribute(mContent));
                    if (isDataMember)
                    {
                        cmc.ExcludedMembers.Add(WCFGenerator.NAME_EXTENSIONDATA);
                    }
                    memberAtts.Add(cmc);
                }
            }
            else
            {
                memberAtts = InternalGetMessagingClassMemberCodeAttributes();
            }
            return memberAtts;
        }
        #endregion

        #region GetMessagingClassCodeAttributes
        /// <summary>
        /// Each configured class attribute becomes one entry, and with message contracts a
        /// DataContract one is swapped for the MessageContract template. The $ClassName$,
        /// $Description$, $ServiceNamespace$ and $ServiceName$ keys are attached to every entry, so
        /// any configured template can use them.
        /// </summary>
        protected override List<CodeAttribute> GetMessagingClassCodeAttributes(RuntimeClass messagingClass, bool usesMessageContract)
        {
            List<CodeAttribute> attributes = new List<CodeAttribute>(3);
            if (ClassAttributeMessagingClass != null)
            {
                foreach (string a in ClassAttributeMessagingClass)
                {
                    string aContent;
                    if (usesMessageContract)
                    {
                        if (a.StartsWith("[DataContract", StringComparison.Ordinal) || a.StartsWith("DataContract", StringComparison.Ordinal))
                        {
                            aContent = _MessageContractAttribute;
                        }
                        else
                        {
                            aContent = a;
                        }
                    }
                    else
                    {
                        aContent = a;
                    }
                    CodeAttribute atts = new CodeAttribute(aContent);
                    atts.AssignedMetaDataList.Add("$ClassName$", messagingClass.Name);
                    atts.AssignedMetaDataList.Add("$Description$", messagingClass.Description);
                    atts.AssignedMetaDataList.Add("$ServiceNamespace$", messagingClass.Namespace);
                    atts.AssignedMetaDataList.Add("$ServiceName$", ServiceName);
                    attributes.Add(atts);
                }
            }
            else
            {
                attributes = InternalGetMessagingClassCodeAttributes(messagingClass);
            }
            return attributes;
        }
        #endregion

        #region GetAdditionalNamespaces
        /// <summary>
        /// The REST additions cover the types the REST attributes and return values use:
        /// AspNetCompatibilityRequirements is in System.ServiceModel.Activation, Stream in
        /// System.IO and Description in System.ComponentModel.
        /// </summary>
        protected override string[] GetAdditionalNamespaces()
        {
            List<string> namespaces = new List<string>(new string[]{
                    "using System.Runtime.Serialization;"
                    , "using System.ServiceModel;"
                    , "using System.ServiceModel.Web;"
                    , "using AlleNor.WS;"});

            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                namespaces.Add("using System.ServiceModel.Activation;");
                namespaces.Add("using System.Net;");
                namespaces.Add("using System.IO;");
                namespaces.Add("using System.ComponentModel;");
            }
            return namespaces.ToArray();
        }
        #endregion

        #region GetNamespacesToRemove
        /// <summary>
        /// Strips the ADO.NET usings from the generated service code.
        /// </summary>
        protected override string[] GetNamespacesToRemove()
        {
            List<string> namespaces = new List<string>(new string[] { "using System.Data;"
                    , "using System.Data.Common;"
                    , "using System.Data.SqlClient;"
                    , "using System.Data.SqlTypes;"
            });
            return namespaces.ToArray();
        }
        #endregion

        #region GetRequestHandlerFile
        /// <summary>
        /// Builds the .svc ServiceHost directive, which points at the service class and at
        /// ServiceNamespace.ServiceHostFactory; the last argument is true only when no class
        /// library is used.
        /// </summary>
        protected override StringBuilder GetRequestHandlerFile(string classFileName, string fullClassName)
        {
            StringBuilder fullServiceFactoryName = new StringBuilder().Append(ServiceNamespace).Append('.').Append(WCFGenerator.NAME_SERVICEHOST_FACTORY);
            ServiceHostDirective svc = new ServiceHostDirective(fullClassName, fullServiceFactoryName.ToString(), classFileName, !UseClassLibrary);
            return svc.ToStringBuilder();
        }
        #endregion

        #region GetWebOperationAttribute
        /// <summary>
        /// With configured operation templates (always the case in REST mode, after the
        /// constructor's merge), one CodeAttribute is made per template, with $OperationName$,
        /// $ServiceNamespace$, $ServiceName$, $Description$, $UriTemplate$ and $Method$ keys. The
        /// description comes from the method's comments and falls back to its Description. Without
        /// templates it delegates to InternalGetWebOperationAttribute.
        /// </summary>
        protected override string[] GetWebOperationAttribute(MethodSignature ms, string operationName, string serviceNamespace)
        {
            List<CodeAttribute> attributes = new List<CodeAttribute>(3);
            if (MethodAttributeServiceInterfaceClass != null)
            {
                // The HTTP verb for the method fills the $Method$ key of the WebInvoke template.
                string webMethod = ProtocolMethodManager.GetProtocolMethod(ms, "HTTP");
                foreach (string a in MethodAttributeServiceInterfaceClass)
                {
                    var cem = GetCommentExpressionMode();
                    string commentBasedDescription = CodeDescriptor.GetCombinedDescriptionFromComments(ms, Environment.NewLine, cem).ToString();
                    if (string.IsNullOrEmpty(commentBasedDescription))
                    {
                        commentBasedDescription = ms.Description;
                    }
                    CodeAttribute cAt = new CodeAttribute(a);
                    cAt.AssignedMetaDataList.Add("$OperationName$", operationName);
                    cAt.AssignedMetaDataList.Add("$ServiceNamespace$", serviceNamespace);
                    cAt.AssignedMetaDataList.Add("$ServiceName$", ServiceName);
                    cAt.AssignedMetaDataList.Add("$Description$", commentBasedDescription);
                    cAt.AssignedMetaDataList.Add("$UriTemplate$", ms.UriTemplate);
                    cAt.AssignedMetaDataList.Add("$Method$", webMethod);
                    attributes.Add(cAt);
                }
            }
            else
            {
                return InternalGetWebOperationAttribute(ms, operationName, serviceNamespace);
            }

            // REST signatures are written without nullability in their definitions.
            if (Config.GenerateWcfRestCustomSerialization || Config.GenerateWcfRest)
            {
                ms.ExcludeNullabilityFromDefinition = true;
            }

            ms.CodeAttributes = attributes;

            ms.AttachCodeAttributesToInterface = true;

            string[] attributeStrings;
            // Attribute strings are returned only in REST mode, where PublishOnServiceClass is
            // true; otherwise null is returned and the attributes reach the interface only through
            // ms.CodeAttributes.
            if (PublishOnServiceClass && attributes.Count > 0)
            {
                attributeStrings = CodeAttribute.Convert(attributes).ToArray();
            }
            else
            {
                attributeStrings = null;
            }
            return attributeStrings;
        }
        #endregion

        /// <summary>
        /// Chooses how comments are turned into the operation description; GenerateWcfRest takes
        /// precedence when both REST flags are set.
        /// </summary>
        private CommentExpressionModes GetCommentExpressionMode()
        {
            CommentExpressionModes cem;
            if (Config.GenerateWcfRest)
            {
                cem = CommentExpressionModes.WCFRest;
            }
            else if (Config.GenerateWcfRestCustomSerialization)
            {
                cem = CommentExpressionModes.WCFRestCustom;
            }
            else
            {
                cem = CommentExpressionModes.Unknown;
            }
            return cem;
        }

        /// <summary>
        /// In REST mode a configured class attribute that starts with one of the keys, bracket
        /// included, suppresses that default; the remaining defaults are appended after the
        /// configured ones. For example a configured ServiceBehavior attribute with Single instance
        /// mode keeps that attribute and adds only the ServiceContract and
        /// AspNetCompatibilityRequirements defaults. With nothing configured all three defaults are
        /// used.
        /// </summary>
        void ProcessForWcfRestServiceAttributes()
        {
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                Dictionary<string, string> restClassAtrs = new Dictionary<string, string>(3);
                restClassAtrs["[ServiceContract"] = "[ServiceContract]";
                restClassAtrs["[AspNetCompatibilityRequirements"] = "[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]";
                restClassAtrs["[ServiceBehavior"] = "[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]";

                if (ClassAttributeServiceInterfaceClass == null || ClassAttributeServiceInterfaceClass.Length == 0)
                {
                    ClassAttributeServiceInterfaceClass = restClassAtrs.Values.ToArray();
                    return;
                }

                List<string> overridenClassAtrs = new List<string>(3);
                foreach (string s in ClassAttributeServiceInterfaceClass)
                {
                    foreach (var kvp in restClassAtrs)
                    {
                        if (s.StartsWith(kvp.Key))
                        {
                            overridenClassAtrs.Add(kvp.Key);
                        }
                    }
                }
                overridenClassAtrs.ForEach(p => restClassAtrs.Remove(p));

                var cAtrs = new List<string>(ClassAttributeServiceInterfaceClass);
                cAtrs.AddRange(restClassAtrs.Values);
                ClassAttributeServiceInterfaceClass = cAtrs.ToArray();
            }
        }

        /// <summary>
        /// Same merge as for the class attributes, but for operation attributes with WebInvoke and
        /// Description defaults; the $UriTemplate$, $Method$ and $Description$ keys are filled per
        /// method by GetWebOperationAttribute.
        /// </summary>
        private void ProcessForWcfRestOperationAttributes()
        {
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                Dictionary<string, string> restOpAtrs = new Dictionary<string, string>(3);
                restOpAtrs["[WebInvoke"] = "[WebInvoke(UriTemplate = \"$UriTemplate$\", Method = \"$Method$\")]";
                string descAttribue = "[Description(\"$Description$\")]";
                // Inserting @ before the first quote makes the Description argument a verbatim
                // string, so a description joined from several comment lines with
                // Environment.NewLine can sit in one literal.
                int strLiteralStart = descAttribue.IndexOf('"');
                if (strLiteralStart > -1)
                {
                    restOpAtrs["[Description"] = descAttribue.Insert(strLiteralStart, "@");
                }
                else
                {
                    restOpAtrs["[Description"] = descAttribue;
                }

                if (MethodAttributeServiceInterfaceClass == null || MethodAttributeServiceInterfaceClass.Length == 0)
                {
                    MethodAttributeServiceInterfaceClass = restOpAtrs.Values.ToArray();
                    return;
                }

                List<string> overridenMethodAtrs = new List<string>(3);
                foreach (string s in MethodAttributeServiceInterfaceClass)
                {
                    foreach (var kvp in restOpAtrs)
                    {
                        if (s.StartsWith(kvp.Key))
                        {
                            overridenMethodAtrs.Add(kvp.Key);
                        }
                    }
                }
                overridenMethodAtrs.ForEach(p => restOpAtrs.Remove(p));

                var cMAtrs = new List<string>(MethodAttributeServiceInterfaceClass);
                cMAtrs.AddRange(restOpAtrs.Values);
                MethodAttributeServiceInterfaceClass = cMAtrs.ToArray();
            }
        }

        /// <summary>
        /// Starts from the class's own interfaces; REST mode adds the key and version interfaces,
        /// and other modes add IExtensibleDataObject, which pairs with the ExtensionData field from
        /// IncludeAdditionalFields.
        /// </summary>
        protected override IList<string> GetMessagingClassInheritance(RuntimeClass bizClass)
        {
            var inheritance = new List<string>(5);
            if (bizClass != null && bizClass.InterfaceImplementations != null)
            {
                inheritance.AddRange(bizClass.InterfaceImplementations);
            }
            if (Config.GenerateWcfRest || Config.GenerateWcfRestCustomSerialization)
            {
                // Only the primary model classes, which AddCompulsoryMessagingClassDefinitionText
                // gives the bodies, take the REST key and version interfaces; the paging-info class
                // and the request/response messages do not.
                if (bizClass.Type == ClassTypes.PrimaryModel)
                {
                    inheritance.Add("IKeyNamesProvider");
                    ClassField marker = bizClass.GetVersionMarkerField(EntityModel);
                    if (marker != null && Config.ImplementRowVersion)
                    {
                        inheritance.Add("AlleNor.IVersionMarker");
                    }
                }
            }
            if (!Config.GenerateWcfRest && !Config.GenerateWcfRestCustomSerialization)
            {
                inheritance.Add("IExtensibleDataObject");
            }
            return inheritance;

        }

        /// <summary>
        /// Outside REST mode every messaging class gets an ExtensionData field of type
        /// ExtensionDataObject, which backs IExtensibleDataObject; a null list is replaced by a new
        /// one.
        /// </summary>
        protected override List<ClassField> IncludeAdditionalFields(List<ClassField> fields)
        {
            if (!Config.GenerateWcfRest && !Config.GenerateWcfRestCustomSerialization)
            {
                if (fields == null)
                {
                    fields = new List<ClassField>(1);
                }
                ClassField extraField = new ClassField(NAME_EXTENSIONDATA, TYPENAME_EXTENSIONDATAOBJECT
                    , false, false, false, null, false, false, false
                    , "holds data from future versions of the class for backward compatibility", false, 0, false, false, false, false, false, false, false
                    );
                fields.Add(extraField);
            }
            return fields;
        }

        /// <summary>
        /// A class library is configured through App.config, and a hosted service through
        /// Web.config.
        /// </summary>
        protected override string GetConfigFileName()
        {
            if (Config.UseClassLibraryForWCF)
            {
                return "App.config";
            }
            else
            {
                return "Web.config";
            }
        }
    }
}
