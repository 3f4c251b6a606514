/*
 * Generates an ASMX web service by filling in the hooks of WSGenerator. The service class always
 * derives from System.Web.Services.WebService and carries WebService and WebServiceBinding
 * attributes. Each operation gets either the attributes set in the configuration, filled with
 * namespace, name and description metadata, or a default WebMethod attribute whose Description is
 * the method's written description. The generator also supplies the .asmx request handler file and
 * Web.config. Most WCF-oriented hooks, such as discovery, routing, Global.asax and parameter
 * remapping, do nothing or return null here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;
using System.IO;



namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Describes a text generation engine that can output a web service (ASMX) 
    /// given a .modelling collection of classes and stored procedures.
    /// </summary>
    public class ASMXGenerator: WSGenerator
    {

        /// <summary>
        /// Backing store for PublishOnServiceClass; the override only stores the value and adds no
        /// logic, so it starts as false.
        /// </summary>
        private bool _PublishOnServiceClass;
        protected override  bool PublishOnServiceClass
        {
            get
            {
                return this._PublishOnServiceClass;
            }
            set 
            {
                this._PublishOnServiceClass = value;
            }
        }

      
        /// <summary>
        /// Follows Config.GenerateAsmxAsWebAppProject, so that configuration switch decides whether
        /// the output builds as a class library.
        /// </summary>
        public override bool UseClassLibrary
        {
            get { return Config.GenerateAsmxAsWebAppProject; }
        }


        /// <summary>
        /// Always inherits/implements <see cref="System.Web.Services.WebService"/> for an asmx
        /// </summary>
        /// <returns></returns>
        protected internal override IList<string> ServiceInterfaceBaseClasses(IList<string> requiredInterfaces, string requiredBaseClass)
        {
            // Ignores both arguments, so a required base class or interface never reaches the
            // generated ASMX class.
            return new string[] { "System.Web.Services.WebService" };
        }

        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.GenASMX; }
        }
       


        /// <summary>
        /// Hands the base class the ASMX-specific service name and namespace attribute from the
        /// configuration, the flag true, and the ServicePublicationASMX class type.
        /// </summary>
        public ASMXGenerator(string xmldata, EntityModel eModel, Configuration config)
            : base(xmldata, eModel, config, config.ASMXServiceName, config.ASMXNamespaceAttribute, true, ClassTypes.ServicePublicationASMX)
        {

        }

   



        /// <summary>
        /// Writes the method description into a buffer and stores that text as the verbatim
        /// Description parameter of a WebMethod attribute. It then reuses the same buffer to render
        /// the attribute, and returns that text as a one-element array.
        /// </summary>
        private string[] InternalGetWebOperationAttribute(MethodSignature ms, string operationName)
        {

            System.Text.StringBuilder description = new System.Text.StringBuilder(100);
            using (StringWriter stream = new StringWriter(description))
            {
                ms.WriteDescription(stream);
            }
            CodeAttribute webMethod = new CodeAttribute("WebMethod");
            webMethod.AddParameterWithVerbatimValue("Description", description.ToString());
            // The buffer must be cleared before it is reused; otherwise the returned text would
            // start with the raw description, followed by the rendered attribute.
            description.Remove(0, description.Length);
            using (StringWriter stream = new StringWriter(description))
            {
                webMethod.WriteText(stream);
            }
            return new string[] {   description.ToString()};

        }




        /// <summary>
        /// An empty name or namespace argument falls back to the generator's own ServiceName or
        /// ServiceNamespaceAttribute. Each WebService parameter is added only when its value is
        /// non-empty, so an empty namespace yields an attribute without Namespace. The binding
        /// attribute is always returned second.
        /// </summary>
        protected override List<CodeAttribute> InternalGetServiceClassAttributes(string serviceName, string serviceNamespace, string serviceDescription)
        {
            var output = new List<CodeAttribute>(2);
            var webServiceAttrib = new CodeAttribute("WebService");
            serviceNamespace = string.IsNullOrEmpty(serviceNamespace) ? this.ServiceNamespaceAttribute : serviceNamespace;
            serviceName = string.IsNullOrEmpty(serviceName) ? this.ServiceName : serviceName;

            if (!string.IsNullOrEmpty(serviceNamespace))
                webServiceAttrib.AddParameter("Namespace", serviceNamespace, useQuotes: true);
            if (!string.IsNullOrEmpty(this.ServiceDescription))
                webServiceAttrib.AddParameter("Description", this.ServiceDescription, useQuotes: true);
            if (!string.IsNullOrEmpty(serviceName))
                webServiceAttrib.AddParameter("Name", serviceName, useQuotes: true);

            var webSoapAttrib = new CodeAttribute("WebServiceBinding");
            // Unquoted because the value is an enum member reference in the generated code, not a
            // string literal.
            webSoapAttrib.AddParameter("ConformsTo", "WsiProfiles.BasicProfile1_1", useQuotes: false);
            output.Add(webServiceAttrib);
            output.Add(webSoapAttrib);
            return output;
        }

        /// <summary>
        /// ASMX publication removes no fields from the published class.
        /// </summary>
        protected override void ExcludeSpecificFieldsFromPublication(RuntimeClass bizClass)
        {
            //not in this context
            return;
        }

        #region ABSTRACT

        /// <summary>
        /// There is no discovery service for ASMX output, so nothing is added to the statements.
        /// </summary>
        protected override void WriteDiscoveryService(List<OutputStatement> statements)
        {
            
        }

        /// <summary>
        /// Both the discovery element and its full name come back null.
        /// </summary>
        protected override GenericElement CreateDiscoveryService(out string discoveryServiceFullName)
        {
            discoveryServiceFullName = null;
            return null;
        }

        protected override void AddCompulsoryMessagingClassDefinitionText(RuntimeClass bizClass)
        {
            return;

        }

        protected override string[] GetNamespacesToRemove()
        {
            return null;
        }

        protected override void WriteGlobalAsax(List<OutputStatement> statements)
        {
            return;
        }

        protected override void WriteServiceRouteManager(List<OutputStatement> statements, List<string> routes)
        {
            return;
        }

        protected override void RemapReturnType(MethodSignature mSign)
        {
            return;
        }

        protected override void RemapParametersToComplexType(RuntimeClass serviceMapper, MethodSignature caller)
        {
            return;
        }

        /// <summary>
        /// Returns no error-handling information, so no extra conclusion or error statements are
        /// produced for the call.
        /// </summary>
        protected override ErrorHandlerInfo ConclusionAndErrorhandlingStatementsForRPC(MethodSignature caller, string returnInstanceName, ref List<string> postStatement)
        {
            return null;
        }

        /// <summary>
        /// Appends the extension to the class name, e.g. "OrderService" gives "OrderService.asmx".
        /// </summary>
        protected override StringBuilder GetRequestHandlerFileName(string currentServiceClassName)
        {
            return new System.Text.StringBuilder(currentServiceClassName).Append(".asmx");
        }

        protected override List<CodeAttribute> GetPagingInfoClassClassAttributes()
        {
           // These four methods each read their own configured attributes, and return null when
           // none are configured.
           return this.ClassAttributePagingInfoClass != null ?  CodeAttribute.Convert(this.ClassAttributePagingInfoClass) : null;
        }

        protected override List<CodeAttribute> GetPagingInfoClassMemberAttributes()
        {
             return this.MemberAttributePagingInfoClass != null ?  CodeAttribute.Convert(this.MemberAttributePagingInfoClass) : null;
        }

        protected override List<CodeAttribute> GetServiceMapperClassClassAttributes()
        {
             return this.ClassAttributeServiceMapperClass != null ? CodeAttribute.Convert(this.ClassAttributeServiceMapperClass) : null;
        }

        protected override List<CodeAttribute> GetServiceMapperClassMethodAttributes()
        {
             return this.MethodAttributeServiceMapperClass != null ? CodeAttribute.Convert(this.MethodAttributeServiceMapperClass) : null;
        }

        /// <summary>
        /// Each configured string becomes one member entry wrapping a single CodeAttribute. It
        /// returns null only when nothing is configured; an empty array gives an empty list.
        /// </summary>
        protected override List<ClassMemberCodeAttributes> GetMessagingClassMemberCodeAttributes(bool isMessageClass)
        {
            
             if (this.MemberAttributeMessagingClass == null)
                 return null;

             var attributeList = new List<ClassMemberCodeAttributes>(this.MemberAttributeMessagingClass.Length);
             foreach (var str in this.MemberAttributeMessagingClass)
             {
                 attributeList.Add(new ClassMemberCodeAttributes(new CodeAttribute(str)));
             }

             return attributeList;
        }

        /// <summary>
        /// Each configured attribute string gets its own CodeAttribute with $ClassName$ bound to
        /// the messaging class name plus a $ServiceNamespace$ entry. Without configured attributes
        /// the result is null rather than an empty list.
        /// </summary>
        protected override List<CodeAttribute> GetMessagingClassCodeAttributes(RuntimeClass messagingClass, bool isMessageClass)
        {
            var outCollection = new List<CodeAttribute>(3);
            if (this.ClassAttributeMessagingClass != null)
            {
                foreach (var str in this.ClassAttributeMessagingClass)
                {
                    var attrib = new CodeAttribute(str);
                    attrib.AssignedMetaDataList.Add("$ClassName$", messagingClass.Name);
                    attrib.AssignedMetaDataList.Add("$ServiceNamespace$", messagingClass.Description);
                    outCollection.Add(attrib);
                }
            }
            else
            {
                return null;
            }

            return outCollection;
        }

        /// <summary>
        /// Every method signature is accepted as a web method.
        /// </summary>
        protected override bool IsValidWebMethod(MethodSignature candidateWebMethod)
        {
            return true;
        }

        /// <summary>
        /// Returned as complete using statements, ready to be written into the generated source.
        /// </summary>
        protected override string[] GetAdditionalNamespaces()
        {
            return new string[] { "using System.Web.Services;", "using System.Web.Services.Protocols;", "using System.ServiceModel;", "using AlleNor.WS;" };
           
        }


        /// <summary>
        /// When service-interface method attributes are configured, each one receives
        /// $ServiceNamespace$, $ServiceName$ and $Description$ metadata and is turned back into
        /// text. Otherwise the default WebMethod attribute with a Description parameter is used.
        /// </summary>
        protected override string[] GetWebOperationAttribute(MethodSignature ms, string operationName, string serviceNamespace)
        {
            if (this.MethodAttributeServiceInterfaceClass != null)
            {
                var description = new System.Text.StringBuilder(100);
                using (StringWriter stream = new StringWriter(description))
                {
                    ms.WriteDescription(stream);
                }

                var attrib = CodeAttribute.Convert(this.MethodAttributeServiceInterfaceClass);
                foreach (var a in attrib)
                {
                    a.AssignedMetaDataList.Add("$ServiceNamespace$", serviceNamespace);
                    a.AssignedMetaDataList.Add("$ServiceName$", ServiceName);
                    a.AssignedMetaDataList.Add("$Description$", description.ToString());
                }

                return CodeAttribute.Convert(attrib).ToArray();
                

            }
            return this.InternalGetWebOperationAttribute(ms, operationName);
        }

     


        /// <summary>
        /// Web.config text comes from the embedded ASP.NET template after its app settings are
        /// processed.
        /// </summary>
        protected override string GetConfigFileText()
        {

            return ProcessConfigAppSettingsFile(AspNetLayerFiles.WebConfig);

         
        }
        /// <summary>
        /// Fills the ASMX template with the code-folder path of the class file and the full class
        /// name. Backslashes in the path become forward slashes, e.g. "App_Code\Svc.cs" becomes
        /// "App_Code/Svc.cs".
        /// </summary>
        protected override StringBuilder GetRequestHandlerFile(string classFileName, string fullClassName)
        {
  
            return new StringBuilder(100).Append(ServicePublicationResources.TEMPLATE_REQUESTHANDLER_ASMX).
                Replace(PLACEHOLDER_SERVICEINTERFACE_CLASSFILENAME, GetCodeFolder(classFileName).Replace("\\", "/")).
                Replace(PLACEHOLDER_SERVICEINTERFACE_FULLCLASSNAME, fullClassName);
        }


    

        /// <summary>
        /// Lists the base class first, taken from the converted inheritance hierarchy, followed by
        /// any implemented interfaces. An empty result, including a null bizClass, is returned as
        /// null.
        /// </summary>
        protected override IList<string> GetMessagingClassInheritance(RuntimeClass bizClass)
        {
            var output = new List<string>(3);
            if (bizClass != null)
            {

                if (bizClass.InheritanceHierarchy != null)
                {
                    var hierarchy = ClassInheritanceHierarchy.Convert(this.ServicePublicationType,bizClass.InheritanceHierarchy, this.ServiceNamespace);
                    var baseClassName = hierarchy.GetBaseClass();
                    if (baseClassName != null)
                      output.Add(baseClassName.GetAsFullName().ToString());
                }

                if (bizClass.InterfaceImplementations != null)
                    output.AddRange(bizClass.InterfaceImplementations);

   
            }

            if (output.Count == 0)
                output = null;

            return output;
        }

        /// <summary>
        /// Adds no fields; the list passes through unchanged.
        /// </summary>
        protected override List<ClassField> IncludeAdditionalFields(List<ClassField> fields)
        {
            return fields;
        }

        protected override string GetConfigFileName()
        {
            return "Web.config";
        }

        #endregion
    }
}
