/*
 * Builds the ASP.NET content pages for every entity in the model as output statements, and
 * registers a site-map node for most of the pages it emits. The constructor puts its settings into
 * the active generation manager's shared context and sets the static file-name formats on
 * ASPFormView and ASPDetailsView, so it has to run before Execute. Execute can first add a
 * developer-tool page and the default pages. It then renders a form page and a details page for
 * each entity. For each PrimaryModel class it picks the qualifying search and update-style method
 * signatures and passes each one to CreateMethodViewPage. When UI generation is off, pages are
 * still rendered into a discarding stream so that their activity messages are collected, but
 * nothing is emitted.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using AlleNor;
using AlleNor.DBMS;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Generator for the publishing layer; the constructor stores each instance in the shared
    /// context under the name that EngineName returns.
    /// </summary>
    public class ASPContentPageGenerator : RuntimeStatements
    {
        /// <summary>
        /// True only when the configuration asks for an ASP.NET web application project. The value
        /// is also published in the shared context, and Execute uses it to choose the debug and
        /// code-file settings.
        /// </summary>
        public override bool UseClassLibrary { get { return Config.GenerateAspNetAsWebAppProject; } }
        /// <summary>
        /// Folder name for user controls; this class only passes it to other code through the
        /// shared context.
        /// </summary>
        private const string NAME_USERCONTROLFOLDER = "_Controls";
        /// <summary>
        /// Supplies the ids used for method view file names and site nodes; one instance serves
        /// every entity in a run.
        /// </summary>
        private MemberSignatureManager _NameManager;
        private ASPRenderModes _RenderMode;
        private bool _AddUIFacade;
        private bool _KeepPreProcessingCodeInAscx;
        /// <summary>
        /// Format strings in which {0} is replaced by the entity name; both are read from
        /// ConstantsProvider in the constructor.
        /// </summary>
        private string _MainViewFileNameFormat;
        private string _BasicViewFileNameFormat;
        /// <summary>
        /// _DebugValue and _AssignCodeToCodeFile keep their defaults until Execute sets them,
        /// before the entity loop and so before any page is built.
        /// </summary>
        private bool _AssignCodeToCodeFile;
        private string _DebugValue;

        /// <summary>
        /// Renders one method view page for a single signature. When createAspxPages is false, the
        /// page writes into Stream.Null only so that its activity messages are gathered. An .aspx
        /// file named after the unique id, plus a SearchView site node, is produced only when
        /// markup was written.
        /// </summary>
        private void CreateMethodViewPage(bool createAspxPages, List<OutputStatement> statements, Entity e, bool generatePaging, List<RuntimeClass> classHierarchy,  RuntimeClass bizClass, MethodSignature ms, int instanceNumber)
        {
            // The buffer exists only when pages are emitted; otherwise it stays null.
            StringBuilder sb = createAspxPages ? new StringBuilder(500) : null;

            // True for targets below .NET 4.0; the page receives this flag as its isNet35
            // argument.
            bool isNet35 = !Config.IsSpecifiedFrameworkOrGreater(4.0m);
            

            ASPMethodViewPage spPage = new ASPMethodViewPage("~/Site.master", classHierarchy, bizClass, generatePaging, ms, EntityModel, instanceNumber, isNet35, _DebugValue, _AssignCodeToCodeFile);

            // An invalid page writes nothing, so the builder stays empty and the output step below
            // is skipped.
            if (spPage.IsValid)
            {
                TextWriter tw;

                if (createAspxPages)
                {
                    tw = new StringWriter(sb);
                }
                else
                {
                    // Writing into Stream.Null lets the page run through its normal rendering path
                    // while discarding the text.
                    tw = new StreamWriter(Stream.Null);
                }
                spPage.WriteText(tw);
                // Called after WriteText, with the same builder that the writer fills.
                spPage.IncludeChildControlsRegistrationMarkUp(sb);
                tw.Dispose();
            }

            // Messages are collected whether or not the page was valid.
            ActivityMessages.AddRange(spPage.ActivityMessages);

            if (createAspxPages && sb.Length > 0)
            {
                string containerName = SiteNode.GetUIGroupName(e.GroupName);
                // Example: group "Sales" and short name "Order" give "Sales\Order". When the group
                // part is empty, the leading backslash is trimmed and the result is just "Order".
                string classContainerName = string.Format("{0}\\{1}", containerName, e.ShortName).TrimStart('\\');
                string id = _NameManager.GetUniqueSignature(ms.Name).ToString();
                string sourceFileName = string.Format("{0}.aspx", id);

                statements.Add(new OutputStatement(sb.ToString(), sourceFileName, sourceFileName, Config.VirtualLocation, classContainerName));

                // The same location with forward slashes, used as the site node URL; for example
                // "Sales/Order/Find.aspx".
                string fullVirtualPath = string.Format("{0}/{1}/{2}", containerName, e.ShortName, sourceFileName).TrimStart('/');
                // The unique id serves as both the node id and its group name.
                string groupName = id;
                EntityModel.SiteNodes.Add(new SiteNode(id, groupName, fullVirtualPath, ASPViewTypes.SearchView, e.Name));
            }
        }

        /// <summary>
        /// Publishes configuration values and this generator into the shared context, prepares the
        /// template context, and fixes the view file-name formats. Other generators read these
        /// values later through the same context keys.
        /// </summary>
        public ASPContentPageGenerator(string xmldata, EntityModel entityModel, Configuration config)
            : base(xmldata, entityModel, config)
        {
            _NameManager = new MemberSignatureManager();

            _RenderMode = config.ASPRenderMode;

            // Each value is stored under a fixed key string, and any reader must use exactly the
            // same string to find it.
            GenerationManager.ActiveManager.Context["589CB2ED55CA46ca90415B7B576D676A"] = UseClassLibrary;
            GenerationManager.ActiveManager.Context["387ACEDCBEF74863A387D46BD639F10D"] = _RenderMode;
            GenerationManager.ActiveManager.Context["ECCB44AD94FE43c397A2383DB2673300"] = NAME_USERCONTROLFOLDER;
            GenerationManager.ActiveManager.Context["65A54BE24B694ddd8A12B7C290F648BA"] = config;

            // Specific persistent Generator
            GenerationManager.ActiveManager.Context[KnownGenerators.ASPContentPageGenerator.ToString()] = this;

            // Template processing messages are added to this generator's ActivityMessages.
            TemplateProcessor.InitializeContext("AspTemplatesInfo_Ctx", ActivityMessages);

            #region Get UIFacade Options
            // Ensures the UI namespace exists first, so that GetUINamespace on the next line has a
            // value to return.
            entityModel.EnsureUINamespace(Config.UINamespace);
            GenerationManager.ActiveManager.Context["946259D95AFD435c9B0D508B289465A1"] = entityModel.GetUINamespace();
            GenerationManager.ActiveManager.Context["A47179BE38324187A6EDCFF822153CFA"] = config.AspNetWebFrmProjName;

            // The attribute value is copied onto the static ASPUserControlBridge.UseUIFacade, so
            // it affects every later use of the bridge and not just this generator.
            GetAttribute("UF_0_GEN_32", out _AddUIFacade);
            ASPUserControlBridge.UseUIFacade = _AddUIFacade;
            // Always false here; the value is published to the context a few lines below.
            _KeepPreProcessingCodeInAscx = false;
            #endregion

            GenerationManager.ActiveManager.Context["029510163510482a968E093D01440531"] = _KeepPreProcessingCodeInAscx;
            _MainViewFileNameFormat = ConstantsProvider["MainViewFileNameFormat"];
            _BasicViewFileNameFormat = ConstantsProvider["BasicViewFileNameFormat"];

            // These are static settings, so they apply to every form and details view generated
            // after this constructor runs.
            ASPFormView.FileNameFormat = _MainViewFileNameFormat;
            ASPDetailsView.FileNameFormat = _BasicViewFileNameFormat;

            GenerationManager.ActiveManager.Context["ED2B12E81B9A48c4800B1B8DE06AB0CE"] = _MainViewFileNameFormat;
            GenerationManager.ActiveManager.Context["A936D63DBECC44e4A8A4752E38A326C6"] = _BasicViewFileNameFormat;
        }

        public override ApplicationLayers ApplicationLayer
        {
            get { return ApplicationLayers.Publishing; }
        }

        public override KnownGenerators EngineName
        {
            get { return KnownGenerators.ASPContentPageGenerator; }
        }

        /// <summary>
        /// Produces every page for the model and returns them as output statements; the site nodes
        /// are added to EntityModel.SiteNodes as a side effect.
        /// </summary>
        public override List<OutputStatement> Execute()
        {
            // Any mode other than None enables emitting pages; with None, pages are rendered only
            // for their messages.
            bool generateUI = (Config.UIControlsGenerationMode != UIControlsGenerationModes.None);

            bool isNet35 = !Config.IsSpecifiedFrameworkOrGreater(4.0m);


            // The list starts with room for one page per entity and is placed in the shared
            // context before any page is rendered.
            List<OutputStatement> statements = new List<OutputStatement>(EntityModel.Entities.Count);
            GenerationManager.ActiveManager.Context["173C355F1C2C49cc8324FB56C76D2390"] = statements;

            GenerationManager.ActiveManager.Context["554BD947BB1A460384B685BC21D2701A"] = Config.VirtualLocation;

            // Code folder for the control base path, passed to every form and details page.
            string containerName = GetCodeFolder(TEXT_CONTROLBASE_PATH);

            if(generateUI)
            {
                List<WebTaskEntry> referenceConstantsGeneratorTaskList = new List<WebTaskEntry>(1);

                // Do the ReferenceConstantsGenerator page
                ReferenceConstantsGeneratorViewCreator r = new ReferenceConstantsGeneratorViewCreator(EntityModel);
                string vCode = r.GetText();
                // The developer-tool page, its task entry and its site node are added only when
                // the creator returned text.
                if(string.IsNullOrEmpty(vCode) == false)
                {
                    statements.Add(new OutputStatement(vCode, "ReferenceConstantsGeneratorView.aspx", "ReferenceConstantsGeneratorView.aspx", Config.VirtualLocation) { ContainerName = TEXT_WEB_DEVELOPERTOOLS_PATH });

                    // The task URL is the developer tools path with its backslashes turned into
                    // slashes, followed by the page name.
                    referenceConstantsGeneratorTaskList.Add(new WebTaskEntry("ReferenceConstantsGeneratorView.aspx", "Generate constants and enums from table values", string.Format("{0}/ReferenceConstantsGeneratorView.aspx", TEXT_WEB_DEVELOPERTOOLS_PATH.Replace('\\', '/')) , WebTaskTypes.GenerateReferenceConstantsValues));

                    string refConstantsGenNodeUrl = referenceConstantsGeneratorTaskList[0].Url;
                    string refConstantsGenTitle = "Generate constants or enums";
                    // The title is used as both the node id and its group name, and the
                    // description comes from the task entry.
                    EntityModel.SiteNodes.Add(new SiteNode(refConstantsGenTitle, refConstantsGenTitle, refConstantsGenNodeUrl, ASPViewTypes.DeveloperTool, "0F51301D829FC427DA267005B2952682D"){ Description = referenceConstantsGeneratorTaskList[0].Description });
                }

                // Default pages come from AspNet40SupportFilesGenerator whatever framework is
                // targeted.
                statements.AddRange(GetDefaultPageFiles());
            }

            // A class-library build gets no debug value and no code-file assignment. A web site
            // build gets debug "true" and code assigned to a code file.
            if(UseClassLibrary)
            {
                _DebugValue = null;
                _AssignCodeToCodeFile = false;
            }
            else
            {
                _DebugValue = "true";
                _AssignCodeToCodeFile = true;
            }

            foreach (Entity e in EntityModel.Entities)
            {
                bool generateEntityPaging = Config.GeneratePagingStatements;

                // The form page is built first, and its validity decides whether a real details
                // page is created.
                ASPContentPage formsViewPage = new ASPContentPage("~/Site.master", e, ASPViewTypes.FormsView, EntityModel, generateEntityPaging, "Form", isNet35, containerName, _DebugValue, _AssignCodeToCodeFile);

                ASPContentPage detailsViewControl;

                StringBuilder detailsViewSB, mainViewSB;

                if (formsViewPage.IsValid)
                {
                    detailsViewControl = new ASPContentPage("~/Site.master", e, ASPViewTypes.DetailsView, EntityModel, generateEntityPaging, "Details", isNet35, containerName, _DebugValue, _AssignCodeToCodeFile);

                    detailsViewSB = generateUI ? new StringBuilder(500) : null;
                    mainViewSB = generateUI ? new StringBuilder(1000) : null;
                }
                else
                {
                    // When the form page is invalid, a placeholder details page marked invalid
                    // with an empty message list is used. Together with the one-character
                    // builders, this means nothing is rendered or emitted for the entity's two
                    // views.
                    detailsViewControl = new ASPContentPage(_DebugValue, _AssignCodeToCodeFile) { IsValid = false, ActivityMessages = new ActivityMessages<string>() };
                    detailsViewSB = generateUI ? new StringBuilder(1) : null;
                    mainViewSB = generateUI ? new StringBuilder(1) : null;
                }

                // Rendering follows the same writer pattern as CreateMethodViewPage.
                if (formsViewPage.IsValid)
                {
                    TextWriter tw;
                    if (generateUI)
                    {
                        tw = new StringWriter(mainViewSB);
                    }
                    else
                    {
                        tw = new StreamWriter(Stream.Null);
                    }
                    formsViewPage.WriteText(tw);
                    formsViewPage.IncludeChildControlsRegistrationMarkUp(mainViewSB);
                    tw.Dispose();
                }

                if (detailsViewControl.IsValid)
                {
                    TextWriter tw;
                    if (generateUI)
                    {
                        tw = new StringWriter(detailsViewSB);
                    }
                    else
                    {
                        tw = new StreamWriter(Stream.Null);
                    }
                    detailsViewControl.WriteText(tw);
                    detailsViewControl.IncludeChildControlsRegistrationMarkUp(detailsViewSB);
                    tw.Dispose();
                }

                ActivityMessages.AddRange(formsViewPage.ActivityMessages);
                ActivityMessages.AddRange(detailsViewControl.ActivityMessages);

                if (generateUI)
                {
                        // Uses the same group and short-name folder scheme as the method view
                        // pages.
                        string uiGroupName = SiteNode.GetUIGroupName(e.GroupName);
                        string classContainerName = string.Format("{0}\\{1}", uiGroupName, e.ShortName).TrimStart('\\');
                        if (mainViewSB.Length > 0)
                        {
                            // Generate Add new and search/index aspx page
                            string sourceFileName = string.Format(_MainViewFileNameFormat, e.Name);
                            // For example, a format of "{0}Form.aspx" and an entity named
                            // "Customer" would give "CustomerForm.aspx".
                            statements.Add(new OutputStatement(mainViewSB.ToString(), sourceFileName, sourceFileName, Config.VirtualLocation, e.ShortName) { ContainerName = classContainerName });

                            string fullVirtualPath = string.Format("{0}/{1}/{2}", uiGroupName, e.ShortName, sourceFileName).TrimStart('/');
                            // The form node id is the entity name followed by "Form".
                            string id = e.Name + "Form";
                            EntityModel.SiteNodes.Add(new SiteNode(e.Name, id, fullVirtualPath, ASPViewTypes.FormsView, e.Name));
                        }

                        // The details view is emitted as a file, but no site node is added for it.
                        if (detailsViewSB.Length > 0)
                        {
                            // Generate Results aka Details Control
                            string sourceFileName = string.Format(_BasicViewFileNameFormat, e.Name);
                            statements.Add(new OutputStatement(detailsViewSB.ToString(), sourceFileName, sourceFileName, Config.VirtualLocation, e.ShortName) { ContainerName = classContainerName});
                        }
                }

                #region Page Generation
                // These lists are created once per entity. msList is cleared for each PrimaryModel
                // class, while idList is shared across all of them. The duplicate check on
                // RootQueryId therefore spans the whole entity.
                List<MethodSignature> msList = new List<MethodSignature>();
                List<string> idList = new List<string>();

                foreach (RuntimeClass rc in e.Classes)
                {
                    // Only PrimaryModel classes get method view pages.
                    if (rc.Type != ClassTypes.PrimaryModel)
                    {
                        continue;
                    }
                    msList.Clear();

                    foreach (MethodSignature ms in rc.MethodSignatures)
                    {
                        switch (ms.QueryType)
                        {
                            case DataCentricOperationTypes.CustomSearchQuery:
                            case DataCentricOperationTypes.CustomSearchQueryPaged:
                                {
                                    // Search queries without the PrimarySearch flag are dropped.
                                    if (Flags.Is(ms.UsageType, ModelUsageTypes.PrimarySearch) == false)
                                    {
                                        // Must be related child, skip it.
                                        continue;
                                    }
                                    // Search root ids are recorded without a duplicate check; an
                                    // update-style method that shares one of these ids is skipped
                                    // later.
                                    idList.Add(ms.RootQueryId);
                                    msList.Add(ms);
                                }
                                break;
                            case DataCentricOperationTypes.Update:
                            case DataCentricOperationTypes.OptimisticUpdate:
                            case DataCentricOperationTypes.PrimaryKeyDelete:
                            case DataCentricOperationTypes.Insert:
                            case DataCentricOperationTypes.InsertUpdate:
                                {
                                    // Update-style operations are skipped when they belong to a
                                    // related parent, when a page cannot call them (a page calls
                                    // the class's static methods with values typed into text
                                    // boxes), or when their root query already has a page.
                                    if (Flags.Is(ms.UsageType, ModelUsageTypes.RelatedParent) || !ms.IsStatic || !ms.InputParameters.TrueForAll(p => MetaType.IsInSystem(p.TypeName)) || idList.Contains(ms.RootQueryId))
                                    {
                                        continue;
                                    }
                                    idList.Add(ms.RootQueryId);
                                    msList.Add(ms);
                                }
                                break;
                            // Record operations are not added to msList.
                            case DataCentricOperationTypes.Record:
                                // Skip this one
                                break;
                            case DataCentricOperationTypes.Activate:
                            case DataCentricOperationTypes.Deactivate:
                            case DataCentricOperationTypes.Retrieve:
                            // Inside the foreach, continue behaves like break here: the signature
                            // is simply not added.
                            default:
                                // By design skip anything else this pass
                                continue;
                        }
                    }

                    // Needed for gathering the update and delete methods
                    List<RuntimeClass> inheritanceClasses;
                    // The resulting class list is handed to every method page of this class; the
                    // method's return value is not used here.
                    RuntimeClass.CheckForInheritanceRequiredClasses(EntityModel, rc.InheritanceHierarchy, out inheritanceClasses);

                        // Needed for keeping file name generation unique since overloaded methods (files) may occur.
                        Dictionary<string, int> overloadMethodCounter = new Dictionary<string, int>();

                        // Per-name counters start at 0 and rise with each repeat. Example: three
                        // signatures named "Find" receive instance numbers 0, 1 and 2.
                        int overloadIndex = 0;
                        foreach(MethodSignature ms in msList)
                        {
                            string simpleMethodName = ms.Name;
                            if (overloadMethodCounter.ContainsKey(simpleMethodName))
                            {
                                overloadMethodCounter[simpleMethodName]++;    
                            }
                            else
                            {
                                // The first occurrence of a name gets instance 0.
                                overloadMethodCounter[simpleMethodName] = 0;;
                            }

                            overloadIndex = overloadMethodCounter[simpleMethodName];

                            // The instance number goes to the page, while the file name comes from
                            // the id returned by _NameManager.
                            CreateMethodViewPage(generateUI, statements, e, generateEntityPaging, inheritanceClasses, rc, ms, overloadIndex);
                        }
                }
                #endregion Page Generation
            }

            return statements;
        }

        public override string DefaultOutputName
        {
            // Name reported as this generator's default output.
            get { return "default.aspx";  }
        }


        /// <summary>
        /// Delegates to AspNet40SupportFilesGenerator, created with null XML data and this
        /// generator's model and configuration.
        /// </summary>
        private List<OutputStatement> GetDefaultPageFiles()
        {
            var supportFilesGenerator = new AspNet40SupportFilesGenerator(null, EntityModel, Config);

            return supportFilesGenerator.GetDefaultPageFiles();
        }
    }
}
