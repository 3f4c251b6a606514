/*
 * Builds business-layer service classes by grouping entities. Each primary model class of every
 * entity is collected under a BusinessServiceCreator keyed by its entity group name, so all
 * entities of one group share one service class. Each creator then yields a generated partial
 * class, an optional empty custom partial, and nested classes, and the runtime classes are
 * registered in EntityModel.BusinessServices. Finally a paging info class is produced from a
 * resource template whose placeholders are replaced with the configured class name and the root
 * namespace. The constructor checks the class names and the business namespace before Execute can
 * use them.
 */
using AlleNor.Modelling.MetaData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling;
namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Generates classes for the business layer of an AlleNor Framework Application
    /// </summary>
    public class BusinessServicesGenerator : RuntimeStatements
    {
        #region Const

        /// <summary>
        /// Placeholder used in the business service template for the namespace
        /// </summary>
        public const string PLACEHOLDER_BUSINESS_NAMESPACE = "/*-BusinessNamespace-*/";
        /// <summary>
        /// Placeholder in template that is replaced with the PagingInfo class name
        /// </summary>
        public const string PLACEHOLDER_PAGINGINFO_CLASSNAME = "/-*PagingInfoClassName*-/";

        /// <summary>
        /// Name of the base class for the BusinessService class
        /// </summary>
        public const string NAME_BUSINESSSERVICE_BASE = "BusinessServiceBase";

        #endregion

        #region fields
        /// <summary>
        /// Root namespace of the business layer
        /// </summary>
        string _RootBusinessNamespace;
        /// <summary>
        /// class name for each service
        /// </summary>
        string _BusinessServiceClassName;
        /// <summary>
        /// Configured paging class name; it replaces the class placeholder in the template and
        /// names the paging class and its custom partial.
        /// </summary>
        string _PagingInfoClassName;
        #endregion

        #region properties
        /// <summary>
        /// Read from the model's PrimaryBusinessNamespace attribute in the constructor, where it is
        /// checked for null or empty.
        /// </summary>
        public string RootNamespace { get { return _RootBusinessNamespace; } }

        // The data and business layers always build as class libraries.
        public override bool UseClassLibrary { get { return true; } }

        public override ApplicationLayers ApplicationLayer { get { return ApplicationLayers.BusinessService; } }

        public override KnownGenerators EngineName { get { return KnownGenerators.BLL; } }

        /// <summary>
        /// Gets/sets the name of the service class that is generated
        /// </summary>
        public string BusinessServiceClassName
        {
            get { return _BusinessServiceClassName; }
            set { _BusinessServiceClassName = value; }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Both configuration names are checked first, then the namespace attribute is read from
        /// the entity model and checked by InputValidator, so a missing value is caught here before
        /// Execute uses it.
        /// </summary>
        public BusinessServicesGenerator(string xmldata, EntityModel eModel, Configuration config)
            : base(xmldata, eModel, config)
        {
            InputValidator.ArgumentNullOrEmptyCheck(config.BusinessServiceClassName, "Configuration.BusinessServiceClassName");
            InputValidator.ArgumentNullOrEmptyCheck(config.PagingInfoClassName, "Configuration.PagingInfoClassName");

            _BusinessServiceClassName = config.BusinessServiceClassName;
            _RootBusinessNamespace = EntityModel.GetAttributeValue(WellKnownAttributes.PrimaryBusinessNamespace);
            InputValidator.InvalidOperationIfNullOrEmptyCheck(_RootBusinessNamespace, "BusinessNamespace must be assigned");
            _PagingInfoClassName = config.PagingInfoClassName;
        }
        #endregion

        #region Execute

        public override List<OutputStatement> Execute()
        {

            string className;
            string groupName;
            // Starts empty so that a model with no entity list yields an empty result; it is
            // replaced with a sized list when entities exist.
            List<ClassStatement<RuntimeClass>> statements = new List<ClassStatement<RuntimeClass>>(0);
            // One creator per group name; the first primary model class of a group creates it, and
            // later classes of that group join its class list.
            Dictionary<string, BusinessServiceCreator> businessServices = new Dictionary<string, BusinessServiceCreator>(8);
            //generate for all entities
            if (EntityModel.Entities != null)
            {
                statements = new List<ClassStatement<RuntimeClass>>(EntityModel.Entities.Count);


                //if using Structured Intercepts setup the builder
                StructuredInterceptBuilder interceptBuilder = null;
                // A single intercept builder is fetched once and shared by every service creator
                // made below.
                if (UseStructuredIntercepts) interceptBuilder = StructuredInterceptsManager.GetStructuredInterceptBuilder();

                var entities = EntityModel.Entities;
                var groups = new EntityGroups(entities, _RootBusinessNamespace, !EntityModel.CreateLogicalGroups);
                foreach (var entity in entities)
                {

                    var entityGroup = groups.GetEntityGroup(entity);
                    string rootNamespace = entityGroup.Namespace;
                    // A null group name becomes the empty string so it can serve as a dictionary
                    // key, since Dictionary rejects null keys.
                    groupName = entityGroup.Name == null ? string.Empty : entityGroup.Name;


                    //loop all runtime classes but only generate services  for classes of type primaryModel
                    //save all instances in the b service classes to add them
                    //to the same serice class with different groups
                    foreach (RuntimeClass runtimeClass in entity.Classes)
                    {

                        // Only primary model classes get services; other class types of the entity
                        // are skipped.
                        if (runtimeClass.Type == ClassTypes.PrimaryModel)
                        {
                            //logic to make sure entities in same group land in the same service class
                            List<RuntimeClass> classGroup;
                            // Reusing the stored creator's ClassGroup keeps classes from several
                            // entities of one group in a single service.
                            if (businessServices.ContainsKey(groupName))
                                classGroup = businessServices[groupName].ClassGroup;
                            else
                            {
                                classGroup = new List<RuntimeClass>(EntityModel.Entities.Count);

                                List<ClassField> pagingFields = new List<ClassField>(0);

                                IList<string> b;
                                // With business context enabled the service lists
                                // BusinessServiceBase as its base; a null list gives it no listed
                                // base.
                                if (Config.IncludeBusinessContext)
                                    b = new string[] { NAME_BUSINESSSERVICE_BASE };
                                else b = null;

                                // An ungrouped entity falls back to the name Business, so an empty
                                // group name yields BusinessService, while a group named Orders
                                // yields the safe form of Orders followed by Service.
                                string gName = BaseClassCreator.SafeRuntimeName.GetSafeName(groupName == string.Empty ? "Business" : groupName);

                                className = gName + "Service";
                                // classGroup is passed in before any class is added; runtimeClass
                                // is appended to the same list at the end of this branch.
                                BusinessServiceCreator bs = new BusinessServiceCreator(_RootBusinessNamespace, rootNamespace,
                                    className, true, StructureTypes.PartialClass, classGroup, _PagingInfoClassName,
                                    pagingFields, Config.GeneratePagingStatements, this, className, b);

                                // Event settings are copied so every service creator carries the
                                // same operation-event settings as this generator.
                                bs.FireOnOperationExecutedEvent = this.FireOnOperationExecutedEvent;

                                bs.AddOperationExecutedEventDefinition = this.AddOperationExecutedEventDefinition;

                                bs.EntityGroup = entityGroup;


                                //Structured Intercepts
                                if (UseStructuredIntercepts && interceptBuilder != null)
                                {
                                    // Intercepts are turned on only when the option is set and a
                                    // builder was obtained; otherwise the creator is explicitly
                                    // set not to use them.
                                    bs.UseStructuredIntercepts = true;
                                    bs.InterceptBuilder = interceptBuilder;
                                }
                                else bs.UseStructuredIntercepts = false;
                                businessServices[groupName] = bs;
                            }
                            classGroup.Add(runtimeClass);
                        }
                    }
                    //======end loop for all classes of same Entity instance

                }
                //======end iterate entities


                //iterate on each business service and create business service class and supporting classes
                foreach (KeyValuePair<string, BusinessServiceCreator> businessService in businessServices)
                {
                    BusinessServiceCreator currentBusinessService = businessService.Value;
                    string groupFriendlyNamespace = EntityGroup.GetFriendlyGroupName(businessService.Key);
                    RuntimeClass customClass = null;
                    System.Text.StringBuilder serviceContent = null;
                    RuntimeClass serviceRuntimeClass = null;

                    List<ClassStatement<RuntimeClass>> nestedClassStatements = new List<ClassStatement<RuntimeClass>>();
                    // GetClass returns the class text, fills serviceRuntimeClass by reference and
                    // adds supporting classes to nestedClassStatements; the group's friendly name
                    // is then stamped on the runtime class.
                    serviceContent = currentBusinessService.GetClass(ref serviceRuntimeClass, nestedClassStatements, Config.IncludeBusinessContext);
                    serviceRuntimeClass.GroupName = groupFriendlyNamespace;
                    if (serviceContent != null)
                    {
                        // The file name is the service class name plus the configured postfix,
                        // used for both name arguments; for example SalesService with a postfix of
                        // .Gen gives SalesService.Gen.
                        StringBuilder n = new StringBuilder(currentBusinessService.ClassName).Append(this.Config.GeneratedClassPostFix);
                        var rstmnt = new ClassStatement<RuntimeClass>(serviceRuntimeClass, BaseClassCreator.NormalizeContent(serviceContent), n, n,Config.VirtualLocation);
                        // Generated code goes under the group's Generated container path, and the
                        // custom partial below goes under its Custom path.
                        rstmnt.ContainerName = currentBusinessService.EntityGroup.GetContainerPath("Generated");
                        statements.Add(rstmnt);

                        //add the partial non generated class
                        if (Config.GenerateEmptyPartialClasses)
                        {
                            // The empty partial is built from the service class, returned through
                            // customClass, and retyped as Model to set it apart from the generated
                            // part.
                            var ps = BaseClassCreator.GetEmptyClassDeclaration(serviceRuntimeClass, out customClass);
                            customClass.Type = ClassTypes.Model;
                            BaseClassCreator.AddClassComment(customClass, ps);
                            StringBuilder sb = new StringBuilder(customClass.Name);
                            var itm = new ClassStatement<RuntimeClass>(customClass, BaseClassCreator.NormalizeContent(ps), sb, sb, Config.VirtualLocation);
                            itm.ContainerName = currentBusinessService.EntityGroup.GetContainerPath( "Custom");
                            statements.Add(itm);
                        }


                        //nested classes
                        statements.AddRange(nestedClassStatements);
                    }
                    //add service class to tree
                    if (serviceRuntimeClass != null)
                    {
                        // SetId is called on the service class before registration; the custom
                        // partial is registered as well when one was made.
                        serviceRuntimeClass.SetId();
                        EntityModel.BusinessServices.Add(serviceRuntimeClass);
                    }
                    if (customClass != null) EntityModel.BusinessServices.Add(customClass);

                }
                //======end iterate on each business service


                //create the paging data class for BLL
                BaseClassCreator bc = new BaseClassCreator(_RootBusinessNamespace,
                                                    _PagingInfoClassName, "public", GetPagingFields()
                                                    , true, ClassTypes.BusinessService, StructureTypes.PartialClass
                                                    , null, this, _PagingInfoClassName);
                // cf receives the runtime class from GetClass; the file content itself comes from
                // the PagingInfo template below.
                RuntimeClass cf = null;
                bc.GetClass(ref cf, null, BaseClassCreator.DataNamespaces, false, false);
                // The paging class gets this fixed Id instead of one from SetId as the service
                // classes do.
                cf.Id = "PagingInfo_87B_";
                var pgClass = GetPagingInfoClassText();
                if (pgClass != null)
                {

                    //add the class and supporting class
                    StringBuilder sb = new StringBuilder(cf.Name).Append(Config.GeneratedClassPostFix);
                    var itm = new ClassStatement<RuntimeClass>(cf, BaseClassCreator.NormalizeContent(pgClass), sb, sb, Config.VirtualLocation);
                    // The paging class is placed in the durable path rather than a group
                    // container, and its custom partial goes in the plain Custom container.
                    itm.ContainerName = RuntimeStatements.TEXT_DURABLE_PATH;
                    statements.Add(itm);

                    //add the partial non generated class
                    if (Config.GenerateEmptyPartialClasses)
                    {
                        RuntimeClass customClass;
                        var ps = BaseClassCreator.GetEmptyClassDeclaration(cf, out customClass);
                        customClass.Type = ClassTypes.Model;
                        BaseClassCreator.AddClassComment(customClass, ps);
                        StringBuilder sb2 = new StringBuilder(customClass.Name);
                        var itm2 = new ClassStatement<RuntimeClass>(customClass, BaseClassCreator.NormalizeContent(ps), sb2, sb2, Config.VirtualLocation);
                        itm2.ContainerName = "Custom";
                        statements.Add(itm2);
                        // The custom partial and then the paging class itself are registered as
                        // business services.
                        if (customClass != null) EntityModel.BusinessServices.Add(customClass);
                    }
                    if (cf != null) EntityModel.BusinessServices.Add(cf);
                }
            }
            // Each ClassStatement is returned as an OutputStatement in the order added: the
            // services for each group, then the paging class.
            return statements.ConvertAll<OutputStatement>(rc => (rc));
        }

        /// <summary>
        /// Gets the PagingInfo  text from resources and adjust namespace and class name
        /// </summary>
        /// <returns></returns>
        private System.Text.StringBuilder GetPagingInfoClassText()
        {
            // StringBuilder.Replace swaps every occurrence of each placeholder, so the template
            // may use them more than once.
            return new System.Text.StringBuilder(BusinessLayerFiles.PagingInfo)
                .Replace(PLACEHOLDER_PAGINGINFO_CLASSNAME, _PagingInfoClassName)
                .Replace(PLACEHOLDER_BUSINESS_NAMESPACE, _RootBusinessNamespace);
        }

        /// <summary>
        /// Get the fields contained inside of the PagingInfo class
        /// </summary>
        /// <returns></returns>
        private List<ClassField> GetPagingFields()
        {
            // Starts from the shared paging parameters built for the business layer and appends a
            // Boolean GetAll field at the end.
            List<ClassField> pagingFields = DataPaging.GetPagingClassParameters(this,false, _PagingInfoClassName);
            pagingFields.Add(new ClassField("GetAll", "Boolean", false, false, false, null, false, false, false, Comments.PagingParameter_BusinessService_GetAll, false, -1, false, false, false, false, false, false, false));
            return pagingFields;
        }
        #endregion

    }
}
