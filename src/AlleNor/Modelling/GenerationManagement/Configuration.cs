/*
 * Holds the settings that steer one generation run: assembly-qualified type names for
 * configuration persistence managers, command-line format strings, paths, namespaces, class names
 * and many switches for what code and SQL are produced. Most properties carry [DataMember] so a
 * DataContractSerializer carries them, while XmlSerializer attributes write a few as XML
 * attributes or leave them out. After deserialization, Initialize splits the comma list of binding
 * behaviors into ServiceBindingBehaviors, stores the VirtualLocation, fills a missing web forms
 * project name from UINamespace and sets IsConfigInitialized. Two getters compute a value on first
 * read and cache it: the framework version as a decimal, parsed from FrameworkVersion, and the
 * run's Guid. The remaining methods derive other forms from the settings: a framework comparison,
 * a table grouping object, the ordered list of statement kinds and a comma-joined list of command
 * file types.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using AlleNor.Data.Caching;
using System.Runtime.Serialization;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;
using AlleNor.DBMS.Configuration;

namespace AlleNor.Modelling.GenerationManagement
{
    /// <summary>
    /// Used by the Main compileOrchestrator console application to manage the product generation orchestration settings.
    /// </summary>
    [Serializable]
    [DataContract(Name = "Configuration")]
    public class Configuration
    {
        #region ConfigurationPersistanceLocalOnlyManager
        /// <summary>
        /// Like the next two settings, the value is an assembly-qualified type name: the full type
        /// name, a comma, then the assembly name.
        /// </summary>
        [DataMember]
        public string ConfigurationPersistanceLocalOnlyManager { get; set; } = "AlleNor.DBMS.Configuration.Managers.XmlPropertyManager, AlleNor.Modelling";
        #endregion

        #region ConfigurationPersistanceServerOnlyManager
        [DataMember]
        public string ConfigurationPersistanceServerOnlyManager { get; set; } = "FenveRel.Configuration.Business.SQLPropertyManager, FenveRel.Configuration.Business";
        #endregion

        #region ConfigurationPersistanceCachedServerManager
        [DataMember]
        public string ConfigurationPersistanceCachedServerManager { get; set; } = "FenveRel.Configuration.Managers.WCFPropertyManager, AlleNor.Modelling";
        #endregion

        #region ConfigurationPersistanceServerStore
        /// <summary>
        /// This and the OwnerKey, ConfigName and Store settings below have no initializer, so each
        /// stays null until it is assigned or read from serialized data.
        /// </summary>
        [DataMember]
        public string ConfigurationPersistanceServerStore { get; set; }
        #endregion

        #region ConfigurationPersistanceOwnerKey

        [DataMember]
        public string ConfigurationPersistanceOwnerKey { get; set; }

        #endregion

        #region ConfigurationPersistanceConfigName
        [DataMember]
        public string ConfigurationPersistanceConfigName { get; set; }

        #endregion

        #region ConfigurationPersistanceStore
        [DataMember]
        public string ConfigurationPersistanceStore { get; set; }


        #endregion

        #region ConfigurationPersistanceMode

        /// <summary>
        /// With no initializer, this holds the enum's zero value until it is set.
        /// </summary>
        [DataMember]
        public PersistanceModes ConfigurationPersistanceMode { get; set; }
        #endregion


        #region DataStoreType
        /// <summary>
        /// DataStoreType, ServiceInterfacePattern and WebServiceBaseAddressFormat lack
        /// [DataMember], so a DataContractSerializer neither writes nor reads them; XmlSerializer
        /// still handles them as public read/write properties.
        /// </summary>
        public DataStoreTypes DataStoreType { get; set; } = DataStoreTypes.DbmsSQLServer;
        #endregion

        #region ServiceInterfacePattern
        public ServiceInterfacePatterns ServiceInterfacePattern { get; set; } = ServiceInterfacePatterns.Messaging;
        #endregion
        #region WebServiceBaseAddressFormat
        /// <summary>
        /// The text has two positional placeholders, {0} and {1}.
        /// </summary>
        public string WebServiceBaseAddressFormat { get; set; } = "http://localhost:8731/Design_Time_Addresses/{0}/{1}/";
        #endregion

        #region StartWebServerFormat

        /// <summary>
        /// Three placeholders: {0} is quoted, {1} follows /port: and {2} is quoted after /path:, so
        /// a path containing spaces stays one argument.
        /// </summary>
        [DataMember]
        public string StartWebServerFormat { get; set; } = "\"{0}\" /port:{1} /path:\"{2}\"";

        #endregion

        #region StartWebsiteFormat

        /// <summary>
        /// {0} and {1} are written back to back inside one pair of quotes with no separator, so any
        /// slash between them has to come from the values themselves.
        /// </summary>
        [DataMember]
        public string StartWebsiteFormat { get; set; } = "explorer \"{0}{1}\"";


        #endregion

        #region StartWCFWebsiteFormat

        /// <summary>
        /// Uses the same two-part join as StartWebsiteFormat, with ?wsdl appended inside the quotes
        /// after {1}.
        /// </summary>
        [DataMember]
        public string StartWCFWebsiteFormat { get; set; } = "WCFTestclient.exe \"{0}{1}?wsdl\"";


        #endregion

        #region ResGenPathFormat

        /// <summary>
        /// Unlike the other format strings here, neither placeholder is quoted.
        /// </summary>
        [DataMember]
        public string ResGenPathFormat { get; set; } = "resgen {0} {1}";


        #endregion

        #region StartServiceHostFormat
        /// <summary>
        /// Three quoted placeholders. This setting and ServiceHostFullFileName have no
        /// [DataMember], so they are not part of the data contract.
        /// </summary>
        public string StartServiceHostFormat { get; set; } = "\"{0}\" /service:\"{1}\" /config:\"{2}\" /client:WcfTestClient.exe";
        #endregion

        #region ServiceHostFullFileName
        public string ServiceHostFullFileName { get; set; } = "WcfSvcHost.exe";
        #endregion

        #region IncludeCodeForCustomCaching
        /// <summary>
        /// This switch and the others down to MVCGroupOperationsBySourceEntities have no
        /// [DataMember]; any that lack an initializer start false.
        /// </summary>
        public bool IncludeCodeForCustomCaching { get; set; }
        #endregion

        #region IncludeServiceContext
        public bool IncludeServiceContext { get; set; }
        #endregion

        #region IncludeBusinessContext
        public bool IncludeBusinessContext { get; set; }
        #endregion

        #region UseClassLibraryForASP
        public bool UseClassLibraryForASP { get; set; }
        #endregion

        #region UseClassLibraryForWCF
        /// <summary>
        /// Starts true, as do RemapPagedResultsToQueryResultType, ImplementRowVersion and
        /// MVCGroupOperationsBySourceEntities; the other switches in this group start false.
        /// </summary>
        public bool UseClassLibraryForWCF { get; set; } = true;
        #endregion

        #region GenerateWcfRest
        public bool GenerateWcfRest { get; set; }
        #endregion

        #region GenerateWcfRestCustomSerialization
        public bool GenerateWcfRestCustomSerialization { get; set; }
        #endregion

        #region RemapPagedResultsToQueryResultType
        public bool RemapPagedResultsToQueryResultType { get; set; } = true;
        #endregion

        #region ImplementRowVersion
        public bool ImplementRowVersion { get; set; } = true;
        #endregion

        #region AspNetWebFrmProjName
        /// <summary>
        /// Backed by a field so Initialize can fill it from UINamespace when it is null or empty,
        /// while an explicit non-empty name is kept. It has no [DataMember], so after data-contract
        /// deserialization it is empty and depends on that fallback.
        /// </summary>
        public string AspNetWebFrmProjName { get => _AspNetWebFrmProjName; set => _AspNetWebFrmProjName = value; }
        #endregion

        #region PublicationHistoryFolderPath
        public string PublicationHistoryFolderPath { get; set; }
        #endregion

        #region GenerateASPAsMVC
        public bool GenerateASPAsMVC { get; set; }
        #endregion

        #region MVCGroupOperationsBySourceEntities
        public bool MVCGroupOperationsBySourceEntities { get; set; } = true;
        #endregion

        #region IsConfigInitialized
        /// <summary>
        /// Get-only and backed by a field that only Initialize sets, so it reads false on any
        /// instance that has not gone through Initialize, including a freshly deserialized one.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigInitialized { get { return _IsConfigInitialized; } }

        #endregion

        #region PersistExternalProcedureAsXml

        /// <summary>
        /// Indicates whether an external procedure should be persisted as an xml file.
        /// There is a possibility that an overflow XRef value > 4000 would occur
        /// When such a condition occurs, the data is persisted in a specified file and referenced from the ProcedurePorts xml.
        /// In this case, it must be ensured that external procedure(s) execute successfully, when the generated application is deployed on  
        /// a different machine:
        /// 1. When only SQL is generated, the path to assembly should deliberately be good for the other machine
        /// 2. When only SQL is generated and the DBMS server will be deployed on a different machine, the files must be copied separately. 
        /// </summary>
        [DataMember]
        public bool PersistExternalProcedureAsXml { get; set; } = false;

        #endregion

        #region ProcedureStorageType

        /// <summary>
        /// Gets or sets the storage type for the procedure(s)
        /// </summary>
        [DataMember]
        public ProcedureStorageTypes ProcedureStorageType { get; set; }

        #endregion

        #region UINamespace

        /// <summary>
        /// Initialize uses this as the fallback value for AspNetWebFrmProjName.
        /// </summary>
        [DataMember]
        public string UINamespace { get; set; }
        #endregion

        #region IsChildPropertySectionEnabled

        /// <summary>
        /// Child property section within control is enabled by default.
        /// Setting this value to false will disable it.
        /// </summary>
        [DataMember]
        public bool IsChildPropertySectionEnabled { get => _IsChildPropertySectionEnabled; set => _IsChildPropertySectionEnabled = value; }

        #endregion

        #region IsInputControlSectionEnabled

        /// <summary>
        /// Indicates whether input control should be present.
        /// </summary>
        [DataMember]
        public bool IsInputControlSectionEnabled { get => _IsInputControlSectionEnabled; set => _IsInputControlSectionEnabled = value; }

        #endregion

        #region VirtualLocation
        /// <summary>
        /// Excluded from XmlSerializer and not a data member, so it is never read from serialized
        /// data; Initialize supplies it.
        /// </summary>
        [XmlIgnore]
        public VirtualLocation VirtualLocation { get => _VirtualLocation; set => _VirtualLocation = value; }
        #endregion

        #region UIControlsGenerationType

        /// <summary>
        /// Starts as GenericDataEntry through its backing field.
        /// </summary>
        [DataMember]
        public UIControlsGenerationModes UIControlsGenerationMode { get => _UIControlsGenerationMode; set => _UIControlsGenerationMode = value; }

        #endregion

        #region FrameworkVersion

        /// <summary>
        /// Raw text that GetFrameworkMajorMinorVersionNumber parses; the default is "3.5". This
        /// setter does not clear the cached number, so once FrameworkMajorMinorVersionNumber has
        /// stored a nonzero value, later changes here are not reflected in it.
        /// </summary>
        [DataMember]
        public string FrameworkVersion { get => _FrameworkVersion; set => _FrameworkVersion = value; }

        #endregion

        #region FrameworkMajorMinorVersionNumber

        /// <summary>
        /// Gets the numerical (major + minor) version of the dotNETFramework version (i.e. 3.5, 4.0, 4.1, ...)
        /// </summary>
        [XmlIgnore]
        public decimal FrameworkMajorMinorVersionNumber
        {
            get
            {
                // Zero doubles as the "not computed yet" marker, so a FrameworkVersion that yields
                // 0 is parsed again on every read.
                if (_FrameworkMajorMinorVersionNumber == 0)
                {
                    // With the default "3.5" this stores 3.5.
                    _FrameworkMajorMinorVersionNumber = GetFrameworkMajorMinorVersionNumber();
                }
                return _FrameworkMajorMinorVersionNumber;
            }
        }

        #endregion

        #region IncludeCodeBehindClass

        /// <summary>
        /// [XmlAttribute] makes XmlSerializer write this as an attribute of the Configuration
        /// element instead of a child element; ASPRenderMode and OutputFolder are handled the same
        /// way.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public bool IncludeCodeBehindClass { get => _IncludeCodeBehindClass; set => _IncludeCodeBehindClass = value; }

        #endregion

        #region ASPRenderMode
        [XmlAttribute]
        [DataMember]
        public ASPRenderModes ASPRenderMode { get; set; }
        #endregion

        #region AdditionalReferences
        /// <summary>
        /// This list and FolderCopyCommands have no initializer, so they are null rather than empty
        /// unless assigned or present in serialized data.
        /// </summary>
        [DataMember]
        public List<string> AdditionalReferences { get; set; }
        #endregion

        #region LaunchDefaultcmdName

        /// <summary>
        /// This name and StartWebServerCmdName get their defaults from backing fields in the
        /// Members region.
        /// </summary>
        [DataMember]
        public string LaunchDefaultcmdName { get => _LaunchDefaultcmdName; set => _LaunchDefaultcmdName = value; }

        #endregion

        #region StartWebServerCmdName
        [DataMember]
        public string StartWebServerCmdName { get => _StartWebServerCmdName; set => _StartWebServerCmdName = value; }
        #endregion

        #region DataExchangeFolder
        /// <summary>
        /// Folder to copy Xml files that are changed but contains no changes to 
        /// various attributes of any entity.
        /// </summary>
        [DataMember]
        public string DataExchangeFolder { get; set; }
        #endregion

        #region XCopyCommands
        [DataMember]
        public List<XCopyInfo> FolderCopyCommands { get; set; }
        #endregion


     


        #region WriteClassComments

        [DataMember]
        public bool WriteClassComments { get => _WriteClassComments; set => _WriteClassComments = value; }


        #endregion

        #region UniversalClassHeader
        [DataMember]
        public string UniversalClassHeader { get; set; }
        #endregion

        #region GeneratedClassPostFix

        /// <summary>
        /// The default ".CodeGen" includes its leading dot.
        /// </summary>
        [DataMember]
        public string GeneratedClassPostFix { get => _GeneratedClassPostFix; set => _GeneratedClassPostFix = value; }

        #endregion

        #region GenerateEmptyPartialClasses

        /// <summary>
        /// Indicates whether to generate empty partial data class(es)
        /// </summary>
        [DataMember]
        public bool GenerateEmptyPartialClasses { get => _GenerateEmptyPartialClasses; set => _GenerateEmptyPartialClasses = value; }

        #endregion

        #region TableGroupMaxCapacity
        /// <summary>
        /// GetTableGroupInfo passes this as the last argument to TableGroupInfo; it is 0 when not
        /// set.
        /// </summary>
        [DataMember]
        public int TableGroupMaxCapacity { get; set; }
        #endregion

        #region TableGroups

        /// <summary>
        /// GetTableGroupInfo also passes this to TableGroupInfo; it is null unless assigned or
        /// deserialized.
        /// </summary>
        [DataMember]
        public TableViewIdentifierGroups TableGroups { get; set; }
        #endregion





        #region WebServices
        #region WriteMetadata

        /// <summary>
        /// Starts false.
        /// </summary>
        [DataMember]
        public bool WriteMetadata { get; set; }
        #endregion

        #region ServicesBindingBehaviorList
        /// <summary>
        /// Holds comma-separated names that GetServiceBindingBehaviors splits; the default has four
        /// entries. Only Initialize copies the split result into ServiceBindingBehaviors, so a
        /// change here is not reflected there until Initialize runs again.
        /// </summary>
        [DataMember]
        public string ServicesBindingBehaviorList { get => _ServicesBindingBehaviorList; set => _ServicesBindingBehaviorList = value; }
        #endregion

        #region WCFNamespaceAttribute

        [DataMember]
        public string WCFNamespaceAttribute { get; set; }
        #endregion

        #region ASMXNamespaceAttribute

        [DataMember]
        public string ASMXNamespaceAttribute { get; set; }
        #endregion

        #region WCFServiceName

        [DataMember]
        public string WCFServiceName { get; set; }
        #endregion
        #endregion

        #region ThrowExceptionOnNotificationFailure

        /// <summary>
        /// Starts false.
        /// </summary>
        [DataMember]
        public bool ThrowExceptionOnNotificationFailure { get; set; }

        #endregion

        #region DeactivateCachingOnNotificationFailure

        /// <summary>
        /// Starts true through its backing field.
        /// </summary>
        [DataMember]
        public bool DeactivateCachingOnNotificationFailure { get => _DeactivateCachingOnNotificationFailure; set => _DeactivateCachingOnNotificationFailure = value; }

        #endregion

        #region UseDBSchemaToCreateLogicalGroups

        /// <summary>
        /// This flag and CreateLogicalGroups both start true, and GetTableGroupInfo passes both to
        /// TableGroupInfo.
        /// </summary>
        [DataMember]
        public bool UseDBSchemaToCreateLogicalGroups { get => _UseDBSchemaToCreateLogicalGroups; set => _UseDBSchemaToCreateLogicalGroups = value; }

        #endregion

        #region CreateLogicalGroups

        [DataMember]
        public bool CreateLogicalGroups { get => _CreateLogicalGroups; set => _CreateLogicalGroups = value; }



        #endregion

        #region ServiceInterfaceClassName

        /// <summary>
        /// This class name and the class, method and namespace names that follow have no
        /// initializer, so each is null until set or deserialized.
        /// </summary>
        [DataMember]
        public string ServiceInterfaceClassName { get; set; }

        #endregion

        #region ServiceMapperClassName

        [DataMember]
        public string ServiceMapperClassName { get; set; }

        #endregion

        #region ServiceMapperGetBusinessMethodName

        [DataMember]
        public string ServiceMapperGetBusinessMethodName { get; set; }

        #endregion

        #region ServiceMapperGetMessagingMethodName

        [DataMember]
        public string ServiceMapperGetMessagingMethodName { get; set; }

        #endregion

        #region PagingInfoClassName

        [DataMember]
        public string PagingInfoClassName { get; set; }

        #endregion

        #region BusinessServiceClassName

        [DataMember]
        public string BusinessServiceClassName { get; set; }

        #endregion
        #region ServiceInterfaceNamespace

        [DataMember]
        public string ServiceInterfaceNamespace { get; set; }

        #endregion

        #region WebServiceDescription

        [DataMember]
        public string WebServiceDescription { get; set; }

        #endregion

        #region ASMXServiceName

        [DataMember]
        public string ASMXServiceName { get; set; }

        #endregion

        #region HighLevelProject
        #region HighLevelProjectDescription

        [DataMember]
        public string HighLevelProjectDescription { get; set; }

        #endregion

        #region HighLevelProjectVersion

        [DataMember]
        public string HighLevelProjectVersion { get; set; }

        #endregion

        #region HighLevelProjectName

        [DataMember]
        public string HighLevelProjectName { get; set; }

        #endregion
        #endregion

        #region CacheManagement

        #region ExcludeCacheManagementFiles

        /// <summary>
        /// Indicates whether cache manager should not be used in this compileOrchestrator.
        /// </summary>
        [DataMember]
        public bool ExcludeCacheManagementFiles { get; set; }

        #endregion

        #region CacheManagerClassName

        /// <summary>
        /// Specifies the class name to mange or hosting caching is instantiated.
        /// It can be UI, Messaging etc.
        /// </summary>
        [DataMember]
        public string CacheManagerClassName { get; set; }

        #endregion



        #endregion

        #region ConnectStringFieldName

        /// <summary>
        /// Specifies the fieldname for the connectstring.
        /// </summary>
        [DataMember]
        public string ConnectStringFieldName { get; set; }

        #endregion

        #region DataProviderClassName

        /// <summary>
        /// Specifies the provider class name to retrieve connection values.
        /// </summary>
        [DataMember]
        public string DataProviderClassName { get; set; }

        #endregion

        #region UseXCopy

        /// <summary>
        /// Indicates whether to run XCopy on the .
        /// </summary>
        [DataMember]
        public bool UseXCopy { get; set; }

        #endregion

        #region PostGenerationCommandLine

        /// <summary>
        /// Specifies the commandline to be executed after the product generation is completed.
        /// </summary>
        [DataMember]
        public string PostGenerationCommandLine { get; set; }

        #endregion

        #region PreGenerationCommandLine
        [DataMember]
        public string PreGenerationCommandLine { get; set; }
        #endregion

        #region DataBuildOptions
        /// <summary>
        /// This setting and BusinessBuildOptions start null.
        /// </summary>
        [DataMember]
        public CSCBuildOptions DataBuildOptions { get; set; }
        #endregion

        #region BusinessBuildOptions
        [DataMember]
        public CSCBuildOptions BusinessBuildOptions { get; set; }
        #endregion

        #region UseVirtualLocation

        /// <summary>
        /// Indicates whether C# member names should be more user-friendly and custom specified instead of being auto-generated
        /// </summary>
        [DataMember]
        public bool UseVirtualLocation { get => _UseVirtualLocation; set => _UseVirtualLocation = value; }

        #endregion

        #region VirtualLocationThreshold

        /// <summary>
        /// Indicates when to remap the LOCATION- when the PROCEDURE/VIEW length exceeds this threshold do REMAP
        /// </summary>
        [DataMember]
        public int VirtualLocationThreshold { get => _VirtualLocationThreshold; set => _VirtualLocationThreshold = value; }

        #endregion

        #region TempFilesLocation

        /// <summary>
        /// Specifies the folder where temporary files should be deleted
        /// </summary>
        [DataMember]
        public string TempFilesLocation { get; set; }


        #endregion

        #region SQLServerName
        /// <summary>
        /// The SQL server name, script credentials and command-line path below start null;
        /// IncludeDropStatement starts false.
        /// </summary>
        [DataMember]
        public string SQLServerName { get; set; }
        #endregion

        #region IncludeDropStatement

        [DataMember]
        public bool IncludeDropStatement { get; set; }

        #endregion

        #region SQLScriptPassword
        [DataMember]
        public string SQLScriptPassword { get; set; }
        #endregion

        #region SQLScriptUsername
        [DataMember]
        public string SQLScriptUsername { get; set; }
        #endregion

        #region SQLCommandLinePath

        [DataMember]
        public string SQLCommandLinePath { get; set; }

        #endregion

        #region CSharpCompilerPath

        /// <summary>
        /// Absolute path to C# compiler
        /// </summary>
        [DataMember]
        public string CSharpCompilerPath { get; set; }

        #endregion

        #region UseInterfaceForDAL

        [DataMember]
        public bool UseInterfaceForDAL { get; set; }

        #endregion



        #region PostGenerationBuildRequests

        /// <summary>
        /// Held as one string, not a list.
        /// </summary>
        [DataMember]
        public string PostGenerationBuildRequests { get; set; }

        #endregion

        #region DBConnectionString
        [DataMember]
        public string DBConnectionString { get; set; }
        #endregion

        #region VCVarsAllPath

        /// <summary>
        /// Absolute path to VCVarsAll.bat.
        /// Example: "C:\Program Files\Microsoft Visual Studio 8\VC\VCVarsAll.bat"
        /// </summary>
        [DataMember]
        public string VCVarsAllPath { get; set; }

        #endregion

        #region OutputFolder

        /// <summary>
        /// The absolute path to the folder to which generated code should be written.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string OutputFolder { get; set; }

        #endregion

        #region StoredProcedureUsers

        /// <summary>
        /// Used for granting execute stored procedure permission to list of users.
        /// </summary>
        [DataMember]
        public string[] StoredProcedureUsers { get; set; }

        #endregion

        #region GenerateCodeForCacheability
       
    

        /// <summary>
        /// Backed by _GenerateCodeForCacheablilty, which starts true.
        /// </summary>
        [DataMember]
        public bool GenerateCodeForCacheability { get => _GenerateCodeForCacheablilty; set => _GenerateCodeForCacheablilty = value; }
        



        #endregion

        #region ExecutionInstanceID

        /// <summary>
        /// Gets a run-time-generated unique ID associated with generator-run instance
        /// </summary>
        [DataMember]
        public Guid ExecutionInstanceID
        {
            get
            {
                // Guid.Empty means "not assigned", so the first read creates a new Guid and later
                // reads return that same value.
                if (_ExecutionInstanceID.Equals(Guid.Empty))
                {
                    _ExecutionInstanceID = Guid.NewGuid();
                }
                return _ExecutionInstanceID;
            }
            // Assigning Guid.Empty causes the next read to generate a new Guid. Serializing reads
            // this getter, so writing the object assigns an ID if none has been set yet.
            set => _ExecutionInstanceID = value;
        }

        #endregion

        #region GeneratePagingStatements

        /// <summary>
        /// Starts true through its backing field.
        /// </summary>
        [DataMember]
        public bool GeneratePagingStatements { get => _GeneratePagingStatements; set => _GeneratePagingStatements = value; }

        #endregion

        #region PrimaryBusinessNamespace
        [DataMember]
        public string PrimaryBusinessNamespace { get; set; }
        #endregion

        #region PrimaryDataNamespace
        [DataMember]
        public string PrimaryDataNamespace { get; set; }
        #endregion

        #region GenerateUpdateStatements

        /// <summary>
        /// GetDBStatementClassificationChoice reads this and the two flags below through their
        /// backing fields; all three start true.
        /// </summary>
        [DataMember]
        public bool GenerateUpdateStatements { get => _GenerateUpdateStatements; set => _GenerateUpdateStatements = value; }

        #endregion

        #region GenerateDeleteStatements

        [DataMember]
        public bool GenerateDeleteStatements { get => _GenerateDeleteStatements; set => _GenerateDeleteStatements = value; }
       

        #endregion

        #region GenerateCreateStatements

        /// <summary>
        /// When true, GetDBStatementClassificationChoice adds Insert, since there is no separate
        /// Create kind in that list.
        /// </summary>
        [DataMember]
        public bool GenerateCreateStatements { get => _GenerateCreateStatements; set => _GenerateCreateStatements = value; }

        #endregion

        #region AspNetWebServerFullFileName

        [DataMember]
        public string AspNetWebServerFullFileName { get; set; }

        #endregion

        #region GenerateAspNetAsWebAppProject

        /// <summary>
        /// This switch and the two other ...AsWebAppProject switches start false.
        /// </summary>
        [DataMember]
        public bool GenerateAspNetAsWebAppProject { get; set; }

        #endregion

        #region GenerateWcfAsWebAppProject

        [DataMember]
        public bool GenerateWcfAsWebAppProject { get; set; }

        #endregion

        #region GenerateAsmxAsWebAppProject

        [DataMember]
        public bool GenerateAsmxAsWebAppProject { get; set; }






        #endregion



        #region ServiceBindingBehaviors

        /// <summary>
        /// Excluded from XmlSerializer and not a data member. Initialize fills it from
        /// ServicesBindingBehaviorList, and it is null when that list is null or empty.
        /// </summary>
        [XmlIgnore]
        public IList<string> ServiceBindingBehaviors { get => _ServiceBindingBehaviors; set => _ServiceBindingBehaviors = value; }

        #endregion

        #region Methods


        #region IsSpecifiedFrameworkOrGreater

        /// <summary>
        /// Compares against the cached decimal. With FrameworkVersion "4.5", an argument of 4.0
        /// returns true and 4.6 returns false. When FrameworkVersion cannot be parsed the number is
        /// 0, so every positive argument returns false.
        /// </summary>
        public bool IsSpecifiedFrameworkOrGreater(decimal version)
        {
            // The comparison is numeric, not by version parts: "4.10" becomes 4.10, which is
            // smaller than 4.5.
            return FrameworkMajorMinorVersionNumber >= version ? true : false;
        }

        #endregion
        #region GetFrameworkVersionNumber

        /// <summary>
        /// Gets the framework verion number as pass it as numeric
        /// </summary>
        /// <returns></returns>
        private decimal GetFrameworkMajorMinorVersionNumber()
        {
            // Stays 0 when the text is null or empty, and also when parsing fails, because
            // decimal.TryParse sets its out value to 0 on failure.
            decimal versionKind = 0;
            if (!string.IsNullOrEmpty(_FrameworkVersion))
            {
                // Collects digits and at most one dot. The capacity equals the input length, the
                // largest number of characters that can be kept.
                List<char> version = new List<char>(_FrameworkVersion.Length);
                // Becomes true at the first dot, so a second dot ends the scan and only the
                // major.minor part is kept.
                bool minorDecimalFound = false;
                foreach (char chr in _FrameworkVersion)
                {
                    if (chr.Equals('.'))
                    {
                        // A second dot stops the loop before it is added, which drops the build
                        // and revision parts.
                        if (minorDecimalFound)
                        {
                            break;
                        }
                    }
                    // Any other character, such as a leading 'v', is skipped wherever it appears,
                    // so "v4.0.30319" yields "4.0" and "4.x5" yields "4.5".
                    if (char.IsDigit(chr) || chr.Equals('.'))
                    {
                        version.Add(chr);
                    }
                    // The flag is set after the dot has been added, so the first dot itself is
                    // kept.
                    if (chr.Equals('.') && !minorDecimalFound)
                    {
                        minorDecimalFound = true;
                    }
                }
                // A lone "." still reaches TryParse, which fails and leaves the result at 0.
                if (version.Count > 0)
                {
                    // Invariant culture makes the dot the decimal separator on every machine:
                    // "3.5" parses to 3.5, and "4" with no dot parses to 4.
                    decimal.TryParse(new string(version.ToArray()), NumberStyles.Number, CultureInfo.InvariantCulture, out versionKind);
                }
            }
            return versionKind;
        }

        #endregion

        #region Initialize

        /// <summary>
        /// After Configuration is deserialized, initialize it  with required values.
        /// </summary>
        public Configuration Initialize(VirtualLocation virtualLocation)
        {
            // Runs first and replaces any ServiceBindingBehaviors assigned earlier with a fresh
            // split of the list, or with null.
            _ServiceBindingBehaviors = GetServiceBindingBehaviors();
            // Stores the argument as given, including null.
            _VirtualLocation = virtualLocation;
            _IsConfigInitialized = true;

            // Fills the project name only when it is missing and a UI namespace exists; an
            // explicit name takes precedence.
            if (string.IsNullOrEmpty(_AspNetWebFrmProjName) && !string.IsNullOrEmpty(UINamespace))
            {
                _AspNetWebFrmProjName = UINamespace;
            }
            // Returns the same instance, so the call can be chained directly after
            // deserialization.
            return this;
        }

        #endregion

        #region JoinCommandFileTypes

        /// <summary>
        /// Return a comma-separated System.string representation of the specified command file types
        /// </summary>
        /// <param name="commandFileTypes"></param>
        /// <returns></returns>
        public static string JoinCommandFileTypes(params CommandFileTypes[] commandFileTypes)
        {
            // Validation runs before any text is built.
            InputValidator.ArgumentNullOrEmptyCheck<CommandFileTypes>(commandFileTypes, "commandFileTypes");
            StringBuilder commandsList = new StringBuilder();
            foreach (CommandFileTypes command in commandFileTypes)
            {
                // Appends each enum name followed by a comma, in argument order, keeping
                // duplicates.
                commandsList.Append(command.ToString()).Append(',');
            }
            // Removes the trailing comma, so values A and B give "A,B" and a single value gives
            // just its name.
            return commandsList.ToString().TrimEnd(',');
        }
        #endregion

        #region GetServiceBindingBehaviors
        public IList<string> GetServiceBindingBehaviors()
        {
            // Returns null, not an empty list, when the setting is null or empty.
            string[] behaviors = null;
            if (!string.IsNullOrEmpty(_ServicesBindingBehaviorList))
            {
                // Split keeps spaces and empty entries: "a, b" gives "a" and " b", and "a,,b"
                // gives three entries, one of them empty. The default setting yields four names.
                behaviors= _ServicesBindingBehaviorList.Split(',');
            }
            return behaviors;
        }
        #endregion

        #region GetTableGroupInfo

        public TableGroupInfo GetTableGroupInfo()
        {
            // Builds a new TableGroupInfo from the current values on each call, so later changes
            // to these settings do not affect objects already returned.
            return new TableGroupInfo(TableGroups, UseDBSchemaToCreateLogicalGroups, CreateLogicalGroups, TableGroupMaxCapacity);
        }

        #endregion

        #region GetDBStatementClassificationChoice

        /// <summary>
        /// Return the list of DDL statments choice configured to be generated for this run.
        /// </summary>
        /// <returns></returns>
        public List<DBStatementClassifications> GetDBStatementClassificationChoice()
        {
            // Capacity 4 covers the most that can be added: three optional kinds plus Query.
            List<DBStatementClassifications> ddlStatementChoice = new List<DBStatementClassifications>(4);
            // The order is Insert, Delete, Update, then Query. Code that relies on position sees
            // this sequence.
            if (_GenerateCreateStatements)
            {
                ddlStatementChoice.Add(DBStatementClassifications.Insert);
            }
            if (_GenerateDeleteStatements)
            {
                ddlStatementChoice.Add(DBStatementClassifications.Delete);
            }
            if (_GenerateUpdateStatements)
            {
                ddlStatementChoice.Add(DBStatementClassifications.Update);
            }
            // Query is always included and always last, so the list is never empty even when all
            // three flags are false.
            ddlStatementChoice.Add(DBStatementClassifications.Query);
            // Each call returns a new list, so a caller can change it without affecting this
            // configuration.
            return ddlStatementChoice;
        }
        #endregion
        #endregion

        #region Members
        /// <summary>
        /// Field initializers run when the object is built with new or by XmlSerializer, which
        /// calls the parameterless constructor. DataContractSerializer builds objects without
        /// running them, so a value missing from data-contract input keeps its type default.
        /// </summary>
        private VirtualLocation _VirtualLocation;
        private IList<string> _ServiceBindingBehaviors;
        /// <summary>
        /// Set only by Initialize.
        /// </summary>
        private bool _IsConfigInitialized;
        /// <summary>
        /// Cache for FrameworkMajorMinorVersionNumber; 0 means not yet computed.
        /// </summary>
        private decimal _FrameworkMajorMinorVersionNumber;
        private string _AspNetWebFrmProjName;
        private bool _GenerateUpdateStatements = true;
        private bool _GenerateDeleteStatements = true;
        private bool _GenerateCreateStatements = true;
        private bool _GeneratePagingStatements = true;
        /// <summary>
        /// Empty is the "not assigned" marker checked by the ExecutionInstanceID getter.
        /// </summary>
        private Guid _ExecutionInstanceID = Guid.Empty;
        private bool _GenerateCodeForCacheablilty = true;
        /// <summary>
        /// Default of 300, exposed through VirtualLocationThreshold.
        /// </summary>
        private int _VirtualLocationThreshold = 300;
        private bool _UseVirtualLocation = true;
        private bool _DeactivateCachingOnNotificationFailure = true;
        private bool _CreateLogicalGroups = true;
        private bool _UseDBSchemaToCreateLogicalGroups = true;
        /// <summary>
        /// GetServiceBindingBehaviors splits this default into four names.
        /// </summary>
        private string _ServicesBindingBehaviorList = "wsHttpBinding,basicHttpBinding,webHttpBindingAspAjaxBehavior,webHttpBindingAjaxBehavior";
        private bool _GenerateEmptyPartialClasses = true;
        private string _GeneratedClassPostFix = ".CodeGen";
        private bool _WriteClassComments = true;
        private string _StartWebServerCmdName = "StartWebServer.cmd";
        private string _LaunchDefaultcmdName = "LaunchDefault.cmd";
        private bool _IncludeCodeBehindClass = true;
        /// <summary>
        /// GetFrameworkMajorMinorVersionNumber parses this default to 3.5.
        /// </summary>
        private string _FrameworkVersion = "3.5";
        private UIControlsGenerationModes _UIControlsGenerationMode = UIControlsGenerationModes.GenericDataEntry;
        private bool _IsChildPropertySectionEnabled = true;
        private bool _IsInputControlSectionEnabled = true;

        #endregion
    }
}
