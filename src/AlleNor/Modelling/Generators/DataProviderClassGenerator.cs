/*
 * Generates the data-access source files for an entity model. Execute first groups the entities
 * that have classes. For each group, a DataProviderClassCreator builds one data provider class;
 * the class is registered on the model, and an interface may also be emitted for it. After the
 * loop, fixed support files are filled from resource templates. The command name lists start empty
 * and are read only after the group loop, when the result-set info provider and procedure storage
 * location provider texts are built from them. The connection init snippet is built once per type
 * and shared by every instance and group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using AlleNor;
using AlleNor.Diagnostics;
using AlleNor.Modelling;
using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Data;
using AlleNor.Text;


namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    public class DataProviderClassGenerator : EntityClassGenerator
    {
        internal const string PLACEHOLDER_DATAPROVIDER_CLASSNAME = "/* -- DataProviderClassName -- */";
        internal const string PLACEHOLDER_DATAPROVIDER_NAMESPACE = "/-*NAMESPACE DECLARATION*-/";

        public const string PLACEHOLDER_FULLTEXT_NAMESPACE = "/-*NAMESPACE DECLARATION*-/"; // note the use of '-*..*-' rather than '/*..*/' (see func usage)
        public const string PLACEHOLDER_DATAPROVIDER_FIELD_DEACTIVATECACHING_NOTIFY_ONFAILURE = "/-*DeactivateCachingOnNotificationFailureValue*-/";
        public const string PLACEHOLDER_DATAPROVIDER_FIELD_THROW_EXCEPTION_NOTIFY_ONFAILURE = "/-*ThrowExceptionOnNotificationFailure*-/";

        /// <summary>
        /// Bracketed tokens in the data layer templates. The command name lists are substituted for
        /// them in GetProcedureStorageLocationProvider, and the result-set init statements in
        /// GetDbStatementResultSetInfoProvider.
        /// </summary>
        internal const string PLACEHOLDER_RESOURCECOMMANDNAMES = "[ResourceCommandNames]";
        internal const string PLACEHOLDER_DBCOMMANDNAMES = "[DbCommandNames]";
        internal const string PLACEHOLDER_RSINFOINITSTATEMENTS = "[RSInfoInitStatements]";



        /// <summary>
        /// The only base class name, passed to every group's creator in Execute.
        /// </summary>
        private const string NAME_DATAPROVIDER_BASECLASS = "SpecificDataProviderBase";

        private string _RootNamespaceName;
        /// <summary>
        /// Static and set once by the static constructor, so every generator instance and every
        /// group hands the same StringBuilder instance to its creator.
        /// </summary>
        private static System.Text.StringBuilder _ConnectionInitStatement;
        private bool _UseInterface;
        private string _DataProviderClassName;
        private bool _DeactivateCachingOnNotificationFailure;
        private bool _ThrowExceptionOnNotificationFailure;
        private bool _AssignTypeToDBParameters;
        private StructureTypes _DataEntityStructureType;
        /// <summary>
        /// Both lists start empty in the constructor and are exposed through internal properties.
        /// Whatever they hold when Execute builds the support files ends up in the generated name
        /// lists.
        /// </summary>
        List<string> _DBCommandNames;
        List<string> _ResourceCommandNames;

        public string RootNamespaceName { get { return _RootNamespaceName; } }
        internal StructureTypes DataEntityStructureType { get { return _DataEntityStructureType; } }
        internal bool AssignTypeToDBParameters { get { return _AssignTypeToDBParameters; } }
        internal List<string> DBCommandNames { get { return this._DBCommandNames; } }
        internal List<string> ResourceCommandNames { get { return this._ResourceCommandNames; } }

        #region IClassGenerator Members

        // The data and business layers always build as class libraries.
        public override bool UseClassLibrary { get { return true; } }

        public override MetaData.ApplicationLayers ApplicationLayer { get { return MetaData.ApplicationLayers.Data; } }

        public override KnownGenerators EngineName { get { return KnownGenerators.SpecificDataProviderEngine; } }

        #endregion

        static DataProviderClassGenerator()
        {
            _ConnectionInitStatement = GetConnectionInitStatement();
        }

        #region Constructors
        public DataProviderClassGenerator(string xmldata, EntityModel eModel, Configuration config)
            : base(xmldata, eModel, config)
        {
            // The data provider class name is required because it names both the class and the
            // output file for every group.
            InputValidator.ArgumentNullOrEmptyCheck(config.DataProviderClassName, "config.DataProviderClassName");
            _DataProviderClassName = config.DataProviderClassName;

            // Reads the structure type from the named model attribute, falling back to
            // PartialClass. The creators in Execute are set to PartialClass directly; this value
            // is only exposed through DataEntityStructureType.
            GetEnumAttribute<StructureTypes>("ES_0_GEN_32", out _DataEntityStructureType, StructureTypes.PartialClass);

            _RootNamespaceName = EntityModel.GetAttributeValue(WellKnownAttributes.PrimaryDataNamespace);
            _UseInterface = config.UseInterfaceForDAL;
            _DeactivateCachingOnNotificationFailure = config.DeactivateCachingOnNotificationFailure;
            _ThrowExceptionOnNotificationFailure = config.ThrowExceptionOnNotificationFailure;
            // When the attribute is absent, typing of DB parameters defaults to on.
            if (!GetAttribute<bool>("PT_0_DP_GEN_32", out _AssignTypeToDBParameters))
                _AssignTypeToDBParameters = true;

            _DBCommandNames = new List<string>();
            _ResourceCommandNames = new List<string>();
        }

        #endregion

        /// <summary>
        /// Output comes in a fixed order. Interface statements added during the group loop come
        /// first. Then come all class statements: one per group plus six support files. Last come
        /// the runtime class statements the creators collected.
        /// </summary>
        public override List<OutputStatement> Execute()
        {
            List<RuntimeStatements.ClassStatement<EntityModel>> t_classStatements = new List<RuntimeStatements.ClassStatement<EntityModel>>(50);
            List<RuntimeStatements.ClassStatement<RuntimeClass>> t_dataProviderRuntimeClassStatements = new List<RuntimeStatements.ClassStatement<RuntimeClass>>();
            // Entities without any class are left out of grouping and so get no data provider.
            List<MetaData.Entity> entities = this.EntityModel.Entities.FindAll(p => p.Classes.Count > 0);  

            // Type-based groups are used only when the model does not create logical groups.
            bool useTypeBasedGroups = !this.EntityModel.CreateLogicalGroups;
            List<EntityGroup> groups = new MetaData.EntityGroups(entities, _RootNamespaceName, useTypeBasedGroups).Groups;
            string[] dataProviderBaseClassNames = new string[] { NAME_DATAPROVIDER_BASECLASS };
            List<OutputStatement> output = new List<OutputStatement>();
            foreach (MetaData.EntityGroup group in groups)
            {
                // Each group gets its own creator, which receives this generator itself and the
                // shared connection init snippet. Runtime class statements produced by GetClass
                // are collected into t_dataProviderRuntimeClassStatements.
                DataProviderClassCreator creator = new DataProviderClassCreator(group, _DataProviderClassName, this, _ConnectionInitStatement, _DataProviderClassName, dataProviderBaseClassNames);
                creator.StructureType = StructureTypes.PartialClass;
                creator.InterceptBuilder = StructuredInterceptBuilder;
                MetaData.DataProviderBase dataProviderClass = null;
                System.Text.StringBuilder dataProviderClassText = creator.GetClass(out dataProviderClass, t_dataProviderRuntimeClassStatements);
                // Each group's data provider is added to the model's list, so it grows by one per
                // group on every Execute call.
                this.EntityModel.DataProviders.Add(dataProviderClass);
                string application_tree_path = group.GetContainerPath("Generated");
                // Every group's file has the same name; groups are told apart only by their
                // container path under "Generated".
                System.Text.StringBuilder fileName = new StringBuilder(this._DataProviderClassName);
                t_classStatements.Add(new RuntimeStatements.ClassStatement<EntityModel>(this.EntityModel, BaseClassCreator.NormalizeContent(dataProviderClassText), fileName, fileName, Config.VirtualLocation, application_tree_path));

                
                // Reads Config.UseInterfaceForDAL, the same setting _UseInterface was copied from
                // in the constructor.
                if (Config.UseInterfaceForDAL)
                {
                    string dataProviderinterfaceFileName;
                    //also create an interface for the class in the same namespace - use the BaseClassCreator.GetInterface() function
                    System.Text.StringBuilder dataProviderInterface = BaseClassCreator.GetInterface((MetaData.RuntimeClass)dataProviderClass, out dataProviderinterfaceFileName, InterfaceSections.Methods, InterfaceSections.Properties);
                    // The interface goes straight into output, so it precedes every class
                    // statement.
                    output.Add(new OutputStatement(BaseClassCreator.NormalizeContent(dataProviderInterface).ToString(), dataProviderinterfaceFileName, dataProviderinterfaceFileName, Config.VirtualLocation, application_tree_path));
                }
            }

            {
                // These support files are built after the loop, so command names added to the
                // lists while groups were generated are included.
                StringBuilder fileName = new StringBuilder("FullTextUtil");
                t_classStatements.Add(new RuntimeStatements.ClassStatement<EntityModel>(this.EntityModel, GetFullTextHelperClassText(_RootNamespaceName), fileName, fileName, this.Config.VirtualLocation, "Generated"));

                StringBuilder resultSetInfoProviderTypeFileName = new StringBuilder("DbStatementResultSetInfoProvider");
                t_classStatements.Add(new RuntimeStatements.ClassStatement<EntityModel>(this.EntityModel, GetDbStatementResultSetInfoProvider(), resultSetInfoProviderTypeFileName, resultSetInfoProviderTypeFileName, this.Config.VirtualLocation, "Generated"));
                
                StringBuilder procInfoFileName = new StringBuilder("ProcedureStorageLocationProvider");
                t_classStatements.Add(new RuntimeStatements.ClassStatement<EntityModel>(this.EntityModel, GetProcedureStorageLocationProvider(), procInfoFileName, procInfoFileName, this.Config.VirtualLocation, "Generated"));
                
                // Same file name as the previous provider, but placed under TEXT_DURABLE_PATH
                // instead of "Generated", so the two parts land in different locations.
                StringBuilder procInfoPartialFileName = new StringBuilder("ProcedureStorageLocationProvider");
                t_classStatements.Add(new RuntimeStatements.ClassStatement<EntityModel>(this.EntityModel, GetProcedureStorageLocationProviderPartialClass(), procInfoPartialFileName, procInfoPartialFileName, this.Config.VirtualLocation, TEXT_DURABLE_PATH));

                StringBuilder procInfoInfoTypeFileName = new StringBuilder("ProcedureStorageLocationType");
                t_classStatements.Add(new RuntimeStatements.ClassStatement<EntityModel>(this.EntityModel, GetProcedureStorageLocationType(), procInfoInfoTypeFileName, procInfoInfoTypeFileName, this.Config.VirtualLocation, TEXT_DURABLE_PATH));

                StringBuilder dataProviderTypeFileName = new StringBuilder("DataProvider");
                t_classStatements.Add(new RuntimeStatements.ClassStatement<EntityModel>(this.EntityModel, GetDataProviderPartialClass(), dataProviderTypeFileName, dataProviderTypeFileName, this.Config.VirtualLocation, TEXT_DURABLE_PATH));

                // The delegate is an identity conversion, because a ClassStatement is used
                // directly as an OutputStatement.
                output.AddRange(t_classStatements.ConvertAll<OutputStatement>(delegate(RuntimeStatements.ClassStatement<EntityModel> rc) { return rc; }));
                foreach (RuntimeStatements.ClassStatement<RuntimeClass> dpRc in t_dataProviderRuntimeClassStatements)
                    output.Add(dpRc);
                return output;
            }
        }

        /// <summary>
        /// Describes a data provider class for interface generation, covering its methods and
        /// properties sections; a null class is rejected.
        /// </summary>
        private ClassInterfaceGenerator.ClassIdentity GetClassIdentityForInterface(MetaData.RuntimeClass dataProviderClasss)
        {
            InputValidator.ArgumentNullCheck(dataProviderClasss, "dataProviderClasss");

            return new ClassInterfaceGenerator.ClassIdentity(dataProviderClasss.Name, MetaData.ClassTypes.DataProvider, InterfaceSections.Methods, InterfaceSections.Properties);
        }

        /// <summary>
        /// Builds the result-set info provider from its template. For each resource command name,
        /// the first entity that has a stored procedure of that name with query type PrimaryKeys or
        /// GetAll supplies it. A same-named procedure with another query type is passed over, and
        /// later entities are still searched.
        /// </summary>
        private StringBuilder GetDbStatementResultSetInfoProvider()
        {
            System.Text.StringBuilder resultSetInfoProvider = new StringBuilder(DataLayerFiles.DbStatementResultSetInfoProvider_Partial);

            List<MetaData.StoredProcedure> storedProcedureList = new List<StoredProcedure>();
            foreach (string spName in _ResourceCommandNames)
            {
                foreach (MetaData.Entity entity in this.EntityModel.Entities)
                {
                    List<StoredProcedure> procs = entity.StoredProcedures;
                    StoredProcedure foundStoredProcedure = procs.Find(p => p.Name.Equals(spName)); //safer(than using indexer) since doesn't throw exceptions
                    if (foundStoredProcedure != null)
                    {
                        if (foundStoredProcedure.QueryType == DataCentricOperationTypes.PrimaryKeys
                            || foundStoredProcedure.QueryType == DataCentricOperationTypes.GetAll)
                        {
                            storedProcedureList.Add(foundStoredProcedure);
                            // Stops the entity scan for this name, so each resource command name
                            // yields at most one procedure.
                            break;
                        }
                    }
                }
            }

            StringBuilder resultSetInitStatements = new StringBuilder();
            string separator = ", " + Environment.NewLine + "            ";
            foreach (MetaData.StoredProcedure proc in storedProcedureList)
            {
                // Procedures whose primary table is not found, or has no columns, produce no
                // entry.
                MetaData.TableView entity = this.EntityModel.FindTable(proc.PrimaryTableFullName);
                if (entity != null && entity.Columns != null && entity.Columns.Count > 0)
                {
                    StringBuilder aliases = new StringBuilder();
                    foreach (DBMS.MetaData.DataColumn column in entity.Columns)
                    {
                        // A column whose alias matches its source name emits just the alias;
                        // otherwise alias and source name are joined by '|'. Example: columns Id
                        // (source Id) and Name (source FULL_NAME) give "Id","Name|FULL_NAME",.
                        if (string.Equals(column.Alias, column.DataSourceName, StringComparison.Ordinal))
                            aliases.AppendFormat("\"{0}\",", column.Alias);
                        else
                            aliases.AppendFormat("\"{0}|{1}\",", column.Alias, column.DataSourceName);
                    }
                    
                    // Drops the trailing comma left by the loop.
                    if (aliases.Length > 0)
                        aliases.Remove(aliases.Length - 1, 1);
                    // Every entry, the last one included, is followed by the comma-newline-indent
                    // separator. Example for procedure GetOrders: new
                    // DbStatementResultSetInfo("GetOrders","Id","Name|FULL_NAME").
                    resultSetInitStatements.AppendFormat(@"new DbStatementResultSetInfo(""{0}"",{1})", proc.Name, aliases)
                        .Append(separator);
                }
            }

            // With no entries, the placeholder is removed by replacing it with an empty string.
            if (resultSetInitStatements.Length > 0)
                resultSetInfoProvider.Replace(DataProviderClassGenerator.PLACEHOLDER_RSINFOINITSTATEMENTS, resultSetInitStatements.ToString());
            else
                resultSetInfoProvider.Replace(DataProviderClassGenerator.PLACEHOLDER_RSINFOINITSTATEMENTS, "");
            return resultSetInfoProvider;
        }

        /// <summary>
        /// Fills the storage location provider template with two lists of quoted names, one name
        /// per line with a trailing comma, each line indented by the fixed pad. Example: names A
        /// and B give the lines "A", and "B",.
        /// </summary>
        private StringBuilder GetProcedureStorageLocationProvider()
        {
            string pad = "               ";
            System.Text.StringBuilder procedureStorageLocationProvider = new StringBuilder(DataLayerFiles.ProcedureStorageLocationProvider_AlleNor_Data);

            // The capacity is only an estimate of 15 characters per name; the builder grows as
            // needed.
            System.Text.StringBuilder dbSps = new StringBuilder(this._DBCommandNames.Count * 15);
            foreach (string spName in this._DBCommandNames)
            {
                dbSps.Append(pad).Append("\"").Append(spName).Append("\", ").AppendLine();
            }

            StringBuilder resSps = new StringBuilder(this._ResourceCommandNames.Count * 15);
            foreach (string spName in this._ResourceCommandNames)
            {
                resSps.Append(pad).Append("\"").Append(spName).Append("\", ").AppendLine();
            }

            // An empty list becomes a single space, so its placeholder is replaced by a space
            // rather than by nothing.
            if (dbSps.Length == 0)
                dbSps.Insert(0, ' ');
            if (resSps.Length == 0)
                resSps.Insert(0, ' ');

            procedureStorageLocationProvider.Replace(PLACEHOLDER_DBCOMMANDNAMES, dbSps.ToString());
            procedureStorageLocationProvider.Replace(PLACEHOLDER_RESOURCECOMMANDNAMES, resSps.ToString());

            return procedureStorageLocationProvider;
        }

        /// <summary>
        /// Fills a constructor template in three steps: the class name first, then the base class's
        /// cache manager name substitution, then the two notification failure flags written as the
        /// literals true or false.
        /// </summary>
        private StringBuilder GetDefaultConstructorFromTemplate(string template)
        {
            StringBuilder constructor = new StringBuilder(template)
                .Replace(DataProviderClassGenerator.PLACEHOLDER_DATAPROVIDER_CLASSNAME, _DataProviderClassName);

            constructor = base.ChangeCacheManagerName(constructor);

            constructor = constructor
                        .Replace(PLACEHOLDER_DATAPROVIDER_FIELD_DEACTIVATECACHING_NOTIFY_ONFAILURE, _DeactivateCachingOnNotificationFailure ? "true" : "false")
                        .Replace(PLACEHOLDER_DATAPROVIDER_FIELD_THROW_EXCEPTION_NOTIFY_ONFAILURE, _ThrowExceptionOnNotificationFailure ? "true" : "false");

            return constructor;
        }

        /// <summary>
        /// Execute passes the root data namespace, which replaces the namespace placeholder in the
        /// full text utility template.
        /// </summary>
        private StringBuilder GetFullTextHelperClassText(string namespaceName)
        {
            StringBuilder classText = new StringBuilder(FullTextResources.Class_FullTextUtil)
                .Replace(DataProviderClassGenerator.PLACEHOLDER_FULLTEXT_NAMESPACE, namespaceName);


            return classText;
        }

        /// <summary>
        /// Returned without any substitution, as are the templates in
        /// GetProcedureStorageLocationType and GetProcedureStorageLocationProviderPartialClass.
        /// </summary>
        private StringBuilder GetDataProviderPartialClass()
        {
            return new StringBuilder(DataLayerFiles.DataProvider_Partial_File2);
        }

        /// <summary>
        /// Produces a newline, twelve spaces of indent, the connection initialization statement and
        /// a closing newline.
        /// </summary>
        private static StringBuilder GetConnectionInitStatement()
        {
            return new StringBuilder().AppendLine().Append("            ").Append("DbConnection sqlcon = InitializeConnection(tran);").AppendLine();
        }

        private StringBuilder GetProcedureStorageLocationType()
        {
            System.Text.StringBuilder procedureStorageLocationProvider = new StringBuilder(DataLayerFiles.ProcedureStorageLocationType_AlleNor_Data);
            return procedureStorageLocationProvider;
        }

        private StringBuilder GetProcedureStorageLocationProviderPartialClass()
        {
            System.Text.StringBuilder procedureStorageLocationProviderPartial = new StringBuilder(DataLayerFiles.ProcedureStorageLocationProvider_AlleNor_Data_Durable);
            return procedureStorageLocationProviderPartial;
        }

    }
}
