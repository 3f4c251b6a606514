/*
 * Runs a model-generation session as an ordered list of Operation records that an OperationManager
 * executes against a shared key/value register. One constructor reads the configuration, the
 * operations (batched or plain) and optional Id-keyed overrides through a data-exchange reader;
 * the other takes them directly. Both set up the virtual location and then call Init, which sorts
 * the operations and fills the register with output directories, configuration values and other
 * objects under the *_REG_KEY names. Execute and ExecuteNextOperationsBatch run operations in
 * order, substitute overrides, add a progress message, publish an event per operation and honour
 * stop requests. GetKnownOperations builds the default pipeline, whose steps hand objects to each
 * other through register keys, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using AlleNor;
using AlleNor.Diagnostics;
using AlleNor.Threading;
using AlleNor.Data.Caching;
using AlleNor.Serialization.XML;
using AlleNor.DBMS;
using AlleNor.DBMS.Configuration;
using AlleNor.Serialization;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.InputManagement;
using AlleNor.Modelling.OutputManagement;
using AlleNor.Modelling.Generators;
using AlleNor.MetaDataOperations;
using AlleNor.XMove.ActivityService;

namespace AlleNor.Modelling.Generators.Sessions
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// GenerationSession contains a number of operations that will complete generating the model.
    /// What this may mean is that a executing a generator will produce side affects in other computer systems
    /// - like the output, database or a web application for example.
    /// </summary>
    public class GenerationSession : IDisposable
    {
        #region "const"

        /// <summary>
        /// Suffix appended to each NAME_WKO_* Id below. Four of these Ids are case labels in
        /// SpecializeWellKnownOperation's inner switch, so they must stay compile-time constants
        /// and stay distinct. All of them are also the Ids that GetOperationsToExecute matches
        /// override entries against.
        /// </summary>
        public const string TAG_WELL_KNOWN_ACTIVITY_NAME = "_wkan";
        public const string NAME_WKO_CTOR_DBOBJECTPROVIDER = "CTOR_DBOBJECTPROVIDER" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_CTOR_DBOBJECTS = "CTOR_DBOBJECTS" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_CTOR_ENTITYMODELGENERATOR = "CTOR_ENTITYMODELGENERATOR" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_OP_GETINITIAL_ENTITYMODEL = "OP_GETINITIAL_ENTITYMODEL" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_OP_END_DBOBJECTPROVIDER = "OP_END_DBOBJECTPROVIDER" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        /// <summary>
        /// The four stored-procedure Ids differ only in their prefix. Each GenerateStoredProcedures
        /// step therefore has its own Id, and an override can replace one classification without
        /// touching the other three.
        /// </summary>
        public const string NAME_WKO_OP_GEN_SP_QUERY = "OP_GEN_SP_QUERY" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_OP_GEN_SP_DELETE = "OP_GEN_SP_DELETE" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_OP_GEN_SP_UPDATE = "OP_GEN_SP_UPDATE" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_OP_GEN_SP_INSERT = "OP_GEN_SP_INSERT" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_CTOR_VSPGENERATOR = "CTOR_VSPGENERATOR" + TAG_WELL_KNOWN_ACTIVITY_NAME;
        public const string NAME_WKO_OP_GEN_VSP = "OP_GEN_VSP" + TAG_WELL_KNOWN_ACTIVITY_NAME;      
        //
        public const string DATASTORETYPE_REG_KEY = "DataStoreType_REG_KEY";
        /// <summary>
        /// The *_REG_KEY values name entries in the operation register. The constructor and
        /// AddAdditionalRequiredFields place objects under them, and operations refer to them as
        /// LookUpKey params or as target and return-value store keys. Entries are added with
        /// Dictionary.Add, so each key may appear only once per register dictionary.
        /// </summary>
        public const string PROPERTYMANAGER_REG_KEY = "PropertyManager_REG_KEY";
        public const string VIRTUALLOCATION_REG_KEY = "VirtualLocation_REG_KEY";
        public const string CONFIG_REG_KEY = "Configuration_REG_KEY";
        public const string RUNTIMECONFIG_REG_KEY = "rsConfig_REG_KEY";
        public const string WEBSERVICECONFIG_REG_KEY = "wsConfig_REG_KEY";
        public const string TABLEGROUPINFO_REG_KEY = "TableGroupInfo_REG_KEY";
        public const string DBCONNECTIONSTRING_REG_KEY = "DBConnectionString_REG_KEY";
        public const string STOPWATCH_REG_KEY = "StopWatch_REG_KEY";
        public const string OUTPUTMANAGER_REG_KEY = "OutputManager_REG_KEY";
        public const string ENTITYMODEL_REG_KEY = "keyEntityModel_REG_KEY";
        /// <summary>
        /// Passed as the last GenerateFiles argument. Most generators pass this name; the
        /// data-provider and business-services GenerateFiles steps pass FILENAME_METADATA_2
        /// instead.
        /// </summary>
        public const string FILENAME_METADATA = "MetaDataOutput.xml";
        public const string FILENAME_METADATA_2 = "MetaDataOutput2.xml";
        public const string SP_FW_REG_KEY = "StoredProceduresDir_REG_KEY";
        public const string BUILDOUTPUT_FW_REG_KEY = "BuildOutputDirReaderWriter_REG_KEY"; // buildoutput
        public const string GENERATORMESSAGES_FW_REG_KEY = "GeneratorMessagesDirReaderWriter_REG_KEY";
        public const string DATA_ENTITIES_FW_REG_KEY = "DataEntitiesDirReaderWriter_REG_KEY"; // dataentities
        public const string BUSINESS_ENTITIES_FW_REG_KEY = "BusinessEntitiesDirReaderWriter_REG_KEY"; // businessentities
        public const string ASPX_FW_REG_KEY = "AspxDirReaderWriter_REG_KEY";
        public const string WCF_FW_REG_KEY = "WcfDirReaderWriter_REG_KEY";
        public const string ASMX_FW_REG_KEY = "AsmxDirReaderWriter_REG_KEY";
        /// <summary>
        /// Registered with a null value in AddAdditionalRequiredFields, so an operation can pass
        /// null by key. The ClassInterfaceGenerator constructor step uses it as its first argument.
        /// </summary>
        public const string NULLVALUE_REG_KEY = "NullValue_REG_KEY";
        public const string DURATION_CODEGEN_REG_KEY = "CodeGenerationDuration_REG_KEY";
        public const string DURATION_BUILD_REG_KEY = "BuildDuration_REG_KEY";
        /// <summary>
        /// Filled from Configuration.GetDBStatementClassificationChoice at construction; it is the
        /// first constructor argument of the virtual stored-procedure generator step.
        /// </summary>
        public const string DBSTATEMENTCLASSIFICATIONCHOICE_REG_KEY = "DbStatementClassificationChoice_REG_KEY";
        public const string USEWEBAPPPROJECT_WCF_REG_KEY = "WCFUseWebAppProject_REG_KEY";
        public const string USEWEBAPPPROJECT_ASMX_REG_KEY = "ASMXUseWebAppProject_REG_KEY";
        #endregion

        /// <summary>
        /// Batched form of the operations, set when the reader supplies a non-empty batch set.
        /// ExecuteNextOperationsBatch replaces a null or empty one with a new instance wrapping
        /// _Operations, so after that call it is non-null.
        /// </summary>
        private AlleNor.MetaDataOperations.BatchableOperations _BatchedOperations;
        /// <summary>
        /// Sorted list returned by OperationManager.SortOperations in Init; the public Execute runs
        /// this list. GetOperationsToExecute writes overrides into the list it is given, so after a
        /// run with matching overrides this list holds the override operations in those slots.
        /// </summary>
        private System.Collections.Generic.List<AlleNor.MetaDataOperations.Operation> _Operations;
        private AlleNor.MetaDataOperations.OperationManager _OperationManager;
        /// <summary>
        /// Split reader/writer lock guarding _StopRequested, so RequestStop can set the flag on one
        /// thread while Execute reads it on another. It is created in Init, which both constructors
        /// reach.
        /// </summary>
        private AlleNor.Threading.Locks.ResourceLock _StopRequestLock;
        private bool _StopRequested;      
        /// <summary>
        /// Created in Init; PublishEvent sends it one event per executed operation, and
        /// Dispose(true) disposes it.
        /// </summary>
        private EventConnector<GenerationOperationType> _EventConnector;
        private bool _Disposed;
        /// <summary>
        /// Assigned first by both constructors, because ConfigureVirtualLocation,
        /// CreatePropertyManager and Init all read it. AddAdditionalRequiredFields registers this
        /// one object under three keys.
        /// </summary>
        private Configuration _Configuration;
        /// <summary>
        /// Operations matched by Id against the scheduled list; null or empty means no overrides.
        /// Only the data-exchange constructor fills it, though the public property can replace it
        /// before Execute is called.
        /// </summary>
        private System.Collections.Generic.List<Operation> _ExecutionOverides;
        #region "properties"

        /// <summary>
        /// Reads take the read side and writes the write side of _StopRequestLock; the lock is held
        /// only for that single access.
        /// </summary>
        private bool StopRequested 
        { 
            get
            {
                bool result;
                using (_StopRequestLock.WaitToRead())
                {
                    result = _StopRequested;
                }
                return result;
            }
            set
            {
                using (_StopRequestLock.WaitToWrite())
                {
                    _StopRequested = value;
                }
            }
        }        
        /// <summary>
        /// Null when UseVirtualLocation is off or when building the cache manager or location
        /// throws. Init passes it to Configuration.Initialize and registers it under
        /// VIRTUALLOCATION_REG_KEY, so both receive null in those cases.
        /// </summary>
        private VirtualLocation _VirtualLocation;
        /// <summary>
        /// Setting this after construction does not change the value already stored in the register
        /// or the one passed to Configuration.Initialize; both were taken in Init.
        /// </summary>
        public VirtualLocation VirtualLocation 
        { 
            get
            {
                return _VirtualLocation;
            }
            set
            {
                _VirtualLocation = value;
            }
        }
        /// <summary>
        /// File cache behind the virtual location, built only when UseVirtualLocation is set. Its
        /// threshold comes from VirtualLocationThreshold, and its folder is TempFilesLocation or
        /// the system temp path when that setting is empty.
        /// </summary>
        private FileCacheManager<TextFileCache>  _CacheManager;

        ///<summary>Holds the records for the operations that the session performed.</summary>
        public OperationManager OperationManager
        {
            get
            {
                return _OperationManager;
            }
            set
            {
                _OperationManager = value;
            }
        }
        /// <summary>
        /// Built only by the data-exchange constructor. With the direct-operations constructor it
        /// stays null, so AddAdditionalRequiredFields registers no stopwatch or output directories,
        /// and those keys can come only from the caller's requiredFields.
        /// </summary>
        private OutputManager _OutputManager;
        /// <summary>
        /// Created and loaded by CreatePropertyManager in the data-exchange constructor and
        /// registered under PROPERTYMANAGER_REG_KEY, where the entity model generator constructor
        /// step reads it. It is null when the persistence mode is Unknown or the manager type name
        /// does not resolve.
        /// </summary>
        private IPropertyManager _PropertyManager;

        /// <summary>
        /// Each entry needs a non-empty Id, which is checked only when execution starts. Ids are
        /// compared with string Equals, so the match is ordinal and case-sensitive.
        /// </summary>
        public System.Collections.Generic.List<Operation> ExecutionOverides 
        {
            get
            {
                return _ExecutionOverides;
            }
            set
            {
                _ExecutionOverides = value;
            }
        }
        #endregion

        /// <summary>
        /// The order of steps matters. Configuration is read first because
        /// ConfigureVirtualLocation, CreatePropertyManager and GenerationManager.Create all use it.
        /// The output manager and property manager must exist before Init, which asks the output
        /// manager for its directories and stopwatch. The constructor throws when the configuration
        /// cannot be read, or when neither the batched nor the plain operations yield at least one
        /// entry.
        /// </summary>
        public GenerationSession(AlleNor.Modelling.InputManagement.ObjectReaderWriter DataExchangeRW)
        {
            AlleNor.InputValidator.ArgumentNullCheck(DataExchangeRW, "DataExchangeRW");

            _Configuration = DataExchangeRW.ReadConfiguration();
            AlleNor.InputValidator.InvalidOperationIfNullCheck(_Configuration, "The object reader/writer couldn't deserialize GenerationManager.Configuration");
           
            // Must run before Init, which hands _VirtualLocation to Configuration.Initialize and
            // to the register.
            ConfigureVirtualLocation();

            // operations            
            List<Operation> operations = null;
            // Batched operations take precedence when they contain at least one operation, and the
            // plain default list is read only otherwise. Example: a batch set with 3 operations
            // makes operations those 3, and ReadDefaultGenerationOperations is never called.
            _BatchedOperations = DataExchangeRW.ReadDefaultBatchedGenerationOperations();
            if ((_BatchedOperations == null) || (_BatchedOperations.AllOperations == null) || (_BatchedOperations.AllOperations.Count == 0))
            {
                operations = DataExchangeRW.ReadDefaultGenerationOperations();
            }
            else
            {
                operations = _BatchedOperations.AllOperations;
            }

            // Read in both cases and may yield null. ValidateOperationOverrides treats null and
            // empty alike as no overrides.
            _ExecutionOverides = DataExchangeRW.ReadDefaultGenerationOperationsOverride();

            // An empty batch set combined with a null or empty plain list fails here, before any
            // output or property manager is created.
            if ((operations == null) || (operations.Count == 0))
            {
                AlleNor.Exceptions.ThrowInvalidOps("No operations present. 'Operations' or 'Batched Operations' need at least one operation");
            }

            // outputManager reqdfields
            Dictionary<string, object> outputManagerReqdFields = new Dictionary<string, object>();
            // These three entries are the caller-side part of the register. Init adds the rest
            // through AddAdditionalRequiredFields, and a duplicate key there would throw.
            outputManagerReqdFields.Add(DATASTORETYPE_REG_KEY,  _Configuration.DataStoreType);
            // Assigned to the field before Init, so AddAdditionalRequiredFields finds it and
            // registers the output directories and the stopwatch.
            _OutputManager =  new OutputManager(_Configuration);
            outputManagerReqdFields.Add(OUTPUTMANAGER_REG_KEY, _OutputManager);
            // CreatePropertyManager can write DataExchangeFolder into
            // ConfigurationPersistanceStore, so this call may change _Configuration as well as
            // build the manager.
            _PropertyManager = CreatePropertyManager(_Configuration);
            outputManagerReqdFields.Add(PROPERTYMANAGER_REG_KEY, _PropertyManager);
            // The GenerationManager lives only in this constructor: it receives the dynamic
            // constants and the reader's values, and the session keeps no field pointing to it.
            GenerationManager generationManager = GenerationManager.Create(_Configuration);

            // Any failure while reading or wrapping the dynamic constants is rethrown as
            // InvalidOperationException with the original as its inner exception.
            try
            {
                var dynamicConstants = DataExchangeRW.ReadDynamicConstants();
                generationManager.DynamicConstants = new DynamicConstantsProvider(dynamicConstants);
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException("unable to load the dynamic constants", exc);
            }          
            DataExchangeRW.SetGenerationManagerValues(generationManager);
            // Passing null for the operation manager makes Init build a new OperationManager over
            // the completed register.
            Init(operations, null, outputManagerReqdFields);
        }

        /// <summary>
        /// Wraps the folder in an ObjectReaderWriter and runs the full data-exchange setup above.
        /// </summary>
        public GenerationSession(string dataExchangeFolder) : this(new ObjectReaderWriter(dataExchangeFolder))
        { }

        /// <summary>
        /// Skips the reader, output manager, property manager, batches and overrides, so the
        /// register holds only the caller's requiredFields plus the configuration-derived keys. A
        /// non-null requiredFields dictionary is filled in place by AddAdditionalRequiredFields.
        /// When opManager is supplied, Init uses it as it is, and the added entries do not reach
        /// it.
        /// </summary>
        public GenerationSession(IList<Operation> operations, OperationManager opManager, Configuration config, Dictionary<string, object> requiredFields)
        {
            AlleNor.InputValidator.ArgumentNullCheck(config, "config");
            _Configuration = config;
            ConfigureVirtualLocation();
            this.Init(operations, opManager, requiredFields);
        }

        ///<summary>Request that the current session stop before the next operation executes. </summary>
        public void RequestStop()
        {
            // Only sets the flag. The running Execute sees it after its current operation and
            // clears it there; a request made while nothing is running stays set until the next
            // Execute checks it.
            StopRequested = true;
        }
        /// <summary>
        /// Execute all the operations of the session.
        /// </summary>
        /// <param name="stopOnError"></param>
        /// <param name="results"></param>
        /// <returns>returns true if execution is successful and false if the execuation was unsuccessful or stopped</returns>
        public bool Execute(bool stopOnError, out List<OperationResult> results)
        {
            // Runs the whole sorted _Operations list in one pass, ignoring any batch boundaries.
            // It returns false when a stopOnError failure or a stop request ends the run early.
            return this.Execute(_Operations, stopOnError, out results);
        }

        /// <summary>
        /// results gets one entry per operation actually run, in order; operations after a break do
        /// not appear. opsCount is taken from the list passed in and used as the denominator of
        /// every progress message.
        /// </summary>
        private bool Execute(List<Operation> operations, bool stopOnError, out List<OperationResult> results)
        {
            bool executionSuccessful = true;
            int opsCount = operations.Count;
            results = new List<OperationResult>(opsCount);

            // find operation overrides (if any) and update the operation list
            List<Operation> executables = this.GetOperationsToExecute(operations);

            // Progress example: with 5 operations, the first result gets "1/5" and the third
            // "3/5". The text is appended after ExecuteOperation returns, so it follows any
            // messages the manager already put on the result.
            int opCount = 1;
            OperationResult result;
            foreach (Operation op in executables)
            {
                // An exception thrown by ExecuteOperation leaves Execute at once, and no event is
                // published for that operation.
                result = this._OperationManager.ExecuteOperation(op);                
                results.Add(result);

                // Messages can be null on a returned result, so a one-slot list is created before
                // the progress text is appended.
                if (result.Messages == null)
                {
                    result.Messages = new System.Collections.Generic.List<string>(1);
                }
                result.Messages.Add(string.Format("{0}/{1}", opCount, opsCount));
                opCount++;                
                // The event is published before the failure and stop checks, so subscribers also
                // see the operation that failed or was the last one run.
                this.PublishEvent(op, result);                

                // Only Failed and FailedArgCheck end the run; other statuses continue even with
                // stopOnError. Without stopOnError, failures leave executionSuccessful true, and
                // only the Status values in results show them.
                if (stopOnError)
                {
                    if ((result.Status == OperationResult.StatusType.Failed) || (result.Status == OperationResult.StatusType.FailedArgCheck))
                    {
                        executionSuccessful = false; 
                        break;
                    }
                }
                // The stop flag is checked only after the current operation has run and its event
                // has been published. A request made mid-operation therefore lets that operation
                // finish. A stop makes the return value false and sets the flag back to false,
                // so a later run is not cut short by an earlier request.
                if (this.StopRequested)
                {
                    this.StopRequested = false;
                    executionSuccessful = false;
                    break;
                }
            }
            return executionSuccessful;
        }

        /// <summary>
        /// Replaces each scheduled operation whose Id equals an override's Id with that override,
        /// keeping its position, and returns the same list instance. Example: scheduled Ids A, B, C
        /// with an override for B gives A, B', C. When several overrides share an Id, List.Find
        /// returns the first of them.
        /// </summary>
        private List<Operation> GetOperationsToExecute(List<Operation>  operations)
        {
            // Throws before anything runs if any override lacks an Id.
            if (ValidateOperationOverrides())
            {                
                for (int i = 0; i < operations.Count; i++)
                {
                    Operation op = operations[i];
                    Operation overridenOp = this._ExecutionOverides.Find(p => p.Id.Equals(op.Id));
                    if (overridenOp != null)
                    {
                        operations[i] = overridenOp;
                    }
                }                
            }
            return operations;
        }

        /// <summary>
        /// Returns false for a null or empty override list and true otherwise. If any override has
        /// a null or empty Id, it throws System.Exception, so one bad entry stops the whole run
        /// instead of being skipped.
        /// </summary>
        private bool ValidateOperationOverrides()
        {
            bool isValid;
            if ((this._ExecutionOverides != null) && (this._ExecutionOverides.Count > 0))
            {
                if (this._ExecutionOverides.Find(p => System.String.IsNullOrEmpty(p.Id)) != null)
                {
                    throw new System.Exception("An operation override has an empty 'Id' attribute. 'Id' attributes must be assigned for all overrides");
                }
                isValid = true;
            }
            else
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Execute one batch of operations and stop. If no batch operations are defined it will carry out the normal operation execution.
        /// </summary>
        /// <param name="stopOnError"></param>
        /// <param name="results"></param>
        /// <param name="executedBatch"></param>
        /// <returns>returns true if execution should contine and false if the execution should stop</returns>
        public bool ExecuteNextOperationsBatch(bool stopOnError, out List<OperationResult> results, out OperationsBatchInfo executedBatch)
        {
            // Repeated calls step through the batches that _BatchedOperations.GetNextBatch hands
            // out, and each call runs at most one of them. executedBatch stays null when no batch
            // is handed out.
            executedBatch = null;
            bool executionSuccessful;
            List<Operation> batch;
            if ((_BatchedOperations == null) || (_BatchedOperations.AllOperations == null) || (_BatchedOperations.AllOperations.Count == 0))
            {
                // Without batches, the whole sorted _Operations list is wrapped as a single
                // BatchableOperations, and how it is split then depends on GetNextBatch. The wrap
                // happens only while AllOperations is null or empty, so later calls reuse the same
                // instance and its progress.
                _BatchedOperations = new BatchableOperations() { AllOperations = _Operations };
            }
            // Returns false with an empty results list when the batch set is already concluded or
            // GetNextBatch hands out nothing. When a batch did run, the return value is Execute's,
            // so false can also mean a Fail or Error stop under stopOnError, or a stop request.
            if ((!_BatchedOperations.IsConcluded)
                && (_BatchedOperations.GetNextBatch(out batch, out executedBatch)))
            {
                // Overrides are applied to the batch list here too, because the batch goes through
                // the same private Execute.
                executionSuccessful = this.Execute(batch, stopOnError, out results);
            }
            else
            {
                executionSuccessful = false;
                results = new System.Collections.Generic.List<OperationResult>(0);
            }
            return executionSuccessful;
        }

        /// <summary>Returns the list of all known generator operations. This list cannot be modified and is
        /// the default list that a generation session uses. The operation list is low-level and each operation
        /// maps direct to a generator (method); based on reflector. </summary>
        /// <param name="createNoWindow">flag that indicates if windows associated with executable targets should be created. </param>
        public static List<Operation> GetKnownOperations(bool createNoWindow, Configuration generationConfig, params string[] categoriesToExclude)
        {
            // Builds the full default list and then filters it by category name. The names are the
            // enum ToString values set by GetSampleCategoryHierarchy, plus the data-store name
            // that SpecializeWellKnownOperation adds to the four constructor steps it handles.
            List<Operation> operations = GetKnownOperations(createNoWindow, generationConfig);            
            return OperationManager.GetSubsetOfOperations(operations, categoriesToExclude);
        }

        /// <summary>Returns the list of all known generator operations. This list cannot be modified and is
        /// the default list that a generation session uses. The operation list is low-level and each operation
        /// maps direct to a generator (method); based on reflector. </summary>
        /// <param name="createNoWindow">flag that indicates if windows associated with executable targets should be created. </param>
        public static List<Operation> GetKnownOperations(bool createNoWindow, Configuration generationConfig)
        {
            // targets are created; "createNoWindow" flag is used
            List<Operation> result = new List<Operation>();

            //--
            string typeInfo_DataObjectsProvider;
            //--
            Operation cmdCreateDbObjectProvider, cmdCreateDbObjects, cmdCreateEntityModelGen,
            cmdGet_EntityModel, cmdCreateStoredProcedures_Query, cmdEnd_DataObjectsProvider, cmdCreateStoredProcedures_Delete,
            cmdCreateStoredProcedures_Update, cmdCreateStoredProcedures_Insert,
            cmdCreate_VirtualDBStoredProcedures, cmdGenerateFiles_VirtualDBStoredProcedures,
            cmdCreateDataEntityClassGenerator, cmdGenerateFiles_DataEntityClassGenerator, cmdCreateBusinessEntityClassGenerator, cmdGenerateFiles_BusinessEntityClassGenerator,
            cmdCreateDataProviderClassGenerator, cmdGenerateFiles_DataProviderClassGenerator, cmdPrepareDataLayerCommandFiles, cmdPrepareBusinessLayerCommandFiles,
            cmdGenerate_DataEntity_InterfaceDerivedClassIdentities, cmdCreate_ClassInterfaceGenerator, cmdGenerateFiles_ClassInterfaceGenerator,
            cmdCreate_DataLayerFilesGenerator, cmdGenerateFiles_DataLayerFilesGenerator,
            cmdCreate_CacheManagementFilesGenerator, cmdGenerateFiles_CacheManagementFilesGenerator,
            cmdCreate_ChangeNotificationWatchGenerator, cmdGenerateFiles_ChangeNotificationWatchGenerator,
            cmdCreate_CachingProviderFileGenerator, cmdGenerateFiles_CachingProviderFileGenerator,
            cmdCreate_BusinessLayerFilesGenerator, cmdGenerateFiles_BusinessLayerFilesGenerator,
            cmdCreate_ASMX_Generator, cmdGenerateFiles_ASMX_Generator, cmdCreate_WriteWebsiteCommands_ASMX,
            cmdCreate_AsmxWSFilesGenerator, cmdGenerateFiles_AsmxWSFilesGenerator,
            cmdCreate_WCF_Generator, cmdGenerateFiles_WCF_Generator, cmdCreate_Write_WCF_ServiceHostCommands,
            cmdCreate_WcfWsFilesGenerator, cmdGenerateFiles_WcfWsFilesGenerator, cmdCreate_WCF_ServiceLibrary_BuildCommandFiles,
            cmdCreate_ASPContentPageGenerator, cmdGenerateFiles_ASPContentPageGenerator, cmdCreate_ASPObjectDataSourceModelViewGenerator, cmdGenerateFiles_ASPObjectDataSourceModelViewGenerator, cmdCreate_WriteWebsiteCommands_ASPX,
            cmdCreate_ASPSiteMapGenerator, cmdGenerateFiles_ASPSiteMapGenerator, cmdCreate_ASPApplicationFilesGenerator, cmdGenerateFiles_ASPApplicationFilesGenerator,
            cmdCreate_AspNetClassLibrary_BuildCommandFiles,
            // post execute
            cmdGet_StopWatch_CodeGenerationTime,
            cmdRemoveObject_EntityModel,
            cmdBuild, cmdConclude;

            //--

            typeInfo_DataObjectsProvider = "AlleNor.DBMS.SqlServer.DatabaseObjectsProvider, AlleNor.Modelling";
            // The SQL Server provider type set here is the default; SpecializeWellKnownOperation
            // swaps it for the Oracle type when the store type is Oracle. The second argument is
            // GetParameterObject(null), and C# overload resolution binds a bare null literal to
            // the string overload, so it becomes a String param with a null value.
            cmdCreateDbObjectProvider = GetCreateInstance("DataObjectsProvider_REG_KEY", typeInfo_DataObjectsProvider, GetParameterKey(DBCONNECTIONSTRING_REG_KEY), GetParameterObject(null));
            cmdCreateDbObjectProvider.Id = NAME_WKO_CTOR_DBOBJECTPROVIDER;
            cmdCreateDbObjectProvider.Description = "Create the DB Provider. ";
            cmdCreateDbObjectProvider.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.DbmsObjectsAccess, OperationCategoryTypes.DbmsCreateProvider, OperationCategoryTypes.MsSmo);
            // SpecializeWellKnownOperation changes the operation it is given and returns that same
            // object. The Id has to be set first, because the method rejects an empty Id and
            // switches on it.
            result.Add(SpecializeWellKnownOperation(cmdCreateDbObjectProvider, generationConfig));

            string typeInfo_DbObjects = "AlleNor.DBMS.SqlServer.DatabaseObjects, AlleNor.Modelling";
            // The only argument is the provider that the previous step stored under
            // DataObjectsProvider_REG_KEY, so this step has to follow it.
            cmdCreateDbObjects = GetCreateInstance("DatabaseObjects_REG_KEY", typeInfo_DbObjects, GetParameterKey("DataObjectsProvider_REG_KEY"));
            cmdCreateDbObjects.Id = NAME_WKO_CTOR_DBOBJECTS;
            cmdCreateDbObjects.Description = "Create DB Objects. ";
            cmdCreateDbObjects.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.DbmsObjectsAccess, OperationCategoryTypes.DbmsCreateObjects, OperationCategoryTypes.MsSmo);
            result.Add(SpecializeWellKnownOperation(cmdCreateDbObjects, generationConfig));

            string typeInfo_EntityModelGenerator = "AlleNor.Modelling.Generators.SQLEntityModelGenerator, AlleNor.Modelling";
            // Needs four register entries: the DB objects from the previous step, plus the virtual
            // location, table group info and property manager placed at construction.
            // PROPERTYMANAGER_REG_KEY is added only by the data-exchange constructor.
            cmdCreateEntityModelGen = GetCreateInstance("SQLEntityModelGenerator_REG_KEY",
                    typeInfo_EntityModelGenerator, GetParameterKey("DatabaseObjects_REG_KEY"),
                    GetParameterKey(VIRTUALLOCATION_REG_KEY), GetParameterKey(TABLEGROUPINFO_REG_KEY), GetParameterKey(PROPERTYMANAGER_REG_KEY));
            cmdCreateEntityModelGen.Id = NAME_WKO_CTOR_ENTITYMODELGENERATOR;
            cmdCreateEntityModelGen.Description = string.Format("Creates an instance of the {0}. ", "EntityModelGenerator");

            cmdCreateEntityModelGen.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.DbmsDBtoEntityModel, OperationCategoryTypes.MsSmo);
            result.Add(SpecializeWellKnownOperation(cmdCreateEntityModelGen, generationConfig));

            // Calls GetSource on the generator stored under SQLEntityModelGenerator_REG_KEY and
            // stores the result under ENTITYMODEL_REG_KEY, which many of the later steps read.
            cmdGet_EntityModel = GetOperation(OperationType.MethodCall, "GetSource", ENTITYMODEL_REG_KEY, "SQLEntityModelGenerator_REG_KEY");
            cmdGet_EntityModel.Id = NAME_WKO_OP_GETINITIAL_ENTITYMODEL;
            cmdGet_EntityModel.Description = "Retrieves the metadata derived from the DB. This is the EntityModel.";
            cmdGet_EntityModel.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.DbmsDBtoEntityModel);         
            result.Add(cmdGet_EntityModel);

            // End is called on the provider right after GetSource, once the entity model has been
            // taken from it; the call stores no return value.
            cmdEnd_DataObjectsProvider = GetOperation(OperationType.MethodCall, "End", null, "DataObjectsProvider_REG_KEY");
            cmdEnd_DataObjectsProvider.Id = NAME_WKO_OP_END_DBOBJECTPROVIDER;
            cmdEnd_DataObjectsProvider.Description = "Disposes of objects used to get data from the DB";
            cmdEnd_DataObjectsProvider.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.DbmsObjectsAccess);
            result.Add(cmdEnd_DataObjectsProvider);

            // Stored Procedures

            cmdCreateStoredProcedures_Query = GetOperation(OperationType.MethodCall, "GenerateStoredProcedures", ENTITYMODEL_REG_KEY, OUTPUTMANAGER_REG_KEY,
                GetParameterObject(AlleNor.DBMS.DBStatementClassifications.Query),
                GetParameterKey(ENTITYMODEL_REG_KEY));
            // The GetOperation call above calls GenerateStoredProcedures on the output manager
            // with a classification and the entity model, and stores the returned value back under
            // ENTITYMODEL_REG_KEY. Query, Delete, Update and Insert therefore run in this order,
            // each on the model left by the step before it.
            cmdCreateStoredProcedures_Query.Id = NAME_WKO_OP_GEN_SP_QUERY;
            cmdCreateStoredProcedures_Query.Description = string.Format("Generates stored procedures for {0}. ", "Read");
            cmdCreateStoredProcedures_Query.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerData,
                OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.CrudRead, OperationCategoryTypes.DataADODirect, OperationCategoryTypes.DbStatementsPersistanceInDB);
            result.Add(cmdCreateStoredProcedures_Query);

            cmdCreateStoredProcedures_Delete = GetOperation(OperationType.MethodCall, "GenerateStoredProcedures", ENTITYMODEL_REG_KEY, OUTPUTMANAGER_REG_KEY,
                GetParameterObject(DBStatementClassifications.Delete), GetParameterKey(ENTITYMODEL_REG_KEY));
            cmdCreateStoredProcedures_Delete.Id = NAME_WKO_OP_GEN_SP_DELETE;
            cmdCreateStoredProcedures_Delete.Description = string.Format("Generates stored procedures for {0}. ", "Delete");
            cmdCreateStoredProcedures_Delete.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerData,
                OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.CrudDelete, OperationCategoryTypes.DataADODirect, OperationCategoryTypes.DbStatementsPersistanceInDB);
            result.Add(cmdCreateStoredProcedures_Delete);

            cmdCreateStoredProcedures_Update = GetOperation(OperationType.MethodCall, "GenerateStoredProcedures", ENTITYMODEL_REG_KEY, OUTPUTMANAGER_REG_KEY,
                GetParameterObject(DBStatementClassifications.Update), GetParameterKey(ENTITYMODEL_REG_KEY));
            cmdCreateStoredProcedures_Update.Id = NAME_WKO_OP_GEN_SP_UPDATE;
            cmdCreateStoredProcedures_Update.Description = string.Format("Generates stored procedures for {0}. ", "Update");                       
            cmdCreateStoredProcedures_Update.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerData,
                OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.CrudUpdate, OperationCategoryTypes.DataADODirect, OperationCategoryTypes.DbStatementsPersistanceInDB);
            result.Add(cmdCreateStoredProcedures_Update);

            cmdCreateStoredProcedures_Insert = GetOperation(OperationType.MethodCall, "GenerateStoredProcedures", ENTITYMODEL_REG_KEY, OUTPUTMANAGER_REG_KEY,
                GetParameterObject(DBStatementClassifications.Insert), GetParameterKey(ENTITYMODEL_REG_KEY));
            cmdCreateStoredProcedures_Insert.Id = NAME_WKO_OP_GEN_SP_INSERT;
            cmdCreateStoredProcedures_Insert.Description = string.Format("Generates stored procedures for {0}. ", "Create");
            cmdCreateStoredProcedures_Insert.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerData,
                OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.CrudCreate, OperationCategoryTypes.DataADODirect, OperationCategoryTypes.DbStatementsPersistanceInDB);
            result.Add(cmdCreateStoredProcedures_Insert);
           
            // Built with the classification choice, the entity model and the runtime
            // configuration. It goes through SpecializeWellKnownOperation, so Oracle
            // configurations get the Oracle virtual stored-procedure generator type.
            cmdCreate_VirtualDBStoredProcedures = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.SqlSrvVirtualDbSPGenerator, AlleNor.Modelling",
                "VirtualDBStoredProcedures_REG_KEY",
                DBSTATEMENTCLASSIFICATIONCHOICE_REG_KEY, ENTITYMODEL_REG_KEY, RUNTIMECONFIG_REG_KEY);
            cmdCreate_VirtualDBStoredProcedures.Id = NAME_WKO_CTOR_VSPGENERATOR;
            cmdCreate_VirtualDBStoredProcedures.Description = string.Format("Creates an instance of the {0}. ", "VirtualDBStoredProcedures");
            cmdCreate_VirtualDBStoredProcedures.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerData,
                OperationCategoryTypes.DataADODirect, OperationCategoryTypes.DbStatementsPersistanceExternal);
            result.Add(SpecializeWellKnownOperation(cmdCreate_VirtualDBStoredProcedures, generationConfig));

            // Uses an empty extension string. The class generators pass ".cs", and the web
            // generators pass null, which binds to the string overload as a String param with a
            // null value.
            cmdGenerateFiles_VirtualDBStoredProcedures = GetGenerateFilesOperation("VirtualDBStoredProcedures_REG_KEY", DATA_ENTITIES_FW_REG_KEY, string.Empty, FILENAME_METADATA );
            cmdGenerateFiles_VirtualDBStoredProcedures.Id = NAME_WKO_OP_GEN_VSP;
            cmdGenerateFiles_VirtualDBStoredProcedures.Description = string.Format("Executes the {0} generator and writes the output. ", "VirtualDBStoredProcedures");
            cmdGenerateFiles_VirtualDBStoredProcedures.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator,
                OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerData, OperationCategoryTypes.DataADODirect, OperationCategoryTypes.DbStatementsPersistanceExternal);
            result.Add(cmdGenerateFiles_VirtualDBStoredProcedures);

            // Data Layer

            cmdCreateDataEntityClassGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.DataEntityClassGenerator, AlleNor.Modelling", "DataEntityClassGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            // The operation is added before its description and categories are set. The list holds
            // the same object, so those later assignments still show in the result.
            result.Add( cmdCreateDataEntityClassGenerator);
            cmdCreateDataEntityClassGenerator.Description = string.Format("Creates an instance of the {0}. ", "DataEntityClassGenerator");
            cmdCreateDataEntityClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerDAL);

            cmdGenerateFiles_DataEntityClassGenerator = GetGenerateFilesOperation("DataEntityClassGenerator_REG_KEY", DATA_ENTITIES_FW_REG_KEY, ".cs", FILENAME_METADATA );
            cmdGenerateFiles_DataEntityClassGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "DataEntityClassGenerator");
            cmdGenerateFiles_DataEntityClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerDAL);
            result.Add(cmdGenerateFiles_DataEntityClassGenerator);

            cmdCreateDataProviderClassGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.DataProviderClassGenerator, AlleNor.Modelling", "DataProviderClassGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY); 
            cmdCreateDataProviderClassGenerator.Description = string.Format("Creates an instance of the {0}. ", "DataProviderClassGenerator");            
            cmdCreateDataProviderClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerDAL, OperationCategoryTypes.DataADODirect);
            result.Add(cmdCreateDataProviderClassGenerator);            
            
            // The data-provider output uses the second metadata file name, while the data-entity
            // step above uses the first.
            cmdGenerateFiles_DataProviderClassGenerator = GetGenerateFilesOperation("DataProviderClassGenerator_REG_KEY", DATA_ENTITIES_FW_REG_KEY, ".cs", FILENAME_METADATA_2);
            cmdGenerateFiles_DataProviderClassGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "DataProviderClassGenerator");
            cmdGenerateFiles_DataProviderClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerDAL, OperationCategoryTypes.DataADODirect);
            result.Add(cmdGenerateFiles_DataProviderClassGenerator);

            cmdPrepareDataLayerCommandFiles = GetOperation(OperationType.MethodCall, "PrepareDataLayerCommandFiles", null, OUTPUTMANAGER_REG_KEY);
            cmdPrepareDataLayerCommandFiles.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.LayerDAL,OperationCategoryTypes.DataADODirect);
            result.Add(cmdPrepareDataLayerCommandFiles);
           
            // Stores the result of DeriveClassIdentityArrayForDALInterface under
            // InterfaceGeneratorTargetClasses_REG_KEY. The ClassInterfaceGenerator constructor
            // step reads that key next, so the two must stay in this order.
            cmdGenerate_DataEntity_InterfaceDerivedClassIdentities = GetOperation(OperationType.MethodCall, "DeriveClassIdentityArrayForDALInterface", "InterfaceGeneratorTargetClasses_REG_KEY", OUTPUTMANAGER_REG_KEY);
            cmdGenerate_DataEntity_InterfaceDerivedClassIdentities.Description = "Derive the classes that need an interface. ";
            cmdGenerate_DataEntity_InterfaceDerivedClassIdentities.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.LayerDAL, OperationCategoryTypes.DataADODirect);
            result.Add(cmdGenerate_DataEntity_InterfaceDerivedClassIdentities);

            // The arguments are the null registered under NULLVALUE_REG_KEY, the entity model, the
            // derived target classes and the runtime configuration, in that order.
            cmdCreate_ClassInterfaceGenerator = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.ClassInterfaceGenerator, AlleNor.Modelling",
                "ClassInterfaceGenerator_DP1_REG_KEY", NULLVALUE_REG_KEY, ENTITYMODEL_REG_KEY, "InterfaceGeneratorTargetClasses_REG_KEY", RUNTIMECONFIG_REG_KEY);
            result.Add(cmdCreate_ClassInterfaceGenerator);
            cmdCreate_ClassInterfaceGenerator.Description = string.Format("Creates an instance of the {0}. ", "ClassInterfaceGenerator");
            cmdCreate_ClassInterfaceGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerDAL, OperationCategoryTypes.DataADODirect);

            // The KeepingModel variant stores no return value, so ENTITYMODEL_REG_KEY keeps its
            // current object. The plain GenerateFiles variant writes its call result back under
            // that key.
            cmdGenerateFiles_ClassInterfaceGenerator = GetGenerateFilesOperationKeepingModel("ClassInterfaceGenerator_DP1_REG_KEY", DATA_ENTITIES_FW_REG_KEY, string.Empty, null);
            cmdGenerateFiles_ClassInterfaceGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "ClassInterfaceGenerator");
            cmdGenerateFiles_ClassInterfaceGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerDAL, OperationCategoryTypes.DataADODirect);
            result.Add(cmdGenerateFiles_ClassInterfaceGenerator);

            // Unlike most generator constructors, this one receives only the runtime configuration
            // and not the entity model.
            cmdCreate_DataLayerFilesGenerator = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.DataLayerFilesGenerator, AlleNor.Modelling",
                "DataLayerFilesGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_DataLayerFilesGenerator.Description = string.Format("Creates an instance of the {0}. ", "DataLayerFilesGenerator");
            cmdCreate_DataLayerFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerDAL, OperationCategoryTypes.DataADODirect);
            result.Add(cmdCreate_DataLayerFilesGenerator);

            cmdGenerateFiles_DataLayerFilesGenerator = GetGenerateFilesOperationKeepingModel("DataLayerFilesGenerator_REG_KEY", DATA_ENTITIES_FW_REG_KEY, string.Empty, null);
            cmdGenerateFiles_DataLayerFilesGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "DataLayerFilesGenerator");
            cmdGenerateFiles_DataLayerFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerDAL, OperationCategoryTypes.DataADODirect);
            result.Add(cmdGenerateFiles_DataLayerFilesGenerator);

            // BusinessLayer

            cmdCreateBusinessEntityClassGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.BusinessEntityClassGenerator, AlleNor.Modelling",
                "BusinessEntityClassGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreateBusinessEntityClassGenerator.Description = string.Format("Creates an instance of the {0}. ", "BusinessEntityClassGenerator");
            cmdCreateBusinessEntityClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add( cmdCreateBusinessEntityClassGenerator);

            cmdGenerateFiles_BusinessEntityClassGenerator = GetGenerateFilesOperation("BusinessEntityClassGenerator_REG_KEY", BUSINESS_ENTITIES_FW_REG_KEY, ".cs", FILENAME_METADATA);
            cmdGenerateFiles_BusinessEntityClassGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "BusinessEntityClassGenerator");
            // Only the two business GenerateFiles steps get a Name, taken from
            // GenerationManager.GetGeneratorOutputName for the matching KnownGenerators value.
            cmdGenerateFiles_BusinessEntityClassGenerator.Name = GenerationManager.GetGeneratorOutputName(KnownGenerators.BusinessEntityClassGenerator.ToString());
            cmdGenerateFiles_BusinessEntityClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdGenerateFiles_BusinessEntityClassGenerator);

            // The two variables are reassigned for the services generator. The business entity
            // operations are already in the list as separate objects, so reassigning the variables
            // does not change them.
            cmdCreateBusinessEntityClassGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.BusinessServicesGenerator, AlleNor.Modelling",
                        "BusinessServicesGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreateBusinessEntityClassGenerator.Description = string.Format("Creates an instance of the {0}. ", "BusinessServicesGenerator");
            cmdCreateBusinessEntityClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdCreateBusinessEntityClassGenerator);

            cmdGenerateFiles_BusinessEntityClassGenerator = GetGenerateFilesOperation("BusinessServicesGenerator_REG_KEY", BUSINESS_ENTITIES_FW_REG_KEY, ".cs", FILENAME_METADATA_2);
            cmdGenerateFiles_BusinessEntityClassGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "BusinessServicesGenerator");
            cmdGenerateFiles_BusinessEntityClassGenerator.Name = GenerationManager.GetGeneratorOutputName(KnownGenerators.BusinessServicesGenerator.ToString());
            cmdGenerateFiles_BusinessEntityClassGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdGenerateFiles_BusinessEntityClassGenerator);

            cmdPrepareBusinessLayerCommandFiles = GetOperation(OperationType.MethodCall, "PrepareBusinessLayerCommandFiles", null, OUTPUTMANAGER_REG_KEY);
            cmdPrepareBusinessLayerCommandFiles.Description = "create the command files that will build the business layer. ";
            cmdPrepareBusinessLayerCommandFiles.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdPrepareBusinessLayerCommandFiles);

            // The cache-management, change-notification, caching-provider and business-layer steps
            // each pair a constructor with a KeepingModel GenerateFiles into the business entities
            // directory, so none of them replace the entity model in the register.
            cmdCreate_CacheManagementFilesGenerator = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.CacheManagementFilesGenerator, AlleNor.Modelling",
                "CacheManagementFilesGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_CacheManagementFilesGenerator.Description = string.Format("Creates an instance of the {0}. ", "CacheManagementFilesGenerator");
            cmdCreate_CacheManagementFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdCreate_CacheManagementFilesGenerator);

            cmdGenerateFiles_CacheManagementFilesGenerator = GetGenerateFilesOperationKeepingModel("CacheManagementFilesGenerator_REG_KEY", BUSINESS_ENTITIES_FW_REG_KEY, string.Empty, null);
            cmdGenerateFiles_CacheManagementFilesGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "CacheManagementFilesGenerator");
            cmdGenerateFiles_CacheManagementFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdGenerateFiles_CacheManagementFilesGenerator);

            cmdCreate_ChangeNotificationWatchGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.ChangeNotificationWatchGenerator, AlleNor.Modelling",
                "ChangeNotificationWatchGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_ChangeNotificationWatchGenerator.Description = string.Format("Creates an instance of the {0}. ", "ChangeNotificationWatchGenerator");
            cmdCreate_ChangeNotificationWatchGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdCreate_ChangeNotificationWatchGenerator);

            cmdGenerateFiles_ChangeNotificationWatchGenerator = GetGenerateFilesOperationKeepingModel("ChangeNotificationWatchGenerator_REG_KEY", BUSINESS_ENTITIES_FW_REG_KEY, string.Empty, null);
            cmdGenerateFiles_ChangeNotificationWatchGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "ChangeNotificationWatchGenerator");
            cmdGenerateFiles_ChangeNotificationWatchGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdGenerateFiles_ChangeNotificationWatchGenerator);

            cmdCreate_CachingProviderFileGenerator = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.CachingProviderFileGenerator, AlleNor.Modelling",
                "CachingProviderFileGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_CachingProviderFileGenerator.Description = string.Format("Creates an instance of the {0}. ", "CachingProviderFileGenerator");
            cmdCreate_CachingProviderFileGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdCreate_CachingProviderFileGenerator);

            cmdGenerateFiles_CachingProviderFileGenerator = GetGenerateFilesOperationKeepingModel("CachingProviderFileGenerator_REG_KEY", BUSINESS_ENTITIES_FW_REG_KEY, string.Empty, null);
            cmdGenerateFiles_CachingProviderFileGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "CachingProviderFileGenerator");
            cmdGenerateFiles_CachingProviderFileGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdGenerateFiles_CachingProviderFileGenerator);

            cmdCreate_BusinessLayerFilesGenerator = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.BusinessLayerFilesGenerator, AlleNor.Modelling",
                "BusinessLayerFilesGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_BusinessLayerFilesGenerator.Description = string.Format("Creates an instance of the {0}. ", "BusinessLayerFilesGenerator");
            cmdCreate_BusinessLayerFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdCreate_BusinessLayerFilesGenerator);

            cmdGenerateFiles_BusinessLayerFilesGenerator = GetGenerateFilesOperationKeepingModel("BusinessLayerFilesGenerator_REG_KEY", BUSINESS_ENTITIES_FW_REG_KEY, string.Empty, null);
            cmdGenerateFiles_BusinessLayerFilesGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "BusinessLayerFilesGenerator");
            cmdGenerateFiles_BusinessLayerFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerBusiness);
            result.Add(cmdGenerateFiles_BusinessLayerFilesGenerator);

            // WebService Layer

            // ASMX
            cmdCreate_ASMX_Generator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.ASMXGenerator, AlleNor.Modelling",
                "ASMXGenerator_REG_KEY", WEBSERVICECONFIG_REG_KEY);
            // The ASMX and WCF generators take WEBSERVICECONFIG_REG_KEY, which
            // AddAdditionalRequiredFields maps to the same Configuration object as
            // RUNTIMECONFIG_REG_KEY.
            cmdCreate_ASMX_Generator.Description = string.Format("Creates an instance of the {0}. ", "ASMXGenerator");
            cmdCreate_ASMX_Generator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsAsmx);
            result.Add(cmdCreate_ASMX_Generator);

            // A null extension here binds to the string overload, giving a String param with a
            // null value.
            cmdGenerateFiles_ASMX_Generator = GetGenerateFilesOperation("ASMXGenerator_REG_KEY", ASMX_FW_REG_KEY, null, FILENAME_METADATA );
            cmdGenerateFiles_ASMX_Generator.Description = string.Format("Executes the {0} generator and writes the output. ", "ASMXGenerator");
            cmdGenerateFiles_ASMX_Generator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsAsmx);
            result.Add(cmdGenerateFiles_ASMX_Generator);

            cmdCreate_WriteWebsiteCommands_ASMX = GetOperation(OperationType.MethodCall, "WriteWebsiteCommands", null, OUTPUTMANAGER_REG_KEY,
                GetParameterKey("ASMXGenerator_REG_KEY"), GetParameterKey(ASMX_FW_REG_KEY), GetParameterObject(CommandFileTypes.ASMXDefaultPage), GetParameterObject(CommandFileTypes.WebServerLoadASMX),
                GetParameterObject(generationConfig.StartWebServerCmdName), GetParameterObject(generationConfig.LaunchDefaultcmdName));
            // Arguments go in this order: generator, output directory, launch command type,
            // start-server command type, start-server name, default-launch name. The ASPX step below
            // passes the same shape.
            cmdCreate_WriteWebsiteCommands_ASMX.Description = "Creates the command files that will launch the web server for the ASMX service. ";
            cmdCreate_WriteWebsiteCommands_ASMX.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsAsmx);
            result.Add(cmdCreate_WriteWebsiteCommands_ASMX);

            // Uses the same WSFilesGenerator type as the WCF pair below. The two instances differ
            // only in their store key and in which web-app-project flag they receive.
            cmdCreate_AsmxWSFilesGenerator = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.WSFilesGenerator, AlleNor.Modelling",
                "AsmxWSFilesGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY, USEWEBAPPPROJECT_ASMX_REG_KEY);
            cmdCreate_AsmxWSFilesGenerator.Description = string.Format("Creates an instance of the {0}. ", "WSFilesGenerator");
            cmdCreate_AsmxWSFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator,OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsAsmx);
            result.Add(cmdCreate_AsmxWSFilesGenerator);

            cmdGenerateFiles_AsmxWSFilesGenerator = GetGenerateFilesOperationKeepingModel("AsmxWSFilesGenerator_REG_KEY", ASMX_FW_REG_KEY, string.Empty, null);
            cmdGenerateFiles_AsmxWSFilesGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "WSFilesGenerator");
            cmdGenerateFiles_AsmxWSFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsAsmx);
            result.Add(cmdGenerateFiles_AsmxWSFilesGenerator);

            // WCF
            string typeInfo_WCF = "AlleNor.Modelling.Generators.WCFGenerator, AlleNor.Modelling";
            cmdCreate_WCF_Generator = GetCreateGeneratorOperation(typeInfo_WCF, "WCFGenerator_REG_KEY", WEBSERVICECONFIG_REG_KEY);
            cmdCreate_WCF_Generator.Description = string.Format("Creates an instance of the {0}. ", "WCFGenerator");
            cmdCreate_WCF_Generator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsWCF);
            result.Add(cmdCreate_WCF_Generator);

            cmdGenerateFiles_WCF_Generator = GetGenerateFilesOperation("WCFGenerator_REG_KEY", WCF_FW_REG_KEY, null, FILENAME_METADATA );
            cmdGenerateFiles_WCF_Generator.Description = string.Format("Executes the {0} generator and writes the output. ", "WCFGenerator");
            cmdGenerateFiles_WCF_Generator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsWCF);
            result.Add(cmdGenerateFiles_WCF_Generator);

            // Takes the WCF generator, the WCF output directory, the WCF server-load command type
            // and the start-server name. Unlike the website-command steps, it takes no
            // default-launch name.
            cmdCreate_Write_WCF_ServiceHostCommands = GetOperation(OperationType.MethodCall, "WriteWCFLaunchCommands", null, OUTPUTMANAGER_REG_KEY,
                GetParameterKey("WCFGenerator_REG_KEY"), GetParameterKey(WCF_FW_REG_KEY), GetParameterObject(CommandFileTypes.WebServerLoadWCF), GetParameterObject(generationConfig.StartWebServerCmdName));
            cmdCreate_Write_WCF_ServiceHostCommands.Description = "Creates the command files that will launch the Service Host for the WCF service. ";
            cmdCreate_Write_WCF_ServiceHostCommands.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsWCF);
            result.Add(cmdCreate_Write_WCF_ServiceHostCommands);

            cmdCreate_WcfWsFilesGenerator = GetCreateGeneratorOperationWithParameters("AlleNor.Modelling.Generators.WSFilesGenerator, AlleNor.Modelling",
                "WcfWsFilesGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY, USEWEBAPPPROJECT_WCF_REG_KEY);
            cmdCreate_WcfWsFilesGenerator.Description = string.Format("Creates an instance of the {0}. ", "WSFilesGenerator");
            cmdCreate_WcfWsFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsWCF);
            result.Add(cmdCreate_WcfWsFilesGenerator);

            // Unlike its ASMX counterpart, this KeepingModel step passes a null extension and
            // FILENAME_METADATA instead of an empty extension and no metadata file.
            cmdGenerateFiles_WcfWsFilesGenerator = GetGenerateFilesOperationKeepingModel("WcfWsFilesGenerator_REG_KEY", WCF_FW_REG_KEY, null, FILENAME_METADATA);
            cmdGenerateFiles_WcfWsFilesGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "WSFilesGenerator");
            cmdGenerateFiles_WcfWsFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles, OperationCategoryTypes.LayerWebService, OperationCategoryTypes.WsWCF);
            result.Add(cmdGenerateFiles_WcfWsFilesGenerator);

            // Tagged LayerWebServiceInterface, BuildOutput and WsWCF, without ExecuteGenerator,
            // unlike the WCF generator steps before it.
            cmdCreate_WCF_ServiceLibrary_BuildCommandFiles = GetOperation(OperationType.MethodCall, "PrepareWCFBuildCommandFiles", null, OUTPUTMANAGER_REG_KEY);
            cmdCreate_WCF_ServiceLibrary_BuildCommandFiles.Description = "create the command files that will build the WCF Service Library. ";
            cmdCreate_WCF_ServiceLibrary_BuildCommandFiles.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.LayerWebServiceInterface, OperationCategoryTypes.BuildOutput, OperationCategoryTypes.WsWCF);
            result.Add(cmdCreate_WCF_ServiceLibrary_BuildCommandFiles);          

            // Asp.Net
            cmdCreate_ASPContentPageGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.ASPContentPageGenerator, AlleNor.Modelling",
                "ASPContentPageGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_ASPContentPageGenerator.Description = string.Format("Creates an instance of the {0}. ", "ASPContentPageGenerator");
            cmdCreate_ASPContentPageGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdCreate_ASPContentPageGenerator);

            cmdGenerateFiles_ASPContentPageGenerator = GetGenerateFilesOperation("ASPContentPageGenerator_REG_KEY", ASPX_FW_REG_KEY, null, FILENAME_METADATA );
            cmdGenerateFiles_ASPContentPageGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "ASPContentPageGenerator");
            cmdGenerateFiles_ASPContentPageGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdGenerateFiles_ASPContentPageGenerator);

            cmdCreate_ASPObjectDataSourceModelViewGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.ASPObjectDataSourceModelViewGenerator, AlleNor.Modelling",
                "ASPObjectDataSourceModelViewGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_ASPObjectDataSourceModelViewGenerator.Description = string.Format("Create the {0} generator. ", "ASPObjectDataSourceModelViewGenerator");
            cmdCreate_ASPObjectDataSourceModelViewGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdCreate_ASPObjectDataSourceModelViewGenerator);

            cmdGenerateFiles_ASPObjectDataSourceModelViewGenerator = GetGenerateFilesOperation("ASPObjectDataSourceModelViewGenerator_REG_KEY", ASPX_FW_REG_KEY, null, FILENAME_METADATA );
            cmdGenerateFiles_ASPObjectDataSourceModelViewGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "ASPObjectDataSourceModelViewGenerator");
            cmdGenerateFiles_ASPObjectDataSourceModelViewGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdGenerateFiles_ASPObjectDataSourceModelViewGenerator);

            // Targets the content page generator's entry and the ASPX directory. Its argument
            // shape matches the ASMX website-command step.
            cmdCreate_WriteWebsiteCommands_ASPX = GetOperation(OperationType.MethodCall, "WriteWebsiteCommands", null, OUTPUTMANAGER_REG_KEY,
                GetParameterKey("ASPContentPageGenerator_REG_KEY"), GetParameterKey(ASPX_FW_REG_KEY), GetParameterObject(CommandFileTypes.ExplorerDefaultPage), GetParameterObject(CommandFileTypes.WebServerLoadASPUI),
                GetParameterObject(generationConfig.StartWebServerCmdName), GetParameterObject(generationConfig.LaunchDefaultcmdName));
            cmdCreate_WriteWebsiteCommands_ASPX.Description = "Creates the command files that will launch the web server for the ASP.NET website. ";
            cmdCreate_WriteWebsiteCommands_ASPX.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdCreate_WriteWebsiteCommands_ASPX);

            cmdCreate_ASPSiteMapGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.ASPSiteMapGenerator, AlleNor.Modelling",
                "ASPSiteMapGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_ASPSiteMapGenerator.Description = string.Format("Creates an instance of the {0}. ", "ASPSiteMapGenerator");
            cmdCreate_ASPSiteMapGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdCreate_ASPSiteMapGenerator);

            cmdGenerateFiles_ASPSiteMapGenerator = GetGenerateFilesOperation("ASPSiteMapGenerator_REG_KEY", ASPX_FW_REG_KEY, null, FILENAME_METADATA );
            cmdGenerateFiles_ASPSiteMapGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "ASPSiteMapGenerator");
            cmdGenerateFiles_ASPSiteMapGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdGenerateFiles_ASPSiteMapGenerator);

            cmdCreate_ASPApplicationFilesGenerator = GetCreateGeneratorOperation("AlleNor.Modelling.Generators.ASPApplicationFilesGenerator, AlleNor.Modelling",
                "ASPApplicationFilesGenerator_REG_KEY", RUNTIMECONFIG_REG_KEY);
            cmdCreate_ASPApplicationFilesGenerator.Description = string.Format("Creates an instance of the {0}. ", "ASPApplicationFilesGenerator");
            cmdCreate_ASPApplicationFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.CreateGenerator,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdCreate_ASPApplicationFilesGenerator);

            cmdGenerateFiles_ASPApplicationFilesGenerator = GetGenerateFilesOperation("ASPApplicationFilesGenerator_REG_KEY", ASPX_FW_REG_KEY, null, FILENAME_METADATA );
            cmdGenerateFiles_ASPApplicationFilesGenerator.Description = string.Format("Executes the {0} generator and writes the output. ", "ASPApplicationFilesGenerator");
            cmdGenerateFiles_ASPApplicationFilesGenerator.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.GenerateFiles,
                OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx);
            result.Add(cmdGenerateFiles_ASPApplicationFilesGenerator);

            // Also tagged PostExecuteGenerator, so it shares that category with the post-execute
            // steps that follow.
            cmdCreate_AspNetClassLibrary_BuildCommandFiles = GetOperation(OperationType.MethodCall, "PrepareAspNetClassLibraryCommandFiles", null, OUTPUTMANAGER_REG_KEY);
            cmdCreate_AspNetClassLibrary_BuildCommandFiles.Description = "create the command files that will build the Asp.Net Web Application. ";
            cmdCreate_AspNetClassLibrary_BuildCommandFiles.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.ExecuteGenerator, OperationCategoryTypes.LayerUI, OperationCategoryTypes.UiAspx, OperationCategoryTypes.PostExecuteGenerator);
            result.Add(cmdCreate_AspNetClassLibrary_BuildCommandFiles);


            // post execute operations
            cmdGet_StopWatch_CodeGenerationTime = GetOperation(OperationType.GetProperty, "ElapsedMilliseconds", DURATION_CODEGEN_REG_KEY, STOPWATCH_REG_KEY);
            cmdGet_StopWatch_CodeGenerationTime.Description = "Get the elapsed time. ";
            cmdGet_StopWatch_CodeGenerationTime.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.PostExecuteGenerator);
            result.Add(cmdGet_StopWatch_CodeGenerationTime);

            // A MoveObject on ENTITYMODEL_REG_KEY with no return key. It comes after the last step
            // that reads the entity model, so any step added after it cannot rely on that key.
            cmdRemoveObject_EntityModel = GetOperation(OperationType.MoveObject, null, null, ENTITYMODEL_REG_KEY); 
            cmdRemoveObject_EntityModel.Description = "Remove the last reference to the EntityModel object. ";
            cmdRemoveObject_EntityModel.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.PostExecuteGenerator);
            result.Add(cmdRemoveObject_EntityModel);

            // createNoWindow is a bool, so it binds to the object overload and travels as an
            // Object param.
            cmdBuild = GetOperation(OperationType.MethodCall, "Build", null, OUTPUTMANAGER_REG_KEY, GetParameterObject(createNoWindow));
            cmdBuild.Description = "Build the output. ";
            cmdBuild.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.BuildOutput);
            result.Add(cmdBuild);

            // Takes the stopwatch and the code-generation duration, and stores Conclude's return
            // value under DURATION_BUILD_REG_KEY, so it must run after the stopwatch read above.
            cmdConclude = GetOperation(OperationType.MethodCall, "Conclude", DURATION_BUILD_REG_KEY, OUTPUTMANAGER_REG_KEY, GetParameterKey(STOPWATCH_REG_KEY),GetParameterKey(DURATION_CODEGEN_REG_KEY));
            cmdConclude.Description = "Conclude the build. ";
            cmdConclude.CategoryHierarchy = GetSampleCategoryHierarchy(OperationCategoryTypes.Conclude);
            result.Add(cmdConclude);

            // end
            return result;
        }        

        /// <param name="wellKnownOp"> operation to be made to well known </param>
        /// <param name="generationConfig"> config required to create correct well known operations </param>
        private static Operation SpecializeWellKnownOperation(Operation wellKnownOp, AlleNor.Modelling.GenerationManagement.Configuration generationConfig)
        {            
            AlleNor.InputValidator.ArgumentNullCheck(wellKnownOp, "wellKnownOp");
            // Only the Oracle branch changes TypeInfo, and only for the four constructor Ids;
            // every other case keeps the SQL Server default and only gains a category. Unknown, or
            // a store type not listed, leaves the operation unchanged. generationConfig and
            // CategoryHierarchy must be non-null.
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(wellKnownOp.Id, "wellKnownOp.Id");

            string op_id = wellKnownOp.Id;
            // Example: with DbmsOracle and Id NAME_WKO_CTOR_DBOBJECTS, "DbmsOracle" is appended to
            // the categories and TypeInfo becomes the Oracle DatabaseObjects type. With
            // DbmsSQLServer, the same operation keeps the SQL Server TypeInfo set in
            // GetKnownOperations and gains "DbmsSQLServer".
            DataStoreTypes dataStoreType = generationConfig.DataStoreType;    
            switch (dataStoreType)
	        {
                case DataStoreTypes.DbmsOracle:
                    wellKnownOp.CategoryHierarchy.Add(OperationCategoryTypes.DbmsOracle.ToString());
                    switch (op_id)
                    {                            
                        case NAME_WKO_CTOR_DBOBJECTPROVIDER :                            
                            wellKnownOp.TypeInfo = "AlleNor.DBMS.Oracle.DatabaseObjectsProvider, AlleNor.Modelling";
                            break;
                        case NAME_WKO_CTOR_DBOBJECTS :                            
                            wellKnownOp.TypeInfo = "AlleNor.DBMS.Oracle.DatabaseObjects, AlleNor.Modelling";
                            break;
                        case NAME_WKO_CTOR_ENTITYMODELGENERATOR :                            
                            wellKnownOp.TypeInfo = "AlleNor.Modelling.Generators.OracleEntityModelGenerator, AlleNor.Modelling";
                            break;
                        case NAME_WKO_CTOR_VSPGENERATOR: 
                            wellKnownOp.TypeInfo = "AlleNor.Modelling.Generators.OracleVirtualDbSPGenerator, AlleNor.Modelling";
                            break;
                    }
                    break;
                case DataStoreTypes.EntityModelVirtualServer:
                    // The virtual server, Interface and provider server store types all append the
                    // same DbmsVirtualServer category.
                    wellKnownOp.CategoryHierarchy.Add(OperationCategoryTypes.DbmsVirtualServer.ToString());
                    break;
                case DataStoreTypes.Interface:
                    wellKnownOp.CategoryHierarchy.Add(OperationCategoryTypes.DbmsVirtualServer.ToString());
                    break;                
                case DataStoreTypes.DbmsSQLServer:
                    wellKnownOp.CategoryHierarchy.Add(OperationCategoryTypes.DbmsSQLServer.ToString());
                    break;
                case DataStoreTypes.EntityModelProviderServer:
                    wellKnownOp.CategoryHierarchy.Add(OperationCategoryTypes.DbmsVirtualServer.ToString());
                    break;                
                case DataStoreTypes.Unknown: // do nothing
                    break;
            }
            return wellKnownOp;
        }
            
            
        ///<summary>Returns the list of all known generator operations as defined in a xml input file.. 
        /// the operation list is low-level and each operation maps direct to a generator (method); based on reflector.</summary>
        ///<param name="categoriesToExclude">Categories contained in this array will not have their operations returned. </param>
        ///<param name="fileName">File name or file path to read the operations from. </param>
        public static List<Operation> GetKnownOperations(string fileName, bool isFullPath, params string[] categoriesToExclude)
        {
            // A null result from the file is returned as it is, without filtering.
            List<Operation> operations = GenerationSession.GetOperationsFromFile(fileName, isFullPath);
            if( operations != null)
            {
                operations = OperationManager.GetSubsetOfOperations(operations, categoriesToExclude);
            }            
            return operations;
        }

        /// <summary> Returns a list of operations from the xml input file. </summary>
        /// <param name="fileName">File name or file path to read the operations from. </param>
        public static List<Operation> GetOperationsFromFile(string fileName, bool isFullPath)
        {
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(fileName, "fileName");

            List<Operation> result;
            string filePath;
            if (!isFullPath)
            {
                // A relative name is resolved through ComputerSystem.GetExistingFilePath and fails
                // with ArgumentException when no existing file is found. A full path is used as
                // given, and its existence is not checked here.
                if (!AlleNor.Diagnostics.ComputerSystem.GetExistingFilePath(fileName, out filePath))
                {
                    throw new System.ArgumentException("file not found in application search directories (base & relative). ");
                }
            }
            else
            {
                filePath = fileName;
            }
            // A direct cast: if DeserializeFile returns an object of another type, it throws
            // InvalidCastException.
            result = (List<Operation>)AlleNor.Serialization.XmlSerializer.DeserializeFile(filePath, typeof(System.Collections.Generic.List<Operation>));

            return result;
        }

        /// <summary>Gets complete raw record state information as a formatted string. </summary>
        public StringBuilder GetStateAsString()
        {
            // Delegates to whichever operation manager Init chose, including one passed in by the
            // caller.
            return _OperationManager.GetStateAsString();
        }

        
        /// <summary>Returns the duration of the code generation (duration for desired EntityModel) & the build (duration to build models to desired)</summary>
        public long?[] GetDurations()
        {
            // Index 0 is the code-generation duration and index 1 the build duration, each read
            // separately. A missing key, a null value, or a value that is not a boxed long (a
            // boxed int fails the unbox too) gives null for that slot only. Example: a run stopped
            // before the stopwatch step yields {null, null}.
            long? codeGenDur;
            long? buildDur;
            try
            {
                object durObj_codeGen = _OperationManager.GetValue(DURATION_CODEGEN_REG_KEY);
                codeGenDur = (long)durObj_codeGen; // parses == failure cond when it can't cast to long
            }
            catch 
            {
                codeGenDur = null; // code gen duration timer was not created;                
            }

            try
            {
                object durObj_build = _OperationManager.GetValue(DURATION_BUILD_REG_KEY);
                buildDur = (long)durObj_build; // parses == failure cond when it can't cast to long
            }
            catch
            {
                buildDur = null; // build duration timer was not created;
            }
            return new long?[] { codeGenDur, buildDur };
        }

        /// <summary>
        /// A non-null manager is loaded before it is returned, so a Load failure surfaces from the
        /// data-exchange constructor.
        /// </summary>
        private IPropertyManager CreatePropertyManager(AlleNor.Modelling.GenerationManagement.Configuration configuration)
        {
            IPropertyManager propertyManager = null;
            object[] args = null;

            // adjust 
            if ((configuration.ConfigurationPersistanceMode == PersistanceModes.LocalOnly) && (string.IsNullOrEmpty(configuration.ConfigurationPersistanceStore)))
            {                
                // The LocalOnly store defaults to DataExchangeFolder before the switch. This
                // writes into the shared configuration object, not into a copy.
                configuration.ConfigurationPersistanceStore = configuration.DataExchangeFolder;
            }
                
            PersistanceModes persistMode = configuration.ConfigurationPersistanceMode;
            switch ( persistMode)
            {
                case PersistanceModes.LocalOnly :
                    AlleNor.InputValidator.InvalidOperationIfNullOrEmptyCheck(configuration.ConfigurationPersistanceLocalOnlyManager, "'configuration.ConfigurationPersistanceLocalOnlyManager' is nul or empty");
                    args = new object[] { configuration.ConfigurationPersistanceStore };
                    propertyManager = CreatePropManagerFromConfig(configuration.ConfigurationPersistanceLocalOnlyManager, args);
                    break;
                // CachedServer and ServerOnly use the same manager type setting and the same two
                // constructor arguments (end point name, service url), in this order.
                case PersistanceModes.CachedServer:
                case PersistanceModes.ServerOnly: 
                    AlleNor.InputValidator.InvalidOperationIfNullOrEmptyCheck(configuration.ConfigurationPersistanceCachedServerManager, "'configuration.ConfigurationPersistanceCachedServerManager' is nul or empty");
                    args = new object[] { configuration.ConfigurationPersistanceConfigName, configuration.ConfigurationPersistanceServerStore };
                    propertyManager = CreatePropManagerFromConfig(configuration.ConfigurationPersistanceCachedServerManager, args);
                    break;
                // For Unknown, or any mode not listed, no manager is created and Load is not called;
                // null is returned.
                case PersistanceModes.Unknown: // do nothing
                    break;
            }

            if (propertyManager != null)
            {
                propertyManager.Load();
            }
            return propertyManager;
        }

        /// <summary>
        /// Type.GetType(string) returns null for a name it cannot find, and then this method
        /// returns null instead of throwing, which makes CreatePropertyManager skip Load. Failures
        /// while resolving or constructing are wrapped in System.Exception that names the type.
        /// </summary>
        private static IPropertyManager CreatePropManagerFromConfig(string propertyManagetTypeName, object[] args)
        {
            IPropertyManager result = null;
            Type targetType;

            try
            {
                targetType = Type.GetType(propertyManagetTypeName);
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Type.GetType failed for '{0}'", propertyManagetTypeName), exc);
            }

            if (targetType != null)
            {
                try
                {                    
                    // A type that does not implement IPropertyManager fails at this cast; the cast
                    // is inside the try, so that failure is wrapped too.
                    result = (IPropertyManager)AlleNor.MetaDataOperations.InvocationUtil.CreateInstance(targetType, args);                    
                }
                catch (Exception exc)
                {
                    throw new Exception(string.Format("InvocationUtil.CreateInstance failed for '{0}'", propertyManagetTypeName), exc);
                }
            }
            return result;
        }

        private void PublishEvent(Operation op, OperationResult opResult)
        {
            GenerationOperationType opType = GenerationOperationType.GenericOperation;
            // Actions are compared as exact, case-sensitive text. Anything other than
            // GenerateFiles or Build is published as GenericOperation.
            if (op.Action == "GenerateFiles")
            {
                opType = GenerationOperationType.GenerateFiles;
            }
            if (op.Action == "Build")
            {
                opType = GenerationOperationType.Build;
            }
            this._EventConnector.PublishEvent(opType, new GenerationOutput(op, opResult));
        }

        /// <summary>
        /// Converts enum values to their names in argument order. A call with no arguments gives an
        /// empty list, and only an explicit null array gives null. Each call returns a new list, so
        /// appending to one operation's hierarchy in SpecializeWellKnownOperation leaves the others
        /// unchanged.
        /// </summary>
        private static List<string> GetSampleCategoryHierarchy(params OperationCategoryTypes[] operationCategoryList)
        {            
            List<string> result;
            if (operationCategoryList == null)
            {
                result = null;
            }
            else
            {
                result = new System.Collections.Generic.List<string>(operationCategoryList.Length);
                for (int i = 0; i < operationCategoryList.Length; i++)
                {            
                    result.Add(operationCategoryList[i].ToString());
                }
            }
            return result;
        }

        #region c'tor - Init

        /// <summary>
        /// Both constructors end here. The steps are: create the lock, sort the plain and batched
        /// lists, call Configuration.Initialize with the virtual location, complete the register,
        /// choose the operation manager, and create the event connector. It returns the completed
        /// register.
        /// </summary>
        private Dictionary<string, object> Init(IList<Operation> operations, OperationManager opManager, Dictionary<string, object> requiredFields)
        {
            // Rejects a null or empty list before any state is created; for the direct constructor
            // this is the only check on the operations.
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck<Operation>(operations, "operations");

            // create lock references
            this._StopRequestLock = AlleNor.Threading.Locks.ResourceLockFactory.GetLock(AlleNor.Threading.Locks.ResourceLockTypes.SplitReaderWriter);            

            // operations
             _Operations = OperationManager.SortOperations(operations);            
            // The batched list is sorted on its own. In the data-exchange constructor it is the
            // same source list as operations, so both orders come from SortOperations on that
            // list.
            if (_BatchedOperations != null)
            {
                _BatchedOperations.AllOperations = OperationManager.SortOperations(_BatchedOperations.AllOperations);
            }            

            // Receives null when no virtual location was created.
            _Configuration.Initialize(this._VirtualLocation);
                 
            requiredFields = this.AddAdditionalRequiredFields(requiredFields);
            // operation manager
            if (opManager == null)
            {
                // A new manager is built over the completed register. A manager passed in keeps
                // its own state and does not receive the entries added above.
                _OperationManager = new OperationManager(requiredFields);
            }
            else
            {
                _OperationManager = opManager;
            }
                        
            this._EventConnector = new EventConnector<GenerationOperationType>();
            return requiredFields;
        }
        /// <summary>Add the reqd field for the operations. </summary>
        private Dictionary<string, object> AddAdditionalRequiredFields(Dictionary<string, object> requiredFields)
        {
            // Adds into the dictionary it receives rather than a copy, using Dictionary.Add. A
            // caller-supplied dictionary that already has any of these keys makes construction
            // fail with ArgumentException. Example: requiredFields containing CONFIG_REG_KEY
            // throws when that key is added below.
            Dictionary<string, object> result = requiredFields;
            if (result == null)
            {
                result = new Dictionary<string, object>();
            }
            
            result.Add(NULLVALUE_REG_KEY, null);
            
            // Only the data-exchange constructor sets _OutputManager before Init. In that case
            // OutputManager.Prepare is called here once, and its result is registered as the
            // stopwatch that the post-execute duration steps read.
            if (_OutputManager != null)
            {
                // output & output hierarchy
                result.Add(STOPWATCH_REG_KEY, _OutputManager.Prepare());
                result.Add(DATA_ENTITIES_FW_REG_KEY, _OutputManager.DataEntitiesDirectory);
                result.Add(BUSINESS_ENTITIES_FW_REG_KEY, _OutputManager.BusinessEntitiesDirectory);
                result.Add(ASPX_FW_REG_KEY, _OutputManager.UIDirectory);
                result.Add(WCF_FW_REG_KEY , _OutputManager.WCFDirectory);
                result.Add(ASMX_FW_REG_KEY , _OutputManager.ASMXDirectory);
                result.Add(SP_FW_REG_KEY , _OutputManager.StoredProcedureDirectory);
                result.Add(BUILDOUTPUT_FW_REG_KEY , _OutputManager.BuildOutputDirectory);
                result.Add(GENERATORMESSAGES_FW_REG_KEY , _OutputManager.GeneratorMessageOutputDirectory);
            }

            // the general register
            result.Add(CONFIG_REG_KEY, _Configuration);

            // VIRTUALLOCATION_REG_KEY may hold null. RUNTIMECONFIG_REG_KEY and
            // WEBSERVICECONFIG_REG_KEY refer to the same Configuration object as CONFIG_REG_KEY,
            // so generators reading any of them see one shared object.
            result.Add(VIRTUALLOCATION_REG_KEY, _VirtualLocation);
            result.Add(RUNTIMECONFIG_REG_KEY, _Configuration);
            result.Add(WEBSERVICECONFIG_REG_KEY, _Configuration);
            result.Add(TABLEGROUPINFO_REG_KEY, _Configuration.GetTableGroupInfo());
            // The connection string and the two bool flags are stored as they are at this point, a
            // string and boxed values. Changing them on the configuration later does not change
            // the register.
            result.Add(DBCONNECTIONSTRING_REG_KEY, _Configuration.DBConnectionString);            
            result.Add(DBSTATEMENTCLASSIFICATIONCHOICE_REG_KEY, _Configuration.GetDBStatementClassificationChoice());            
            result.Add(USEWEBAPPPROJECT_WCF_REG_KEY, _Configuration.GenerateWcfAsWebAppProject);            
            result.Add(USEWEBAPPPROJECT_ASMX_REG_KEY, _Configuration.GenerateAsmxAsWebAppProject);
            
            return result;
        }
            
        #endregion

        #region operation helper functions : createBaseGeneratorOp/BuildGenerationOp/GenBQLVirDb

        /// <summary>
        /// A CreateInstance step whose arguments are the entity model and one configuration key.
        /// The explicit null after typeInfo becomes the first element of the params array, so the
        /// parameter array holds three entries and the first is null.
        /// </summary>
        private static Operation GetCreateGeneratorOperation(string typeInfo, string returnKeyValue, string configKey)        
        {
            Operation result = GetCreateInstance(returnKeyValue, typeInfo, null,
                    GetParameterKey(ENTITYMODEL_REG_KEY), GetParameterKey(configKey));
            result.TypeInfo = typeInfo;
            return result;
        }

        /// <summary>
        /// Starts from an empty parameter array and appends one LookUpKey param per key, in the
        /// order given. A null key array leaves the parameter list empty.
        /// </summary>
        private static Operation GetCreateGeneratorOperationWithParameters(string typeInfo, string returnKeyValue, params string[] parameterInputKeys)
        {
            Operation result = GetCreateInstance(returnKeyValue, null, new AlleNor.MetaDataOperations.Param[0]);
            result.TypeInfo = typeInfo;
            
            if (parameterInputKeys != null)
            {
                foreach (string key in parameterInputKeys)
                {
                    result.Params.Add(GetParameterKey(key));
                }
            }
            return result;
        }

        /// <summary>
        /// Calls GenerateFiles on the output manager with the directory, generator, extension and
        /// metadata file name, in that order, and writes the returned value back under
        /// ENTITYMODEL_REG_KEY.
        /// </summary>
        private static Operation GetGenerateFilesOperation(string keyTargetGenerator, string keyDirectoryWriter, string fileExtension, string metaDataFile)
        {
            Operation result = GetOperation(OperationType.MethodCall, "GenerateFiles", ENTITYMODEL_REG_KEY, OUTPUTMANAGER_REG_KEY,
                GetParameterKey(keyDirectoryWriter), GetParameterKey(keyTargetGenerator), GetParameterObject(fileExtension),
                GetParameterObject(metaDataFile));
            return result;
        }

        /// <summary>
        /// Same arguments as GetGenerateFilesOperation but with no return-value key, so the
        /// register's entity model entry is left alone.
        /// </summary>
        private static Operation GetGenerateFilesOperationKeepingModel(string keyTargetGenerator, string keyDirectoryWriter, string fileExtension, string metaDataFile)
        {
            Operation result = GetOperation(OperationType.MethodCall, "GenerateFiles", null, OUTPUTMANAGER_REG_KEY,
                GetParameterKey(keyDirectoryWriter), GetParameterKey(keyTargetGenerator), GetParameterObject(fileExtension),
                GetParameterObject(metaDataFile));
            return result;
        }
            
        #endregion

        #region Utility functions : GetParameter, GetOperation, GetCreateInstance, 

        /// <summary>
        /// Wraps any value as an Object-typed param, holding the value in a serializable Data
        /// holder. Enums and bools bind here; string arguments and a bare null literal bind to the
        /// string overload instead.
        /// </summary>
        private static Param GetParameterObject(object value)
        {
            Param result = new Param(MetaType.TypeCodes.Object, null, null);
            result.Data = new AlleNor.Serialization.XML.Data(value);
            return result;
        }
        /// <summary>
        /// Stores the enum by its name and its type's assembly-qualified name. A null value throws
        /// NullReferenceException at ToString.
        /// </summary>
        private static Param GetParameterEnum(object value)
        {
            Param result = new Param(MetaType.TypeCodes.Enum, value.ToString(),
                value.GetType().AssemblyQualifiedName);
            return result;
        }

        /// <summary>
        /// The param carries a register key name instead of a value; the keys come from the
        /// constants above or from step-specific literals such as the *_REG_KEY strings in
        /// GetKnownOperations.
        /// </summary>
        private static Param GetParameterKey(string value)
        {
            Param result = new Param(MetaType.TypeCodes.LookUpKey, value, null);
            return result;
        }

        /// <summary>
        /// String-typed param that holds the text directly; a null value is kept as null.
        /// </summary>
        private static Param GetParameterObject(string value)
        {
            Param result = new Param(MetaType.TypeCodes.String, value, null);
            return result;
        }

        /// <summary>
        /// Returns null for a null array and also for an empty one, so callers get either null or a
        /// non-empty list. Each element goes through the object overload of GetParameterObject,
        /// even when it is a string, because its static type is object.
        /// </summary>
        private static List<Param> ConvertToParams(params object[] objs)
        {
            List<Param> result = null;            
            if (objs != null)
            {
                result = new List<Param>();
                foreach (object o in objs)
                {
                    result.Add(GenerationSession.GetParameterObject(o));
                }                
            }
            if (result != null && result.Count == 0)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Every operation helper goes through here. The two store keys are the only things set
        /// beyond the Operation constructor's arguments.
        /// </summary>
        private static Operation GetOperation(OperationType opType, string action, string returnValueKey, string targetKey, params Param[] parameters)
        {
            Operation result = new AlleNor.MetaDataOperations.Operation(opType, action, parameters)
            {
                ReturnValueStoreKey = returnValueKey,
                TargetStoreKey = targetKey
            };
            return result;
        }

        private static Operation GetCreateInstance(string returnValueKey, string typeInfo, params Param[] parameters)
        {
            // CreateInstance steps have no action and no target key; only TypeInfo and the
            // parameters describe what to build.
            Operation result = GetOperation(OperationType.CreateInstance, null, returnValueKey, (string)null, parameters);
            result.TypeInfo = typeInfo;
            return result;
        }
        

        #endregion

        #region "virtual location"
        /// <summary>
        /// Any exception while building the cache manager or the location is swallowed and leaves
        /// _VirtualLocation null. A cache manager created before the failure stays in
        /// _CacheManager, and Dispose still disposes it. When the flag is off, _CacheManager is
        /// left unset.
        /// </summary>
        private void ConfigureVirtualLocation()
        {
            try
            {
                if (_Configuration.UseVirtualLocation)
                {
                    this._CacheManager = new FileCacheManager<TextFileCache>(_Configuration.VirtualLocationThreshold, 
                        (string.IsNullOrEmpty(_Configuration.TempFilesLocation)) ? System.IO.Path.GetTempPath() : _Configuration.TempFilesLocation);                    
                    this._VirtualLocation = new VirtualLocation( _CacheManager);
                }
                else
                {
                    _VirtualLocation = null;
                }                 
            }
            catch
            {
                _VirtualLocation = null;
            }
        }

        /// <summary>
        /// Calls ClearAll on the virtual location when one exists and does nothing when it is null.
        /// </summary>
        private void ResetVirtualLocation()
        {
            if (_VirtualLocation != null)
            {
                _VirtualLocation.ClearAll();
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary> Closes and disposes of any unmanaged objects ( will not dispose of the EntityModel or its dependants - DataAccess, DataStore);
        /// that action is the responsibility of the whoever creates/loads them. </summary>        
        public void Dispose()
	    {
            // Dispose(true) releases the event connector, virtual location, cache manager and
            // output manager; SuppressFinalize keeps the finalizer from calling Dispose(false)
            // afterwards.
            Dispose(true);
            GC.SuppressFinalize( this );
	    }

        /// <summary> Closes and disposes of any unmanaged objects ( will not dispose of the EntityModel or its dependants - DataAccess, DataStore);
        /// that action is the responsibility of the whoever creates/loads them. </summary>                
        public void Dispose( bool disposing )
        {            
            // The _Disposed flag turns repeated calls into no-ops; the flag is set even when
            // disposing is false.
            if(!this._Disposed)
            {
                if (disposing)
                {
                    if (this._EventConnector != null)
                    {
                        this._EventConnector.Dispose();
                    }
                    // The virtual location is disposed before the cache manager it was built on.
                    if (this._VirtualLocation != null)
                    {
                        this._VirtualLocation.Dispose();
                    }
                    if (this._CacheManager != null)
                    {
                        this._CacheManager.Dispose();
                    }
                    if (this._OutputManager != null)
                    {
                        this._OutputManager.Dispose();
                    }                    
                }
                this._Disposed = true;
            }            
        }
        /// <summary>
        /// Calls Dispose(false), which releases nothing and only sets _Disposed.
        /// </summary>
        ~GenerationSession()
        {            
            Dispose(false);
        }

        #endregion
    }
}
