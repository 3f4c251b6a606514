/*
 * Returns the output files for the ASP.NET web UI layer, mostly taken from string resources in
 * AspNetLayerFiles. Execute first resolves the durable code folder into a field. It then adds the
 * helper and base-class files there, the GetFile pages, and six more resource keys through
 * AddKeyBasedStatements, which reads that field. Web.config, the ASP.NET 4.0 support files and the
 * script file are added only when the UI controls mode is not ClassLibraryOnly.
 */
using System.Collections.Generic;
using System.Text;

using AlleNor.Modelling;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

using M = AlleNor.Modelling.Generators.AspNetLayerFiles;

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Generates structured asp.net related files
    /// </summary>
    public class ASPApplicationFilesGenerator : RuntimeStatements
    {
        public const string PLACEHOLDER_INFO_AND_ACTIVITIES = "<InfoAndActivities/>";

        /// <summary>
        /// Durable folder path resolved at the start of Execute; AddKeyBasedStatements reads it, so
        /// it must be set before that helper runs.
        /// </summary>
        private string _AppDurableCodeFolder;

        public override bool UseClassLibrary
        {
            get
            {
                return Config.GenerateAspNetAsWebAppProject;
            }
        }

        public override ApplicationLayers ApplicationLayer { get { return ApplicationLayers.WebUI; } }

        public override KnownGenerators EngineName { get { return KnownGenerators.ASPUI; } }


        /// <summary>
        /// Initializes the <see cref="ASPApplicationFilesGenerator"/> with the specified xml data, entity model and configuration.
        /// </summary>
        /// <param name="xmldata">xml data used in generation process</param>
        /// <param name="entityModel">entity model used in generation process</param>
        /// <param name="config">configuration used in generation process</param>
        public ASPApplicationFilesGenerator(string xmldata,EntityModel entityModel,  Configuration config)
            : base(xmldata, entityModel, config )
        {
        }

        public override List<OutputStatement> Execute()
        {
            //initialize resources
            var mgr = M.ResourceManager;
            // False only in ClassLibraryOnly mode; it gates Web.config, the ASP.NET 4.0 support
            // files and the script file below, while the code files are added in every mode.
            bool generateBasicUISupport = Config.UIControlsGenerationMode != UIControlsGenerationModes.ClassLibraryOnly;
            // The capacity of 5 is only a starting size; more statements than that are added and
            // the list grows as needed.
            List<OutputStatement> returnStatements = new List<OutputStatement>(5);
            // Resolved before any statement is built because every durable code file below,
            // including those added by AddKeyBasedStatements, goes into this folder.
            _AppDurableCodeFolder = GetCodeFolder(TEXT_WEB_DURABLE_PATH);

            // Each file uses its file name for both name arguments and is placed under the durable
            // folder through ContainerName.
            returnStatements.Add(new OutputStatement(M.QueryStringUtil, "QueryStringUtil.cs", "QueryStringUtil.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.MethodNameFormats, "MethodNameFormats.cs", "MethodNameFormats.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.ApplicationManagerFile, "ApplicationManager.cs", "ApplicationManager.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.CustomPagedListBase, "CustomPagedListBase.cs", "CustomPagedListBase.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.SimpleListBase, "SimpleListBase.cs", "SimpleListBase.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.AlleNor_UI_Controls_DateTimeControl, "DateTimeControl.cs", "DateTimeControl.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.UserInputConverter, "UserInputConverter.cs", "UserInputConverter.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });



            returnStatements.Add(new OutputStatement(M.DelegatesFile, "Delegates.cs", "Delegates.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.FormBase, "FormBase.cs", "FormBase.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });

            returnStatements.Add(new OutputStatement(M.DetailsViewBase, "DetailsViewBase.cs", "DetailsViewBase.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });


            returnStatements.Add(new OutputStatement(M.ChildEventsArgs, "ChildEventsArgs.cs", "ChildEventsArgs.cs", Config.VirtualLocation) { ContainerName = _AppDurableCodeFolder });



            //Generic pages
            returnStatements.Add(new OutputStatement(M.GetFile_ascx, "GetFile.ascx", "GetFile.ascx", Config.VirtualLocation) { ContainerName = "_Controls" });

            // Unlike GetFile.ascx, which goes into the _Controls container, the page gets no
            // ContainerName.
            returnStatements.Add(new OutputStatement(M.GetFile_aspx, "GetFile.aspx", "GetFile.aspx", Config.VirtualLocation));



                // These resources are looked up by key and land in the durable folder in the order
                // listed.
                AddKeyBasedStatements(returnStatements
            , "BinaryToFileConverter"
            , "DataExporter"
            , "FieldSortManager"
            , "ResultSetInfo"
            , "UserControlBase"
            ,"XmlSerializer");


            //------------------config files---------------------
            //asp.net app settings file and the web.config custom section
            string txt = ProcessConfigAppSettingsFile(M.ResourceManager.GetString(GetConfigFileResxKey(AppConfigFileTypes.WebConfig)));

            //if only model layer is selected skip generating the web.config
            if (generateBasicUISupport)
            {
                // The config text was built above from the WebConfig resource through
                // ProcessConfigAppSettingsFile; it is computed in every mode but emitted only
                // here.
                returnStatements.Add(new OutputStatement(txt, "Web.config", "Web.config", Config.VirtualLocation));

                #region MediaExperience
                // Login controls are enabled for the support files only when the configured
                // framework is 4.0 or later, compared as a decimal version.
                bool supportsAspLoginControls = Config.IsSpecifiedFrameworkOrGreater(4.0m);
                // The nested generator gets no xml data and shares this model and configuration;
                // its output is appended after Web.config.
                AspNet40SupportFilesGenerator fi = new AspNet40SupportFilesGenerator(null,EntityModel, Config) { SupportsAspLoginControls = supportsAspLoginControls };
                returnStatements.AddRange(fi.Execute());
                #endregion

                //scripts
                returnStatements.Add(new OutputStatement(M.JavaScriptFile, "AlleNor.js", "AlleNor.js", Config.VirtualLocation) { ContainerName = "Scripts" });

            }


            return returnStatements;
        }

        /// <summary>
        /// Each key is handed to RESXSourcedGenerator.AddStringFromResource with the shared
        /// resource manager, the durable folder and the virtual location, which appends the
        /// statement to statementList; an empty key list adds nothing.
        /// </summary>
        private void AddKeyBasedStatements(List<OutputStatement> statementList, params string[] resKeys)
        {

            foreach (string resKey in resKeys)
                RESXSourcedGenerator.AddStringFromResource(statementList, M.ResourceManager, resKey, _AppDurableCodeFolder, Config.VirtualLocation);
        }
    }
}
