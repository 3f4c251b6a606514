using System;
using System.Collections.Generic;
using System.Text;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.MetaData;
using AlleNor.DBMS;
using AlleNor.Data.Caching;
using AlleNor.IO;
using AlleNor.Serialization;


namespace AlleNor.Modelling.Generators
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
	/// <summary>
	/// A textual statement of output.
	/// </summary>
	public class OutputStatement : IPersistanceAttribute
	{

		#region Constants
		/// <summary>
		/// The placeholder token is replaced only inside the full version statement, so a bare
		/// "[EngVr]" elsewhere in a template stays untouched.
		/// </summary>
		private const string PLACEHOLDER_ENGINE_VERSION = "[EngVr]";
		/// <summary>
		/// This full phrase is the search key in SetEngineVersion; a template must contain it
		/// verbatim, spacing included, for the version to be stamped.
		/// </summary>
		private const string PLACEHOLDER_ENGINE_VERSION_STATEMENT = "OCG Version: [EngVr]";
		#endregion

		#region Fields
		private StringBuilder _Statement;
		private StringBuilder _Name;
		private StringBuilder _PersistanceName;

		private VirtualLocation _Storage;
		/// <summary>
		/// Holds the instance number issued by the store, so each statement sharing one
		/// VirtualLocation reads and writes its own slot.
		/// </summary>
		private StringBuilder _StorageLocationID;	//This is set only if the statement content is being encapsulated and
															//needs an external reference (id) to set/access its value using
															//the _Storage.
		private string _ContainerName = null;

		/// <summary>
		/// Shared by every statement in the process, so the version is resolved once; a null result
		/// from the engine is retried on each access.
		/// </summary>
		static string _CurrentEngineVersion = null;
		/// <summary>
		/// Built once from the first resolved version and reused by every later statement to avoid
		/// repeating the replacement.
		/// </summary>
		static string _EngineVersionText = null;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the current version of the engine used for output generation --routed to the
		/// <see cref="MetaEngine.GetCurrentAssemblyVersion()">MetaEngine.GetCurrentAssemblyVersion</see> method.
		/// </summary>
		/// <remarks>
		/// This property caches the value obtained from routing to avoid unnecessary expensive
		/// reflection that is performed in obtaining the current assembly version programmatically--ensuring
		/// that the assembly version is determined only once.
		/// </remarks>
		public static string CurrentEngineVersion
		{
			get
			{
				// The null check is not locked, so two threads may both resolve the version; both
				// write the same value, so the result is unchanged.
				if(_CurrentEngineVersion == null)
				{
					_CurrentEngineVersion = MetaEngine.GetCurrentAssemblyVersion();
				}
				return _CurrentEngineVersion;
			}
		}
		/// <summary>
		/// Gets or sets the name of the target container etc. to which a generated output is
		/// intended for.
		/// </summary>
		public string ContainerName
		{
			get
			{
				return this._ContainerName;
			}
			set
			{
				this._ContainerName = value;
			}
		}
		/// <summary>
		/// Get or sets the textual content/statement,
		/// </summary>
		public StringBuilder Statement
		{
			get
			{
				// With an external store the local _Statement field is never used, so both
				// accessors must route through the same store and id.
				if(this._Storage == null)
				{
					return this._Statement;
				}
				else
				{
					// Each read goes back to the store, so callers must not assume two reads
					// return the same builder instance.
					return this._Storage.GetData(this._StorageLocationID);
				}
			}
			set
			{
				if(this._Storage == null)
				{
					this._Statement = value;
				}
				else
				{
					this._Storage.SetData(this._StorageLocationID, value);
				}
			}
		}
		/// <summary>
		/// Gets or sets the name of the statement.
		/// </summary>
		public StringBuilder Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				this._Name = value;
			}
		}
		#endregion

		#region Constructor(s)
		public OutputStatement(StringBuilder statement, StringBuilder name, StringBuilder persistanceName, VirtualLocation externalStore) 
			: this(statement, name, persistanceName, externalStore, null) { }

		public OutputStatement(StringBuilder statement, StringBuilder name, StringBuilder persistanceName, VirtualLocation externalStore, string containerName)
		{
			this._ContainerName = containerName;
			this._Storage = externalStore;
			// The id must exist before the Statement setter below runs, since with a store the
			// setter writes through it.
			if(this._Storage != null)
			{
				// The capacity of 6 is only a starting size; the builder grows if the instance
				// number has more digits.
				this._StorageLocationID = new StringBuilder(6).Append(this._Storage.IncrementInstance());
			}
			this._Name = name;
			this._PersistanceName = persistanceName;
			// Assigned through the property rather than the field so that, with a store, the
			// content lands in the store under the new id.
			this.Statement = statement;

			// Must be filled before SetEngineVersion, which passes it to Replace; a null
			// replacement there would remove the version phrase instead of stamping it.
			if(_EngineVersionText == null)
			{
				_EngineVersionText = PLACEHOLDER_ENGINE_VERSION_STATEMENT.Replace(PLACEHOLDER_ENGINE_VERSION, CurrentEngineVersion);
			}
			// Reads Statement back through the property, so with a store the stamp is applied to
			// whatever builder the store returns; a null statement skips stamping.
			SetEngineVersion(this.Statement);
		}

		/// <summary>
		/// Replaces the placeholder for version as defined in the <see cref="OutputStatement.PLACEHOLDER_ENGINE_VERSION">PLACEHOLDER_ENGINE_VERSION</see>
		/// constant, with the value of value of the <see cref="OutputStatement.CurrentEngineVersion"/> property.
		/// </summary>
		/// <param name="statement"></param>
		private void SetEngineVersion(StringBuilder statement)
		{
			if(statement != null)
			{
				statement.Replace(PLACEHOLDER_ENGINE_VERSION_STATEMENT, _EngineVersionText);
			}
		}

		/// <summary>
		/// Each string is wrapped in a new StringBuilder, so a null argument yields an empty
		/// builder rather than null.
		/// </summary>
		public OutputStatement(string statement, string name, string persistanceName, VirtualLocation externalStore, string containerName)
			: this(new StringBuilder(statement), new StringBuilder(name), new StringBuilder(persistanceName), externalStore, containerName) {}

		public OutputStatement(string statement, string name, string persistanceName, VirtualLocation externalStore) : this(statement, name, persistanceName, externalStore, null) {}
		#endregion

		#region Methods

		/// <summary>
		/// In terms of <see cref="OutputStatement"/>, this property provides a consistent way of
		/// returning the Data that is encapsulated. This is especially useful where the OutputStatement
		/// is used as a persistance model persisting the generated output
		/// (see <see cref="IPersistanceAttribute"/> for details.
		/// </summary>
		public StringBuilder Data
		{
			get
			{
				return this.Statement;
			}
		}

		public StringBuilder PersistanceName
		{
			get
			{
				return this._PersistanceName;
			}
			protected internal set
			{
				this._PersistanceName = value;
			}
		}

		/// <summary>
		/// Generates the current statement to the file path as defined by the given destination.
		/// </summary>
		/// <param name="destinationFullFilename"></param>
		public void WriteData(string destinationFullFilename)
		{
			// Writes from the same source the Statement getter reads, so the file matches what
			// callers saw.
			if(this._Storage != null)
			{
				this._Storage.WriteData(this._StorageLocationID, destinationFullFilename);
			}
			else
			{
				DirectoryReaderWriter.WriteStringBuilder(this._Statement, destinationFullFilename);
			}
		}

		/// <summary>
		/// A helper method returning the given OutputStatement as an <see cref="IPersistanceAttribute"/> component.
		/// </summary>
		/// <param name="ts"></param>
		/// <returns></returns>
		internal static IPersistanceAttribute GetPersistanceAttribute(OutputStatement ts)
		{
			// Works as a Converter for List.ConvertAll in GetPersistanceAttributes; a null entry
			// maps to null.
			return (IPersistanceAttribute) ts;
		}

		/// <summary>
		/// A utility to replace occurrences of strings that represent placeholders with their corresponding
		/// values.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="templateParameterValues"></param>
		/// <returns></returns>
		public static StringBuilder ReplaceTemplatePlaceholders(string template, Dictionary<string, string> templateParameterValues)
		{
			StringBuilder template2 = null;
			// A null or empty template returns null, not an empty builder, so callers must check
			// before use.
			if(!string.IsNullOrEmpty(template))
			{
				template2 = new StringBuilder(template);
				// templateParameterValues must not be null even when the template is non-empty, or
				// Count throws.
				if(templateParameterValues.Count > 0)
				{
					// Replacements run in dictionary order over the text already changed, so a
					// value that contains a later key gets replaced too.
					foreach( KeyValuePair<string,string> entry in templateParameterValues )
					{
						template2.Replace(entry.Key, entry.Value);
					}
				}
			}
			return template2;
		}
		#endregion
	}

	/// <summary>
	/// Encapsulates generation of the CacheManagement operation classes/objects/files.
	/// </summary>
	public class CacheManagementFilesGenerator : RuntimeStatements
	{
		/// <summary>
		/// No xml data or entity model is passed, so this generator relies only on Config and must
		/// not touch EntityModel.
		/// </summary>
		public CacheManagementFilesGenerator(Configuration config): base(null, null, config)
		{
		}

		public override bool UseClassLibrary
		{
			get
			{
				// Throws so that GetCodeFolder, which reads this property, is never called on this
				// generator.
				throw new NotSupportedException();
			}
		}

		public override ApplicationLayers ApplicationLayer
		{
			get
			{
				return ApplicationLayers.Caching;
			}
		}

		public override KnownGenerators EngineName
		{
			get
			{
				return KnownGenerators.CacheManagementFilesGenerator;
			}
		}

		public override List<OutputStatement> Execute()
		{
			// Capacity 7 matches the seven fixed caching files added below.
			List<OutputStatement> generatedOutputs = new List<OutputStatement>(7);

			// When excluded, an empty list is returned, never null.
			if(!this.Config.ExcludeCacheManagementFiles)
			{
				generatedOutputs.Add(new OutputStatement(CachingFiles.CacheBase_AlleNor_Data, "CacheBase.cs", "CacheBase.cs",
					this.Config.VirtualLocation, TEXT_DURABLE_PATH));
				generatedOutputs.Add(new OutputStatement(CachingFiles.Cache_AlleNor_Data, "Cache.cs", "Cache.cs",
					this.Config.VirtualLocation, TEXT_DURABLE_PATH));
				generatedOutputs.Add(new OutputStatement(CachingFiles.CacheDependencyMap_AlleNor_Data, "CacheDependencyMap.cs", "CacheDependencyMap.cs",
					this.Config.VirtualLocation, TEXT_DURABLE_PATH));
				generatedOutputs.Add(new OutputStatement(CachingFiles.CacheDependencyMapping_AlleNor_Data, "CacheDependencyMapping.cs", "CacheDependencyMapping.cs",
					this.Config.VirtualLocation, TEXT_DURABLE_PATH));
				generatedOutputs.Add(new OutputStatement(CachingFiles.CacheManager_AlleNor_Data, "CacheManager.cs", "CacheManager.cs",
					this.Config.VirtualLocation, TEXT_DURABLE_PATH));
				generatedOutputs.Add(new OutputStatement(CachingFiles.ChangeNotifier_AlleNor_Data, "ChangeNotifier.cs", "ChangeNotifier.cs",
					this.Config.VirtualLocation, TEXT_DURABLE_PATH));
				generatedOutputs.Add(new OutputStatement(CachingFiles.SQLStatementInfo_AlleNor_Data, "SQLStatementInfo.cs", "SQLStatementInfo.cs",
					this.Config.VirtualLocation, TEXT_DURABLE_PATH));
			}

			return generatedOutputs;
		}

	}

	/// <summary>
	/// Base class for code generators.
	/// </summary>
	public abstract class RuntimeStatements : MetaEngine, IPersistanceAttributesProvider<EntityModel>
	{
		#region Inner classes
		/// <summary>
		/// Builds a generated name from prefix and base name unless an explicit name is supplied,
		/// in which case later appends are ignored.
		/// </summary>
		public class NameBuilder
		{
			private StringBuilder _InternalBuilder;
			private bool _IsAssigned;

			public bool IsAssigned
			{
				get
				{
					return this._IsAssigned;
				}
				set
				{
					this._IsAssigned = value;
				}
			}

			public NameBuilder(string prefix, string baseName, string assignedName)
			{
				this._InternalBuilder = new StringBuilder(100);
				// An empty assigned name counts as unassigned, so it falls back to prefix plus
				// base name.
				this._IsAssigned = !string.IsNullOrEmpty(assignedName);
				if(this._IsAssigned)
				{
					this._InternalBuilder.Append(assignedName);
				}
				else
				{
					this._InternalBuilder.Append(prefix).Append(baseName);
				}
			}

			public void Append(object part)
			{
				// Once a name is assigned, appended parts are dropped so the explicit name stays
				// unchanged.
				if(!this._IsAssigned)
				{
					this._InternalBuilder.Append(part);
				}
			}

			public void Append(string part)
			{
				if(!this._IsAssigned)
				{
					this._InternalBuilder.Append(part);
				}
			}

			/// <summary>
			/// Returns a string representation of the current NameBuilder.
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
				return this._InternalBuilder.ToString();
			}
		}

		/// <summary>
		/// Encapsulates the text statement of a class.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		public class ClassStatement<T> : OutputStatement
		{
			private T _RuntimeEntity;

			public T RuntimeEntity
			{
				get
				{
					return this._RuntimeEntity;
				}
			}

			/// <summary>
			/// The runtime entity is kept alongside the output so callers can tell which model
			/// element produced it.
			/// </summary>
			public ClassStatement(T runtimeEntity, StringBuilder statement, StringBuilder name, StringBuilder persistanceName, 
				VirtualLocation virtualLocation, string containerName) : 
				base(statement, name, persistanceName, virtualLocation, containerName)
			{
				this._RuntimeEntity = runtimeEntity;
			}

			public ClassStatement(T runtimeEntity, StringBuilder statement, StringBuilder name, StringBuilder persistanceName, 
				VirtualLocation virtualLocation) : 
				this(runtimeEntity, statement, name, persistanceName, virtualLocation, null) {}

		}
		#endregion

		#region Constants

		/// <summary>
		/// The postfix to use for all generated classes. Please note that that would mean the class file
		/// name, not the actual class name.
		/// </summary>
		public const string TEXT_GENERATED_CLASS_POSTFIX = ".CodeGen";

		public const string TEXT_CONTAINERNAME_DIAGNOSTICS = "Diagnostics";
		public const string TEXT_CONTAINERNAME_PRIMARYCLASS = "Generated";
		public const string TEXT_CONTAINERNAME_PRIMARYCLASS2 = "_Generated";
		public const string TEXT_CONTAINERNAME_EMPTYCLASS = "Custom";
		public const string TEXT_CONTAINERNAME_DURABLE = "Durable";
		public const string TEXT_CONTAINERNAME_INTERCEPTS = "Intercepts";
		public const string TEXT_CONTAINERNAME_ASPACCOUNTFOLDER = "Account";
		public const string TEXT_CONTAINERNAME_CONTROLBASECLASSES = "ControlBase"; 
		public const string TEXT_CONTAINERNAME_MODELVIEW = "ModelView";
		public const string TEXT_CONTAINERNAME_TOOLS = "_Tools";
		public const string TEXT_CONTAINERNAME_DEVELOPERS = "Developers";
		protected const string TEXT_CONTAINERNAME_APPCODE = "App_Code";

		/// <summary>
		/// Yields "_Tools\Developers"; the backslash ties these paths to Windows separators.
		/// </summary>
		public const string TEXT_WEB_DEVELOPERTOOLS_PATH = TEXT_CONTAINERNAME_TOOLS + "\\" + TEXT_CONTAINERNAME_DEVELOPERS;
		public const string TEXT_WEB_INTERCEPTS_PATH = TEXT_CONTAINERNAME_PRIMARYCLASS2 + "\\" + TEXT_CONTAINERNAME_INTERCEPTS;
		public const string TEXT_WEB_DURABLE_PATH = TEXT_CONTAINERNAME_PRIMARYCLASS2 + "\\" + TEXT_CONTAINERNAME_DURABLE;
		public const string TEXT_CONTROLBASE_PATH = TEXT_CONTAINERNAME_PRIMARYCLASS2 + "\\" + TEXT_CONTAINERNAME_CONTROLBASECLASSES;
		public const string TEXT_MODELVIEW_PATH = TEXT_CONTAINERNAME_PRIMARYCLASS2 + "\\" + TEXT_CONTAINERNAME_MODELVIEW;
		public const string NAME_CONTAINER_GENERATED_CLASSES = "Generated";
		public const string NAME_CONTAINER_GENERATED_CLASSES2 = "_Generated";
		public const string NAME_CONTAINER_CUSTOM_CLASSES = "Custom";

		/// <summary>
		/// Yields "Generated\Durable", the container used for the caching support files.
		/// </summary>
		public const string TEXT_DURABLE_PATH = TEXT_CONTAINERNAME_PRIMARYCLASS + "\\" + TEXT_CONTAINERNAME_DURABLE;
		public const string TEXT_INTERCEPTS_PATH = TEXT_CONTAINERNAME_PRIMARYCLASS + "\\" + TEXT_CONTAINERNAME_INTERCEPTS;
		/// <summary>
		/// Yields "Generated\Durable\Diagnostics".
		/// </summary>
		public const string TEXT_DURABLE_DIAGNOSTICS_PATH = TEXT_CONTAINERNAME_PRIMARYCLASS + "\\" + TEXT_CONTAINERNAME_DURABLE + "\\" + TEXT_CONTAINERNAME_DIAGNOSTICS;
		#endregion

		#region Constants for App.config placeholders
		protected internal const string PLACEHOLDER_DBNAME = "[DBName]";
		protected internal const string PLACEHOLDER_SERVERNAME = "[ServerName]";
		protected internal const string PLACEHOLDER_PROCEDURESTOREOPTIONVALUE = "[ProcedureStoreOptionValue]";
		protected internal const string PLACEHOLDER_DATASTORE_CONNECTIONSTRING = "[FullDataStoreConnectionString]";
		protected internal const string PLACEHOLDER_APPCONFIG_COMPILATIONDEBUG = "[CompilationDebug]";
		protected internal const string PLACEHOLDER_APPCONFIG_WEBSERVER = "[System.WebServer]";
		protected internal const string PLACEHOLDER_APPCONFIG_CODEDOM = "[system.codedom]";
		#endregion

		#region Fields
		bool _FireOnOperationExecutedEvent;
		bool _AddOperationExecutedEventDefinition;
		ActivityMessages<string> _ActivityMessages;
		private Configuration _Config;
		private bool _UseStructuredIntercepts;
		private bool _UseDefaultLogging;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the application layer using the component generated.
		/// </summary>
		public abstract ApplicationLayers ApplicationLayer { get; }
		/// <summary>
		/// Only applicable/appropriate for application layers that support class libraries,
		/// else ignored.
		/// </summary>
		public abstract bool UseClassLibrary { get; }

		/// <summary>
		/// Gets information about the messages accumulated during output generation.
		/// </summary>
		public ActivityMessages<string> ActivityMessages
		{
			get
			{
				return this._ActivityMessages;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the definition of the OperationExecutedEvent and the supporting event
		/// classes should be included in the generated TableSchema definition file.
		/// </summary>
		public bool AddOperationExecutedEventDefinition
		{
			get
			{
				return this._AddOperationExecutedEventDefinition;
			}
			set
			{
				this._AddOperationExecutedEventDefinition = value;
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the code to fire the OperationExecutedEvent should be included in the
		/// generated TableCommands or not.
		/// </summary>
		public bool FireOnOperationExecutedEvent
		{
			get
			{
				return this._FireOnOperationExecutedEvent;
			}
			set
			{
				this._FireOnOperationExecutedEvent = value;
			}
		}

		public bool UseStructuredIntercepts
		{
			get
			{
				return this._UseStructuredIntercepts;
			}
			protected set
			{
				this._UseStructuredIntercepts = value;
			}
		}

		public bool UseDefaultLogging
		{
			get
			{
				return this._UseDefaultLogging;
			}
			set
			{
				this._UseDefaultLogging = value;
			}
		}
		/// <summary>
		/// Gets the configuration information used for output generation via this component.
		/// </summary>
		public Configuration Config
		{
			get
			{
				return this._Config;
			}
			protected internal set
			{
				this._Config = value;
			}
		}
		/// <summary>
		/// Gets the virtual location/data store where the outputs of this generator would
		/// be stored/cached.
		/// </summary>
		public VirtualLocation StorageLocation
		{
			get
			{
				return this._Config.VirtualLocation;
			}
		}
		#endregion

		#region Constructor(s)
		public RuntimeStatements(string xmldata, EntityModel entityModel, Configuration runtimeConfig) : base(xmldata, entityModel)
		{
			// Rejects a null configuration before any field is read from it below.
			InputValidator.ArgumentNullCheck(runtimeConfig, "runtimeConfig");

			//Initialize
			this._ActivityMessages = new ActivityMessages<string>();
			this._Config = runtimeConfig;
			// Writes the default back into the shared Configuration, so later generators given the
			// same config see the default as already set.
			if(string.IsNullOrEmpty(this._Config.CacheManagerClassName))
				this._Config.CacheManagerClassName = "AlleNor.Data.Caching.CacheManager";

			//Since currently the generators run in a sequence, the first time it is about to use structured intercepts,
			//this resets the underlying mechanism to load the intercepts mechanism from the UseStructuredIntercepts property.
			StructuredInterceptsManager.ResetInterceptMechanismChoice();

			// Each flag is read from the model attributes into its field; the attribute keys must
			// match those the model stores.
			this.GetAttribute<bool>("SI_0_GEN_32", out this._UseStructuredIntercepts);
			this.GetAttribute<bool>("IL_0_GEN_32", out this._UseDefaultLogging);
			this.GetAttribute<bool>("OO_0_GEN_32", out this._FireOnOperationExecutedEvent);
			this.GetAttribute<bool>("OO_1_GEN_32", out this._AddOperationExecutedEventDefinition);
		}

		/// <summary>
		/// Overrides base implementation to return the current instance of the
		/// DynamicConstantsProvider from the GenerationManger's ActiveManger instance.
		/// </summary>
		/// <returns></returns>
		protected override DynamicConstantsProvider LoadConstants()
		{
			// Depends on GenerationManager.ActiveManager being set before constants are loaded.
			return GenerationManager.ActiveManager.DynamicConstants;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Generates the outputs of this generator.
		/// </summary>
		/// <returns></returns>
		public abstract List<OutputStatement> Execute();

		/// <summary>
		/// Generates the class statement for class structure that stores intercepts attributes for the
		/// class represented in the source <see cref="RuntimeClass"/> type.
		/// </summary>
		/// <param name="sourceClass">
		/// The <see cref="RuntimeClass"/> object in which the parameters needed to generate a class are defined.
		/// </param>
		/// <param name="classStatement">
		/// The resultant <see cref="ClassStatement{T}"/> type containing the generated class structure of the intercepts
		/// class.
		/// </param>
		/// <param name="statementSource">
		/// This parameter is of generic type and must represent the type to which the resultant class statement
		/// is associated with. It could, for example, hold the RuntimeClass type itself, or the RuntimeProperty type,
		/// or the RuntimeCollection type etc. The <see cref="ClassStatement{T}.RuntimeEntity"/> property is set with
		/// this value.
		/// </param>
		/// <param name="containerRelativePath">
		/// The container name for the class structure being generated.
		/// </param>
		/// <param name="fileExtension">
		/// The file extension to be used for the generated class structure.
		/// </param>
		/// <param name="interceptMethodAccessibility">
		/// The method accessibility to be used for the members of the intercept class.
		/// </param>
		/// <param name="alternateFileName">
		/// The file name to be used for the class structure - if null or an empty string is supplied, defaults
		/// to the value of the name of the source <see cref="RuntimeClass"/>.
		/// </param>
		/// <returns>
		/// True to confirm that an intercepts class was successfully generated, else false.
		/// </returns>
		/// <remarks>
		/// Currently, the primary type of the output intercepts statement will be class.
		/// </remarks>
		protected internal bool GetInterceptPartialClass<T>(RuntimeClass sourceClass, out ClassStatement<T> classStatement, T statementSource, 
			string containerRelativePath, string fileExtension, string interceptMethodAccessibility, string alternateFileName)
		{
			bool interceptsAreAvailable = false;
			classStatement = null;

			// Without structured intercepts, returns false and leaves classStatement null.
			if(UseStructuredIntercepts)
			{
				// An empty file name falls back to the source class short name, for example
				// "Order" plus ".cs" gives "Order.cs".
				if(string.IsNullOrEmpty(alternateFileName))
				{
					alternateFileName = sourceClass.ShortName;
				}

				StringBuilder interceptsFileName = new StringBuilder(alternateFileName).Append(fileExtension);

				BaseClassCreator creator = new BaseClassCreator(
	sourceClass.Namespace, sourceClass.Name, "private", null, sourceClass.Type, sourceClass.StructureType, null, this, sourceClass.Name);
				StringBuilder interceptClassText = creator.GetInterceptClassText(ApplicationLayer, this._UseDefaultLogging, 
					sourceClass.Intercepts, null, null, interceptMethodAccessibility);
				// The same builder serves as both name and persistance name, so changing one
				// changes the other.
				classStatement = new ClassStatement<T>(statementSource, BaseClassCreator.NormalizeContent(interceptClassText),
					interceptsFileName, interceptsFileName, this.Config.VirtualLocation, 
					containerRelativePath);
				interceptsAreAvailable = true;
			}

			return interceptsAreAvailable;
		}

		/// <summary>
		/// If the CacheManagerClassName associated with the current configuration is not null/empty and is
		/// not equal to AlleNor.Data.Caching.CacheManager (the base), this method replaces all occurrences of the
		/// AlleNor.Data.Caching.CacheManager in the input statement with the CacheManagerClassName.
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		protected StringBuilder ChangeCacheManagerName(StringBuilder content)
		{
			// Ordinal compare; when the configured name is the default base name, content is
			// returned unchanged.
			if(!"AlleNor.Data.Caching.CacheManager".Equals(this._Config.CacheManagerClassName, StringComparison.Ordinal))
				content.Replace("AlleNor.Data.Caching.CacheManager", this._Config.CacheManagerClassName);

			return content;
		}

		/// <summary>
		/// Prepares the contents of App.config to be used in the current WebProject.
		/// </summary>
		/// <param name="configAppSettings"></param>
		/// <returns></returns>
		protected internal virtual string ProcessConfigAppSettingsFile(string configAppSettings)
		{
			// Placeholders are replaced in order; each one absent from the template is simply
			// skipped.
			string procedureStoreOptionValue = this.DeriveProcedureStorageOption();
			string datastoreConnectionString = this._Config.DBConnectionString;
			StringBuilder finalAppConfigFile = new StringBuilder(configAppSettings);
			finalAppConfigFile.Replace(PLACEHOLDER_PROCEDURESTOREOPTIONVALUE, procedureStoreOptionValue);

			// Without a connection string, separate database and server names are filled from the
			// model and the full string is left empty, so the runtime builds it from those names.
			if(string.IsNullOrEmpty(datastoreConnectionString))
			{
				finalAppConfigFile.Replace(PLACEHOLDER_DBNAME, this.EntityModel.GetAttributeValue(WellKnownAttributes.TargetDatabaseName)).Replace(PLACEHOLDER_SERVERNAME, this.EntityModel.GetAttributeValue(WellKnownAttributes.TargetServerName)).Replace(PLACEHOLDER_DATASTORE_CONNECTIONSTRING, string.Empty);
			}
			else
			{
				finalAppConfigFile.Replace(PLACEHOLDER_DATASTORE_CONNECTIONSTRING, datastoreConnectionString);
			}

			string clrVersion = this._Config.FrameworkVersion;
			// A null resource lookup passes null to Replace, which removes the compilation-debug
			// placeholder.
			string appCompDebugRes = this.GetCompDebugElement(clrVersion);
			finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_COMPILATIONDEBUG, appCompDebugRes);

			// Version 4 or later gets the web server section; the codedom placeholder then stays
			// for the final clean-up below.
			if(this._Config.IsSpecifiedFrameworkOrGreater(new decimal(4)))
			{
				finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_WEBSERVER, AppConfigElements.SystemWebServer);
			}
			else
			{
				finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_WEBSERVER, string.Empty);
				if(this._Config.IsSpecifiedFrameworkOrGreater(new decimal(3.5)))
				{
					finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_CODEDOM, AppConfigElements.SystemCodeDom_35);
				}
				else
				{
					finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_CODEDOM, string.Empty);
				}
			}

			// Clears any placeholder left unreplaced by the branches above so no raw token remains
			// in the output.
			finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_CODEDOM, string.Empty);
			finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_WEBSERVER, string.Empty);
			finalAppConfigFile.Replace(PLACEHOLDER_APPCONFIG_COMPILATIONDEBUG, string.Empty);

			return finalAppConfigFile.ToString();
		}

		/// <summary>
		/// Returns the resource defined for the CompilationDebug element.
		/// </summary>
		/// <param name="clrVersion">The CLR version is derived from the AlleNor Framework and the Configured Framework (.NET) version.</param>
		/// <returns></returns>
		private string GetCompDebugElement(string clrVersion)
		{
			string debug;
			if(!String.IsNullOrEmpty(clrVersion))
			{
				// Dots are removed to build the resource key, for example "3.5" becomes "35",
				// giving "CompDebug_35".
				clrVersion = clrVersion.Trim().Replace(".", "");
				debug = this.IsDebugBuild() ? "CompDebug" : "CompRelease";
			}
			else
			{
				// An empty version falls back to key "CompDebug_20".
				clrVersion = "20";
				debug = "CompDebug";
			}
			string resKey = String.Format("{0}_{1}", debug, clrVersion);
			string appCompDebugRes = AppConfigElements.ResourceManager.GetString(resKey);
			return appCompDebugRes;
		}

		private bool IsDebugBuild()
		{
			//currently only debug build is permitted
			return true;
		}

		/// <summary>
		/// Derives the resx key to be used for individual generators. By default this is a combination
		/// of the AppConfigFileType identifier with the DataStoreType identifier.
		/// </summary>
		/// <param name="fileType"></param>
		/// <returns></returns>
		protected virtual string GetConfigFileResxKey(AppConfigFileTypes fileType)
		{
			// For example file type AppConfig and store SqlServer give "AppConfig_DbmsSQLServer".
			return new StringBuilder().AppendFormat("{0}_{1}", fileType, Config.DataStoreType).ToString();
		}
		/// <summary>
		/// Depending upon the current <see cref="ProcedureStorageTypes">ProcedureStorageOption</see>, this chooses the
		/// resource to be used for AppConfig file.
		/// </summary>
		/// <returns></returns>
		private string DeriveProcedureStorageOption()
		{
			string procedureStoreOption;
			switch(this.Config.ProcedureStorageType)
			{
				// Only External maps to "Resource"; every other type, including unknown
				// ones, maps to "Db".
				case ProcedureStorageTypes.External:
					procedureStoreOption = "Resource"; break;
				case ProcedureStorageTypes.InDb:
					procedureStoreOption = "Db"; break;
				case ProcedureStorageTypes.InLine:
					procedureStoreOption = "Db"; break;
				default:
					procedureStoreOption = "Db"; break;
			}
			return procedureStoreOption;
		}

		/// <summary>
		/// Generically appends code folder to the generated output.
		/// </summary>
		/// <param name="subPaths"></param>
		/// <returns></returns>
		public string GetCodeFolder(params string[] subPaths)
		{
			StringBuilder codeFolder = new StringBuilder();
			// Web projects without a class library root code under "App_Code".
			if(!this.UseClassLibrary)
				codeFolder.AppendFormat("{0}" +
					"\\", TEXT_CONTAINERNAME_APPCODE);
			if( subPaths != null && subPaths.Length > 0)
			{
				foreach(string subPath in subPaths)
				{
					codeFolder.Append(subPath).Append('\\');
				}
			}

			// Drops the trailing backslash, for example "App_Code\Generated\" becomes
			// "App_Code\Generated"; no parts yields "".
			if(codeFolder.Length > 0)
				return codeFolder.ToString(0, codeFolder.Length - 1);
			return "";
		}
		public string GetCodeFolder(string generatedCodeFolder, EntityGroup group, params string[] additionalSubPaths)
		{
			string subPath;
			if(group != null)
			{
				subPath = group.GetContainerPath(generatedCodeFolder);
			}
			else
			{
				subPath = generatedCodeFolder;
			}
			string codeFolder = GetCodeFolder(subPath);
			StringBuilder codeFolder2 = new StringBuilder(codeFolder);
			if(additionalSubPaths != null && additionalSubPaths.Length > 0)
			{
				foreach(string subPath1 in additionalSubPaths)
				{
					// Extra parts are joined with a leading backslash, for example
					// "App_Code\Generated" plus "Durable" gives "App_Code\Generated\Durable".
					codeFolder2.Append('\\').Append(subPath1);
				}
			}
			return codeFolder2.ToString();
		}
		#endregion

		#region IPersistanceAttributesProvider<EntityModel> Members

		/// <summary>
		/// Persists the output produced by this engine into the data store being used to cache the outputs.
		/// </summary>
		/// <returns></returns>
		public List<IPersistanceAttribute> GetPersistanceAttributes()
		{
			// Times Execute with UTC clocks and records the activity on the model, so the model
			// must not be null here.
			GeneratorActivity operation = new GeneratorActivity(this.EngineName.ToString(), Guid.Empty);
			operation.StartTime = DateTime.UtcNow;
			List<OutputStatement> statements = this.Execute();
			operation.EndTime = DateTime.UtcNow;
			this.EntityModel.GeneratorActivities.Add(operation);
			return statements.ConvertAll<IPersistanceAttribute>(OutputStatement.GetPersistanceAttribute);
		}

		public virtual string DefaultOutputName
		{
			get
			{
				return string.Empty;
			}
		}

		public string ProviderName
		{
			get
			{
				return this.EngineName.ToString();
			}
		}

		public string ProviderDescription
		{
			get
			{
				return this.GetType().AssemblyQualifiedName;
			}
		}
		
		/// <summary>
		/// Implements the <see cref="IPersistanceAttributesProvider<EntityModel>.GetSource"/> interface method.
		/// </summary>
		/// <returns></returns>
		public EntityModel GetSource()
		{
			return this.EntityModel;
		}
		#endregion

		#region IPersistanceAttribute Members

		/// <summary>
		/// Generates a message element as an abstract IPersistanceAttribute type.
		/// </summary>
		public IPersistanceAttribute Message
		{
			get
			{
				string fileName = this.EngineName.ToString() + "Messages.Xml";
				string messages = XmlSerializer.SerializeToUTF8(this._ActivityMessages);
				// No store is passed, so the messages stay in memory rather than taking a store
				// slot.
				return new OutputStatement(messages, fileName, fileName, null);
			}
		}
		#endregion


	}
}
