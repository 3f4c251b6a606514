/*
 * Produces the fixed support files of a generated ASP.NET UI (account pages, master page, default
 * page, stylesheets and the jQuery files from a separate generator) by reading text templates from
 * a resource manager and filling in placeholders. Execute and GetDefaultPageFiles follow the same
 * path. They build a placeholder map from Config and a project-type suffix, derive a resource key
 * from each file name plus that suffix, then turn each template into an OutputStatement,
 * optionally placed in a container folder. In MVC mode Execute produces nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.Generators {
  using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
  public class AspNet40SupportFilesGenerator : RuntimeStatements
  {
    public const string PLACEHOLDER_INFO_AND_ACTIVITIES = "<InfoAndActivities/>";
    /// <summary>
    /// These four placeholders are the ones substituted through CreateReplacements.
    /// </summary>
    public const string PLACEHOLDER_NAMESPACE = "/-*NAMESPACE*-/";
    public const string PLACEHOLDER_APPNAME = "$AspNetAppName$";
    public const string PLACEHOLDER_APPVERSION = "$AspAppVersion$";
    public const string PLACEHOLDER_APPDESC = "$AspNetAppDesc$";


    /// <summary>
    /// The file names double as resource key stems through EncodeForKey, so "ChangePassword.aspx"
    /// is looked up as "ChangePassword_aspx" plus any suffix.
    /// </summary>
    public const string FILENAME_CHANGEPASSWORD = "ChangePassword.aspx";
    public const string FILENAME_CHANGEPASSWORDSUCCESS = "ChangePasswordSuccess.aspx";
    public const string FILENAME_LOGIN = "Login.aspx";
    public const string FILENAME_REGISTER = "Register.aspx";
    public const string FILENAME_ACCOUNT_WEBCONFIG = "Web.config";

    public const string FILENAME_CHANGEPASSWORD_CS = "ChangePassword.aspx.cs";
    public const string FILENAME_CHANGEPASSWORDSUCCESS_CS = "ChangePasswordSuccess.aspx.cs";
    public const string FILENAME_LOGIN_CS = "Login.aspx.cs";
    public const string FILENAME_REGISTER_CS = "Register.aspx.cs";

    public const string FILENAME_JQUERY141_VS = "jquery-1.4.1-vsdoc.js";
    public const string FILENAME_JQUERY141 = "jquery-1.4.1.js";
    public const string FILENAME_JQUERY141_MIN = "jquery-1.4.1.min.js";
    public const string FILENAME_SITE_CSS = "Site.css";
    public const string FILENAME_SITE_MASTER = "Site.Master";
    public const string FILENAME_SITE_MASTER_CS = "Site.Master.cs";
    public const string FILENAME_DEFAULT = "Default.aspx";
    public const string FILENAME_DEFAULT_CS = "Default.aspx.cs";
    public const string FILENAME_STYLE_OVERRIDE = "OverrideStyles.css";


    /// <summary>
    /// Set once in the constructor, and every template text is read through it in
    /// CreateOutputStatementFromKey.
    /// </summary>
    private System.Resources.ResourceManager _ActiveResourceManager;
    /// <summary>
    /// When true, Execute emits the account pages and the normal Site.Master. When false, it emits
    /// only the "Site.Master_Old" template under the Site.Master file name.
    /// </summary>
    private bool _SupportsAspLoginControls;
    public bool SupportsAspLoginControls
    {
      get { return _SupportsAspLoginControls; }
      set { _SupportsAspLoginControls = value; }
    }

    /// <summary>
    /// Besides the config flag, this decides the key suffix in CreateProjectTypeFileNameSuffix and
    /// whether the .cs code-behind files of the master and default pages are emitted.
    /// </summary>
    public override bool UseClassLibrary
    {
      get
      {
        return base.Config.GenerateAspNetAsWebAppProject;
      }
    }

    public override ApplicationLayers ApplicationLayer
    {
      get { return ApplicationLayers.AspNetUI_InputHandling; }
    }

    public override KnownGenerators EngineName
    {
      get { return KnownGenerators.AspNetUI40; }
    }


    public AspNet40SupportFilesGenerator(string xmldata, EntityModel entityModel, Configuration config)
      :base(xmldata, entityModel, config)
    {
      _ActiveResourceManager = AspNet40SupportFiles.ResourceManager;
    }

    /// <summary>
    /// The configured project name wins. Otherwise the name fragment gets its version placeholder
    /// filled, using "Beta" when no version is configured.
    /// </summary>
    private string GetProjectName()
    {
      string retVal = Config.HighLevelProjectName;

      if (string.IsNullOrEmpty(retVal))
      {
        string version = Config.HighLevelProjectVersion;
        if (string.IsNullOrEmpty(version))
        {
          version = "Beta";
        }
        retVal = AspNetFragments.HighLevelProjectName.Replace(PLACEHOLDER_APPVERSION, version);
      }

      return retVal;
    }

    public override List<OutputStatement> Execute()
    {
      bool useMVC = Config.UIControlsGenerationMode == UIControlsGenerationModes.MVC;

      if (useMVC)
        return new List<OutputStatement>(0);

      List<OutputStatement> outputs = new List<OutputStatement>(20);


      // Past the early return useMVC is false, so this block always runs.
      if (useMVC == false)
      {
        Dictionary<string, string> replacements = CreateReplacements();
        // Either null or "_2", and appended to most page keys below so that each project type gets
        // its own template.
        string fileNameProjectTypeSpecific = CreateProjectTypeFileNameSuffix();

        if (_SupportsAspLoginControls)
        {
          string containerName = TEXT_CONTAINERNAME_ASPACCOUNTFOLDER;
          // Which keys carry the suffix varies: the ChangePassword and ChangePasswordSuccess
          // code-behind files and Web.config use none, while the Login and Register code-behind
          // files do. For example, with UseClassLibrary false, "Login.aspx.cs" becomes key
          // "Login_aspx_cs_2".
          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_CHANGEPASSWORD, fileNameProjectTypeSpecific), FILENAME_CHANGEPASSWORD, containerName, replacements));
          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_CHANGEPASSWORD_CS), FILENAME_CHANGEPASSWORD_CS, containerName, replacements));

          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_CHANGEPASSWORDSUCCESS, fileNameProjectTypeSpecific), FILENAME_CHANGEPASSWORDSUCCESS, containerName, replacements));
          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_CHANGEPASSWORDSUCCESS_CS), FILENAME_CHANGEPASSWORDSUCCESS_CS, containerName, replacements));

          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_LOGIN, fileNameProjectTypeSpecific), FILENAME_LOGIN, containerName, replacements));
          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_LOGIN_CS, fileNameProjectTypeSpecific), FILENAME_LOGIN_CS, containerName, replacements));

          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_REGISTER, fileNameProjectTypeSpecific), FILENAME_REGISTER, containerName, replacements));
          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_REGISTER_CS, fileNameProjectTypeSpecific), FILENAME_REGISTER_CS, containerName, replacements));

          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_ACCOUNT_WEBCONFIG), FILENAME_ACCOUNT_WEBCONFIG, containerName, replacements));

          // A null container leaves the master page outside any container folder, unlike the
          // account files.
          outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_SITE_MASTER, fileNameProjectTypeSpecific), FILENAME_SITE_MASTER, null, replacements));
          if (this.UseClassLibrary)
          {
            outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_SITE_MASTER_CS, fileNameProjectTypeSpecific), FILENAME_SITE_MASTER_CS, null, replacements));
          }
        }
        else
        {
          // Key is "Site_Master_Old" plus the suffix, but the output keeps the normal Site.Master
          // file name.
          outputs.Add(CreateOutputStatementFromKey(EncodeForKey("Site.Master_Old", fileNameProjectTypeSpecific), FILENAME_SITE_MASTER, null, replacements));
          if (this.UseClassLibrary)
          {
            outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_SITE_MASTER_CS, fileNameProjectTypeSpecific), FILENAME_SITE_MASTER_CS, null, replacements));
          }
        }

        // The jQuery generator gets null XML data and shares this generator's model and config.
        outputs.AddRange((new AspNet40JQueryFilesGenerator(null, EntityModel, Config).Execute()));


        var stylesContainerName = "Styles";
        // Stylesheets use no suffix and no replacements, so their template text is emitted
        // unchanged into the "Styles" container.
        outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_SITE_CSS), FILENAME_SITE_CSS, stylesContainerName, null));
        outputs.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_STYLE_OVERRIDE), FILENAME_STYLE_OVERRIDE, stylesContainerName, null));

      }
      return outputs;
    }


    private string CreateProjectTypeFileNameSuffix()
    {
      // Example: when the class library setting is true the suffix is null, which EncodeForKey
      // appends as nothing, so "Default.aspx" stays "Default_aspx". When it is false the key
      // becomes "Default_aspx_2".
      var retVal = this.UseClassLibrary ? null : "_2";

      return retVal;
    }

    private Dictionary<string, string> CreateReplacements()
    {
      // The version entry gets the raw configured version, without the "Beta" fallback that
      // GetProjectName applies to the name.
      return new Dictionary<string, string>()
      {
        {PLACEHOLDER_NAMESPACE, Config.UINamespace},
        {PLACEHOLDER_APPNAME, GetProjectName()},
        {PLACEHOLDER_APPVERSION, Config.HighLevelProjectVersion},
        {PLACEHOLDER_APPDESC, Config.HighLevelProjectDescription}
      };
      
    }

    /// <summary>
    /// Callable apart from Execute. It yields Default.aspx with no container, plus its code-behind
    /// only when UseClassLibrary is true.
    /// </summary>
    public List<OutputStatement> GetDefaultPageFiles()
    {
      var list = new List<OutputStatement>(2);

      Dictionary<string, string> replacements = CreateReplacements();
      string fileNameProjectTypeSpecific = CreateProjectTypeFileNameSuffix();

      list.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_DEFAULT, fileNameProjectTypeSpecific), FILENAME_DEFAULT, null, replacements));

      if (this.UseClassLibrary)
      {
        list.Add(CreateOutputStatementFromKey(EncodeForKey(FILENAME_DEFAULT_CS, fileNameProjectTypeSpecific), FILENAME_DEFAULT_CS, null, replacements));
      }

      return list;
    }
    




    private string EncodeForKey(string fileName, params string[] postfixes)
    {
      StringBuilder sb = new StringBuilder();
      // Replace runs on the builder right after the file name is appended and before the
      // postfixes, so only the name is rewritten. For example "jquery-1.4.1.min.js" becomes
      // "jquery_1_4_1_min_js", and a "_2" postfix is then appended unchanged.
      sb.Append(fileName).Replace('.', '_').Replace('-', '_');

      if (postfixes != null)
      {
        foreach (var postfixe in postfixes)
        {
          sb.Append(postfixe);
        }
      }

      return sb.ToString();
    }




    private OutputStatement CreateOutputStatementFromKey(string key, string fileName, string containerName, Dictionary<string, string> replacements)
    {
      // ResourceManager.GetString returns null for an unknown key. A null or empty template makes
      // this method return null, which the callers add to their lists as it is.
      string text = _ActiveResourceManager.GetString(key);
      OutputStatement retVal = null;

      if (!string.IsNullOrEmpty(text))
      {
        StringBuilder sb = new StringBuilder(text);

        if (replacements != null)
        {
          // Each placeholder is replaced at every occurrence, in the dictionary's enumeration
          // order.
          foreach (var replacement in replacements)
          {
            sb.Replace(replacement.Key, replacement.Value);
          }
        }


        // The file name is passed in two argument positions, and the location comes from the
        // configured virtual location.
        retVal = new OutputStatement(sb.ToString(),
          fileName, fileName, this.Config.VirtualLocation);

        if (!string.IsNullOrEmpty(containerName))
        {
          retVal.ContainerName = containerName;
        }
      }

      return retVal;
    }

  }
}
