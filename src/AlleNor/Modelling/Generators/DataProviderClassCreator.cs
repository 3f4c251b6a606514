/*
 * Generates the C# source text of one data provider class for an entity group, one region of
 * database-call methods per entity. GetClass asks the base creator for the class shell, then walks
 * each entity. For each entity it records watched tables and reference-type lookups, turns the
 * entity's stored procedures into method signatures through GetMethodSignature, and appends two
 * methods per signature: a public one from GetDBCallMethod and a transacted one from
 * GetTransactedDBCallMethod. The transacted body is built in a fixed order: connection setup,
 * parameter array, execution call, result mapping, output parameters, finalization and return.
 * With structured intercepts, declarations and returns go into the shared InterceptBuilder, which
 * must be started before the body is written and ended after it.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;

using AlleNor.Modelling.MetaData;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Diagnostics;
using static AlleNor.Modelling.Generators.RuntimeStatements;
using AlleNor.Modelling.TypeMapping;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;


#endregion

namespace AlleNor.Modelling.Generators
{
    using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;
    /// <summary>
    /// Emits the provider class as text instead of building a code model. Most generation settings
    /// come from the parent DataProviderClassGenerator, and the per-method helpers write into
    /// StringBuilders that the caller then merges into the class text.
    /// </summary>
    internal class DataProviderClassCreator : BaseClassCreator
    {

        #region NameAndTextFragments

        /// <summary>
        /// Variable name written into the generated AttachSortInfoModifier call of paged methods
        /// that support sorting.
        /// </summary>
        internal const string NAME_COLLECTIONSORTINFO = "sortInfo";
        /// <summary>
        /// Suffix added to a field's parameter name to name its ordinal local in generated reader
        /// code. AppendGetOrdinal and the extraction calls both use it, so the declared name and
        /// the names used later match.
        /// </summary>
        internal const string TEXT_DR_ORDINALPOSTFIX = "Ordinal";
        /// <summary>
        /// Statement indent inside generated method bodies; the same text serves as methodIndent in
        /// GetTransactedDBCallMethod.
        /// </summary>
        private const string METHOD_INDENT = "            ";
        /// <summary>
        /// Continuation indent placed before every constructor argument after the first when a
        /// reader row is mapped to a data class.
        /// </summary>
        private const string TEXT_SPACING_6_TABS = "                  ";

        #endregion NameAndTextFragments

        #region Fields

        /// <summary>
        /// When true, the generated GetDbParameter calls carry a CommonDbType expression as well as
        /// the parameter name.
        /// </summary>
        private bool _AssignTypeToDBParameters;

        /// <summary>
        /// Prefix handed to DataPaging.GetDirectPagingParameters when a direct paging parameter set
        /// is built.
        /// </summary>
        private string _ParameterPrefix;

        /// <summary>
        /// Connection setup code appended at the start of every transacted method body. Statements
        /// written later refer to sqlcon, so they depend on this text declaring it.
        /// </summary>
        private StringBuilder _ConnectionInitStatement;

        /// <summary>
        /// Generation settings that decide caching, the procedure storage default, the DBMS
        /// override for parameter types, and similar choices.
        /// </summary>
        private Configuration _Config;
        private EntityGroup _EntityGroup;
        /// <summary>
        /// Shared model used to find tables, entities and classes; GetClass also adds watched
        /// tables to it.
        /// </summary>
        private EntityModel _EntityModel;
        private DataProviderClassGenerator _Generator;
        /// <summary>
        /// Supplies the method-name prefixes through keys such as
        /// GET_ENTITY_METHODNAME_TEXT_PREFIX.
        /// </summary>
        private DynamicConstantsProvider _ConstantsProvider;
        /// <summary>
        /// Decides whether single-row return types are marked as value types in SetReturnType.
        /// </summary>
        private StructureTypes _DataEntityStructureType;

        /// <summary>
        /// One context shared by every method signature and return type this creator writes. It is
        /// assigned just before their text is produced.
        /// </summary>
        private CodeExpressionContext _DefaultMethodExpressionContext;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Copies the parent generator's settings into fields so the helpers don't reach back into
        /// the generator. The base class gets the group's namespace, public accessibility and the
        /// DataProvider class type.
        /// </summary>
        public DataProviderClassCreator(EntityGroup group, string className, DataProviderClassGenerator parentGenerator, StringBuilder connectionInitStatement, string shortName, IList<string> baseClassAndInterfaces) :
            base(group.Namespace, className, NAME_ACCESSIBILITYLEVEL_PUBLIC, null, true, ClassTypes.DataProvider, StructureTypes.Class, baseClassAndInterfaces, null, true, parentGenerator, shortName)
        {
            _Generator = parentGenerator;
            _EntityGroup = group;

            _Config = parentGenerator.Config;
            _EntityModel = parentGenerator.EntityModel;
            _ConstantsProvider = parentGenerator.ConstantsProvider;
            _DataEntityStructureType = parentGenerator.DataEntityStructureType;
            _ConnectionInitStatement = connectionInitStatement;

            _AssignTypeToDBParameters = parentGenerator.AssignTypeToDBParameters;
            _ParameterPrefix = parentGenerator.ParameterPrefix;

            // The intercept settings have to be in place before GetClass, because
            // GetTransactedDBCallMethod uses them for every method.
            this.UseStructuredIntercepts = parentGenerator.UseStructuredIntercepts;
            this.InterceptBuilder = parentGenerator.StructuredInterceptBuilder;
            // Built from the generator's root namespace and this class's namespace, so generated
            // type references resolve relative to the provider's namespace.
            _DefaultMethodExpressionContext = new CodeExpressionContext(_Generator.RootNamespaceName, this.NamespaceName);
        }

        #endregion Constructors

        #region Methods

        #region Methods - GetClass

        /// <summary>
        /// Returns the full class text. The out parameter describes the provider (its method
        /// signatures and reference types), and intercept partial classes, when created, are added
        /// to the caller's list.
        /// </summary>
        internal StringBuilder GetClass(out DataProviderBase dataProviderClass, List<ClassStatement<RuntimeClass>> intercepts)
        {
            // Set before base.GetClass runs, so the shell comes out with no default constructor.
            this.WriteDefaultConstructor = false;
            RuntimeClass runtimeClassInfo = null;

            // The base creator writes the class shell with the SqlTypes using directive added and
            // fills runtimeClassInfo through the ref argument. That info is needed on the next
            // line.
            StringBuilder mainline = base.GetClass(ref runtimeClassInfo, null, new string[] { TEXT_USING_SYSTEM_DATA_SQLTYPES }, true, false, false, true);

            // The reference-type list starts empty and is filled with one RefTypeInfo for each
            // table that carries reference-type information.
            dataProviderClass = new DataProviderBase(runtimeClassInfo);
            dataProviderClass.ReferenceTypes = new List<RefTypeInfo>();

            RefTypeInfo rti = null;
            TableView table;

            #region Foreach Entity
            // Entities are handled in the group's item order, which is also the order of their
            // regions in the generated class.
            foreach (Entity e in _EntityGroup.Items)
            {
                // Both are reset per entity so that method names from one entity are never written
                // into another entity's reference-type info.
                rti = null;
                table = null;
                #region Loop Tables

                if (e.Tables.Count != 0)
                {
                    for (int j = 0; j < e.Tables.Count; j++)
                    {
                        // Every table of the entity is visited, even after reference-type info has
                        // been found, so that every cacheable table gets recorded.
                        table = e.Tables[j];
                        // Tables are added to the model's watch list only when both the table and
                        // the configuration enable caching.
                        if (table.EnableCaching && _Config.GenerateCodeForCacheability)
                        {
                            // The watch list is created on first use, so it stays null when no
                            // table qualifies.
                            if (_EntityModel.WatchedTableViews == null)
                                _EntityModel.WatchedTableViews = new List<TableViewIdentifier>();

                            _EntityModel.WatchedTableViews.Add(new TableViewIdentifier(table.Name, table.Schema));
                        }
                        // Only the last table that has reference-type information in an entity
                        // stays in "rti", and that one is the table whose method names get filled
                        // in below.
                        if (table.ReferenceTypeInfo != null)
                        {
                            rti = new RefTypeInfo(table.ReferenceTypeInfo);
                            dataProviderClass.ReferenceTypes.Add(rti);
                        }
                    }
                }

                #endregion

                #region Process Classes and Queries

                // An entity with no classes produces no methods, no region and no intercept, and
                // its activity messages are not merged.
                if (e.Classes.Count > 0)
                {
                    RuntimeClass dataClass = null;
                    RuntimeClass contextClass = null;
                    if (UseStructuredIntercepts)
                    {
                        // The context class is used only for the intercept name. An entity with
                        // classes but no PrimaryData class leaves it null, and the entity's name,
                        // which a PrimaryData class takes, stands in for it.
                        contextClass = e.Classes.Find(delegate(RuntimeClass rc) { return rc.Type == ClassTypes.PrimaryData; });
                        // A fresh runtime class named after the provider serves as the intercept
                        // container. It is passed to GetTransactedDBCallMethod and to
                        // GetInterceptPartialClass, and it stays null when intercepts are off.
                        dataClass = new RuntimeClass(dataProviderClass.Name, null, dataProviderClass.Namespace, dataProviderClass.Type, dataProviderClass.AccessibilityLevel, dataProviderClass.Description, dataProviderClass.ShortName);
                    }

                    // Warnings and information about this entity's procedures are collected here
                    // and merged into the creator's messages after the methods are written.
                    ActivityMessages<string> entityActivityMessages = new ActivityMessages<string>(e.Name);



                    #region Process the Methods and their buildout
                    // Each pair holds a non-null signature and the procedure it came from, in the
                    // entity's procedure order; procedures that were skipped are absent.
                    List<KeyValuePair<MethodSignature, StoredProcedure>> queryList = GetMethodSignature(e, entityActivityMessages);
                    bool areThereMethodSignatures = queryList.Count > 0;
                    if (areThereMethodSignatures)
                    {
                        // The region is opened only when there is at least one method, so an
                        // entity with none leaves no empty region behind.
                        AppendClassMember(CodeCreator.GetStartRegion(e.Name), mainline);
                        foreach (KeyValuePair<MethodSignature, StoredProcedure> KVP in queryList)
                        {
                            MethodSignature vanillaDbMethod = KVP.Key;
                            StoredProcedure sp = KVP.Value;

                            // Checked before use; every signature that GetMethodSignature adds is
                            // non-null.
                            if (vanillaDbMethod != null)
                            {
                                MethodSignature transactedDbMethod;
                                // GetDBCallMethod hands back the public signature (the paged one
                                // when paging applies), and that signature is the one registered
                                // on the provider. The transacted method is generated from the
                                // original signature.
                                AppendClassMember(GetDBCallMethod(vanillaDbMethod, sp, out transactedDbMethod), mainline);

                                // The transacted method is built from the original signature, and
                                // the public method forwards to it with a null transaction.
                                // dataClass is the intercept container and is null when intercepts
                                // are off.
                                AppendClassMember(GetTransactedDBCallMethod(dataClass, e, sp, vanillaDbMethod), mainline);
                                dataProviderClass.MethodSignatures.Add(transactedDbMethod);
                                // A method can match both checks, and later matches overwrite
                                // earlier ones; the last matching method of the entity decides
                                // each name.
                                if (rti != null)
                                {
                                    // The names of ref-type lookups come from single-parameter
                                    // key, complex-search or one-to-one methods whose names end
                                    // with "ByID" or "ByName". The ID and name types come from
                                    // that single parameter.
                                    if (IsRefTypeMethod(transactedDbMethod, "ByID"))
                                    {
                                        rti.GetNameMethodName = transactedDbMethod.Name;
                                        rti.IDTypeName = transactedDbMethod.InputParameters[0].TypeName;
                                    }
                                    if (IsRefTypeMethod(transactedDbMethod, "ByName"))
                                    {
                                        rti.GetIDMethodName = transactedDbMethod.Name;
                                        rti.NameTypeName = transactedDbMethod.InputParameters[0].TypeName;
                                    }

                                }
                            }
                        }
                        // Closes the region opened above, so the two stay paired in the same
                        // branch.
                        AppendClassMember(CodeCreator.GetEndRegion(), mainline);
                    }


                    // Entity messages are merged whether or not any method was generated.
                    ActivityMessages.AddRange(entityActivityMessages);
                    #endregion Methods



                    if (UseStructuredIntercepts)
                    {
                        ClassStatement<RuntimeClass> cs;
                        // A partial intercept class is placed under the group's
                        // Generated\Intercepts container path with internal accessibility, and it
                        // is collected only when the generator reports that it was created.
                        if (_Generator.GetInterceptPartialClass(dataClass, out cs, dataClass, _EntityGroup.GetContainerPath("Generated\\Intercepts"), null, NAME_ACCESSIBILITYLEVEL_INTERNAL, this.GetDataProviderInterceptName(contextClass != null ? contextClass.Name : e.Name, dataClass.Name)))
                        {
                            intercepts.Add(cs);
                        }
                        // The per-entity intercept class is cleared so that the next entity builds
                        // its own.
                        dataClass = null;
                    }
                }
                #endregion
            }
            #endregion Foreach Entity

            // The class comment is added after every entity has been processed, so it can use the
            // complete provider description.
            AddClassComment(dataProviderClass, mainline);
            return mainline;
        }

        /// <summary>
        /// Concatenates the names with no separator; for example, "Order" and "DataProvider" give
        /// "OrderDataProvider".
        /// </summary>
        private string GetDataProviderInterceptName(string dataProviderClassName, string dataClassName)
        {
            return dataProviderClassName + dataClassName;
        }

        /// <summary>
        /// Case-insensitive suffix test. For example, a ForeignKeys method named "GetCustomerById"
        /// with one parameter matches "ByID", but the same name with two parameters does not.
        /// </summary>
        private bool IsRefTypeMethod(MethodSignature mSign, string compareString)
        {
            bool result = false;

            // Exactly one input parameter is required, because callers read InputParameters[0].
            if (mSign.InputParameters.Count == 1)
            {
                // Only these three query types can be lookup methods; updates, searches and
                // deletes never qualify even when the name matches.
                if (mSign.QueryType == DataCentricOperationTypes.ForeignKeys ||
                    mSign.QueryType == DataCentricOperationTypes.CustomQuery ||
                    mSign.QueryType == DataCentricOperationTypes.PrimaryKeys)
                {
                    if (mSign.Name.EndsWith(compareString, StringComparison.OrdinalIgnoreCase))
                    {
                        result = true;
                    }
                }
            }

            return result;

        }
        #region GetMethodSignature

        /// <summary>
        /// Builds one signature per stored procedure of the entity and pairs it with that
        /// procedure. A procedure whose case sets the signature to null is dropped. An entity with
        /// no procedures gives an empty list.
        /// </summary>
        private List<KeyValuePair<MethodSignature, StoredProcedure>> GetMethodSignature(Entity e, ActivityMessages<string> entityActivityMessages)
        {
            List<KeyValuePair<MethodSignature, StoredProcedure>> methodSignBunch = new List<KeyValuePair<MethodSignature, StoredProcedure>>();

            // Read once and passed to AddSPNamesToProcedureStorageTypeGroups for each procedure
            // whose storage type is Unknown.
            ProcedureStorageTypes defaultPSType = _Config.ProcedureStorageType;
            if (e.StoredProcedures.Count > 0)
            {

                // One manager per entity call, so name clashes are resolved among this entity's
                // methods only.
                MemberSignatureManager msm = new MemberSignatureManager();
                // Despite its name, this holds the simple (unpaged) search. It is remembered so it
                // can be promoted to primary search after the loop.
                MethodSignature combinedSearchMethod = null;
                MethodSignature primarySearchMethod = null;
                RuntimeClass dataClass;
                #region Foreach - Stored Procedures
                foreach (StoredProcedure sp in e.StoredProcedures)
                {
                    ReturnType rt = null;

                    // Each signature starts from the procedure's metadata. The switch below adds
                    // the name, return type and usage flags, and may replace or null the
                    // signature.
                    MethodSignature mSign = new MethodSignature();
                    mSign.SourceEntityName = e.Name;
                    mSign.QueryType = sp.QueryType;
                    mSign.IsDataSourceCached = sp.IsPrimaryTableCached;
                    mSign.Description = sp.Description;
                    mSign.Id = sp.Id;
                    mSign.RootQueryId = sp.RootQueryId;
                    mSign.ParentRootQueryId = sp.ParentRootQueryId;

                    mSign.CellAliasName = sp.CellAliasName;

                    // Kept from the procedure before the switch, because
                    // CreateDataProviderMethodSignature can replace mSign while the parameters
                    // must still come from the procedure.
                    List<DBParameter> inputParameters = sp.InputParameters;
                    StringBuilder methodName = null;

                    #region Switch - Query Types
                    // An operation type with no case throws, so a new DataCentricOperationTypes
                    // value fails generation until it is handled here.
                    switch (sp.QueryType)
                    {
                        case DataCentricOperationTypes.EntityCount:
                            {
                                // Count queries are tied to a parent query found earlier in this
                                // same list, so the parent procedure must come before the count
                                // procedure in the entity's procedures. If there is no parent, the
                                // count keeps the defaults and is still added.
                                MethodSignature parentQueryMethod = this.GetParentQueryMethod(methodSignBunch, sp);
                                if (parentQueryMethod != null)
                                {
                                    rt = ReturnType.GetVoidReturnType();
                                    // GetMethodName lets an explicit function name win. Otherwise,
                                    // a parent method named "GetCustomers" gives
                                    // "CountGetCustomers".
                                    mSign.Name = GetMethodName("Count" + parentQueryMethod.Name, sp);
                                    // The count is the primary count only when its parent is the
                                    // paged get-all query; a count of any other parent is a plain
                                    // select.
                                    if (parentQueryMethod.QueryType == DataCentricOperationTypes.GetAllPaged)
                                    {
                                        mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.PrimaryCount);
                                    }
                                    else
                                    {
                                        mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Select);
                                    }
                                }
                            }
                            break;

                        case DataCentricOperationTypes.ResolvedQuery:
                            {
                                // The return type and name come from the data-source entity of the
                                // relationship resolution, not from the entity that owns the
                                // procedure.
                                Entity Ds = this.GetDatasourceEntity(sp);
                                if (Ds != null)
                                {
                                    rt = SetReturnType(Ds, true, out dataClass);
                                    methodName = this.DeriveQueryMethodName(_ConstantsProvider[ConstantsProvider.GET_RESOLVED_ENTITY_METHODNAME_TEXT_PREFIX], Ds, sp, msm, sp.QueryType, sp.FunctionName);
                                    mSign.Name = methodName.ToString();
                                    mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Select);
                                    // Runs after the name and usage are set, so that a wrapped
                                    // DataProviderMethodSignature, when one is created, carries
                                    // them.
                                    mSign = CreateDataProviderMethodSignature(e, sp, mSign);
                                    mSign.RelationshipResolutionInfo = sp.RelationshipResolutionInfo;
                                }
                                else
                                {
                                    // A null signature skips this procedure entirely: no method is
                                    // generated and its name is not recorded.
                                    mSign = null;
                                    entityActivityMessages.AddWarning("Resolved Many to Many functionality will not be generated", "An entity required for Resolve Many to Many can't be found");
                                }
                                break;
                            }

                        case DataCentricOperationTypes.CustomNonQuery:
                        case DataCentricOperationTypes.CustomNonQueryWithRowCount:
                        case DataCentricOperationTypes.CustomNonQueryWithRowsAffected:
                            {
                                // For non-queries the return type follows the procedure's
                                // execution type: void, Int32 rows affected or a Boolean row
                                // count.
                                rt = this.SetReturnType(e, true, sp, _EntityModel, out dataClass);
                                methodName = this.DeriveQueryMethodName(_ConstantsProvider[ConstantsProvider.GET_EXECUTE_SP_TEXT_PREFIX], e, sp, msm, sp.QueryType, sp.FunctionName);
                                mSign.Name = methodName.ToString();
                                mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.DataActivity);
                                break;
                            }

                        case DataCentricOperationTypes.ForeignKeysPaged:
                        case DataCentricOperationTypes.ForeignKeys:
                            {
                                rt = this.SetReturnType(e, true, sp, _EntityModel, out dataClass);
                                methodName = this.DeriveQueryMethodName(_ConstantsProvider[ConstantsProvider.GET_ENTITY_METHODNAME_TEXT_PREFIX], e, sp, msm, sp.QueryType, sp.FunctionName);
                                mSign.Name = methodName.ToString();
                                mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Select);
                                break;
                            }


                        case DataCentricOperationTypes.CustomSearchQuery:          //Simple
                            // The search methods use the entity's own primary data class as a list
                            // return type and take their name from the search prefix plus the
                            // entity name.
                            rt = SetReturnType(e, true, out dataClass);
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.SEARCH_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.SimpleSearch);
                            // A later CustomSearchQuery in the same entity replaces the one
                            // remembered here.
                            combinedSearchMethod = mSign;
                            break;
                        case DataCentricOperationTypes.CustomSearchQueryPaged:          //Combined
                            rt = SetReturnType(e, true, out dataClass);
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.SEARCH_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.PrimarySearch);
                            primarySearchMethod = mSign;
                            break;
                        case DataCentricOperationTypes.GetAllPaged:          //Filter Many
                            rt = SetReturnType(e, true, out dataClass);
                            // The paged get-all uses the plain get prefix, while the unpaged
                            // GetAll below uses its own get-all prefix, so the two names differ.
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.GET_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.PrimarySelect);
                            break;
                        case DataCentricOperationTypes.GetAll:          //Filter Many
                            rt = SetReturnType(e, true, out dataClass);
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.GETALL_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Select);
                            break;
                        case DataCentricOperationTypes.PrimaryKeysBinaryColumn:    //ColumnSelect
                            // A binary column query with no input parameters is skipped, so no
                            // method is generated for it.
                            if (sp.InputParameters.Count > 0)
                            {
                                // Binary column queries return a byte array no matter what entity
                                // the procedure belongs to.
                                rt = new ReturnType(MetaType.GetByteArray());
                                // The format puts the column's alias after the entity name, so the
                                // name picks up the column alias before any "By" parameters.
                                methodName = this.DeriveQueryMethodName(_ConstantsProvider[ConstantsProvider.GET_ENTITY_METHODNAME_TEXT_PREFIX], e, sp, msm, sp.QueryType, sp.FunctionName, "{0}" + CLRNamingManager.GetIdentifierAsProperty(sp.CellAliasName));
                                mSign.Name = methodName.ToString();
                                mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.BinaryColumn);
                            }
                            else
                            {
                                mSign = null;
                            }
                            break;
                        case DataCentricOperationTypes.PrimaryKeys:    //Individual Load
                            // A one-to-one lookup needs key parameters; without them it is skipped
                            // with an informational message.
                            if (sp.InputParameters.Count == 0)
                            {
                                mSign = null;
                                entityActivityMessages.AddInformation("No primary keys defined for the table", null);
                            }
                            else
                            {
                                rt = this.SetReturnType(e, true, sp, _EntityModel, out dataClass);
                                methodName = this.DeriveQueryMethodName(_ConstantsProvider[ConstantsProvider.GET_ENTITY_METHODNAME_TEXT_PREFIX], e, sp, msm, sp.QueryType, sp.FunctionName);
                                mSign.Name = methodName.ToString();
                                mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.PrimaryGetInstance);

                                // The owning class is flagged only when SetReturnType found a
                                // primary data class for the return.
                                if (dataClass != null)
                                {
                                    // Records on the class that a primary single-instance lookup
                                    // exists for it.
                                    dataClass.HasPrimaryQueryMethod = true;
                                }
                            }
                            break;
                        case DataCentricOperationTypes.CustomQuery:    //ProcedureSelect
                        case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:    //ProcedureSelect
                            rt = this.SetReturnType(e, true, sp, _EntityModel, out dataClass);
                            methodName = this.DeriveQueryMethodName(_ConstantsProvider[ConstantsProvider.GET_ENTITY_METHODNAME_TEXT_PREFIX], e, sp, msm, sp.QueryType, sp.FunctionName);
                            mSign.Name = methodName.ToString();
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Select);
                            // Custom and paged tertiary queries can be wrapped with relationship
                            // information, just like resolved queries.
                            mSign = CreateDataProviderMethodSignature(e, sp, mSign);
                            break;
                        case DataCentricOperationTypes.Delete:    //Delete All
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.DELETEALL_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            // Delete-all reports an Int32 result, while keyed deletes, updates and
                            // optimistic updates report a Boolean.
                            rt = new ReturnType(MetaType.GetInt32());
                            rt.Description = Comments.AlleNor_Modelling_MetaData_DBStatementTypes_Delete_Return;
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Delete);
                            break;
                        case DataCentricOperationTypes.ForeignKeyDelete:    //Delete
                            // The foreign-key delete derives its name from the parameters, so it
                            // goes through the uniqueness manager; the primary-key delete below
                            // uses a fixed prefix-plus-entity name.
                            methodName = this.DeriveQueryMethodName(_ConstantsProvider[ConstantsProvider.DELETE_ENTITY_METHODNAME_TEXT_PREFIX], e, sp, msm, sp.QueryType, sp.FunctionName);
                            mSign.Name = methodName.ToString();
                            rt = new ReturnType(MetaType.GetBoolean());
                            rt.Description = Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryKeyDelete_Return;
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Delete);
                            break;
                        case DataCentricOperationTypes.PrimaryKeyDelete:    //Delete
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.DELETE_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            rt = new ReturnType(MetaType.GetBoolean());
                            rt.Description = Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryKeyDelete_Return;
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.PrimaryDelete);
                            break;
                        case DataCentricOperationTypes.OptimisticUpdate:    //Update/Delete
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.UPDATE_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            rt = new ReturnType(MetaType.GetBoolean());
                            rt.Description = Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryUpdate_Return;
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.PrimaryUpdate);
                            break;
                        case DataCentricOperationTypes.Update:    //Update/Delete
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.UPDATE_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            rt = new ReturnType(MetaType.GetBoolean());
                            rt.Description = Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryUpdate_Return;
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.Update);
                            break;
                        case DataCentricOperationTypes.Insert:    //Insert
                            mSign.Name = GetMethodName(_ConstantsProvider[ConstantsProvider.INSERT_ENTITY_METHODNAME_TEXT_PREFIX] + e.Name, sp);
                            // The insert returns nothing. Generated values come back through the
                            // ref parameters set up below.
                            rt = ReturnType.GetVoidReturnType();
                            mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.PrimaryInsert);
                            break;
                        default:
                            throw new NotImplementedException("The specified DataCentricOperationTypes type was not implemented.");
                    }
                    #endregion Switch - Query Return Types

                    if (mSign != null)
                    {
                        // rt is expected to be set by every non-null branch; the description is
                        // filled from the type when the switch gave none.
                        mSign.ReturnType = rt;
                        if (string.IsNullOrEmpty(rt.Description))
                        {
                            rt.Description = rt.DeriveDescription();
                        }

                        #region Input Parameters

                        // A procedure with no input parameters leaves the signature's parameter
                        // list as MethodSignature created it.
                        if (inputParameters != null && inputParameters.Count > 0)
                        {
                            List<string> ignoreClasses = new List<string>(1);
                            ignoreClasses.Add(e.Name);
                            // The entity's own name is passed as the only entry of the ignore list
                            // given to ConvertToClassFields.
                            mSign.InputParameters = BaseClassCreator.ConvertToClassFields(inputParameters, true, ignoreClasses.ToArray());
                            // For inserts, output parameters become ref parameters, so generated
                            // values (for example identity keys) flow back through the argument.
                            if (sp.QueryType == DataCentricOperationTypes.Insert)
                            {
                                foreach (ClassField cf in mSign.InputParameters)
                                {
                                    if (cf.IsOutput)
                                    {
                                        cf.IsOutput = false;
                                        cf.IsRef = true;
                                    }
                                }
                            }
                        }
                        #endregion Input Parameters

                        // Called after the name and parameters are final, because the id is set
                        // from the finished signature.
                        mSign.SetId();
                        // Every generated database method is marked static.
                        mSign.IsStatic = true;
                        // Only procedures that produce a signature are registered in the
                        // generator's command-name lists.
                        AddSPNamesToProcedureStorageTypeGroups(defaultPSType, sp);
                        // The pair goes into the same list that GetParentQueryMethod searches, so
                        // a count procedure can find only parents added before it.
                        methodSignBunch.Add(new KeyValuePair<MethodSignature, StoredProcedure>(mSign, sp));

                    } //end of mSign != null
                }

                #endregion Foreach - Stored Procedures


                // When there is no primary search, the simple search is also marked as the primary
                // search.
                if (primarySearchMethod == null && combinedSearchMethod != null)
                {
                    // Runs once after all procedures, so the order of the simple and paged
                    // searches in the list does not matter.
                    combinedSearchMethod.UsageType = Flags.Set(combinedSearchMethod.UsageType, ModelUsageTypes.PrimarySearch);
                }
            }

            return methodSignBunch;
        }

        /// <summary>
        /// Returns null when the list or child is missing, when the child has no parent id, or when
        /// no earlier signature's procedure has a matching root query id.
        /// </summary>
        private MethodSignature GetParentQueryMethod(List<KeyValuePair<MethodSignature, StoredProcedure>> mSigns, StoredProcedure childQuery)
        {
            MethodSignature mSign = null;

            if (mSigns != null && childQuery != null && !string.IsNullOrEmpty(childQuery.ParentRootQueryId))
            {
                // The parent is matched by comparing root query IDs, ignoring case. The first
                // match wins.
                int idxOfParentQueryMethod = mSigns.FindIndex(delegate(KeyValuePair<MethodSignature, StoredProcedure> p) { return childQuery.ParentRootQueryId.Equals(p.Value.RootQueryId, StringComparison.OrdinalIgnoreCase); });
                if (idxOfParentQueryMethod != -1)
                {
                    mSign = mSigns[idxOfParentQueryMethod].Key;
                }
            }

            return mSign;
        }

        /// <summary>
        /// Registers the procedure's name with the generator: External names go to the resource
        /// command names and InDb names to the database command names.
        /// </summary>
        private void AddSPNamesToProcedureStorageTypeGroups(ProcedureStorageTypes defaultProcedureStorageType, StoredProcedure sp)
        {
            if (sp.ProcedureStorageType == ProcedureStorageTypes.Unknown)
            {
                // An unknown storage type falls back to the configured default, and to InDb
                // when that is unknown too. The choice is written back onto the procedure.
                sp.ProcedureStorageType = defaultProcedureStorageType == ProcedureStorageTypes.Unknown?ProcedureStorageTypes.InDb:defaultProcedureStorageType;
            }

            // Storage types other than External and InDb are not registered in either list.
            switch (sp.ProcedureStorageType)
            {
                case ProcedureStorageTypes.External:
                    _Generator.ResourceCommandNames.Add(sp.Name);
                    break;
                case ProcedureStorageTypes.InDb:
                    _Generator.DBCommandNames.Add(sp.Name);
                    break;
            }
        }
        /// <summary>
        /// For example, with FunctionName "FindActive" the result is "FindActive"; with a null or
        /// empty FunctionName the default is returned unchanged.
        /// </summary>
        private string GetMethodName(string defaultName, StoredProcedure sp)
        {
            // An explicit function name always replaces the derived default.
            if (!string.IsNullOrEmpty(sp.FunctionName))
            {
                return sp.FunctionName;
            }

            return defaultName;
        }


        /// <summary>
        /// Goes from the procedure's relationship-resolution table name to the table in the model
        /// and then to the entity named as the table's parent. It returns null when the info or the
        /// table is missing, or when no entity has that name.
        /// </summary>
        private Entity GetDatasourceEntity(StoredProcedure sp)
        {
            Entity e;
            if (sp.RelationshipResolutionInfo != null)
            {
                string schemaName;
                // Splits the two-part name into table and schema; the schema comes back through
                // the out argument.
                string tableName = TableView.GetNameFromTwoPartName(sp.RelationshipResolutionInfo.DataSourceTableTwoPartName, out schemaName);
                TableView tbl = _EntityModel.FindTable(tableName, schemaName);
                if (tbl == null)
                    e = null;
                else
                    e = _EntityModel.Entities.Find(delegate(Entity en) { return en.Name == tbl.ParentEntityName; });
            }
            else
            {
                e = null;
            }

            return e;
        }
        /// <summary>
        /// When exactly one returned entity is found in the model, it replaces e. Otherwise e is
        /// used as passed in.
        /// </summary>
        private static ReturnType SetReturnType(Entity e, bool isCollection, StoredProcedure sp, EntityModel em)
        {
            // Check if SP returns specific entity
            if (sp.ReturnedEntityNames != null && sp.ReturnedEntityNames.Count == 1)
            {
                Entity spReturnEntity;
                // Only a single returned entity name is used here; with zero or several names, the
                // given entity is used unchanged.
                spReturnEntity = em.FindParentEntity(sp.ReturnedEntityNames[0]);

                if (spReturnEntity != null)
                {
                    e = spReturnEntity;
                }
            }

            // The primary data class found for the return is not needed by callers of this
            // overload and is discarded.
            RuntimeClass dataClass;
            return SetReturnType(e, isCollection, out dataClass);
        }

        /// <summary>
        /// Decides the return type of a generated method, first from the procedure's execution type
        /// and then from its returned entities. The out class is the primary data class behind the
        /// return, or null for non-query returns.
        /// </summary>
        private ReturnType SetReturnType(Entity e, bool isCollection, StoredProcedure sp, EntityModel em, out RuntimeClass primaryDataClass)
        {
            ReturnType rt = null;
            // Stays null for non-query returns and when no returned entity has a primary data
            // class.
            primaryDataClass = null;
            #region Process Non Query Execution Types
            // Execution types that are not queries set the return type directly. Reader types fall
            // through to entity-based resolution below.
            switch (sp.ExecutionType)
            {
                case CommandExecutionTypes.ExecuteNonQuery:
                    rt = ReturnType.GetVoidReturnType();
                    break;
                case CommandExecutionTypes.ExecuteNonQueryWithRowsAffected:
                    rt = new ReturnType(MetaType.GetInt32());
                    break;
                case CommandExecutionTypes.ExecuteNonQueryWithRowCount:
                    rt = new ReturnType(MetaType.GetBoolean());
                    break;

                case CommandExecutionTypes.ExecuteScalar:
                    // The scalar type is looked up from the procedure's system return type name.
                    rt = new ReturnType(MetaType.GetMetaType(sp.SystemReturnTypeFullName));
                    break;

                case CommandExecutionTypes.ExecuteXmlReader:
                    // A missing system return type makes an XML reader procedure return an
                    // XmlDocument; otherwise the named type is used, and
                    // GetExecuteXmlReaderReturnStatement later accepts only a document, reader or
                    // string.
                    if (string.IsNullOrEmpty(sp.SystemReturnTypeFullName))
                    {
                        rt = new ReturnType(MetaType.GetXmlDocument());
                    }
                    else
                    {
                        rt = new ReturnType(MetaType.GetMetaType(sp.SystemReturnTypeFullName));
                    }
                    break;

                default:
                    break;
            }
            #endregion Process Non Query Execution Types

            #region Process Query Execution types
            if (rt == null)
            {
                // Procedures that declare returned entities take their type from the first one;
                // the others matter only for multi-result-set collections.
                List<ObjectName> returnedEntityNames = sp.ReturnedEntityNames;
                if (returnedEntityNames != null && returnedEntityNames.Count > 0)
                {
                    Entity returnEntity = em.FindParentEntity(returnedEntityNames[0]);
                    Entity spReturnEntity;

                    if (returnEntity != null)
                    {
                        spReturnEntity = returnEntity;
                    }
                    else
                    {
                        spReturnEntity = null;
                    }

                    // Only the first PrimaryData class of the returned entity is used, because the
                    // loop breaks after it.
                    if (spReturnEntity != null && spReturnEntity.Classes.Count > 0)
                    {
                        foreach (RuntimeClass c in spReturnEntity.Classes)
                        {
                            if (c.Type == ClassTypes.PrimaryData)
                            {
                                rt = new ReturnType();
                                rt.IsCollection = isCollection;
                                // A single-row execution overrides the caller's collection
                                // request.
                                if (sp.ExecutionType == CommandExecutionTypes.ExecuteSingleRow)
                                {
                                    rt.IsCollection = false;
                                }
                                rt.ItemNamespace = c.Namespace;
                                rt.ItemTypeName = c.Name;
                                if (rt.IsCollection)
                                {
                                    // One returned entity gives a generic list. Several give a
                                    // multi-result-set type, with the first entity as the base
                                    // list and the rest as sub-types.
                                    if (returnedEntityNames.Count == 1)
                                    {
                                        rt.TypeName = CodeCreator.CreateGenericListOfItemTypeText(rt.ItemTypeName, rt.ItemNamespace);
                                        rt.Namespace = NAME_NAMESPACE_GENERIC_LIST_OF_ENTITY;
                                    }
                                    else
                                    {
                                        ProcessMultiResultsetReturnType(em, rt, returnedEntityNames, c);
                                    }
                                }
                                else
                                {
                                    rt.TypeName = c.Name;
                                    rt.Namespace = c.Namespace;
                                }
                                // Reported back so callers such as the PrimaryKeys case can flag
                                // the class.
                                primaryDataClass = c;
                                break;
                            }
                        }
                    }

                }
                else
                {
                    // With no declared returned entities, the owning entity's primary data class
                    // is used, and single-row executions never ask for a collection.
                    rt = SetReturnType(e, isCollection && sp.ExecutionType != CommandExecutionTypes.ExecuteSingleRow, out primaryDataClass);
                }
            }
            #endregion Process Query Execution Types

            // Void is the fallback when nothing above produced a type, for example when a returned
            // entity name can't be found in the model.
            if (rt == null)
            {
                rt = ReturnType.GetVoidReturnType();
            }
            else if (sp.ExecutionType == CommandExecutionTypes.ExecuteSingleRow)
            {
                // Applied after every path above, including the entity-based one, so single-row
                // returns are always a single item.
                rt.IsCollection = false;

                // A single-row return is a value type when data entities are generated as structs.
                rt.IsValueType = (_DataEntityStructureType == StructureTypes.PartialStruct || _DataEntityStructureType == StructureTypes.Struct);
            }

            return rt;
        }

        /// <summary>
        /// Uses the entity's first PrimaryData class. For example, a class Customer in namespace
        /// Sales gives a generic list of Sales.Customer when isCollection is true, or Customer
        /// itself otherwise. An entity with no such class gives void.
        /// </summary>
        private static ReturnType SetReturnType(Entity e, bool isCollection, out RuntimeClass primaryDataClass)
        {
            ReturnType rt = null;

            // Must be a query, get entity type
            primaryDataClass = null;
            if (e.Classes.Count > 0)
            {
                foreach (RuntimeClass c in e.Classes)
                {
                    if (c.Type == ClassTypes.PrimaryData)
                    {
                        rt = new ReturnType();
                        rt.IsCollection = isCollection;
                        rt.ItemNamespace = c.Namespace;
                        rt.ItemTypeName = c.Name;
                        if (rt.IsCollection)
                        {
                            rt.TypeName = CodeCreator.CreateGenericListOfItemTypeText(rt.ItemTypeName, rt.ItemNamespace);
                            rt.Namespace = NAME_NAMESPACE_GENERIC_LIST_OF_ENTITY;
                        }
                        else
                        {
                            rt.TypeName = c.Name;
                            rt.Namespace = c.Namespace;
                        }
                        primaryDataClass = c;
                        break;
                    }
                }
            }

            if (rt == null)
            {
                rt = ReturnType.GetVoidReturnType();
            }

            return rt;
        }
        /// <summary>
        /// Turns a collection return into a multi-result-set wrapper. The first entity's list
        /// becomes the base type, and every later returned entity that has a primary data class
        /// adds a generic list to SubTypes, which GetEntityCollectionPopulationStatement reads with
        /// dr.NextResult().
        /// </summary>
        private static void ProcessMultiResultsetReturnType(EntityModel em, ReturnType rt, List<ObjectName> returnedEntityNames, RuntimeClass rc)
        {
            // The base type repeats the item data the caller already placed in rt, so it must be
            // read before rt.TypeName is changed below.
            MetaType bmt = new MetaType();
            bmt.TypeName = CodeCreator.CreateGenericListOfItemTypeText(rt.ItemTypeName, rt.ItemNamespace);
            bmt.Namespace = NAME_NAMESPACE_GENERIC_LIST_OF_ENTITY;
            bmt.ItemNamespace = rc.Namespace;
            bmt.ItemTypeName = rc.Name;


            rt.TypeName = CodeCreator.CreateMultiResultsetOfItemTypeText(rt.ItemTypeName, rt.ItemNamespace);
            rt.Namespace = NAME_NAMESPACE_MULTIRESULTSET_OF_ENTITY;
            rt.BaseType = bmt;

            // The capacity of 5 is only a starting size; any number of sub-types can be added.
            rt.SubTypes = new List<MetaType>(5);

            // Index 0 is the base type set above, so sub-types start at 1. Names that cannot be
            // resolved are skipped, which would shift the order in which the generated code reads
            // result sets.
            for (int j = 1; j < returnedEntityNames.Count; j++)
            {
                ObjectName returnObjKey = returnedEntityNames[j];
                Entity returnEntity = em.FindParentEntity(returnObjKey);
                Entity spReturnEntity;

                if (returnEntity != null)
                {
                    spReturnEntity = returnEntity;
                }
                else
                {
                    spReturnEntity = null;
                }

                if (spReturnEntity != null && spReturnEntity.Classes.Count > 0)
                {
                    foreach (RuntimeClass c in spReturnEntity.Classes)
                    {
                        if (c.Type == ClassTypes.PrimaryData)
                        {
                            MetaType mt = new MetaType();

                            mt.ItemNamespace = c.Namespace;
                            mt.ItemTypeName = c.Name;
                            mt.TypeName = CodeCreator.CreateGenericListOfItemTypeText(c.Name, c.Namespace);
                            mt.Namespace = NAME_NAMESPACE_GENERIC_LIST_OF_ENTITY;

                            rt.SubTypes.Add(mt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the signature with relationship data when the procedure's primary table and named
        /// relationship both exist on the entity; otherwise the signature comes back unchanged.
        /// </summary>
        private MethodSignature CreateDataProviderMethodSignature(Entity e, StoredProcedure sp, MethodSignature mSign)
        {

            if (!string.IsNullOrEmpty(sp.PrimaryTableFullName))
            {
                // SchemaName.TableName
                string[] parts = sp.PrimaryTableFullName.Split(new char[] { '.' });

                // The index order means parts[1] is the table and parts[0] the schema; a name with
                // no dot has no parts[1] and throws.
                TableView tbl = e.GetTable(parts[1], parts[0]);

                if (tbl != null)
                {
                    DBRelationship dbRS = tbl.FindRelationship(sp.RelationshipName);
                    if (dbRS != null)
                    {
                        ClassRelationship cr = new ClassRelationship(dbRS, e);


                        // The wrapper is built from the existing signature, so the name, usage and
                        // return type set earlier are passed along.
                        mSign = new DataProviderMethodSignature(mSign, cr);
                    }
                }
            }

            return mSign;

        }

        /// <summary>
        /// Overload with no entity-name format, so the entity name is used as it stands.
        /// </summary>
        private StringBuilder DeriveQueryMethodName(string prefix, Entity e, StoredProcedure sp, MemberSignatureManager tempMethodNames, DataCentricOperationTypes queryType, string assignedName)
        {
            return this.DeriveQueryMethodName(prefix, e, sp, tempMethodNames, queryType, assignedName, null);
        }

        /// <summary>
        /// Builds a name from prefix, entity, "By" and parameter aliases joined by And or Or. It
        /// also builds a list of the name plus parameter types, which the shared manager uses to
        /// make the final name unique within the entity.
        /// </summary>
        private StringBuilder DeriveQueryMethodName(string prefix, Entity e, StoredProcedure sp, MemberSignatureManager tempMethodNames, DataCentricOperationTypes queryType, string assignedName, string entityNameFormat)
        {

            List<string> temp = new List<string>(10);


            #region Get Method Name
            List<DBParameter> inputParameters = sp.InputParameters;

            // The format wraps the entity name. For example, "{0}Photo" with entity Customer gives
            // CustomerPhoto.
            string allCaps = string.IsNullOrEmpty(entityNameFormat) ? e.Name : string.Format(entityNameFormat, e.Name);
            NameBuilder entityNameBldr = new NameBuilder(prefix, allCaps, assignedName);

            if (inputParameters != null && inputParameters.Count > 0)
            {
                // "By" is added once, even when every parameter later turns out to be classified
                // and adds no alias.
                entityNameBldr.Append("By");
            }

            if (queryType == DataCentricOperationTypes.ResolvedQuery)
            {
                try
                {
                    // The query entity of a resolved query follows "By". An exception while
                    // reading it, such as missing resolution info, is swallowed and the name is
                    // left without it.
                    entityNameBldr.Append(sp.RelationshipResolutionInfo.InputQueryEntity);
                }
                catch { }
            }
            // The first entry is the base name, used while parameter types are collected. It is
            // replaced by the full name once aliases are appended.
            temp.Add(entityNameBldr.ToString());

            if (sp.InputParameters.Count > 0)
            {
                // Only parameters with no instance classification add their alias to the name.
                // Every parameter still adds its type to the signature used for uniqueness.
                if (inputParameters[0].InstanceClassification == InstanceClassifications.None)
                {
                    // The first parameter never gets a combiner, because the combiner list is read
                    // at j-1 only for later parameters.
                    entityNameBldr.Append(inputParameters[0].Alias);
                }
                // Output parameters are marked with "out " in the type list, so an output and an
                // input of the same type count as different signatures.
                temp.Add((inputParameters[0].IsOutput ? "out " : "") + inputParameters[0].DataType);
                for (int j = 1; j < sp.InputParameters.Count; j++)
                {
                    if (inputParameters[j].InstanceClassification == InstanceClassifications.None)
                    {
                        // A combiner is written only when the parameter's alias is also written,
                        // so skipped classified parameters add neither.
                        GetParameterJoinStringForMethodName(entityNameBldr, sp.InputParameterCombiners, j);
                        entityNameBldr.Append(inputParameters[j].Alias);
                    }
                    temp.Add((inputParameters[j].IsOutput ? "out " : "") + inputParameters[j].DataType);
                }
            }
            temp[0] = entityNameBldr.ToString();
            #endregion Get Method Name

            #region Modify Method Name to add uniqueness
            // The manager is shared across all procedures of one entity, so overloads that clash
            // by name and types are made unique here.
            StringBuilder methodName = tempMethodNames.GetUniqueSignature(temp, entityNameBldr.ToString());
            #endregion Modify Method Name to add uniqueness

            return methodName;
        }

        /// <summary>
        /// StringBuilder twin of the NameBuilder overload below, with the same mapping: '|' becomes
        /// Or, '&amp;' becomes And, and any other character adds nothing.
        /// </summary>
        private void GetParameterJoinStringForMethodName(StringBuilder target, List<char> combiners, int CurrentIdx)
        {
            if (combiners != null)
            {
                if (combiners.Count == 0) return;

                // The combiner before parameter j is at index j-1. For example, combiners ['&']
                // with two parameters produce "ByIdAndName". A list shorter than the parameter
                // count throws.
                switch (combiners[CurrentIdx - 1])
                {
                    case '|':
                        target.Append("Or");
                        break;
                    case '&':
                        target.Append("And");
                        break;
                }
            }
        }

        /// <summary>
        /// Used while method names are built. A null or empty combiner list joins aliases with
        /// nothing between them.
        /// </summary>
        private void GetParameterJoinStringForMethodName(NameBuilder target, List<char> combiners, int CurrentIdx)
        {
            if (combiners != null)
            {
                if (combiners.Count == 0) return;

                switch (combiners[CurrentIdx - 1])
                {
                    case '|':
                        target.Append("Or");
                        break;
                    case '&':
                        target.Append("And");
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true when any stored list has the same count and, once sorted, the same type
        /// names in each position. For example, [String, Int32] matches [Int32, String].
        /// </summary>
        private bool DoesMethodSignatureExist(List<string /*TypeName */> DefinitiveSignature, List<List<string /*TypeName */>> tempMethodNames)
        {
            bool result = false;
            // Both lists are sorted in place, so the order of parameter types is ignored and the
            // caller's lists are reordered.
            DefinitiveSignature.Sort();
            foreach (List<string /*TypeName */> tMethName in tempMethodNames)
            {
                // Lists of a different length are skipped without being sorted.
                if (tMethName.Count == DefinitiveSignature.Count)
                {
                    #region Signature contents check
                    bool paramSetOK = true;
                    tMethName.Sort();

                    for (int k = 0; k < tMethName.Count; k++)
                    {
                        if (DefinitiveSignature[k] != tMethName[k])
                        {
                            paramSetOK = false;
                            break;
                        }
                    }

                    if (paramSetOK)
                    {
                        result = true;
                        break;
                    }
                    #endregion Signature contents check
                }
            }

            return result;
        }
        #endregion GetMethodSignature

        /// <summary>
        /// Writes a public constructor that takes a connection string, throws ArgumentNullException
        /// for null or empty input, and stores the value in the named field.
        /// </summary>
        private StringBuilder Get2ndConstructor(string fieldName)
        {
            var mainline = new StringBuilder(500);
            mainline
                .Append("\r\n\r\n        public ").Append(this.ClassName).Append(" (string connectionString)\r\n        {\r\n")
                .Append("            if (connectionString == null || connectionString == string.Empty)\r\n")
                .Append("                throw new ArgumentNullException(\"connectionString\", \"Can't be null or empty string\");\r\n\r\n")
                .Append("            ").Append(fieldName).Append(" = connectionString;\r\n")
                .Append("        }\r\n            ");

            return mainline;
        }





        #region GetTransactedDBCallMethod
        /// <summary>
        /// Builds the transacted method for one procedure. The body is written in a fixed order,
        /// then placed into a container whose signature adds a DbTransaction parameter. With
        /// intercepts on, the declaration and return are handed to the shared InterceptBuilder
        /// instead of the body.
        /// </summary>
        private StringBuilder GetTransactedDBCallMethod(RuntimeClass interceptContainerClass, Entity e, StoredProcedure storedProcedure, MethodSignature ms)
        {
            StringBuilder mainline = new StringBuilder(500);

            const string methodIndent = METHOD_INDENT;

            // Both branches write the connection setup. Only the intercept path also starts the
            // intercept builder, which must happen before anything else is written to the builder.
            if (this.UseStructuredIntercepts)
            {
                this.InterceptBuilder.WriteStart();
                mainline.Append(this._ConnectionInitStatement);
            }
            else
            {
                mainline.Append(this._ConnectionInitStatement);
            }
            // Declares the parameter values and the "sps" array that every execution statement
            // below passes to the data call.
            WriteSqlInputParameterStatement(e.Name, ms, storedProcedure, methodIndent, mainline);

            mainline.AppendLine();


            ReturnType rt = ms.ReturnType;
            // Both the signature and its return type must carry the context before any declaration
            // or call text is produced from them.
            ms.ExpressionContext = this._DefaultMethodExpressionContext;
            rt.MethodExpressionContext = this._DefaultMethodExpressionContext;

            RuntimeClass dataClass = null;
            string returnTypeDeclarationStatment = null;



            // First pass writes the data call for the execution type. A type with no case here
            // writes nothing, and the second switch then throws for it.
            switch (storedProcedure.ExecutionType)
            {
                #region ReturnsNothing, ExecuteNonQueryWithReturnValue and ExecuteNonQueryWithSystemReturnValue
                case CommandExecutionTypes.ExecuteNonQuery:
                case CommandExecutionTypes.ExecuteNonQueryWithRowCount:
                case CommandExecutionTypes.ExecuteNonQueryWithRowsAffected:
                    WriteExecutionNonQueryStatement(ms, storedProcedure.Name, e.Name, storedProcedure, rt, methodIndent, mainline);
                    break;
                #endregion ReturnsNothing, ExecuteScalarWithReturnValue and ExecuteScalarWithSystemReturnValue

                #region ExecuteScalar
                case CommandExecutionTypes.ExecuteScalar:
                    WriteScalarExecutionStatement(storedProcedure.Name, e.Name, methodIndent, mainline);
                    break;
                #endregion ExecuteScalar

                #region XmlTypes
                case CommandExecutionTypes.ExecuteXmlReader:
                    WriteXmlExecutionStatement(storedProcedure.Name, e.Name, rt, methodIndent, mainline);
                    break;
                #endregion XmlTypes

                #region DataTypes
                case CommandExecutionTypes.ExecuteReader:
                case CommandExecutionTypes.ExecuteDataReaderWithOutputParameters:
                case CommandExecutionTypes.ExecuteSingleRow:
                    // Reader-based executions need the return item's primary data class in order
                    // to map columns. Failing here stops the build instead of producing code that
                    // cannot compile.
                    dataClass = _EntityModel.FindClass(rt.ItemTypeName, rt.ItemNamespace, ClassTypes.PrimaryData);
                    if (dataClass == null)
                    {
                        throw new InvalidOperationException("The data class that is required for the return type was not found");
                    }

                    WriteDataExecutionStatement(storedProcedure.Name, e.Name, methodIndent, mainline);
                    break;
                #endregion DataTypes
            }


            // Second pass writes the code that turns the call's result into the return variable
            // and chooses that variable's name and declaration.
            string returnVariableName;
            switch (storedProcedure.ExecutionType)
            {
                #region ExecuteScalar

                case CommandExecutionTypes.ExecuteScalar:
                    // Must stay "scalarReturnValue" so that the declaration and the return
                    // statement both refer to the variable the scalar mapping assigns.
                    returnVariableName = "scalarReturnValue";
                    mainline.Append(GetScalarRetrievalStatement(ms, e, rt, storedProcedure, methodIndent, out returnTypeDeclarationStatment, returnVariableName));
                    break;
                #endregion ExecuteScalar

                case CommandExecutionTypes.ExecuteXmlReader:
                    returnVariableName = null;
                    mainline.AppendLine();
                    // The blank line comes before the XML return declaration is resolved. An XML
                    // return type that is not a document, reader or string throws inside this
                    // call.
                    GetExecuteXmlReaderReturnStatement(rt, out returnTypeDeclarationStatment, out returnVariableName);
                    break;

                case CommandExecutionTypes.ExecuteSingleRow:
                    // For example, a data class named "Customer" gives a return variable named
                    // customerValue (using the parameter-style name from CLRNamingManager, as the
                    // code calls it).
                    returnVariableName = CLRNamingManager.GetIdentifierAsParameter(dataClass.Name) + "Value";
                    // The single-row mapping declares and fills the return variable and reads
                    // output parameters after the reader is closed.
                    mainline.Append(GetEntityInstancePopulationStatement(ms, e, rt, storedProcedure, dataClass, methodIndent, out returnTypeDeclarationStatment, returnVariableName));
                    break;

                #region ExecuteNonQueryWithReturnValue and ExecuteNonQueryWithSystemReturnValue
                case CommandExecutionTypes.ExecuteNonQuery:
                case CommandExecutionTypes.ExecuteNonQueryWithRowCount:
                case CommandExecutionTypes.ExecuteNonQueryWithRowsAffected:
                    mainline.AppendLine();
                    // Int32 returns reuse the rowsAffected local, Boolean returns get a "success"
                    // local, and any other type leaves no return variable.
                    WriteExecuteNonQueryReturnStatement(mainline, rt, methodIndent, out returnTypeDeclarationStatment, out returnVariableName);
                    break;
                #endregion ExecuteNonQueryWithReturnValue and ExecuteNonQueryWithSystemReturnValue

                case CommandExecutionTypes.ExecuteReader:
                case CommandExecutionTypes.ExecuteDataReaderWithOutputParameters:
                    // Collection reads name their own return variable: "dataList" for one result
                    // set or "multiResults" for several.
                    mainline.Append(GetEntityCollectionPopulationStatement(ms, e, rt, storedProcedure, dataClass, methodIndent, out returnTypeDeclarationStatment, out returnVariableName));
                    break;

                default:
                    throw new InvalidOperationException(string.Format("Unknown CommandExecutionType. Value was: {0}", storedProcedure.ExecutionType));
            }

            // Written after mapping and output-parameter reads, so the connection is finalized
            // only once the results have been consumed.
            WriteFinalizationStatements(ms, storedProcedure, mainline);

            if (returnTypeDeclarationStatment != null)
            {
                if (this.UseStructuredIntercepts)
                {
                    // With structured intercepts, the declaration goes into the intercept's
                    // pre-statement instead of the body, so that the intercept code can see the
                    // variable before the database call runs.
                    this.InterceptBuilder.PreStatment.AppendLine().Append(methodIndent).Append(returnTypeDeclarationStatment).Append(";");
                }
                else
                {
                    // Inserting at index 0 reverses the order, so ';' goes in first, then the
                    // declaration, then the indent, which leaves "indent declaration;" at the top
                    // of the body. Changing the order of these three inserts scrambles the
                    // generated statement.
                    mainline.Insert(0, ';');
                    mainline.Insert(0, returnTypeDeclarationStatment);
                    mainline.Insert(0, methodIndent);
                }
            }

            // Void methods get no return statement, so a null return variable name is never
            // written.
            if (!rt.IsVoid)
            {
                if (this.UseStructuredIntercepts)
                {
                    // The return is moved into the intercept's post-statement so that intercept
                    // code runs before the generated method returns.
                    this.InterceptBuilder.PostStatment.AppendLine().Append(methodIndent).Append("return ").Append(returnVariableName).Append(";");
                }
                else
                {
                    mainline.AppendLine();
                    mainline.Append(methodIndent).Append("return ").Append(returnVariableName).Append(";");
                }
            }

            if(this.UseStructuredIntercepts)
            {
                // Ends the intercept with the container class, the signature and the finished
                // body, so it can wrap the body with its pre- and post-statements.
                this.InterceptBuilder.WriteEnd(interceptContainerClass, ms, methodIndent, mainline, returnVariableName);
            }
            // The method body is assembled back to front: the return-variable declaration is
            // prepended after the body is built, and this leading newline must be inserted last so
            // it sits above that declaration rather than inside it.
            mainline.Insert(0, Environment.NewLine);
            // The public keyword, signature and DbTransaction parameter come from the container,
            // and MethodBodyWriter receives the body together with that container.
            return MethodBodyWriter(mainline, GetTransactedEntityDataMethodContainer(e.Name, storedProcedure, ms)).Append(Environment.NewLine);
        }

        /// <summary>
        /// Chooses the return variable for an XML reader method by return type. The names must
        /// match what WriteXmlExecutionStatement writes: xmlDoc for documents, xr for readers and
        /// xmlString for strings.
        /// </summary>
        private void GetExecuteXmlReaderReturnStatement(ReturnType rt, out string returnTypeDeclarationStatment, out string returnVariableName)
        {
            returnTypeDeclarationStatment = null;
            returnVariableName = null;

            if (rt.IsXmlDocument())
            {
                returnVariableName = "xmlDoc";
                returnTypeDeclarationStatment = MetaType.GetXmlDocument().GetDeclaration(returnVariableName, false).ToString();
            }
            else if (rt.IsXmlReader())
            {
                returnVariableName = "xr";
                returnTypeDeclarationStatment = MetaType.GetXmlReader().GetDeclaration(returnVariableName, false).ToString();
            }
            else if (rt.IsString())
            {
                returnVariableName = "xmlString";
                // Only the string variable is given a default value, because
                // WriteXmlExecutionStatement assigns it only when the reader produced text.
                returnTypeDeclarationStatment = MetaType.GetString().GetDeclarationAndDefaultInitialization(returnVariableName, false).ToString();
            }

            if (returnVariableName == null)
            {
                throw new InvalidOperationException(string.Format("The CommandExecutionType is 'ExecuteXmlReader', but the return type is {0}", rt.TypeName));
            }
        }

        private void GetReturnTypeDeclaration(ReturnType returnedType, RuntimeClass returnedClass, string variableName)
        {
        }
        #region WriteDBMethodContainer

        /// <summary>
        /// The local names chosen here are the ones WriteExecutionNonQueryStatement relies on:
        /// Int32 returns reuse "rowsAffected" as the return variable, so that writer assigns it
        /// rather than declaring it.
        /// </summary>
        private static void WriteExecuteNonQueryReturnStatement(StringBuilder MainLine, ReturnType rt, string methodIndent, out string returnTypeDeclarationStatment, out string returnVariableName)
        {
            MainLine.AppendLine();
            if (MetaType.IsInt32(rt.TypeName))
            {
                returnVariableName = "rowsAffected";
                returnTypeDeclarationStatment = MetaType.GetInt32().GetDeclaration(returnVariableName, false).ToString();
            }
            else if (MetaType.IsBooleanType(rt.TypeName))
            {
                returnVariableName = "success";
                returnTypeDeclarationStatment = MetaType.GetBoolean().GetDeclaration(returnVariableName, false).ToString();
                // The boolean result is derived from the "rowsAffected" local that
                // WriteExecutionNonQueryStatement declares. For example, 0 rows gives false and 3
                // rows gives true.
                MainLine.Append(methodIndent).Append(returnVariableName).AppendLine(" = ( rowsAffected > 0 );");
            }
            else
            {
                // For void or other return types, no declaration is made and nothing is returned.
                returnVariableName = null;
                returnTypeDeclarationStatment = null;
            }
        }

        /// <summary>
        /// The extra parameter must be named "tran", because the generated data calls and
        /// FinalizeConnection pass "tran".
        /// </summary>
        private StringBuilder GetTransactedEntityDataMethodContainer(string EntityName, StoredProcedure storedProcedure, MethodSignature ms)
        {
            StringBuilder body;
            // GetConcreteClassDefinition hands the documentation back separately through body,
            // which is why it is moved in front just below.
            StringBuilder mainline = ms.GetConcreteClassDefinition("        public", new List<string>(new string[] { "DbTransaction tran" }), null, null, out body, true);

            // The documentation block that comes back in "body" is moved in front of the
            // declaration.
            mainline.Insert(0, body);

            mainline
                .Append("\r\n        {\r\n            ").Append(TEXT_PLACEHOLDER_METHOD_STATEMENTS).Append("\r\n        }\r\n            ");

            return mainline;
        }

        /// <summary>
        /// Builds the public entry method. Non-paged methods forward their arguments, and paged
        /// ones swap in page parameters and compute row bounds. The out signature is what GetClass
        /// registers on the provider, while the call inside still targets the signature passed in.
        /// </summary>
        private StringBuilder GetDBCallMethod(MethodSignature transactedDbMethod, StoredProcedure storedProcedure, out MethodSignature ms)
        {
            StringBuilder body = new StringBuilder(300);

            ms = transactedDbMethod;
            bool addSortSupport;
            // Paged query types get a different public signature: the transacted method's paging
            // parameters are replaced with page size and number parameters, and the start and end
            // rows are computed before the call.
            bool paged = DataPaging.GetRedirectForPagingAndSortingOptions(ms.QueryType, out addSortSupport);
            if (!paged)
            {
                // Void methods forward without "return", so the generated body is just the call
                // statement.
                if (!transactedDbMethod.ReturnType.IsVoid)
                {
                    body.Append("return ");
                }
            }
            else
            {
                // The signature is copied so that removing the paging parameters does not change
                // the transacted method's own signature, which still gets called with them below.
                ms = new MethodSignature(transactedDbMethod, transactedDbMethod.Name);
                // The paging parameters of the copy are replaced by the page parameters from
                // DataPaging, which use this provider's class name.
                DataPaging.RemovePagingParameters(ms.InputParameters);
                List<ClassField> inputPP = DataPaging.GetPagingClassParameters(_EntityModel, false, this.ClassName);
                ms.InputParameters.AddRange(inputPP);

                //Special case Method Fragments
                body.AppendLine().Append(METHOD_INDENT).Append(DataPaging.GetEndingRowClassParameter().GetDeclaration()).AppendLine(";")
                    .Append(METHOD_INDENT).AppendLine("GetStartRowAndEndRowForPaging(pageSize, pageNr, ref startingRowNumber, out endingRowNumber, out totalCount);");

                if (addSortSupport)
                {
                    string sortDescription = "settings that determine how the result set should be sorted";
                    // The sort option is a CollectionSortInfo parameter named "SortInfo",
                    // classified as a collection sort option so that its alias is not used in
                    // method names.
                    ClassField sortOption = new ClassField("SortInfo", "CollectionSortInfo", false, false, false, null, false, false, false, sortDescription, false, -1, false, false, false, false, false, false, false);
                    sortOption.NamespaceName = NAME_NAMESPACE_MULTIRESULTSET_OF_ENTITY;
                    sortOption.InstanceClassification = InstanceClassifications.CollectionSortOption;

                    DataPaging.AddParamToList(ms.InputParameters, sortOption);
                    // The procedure name is passed so that the sort modifier in generated code is
                    // attached for that procedure.
                    body.Append(METHOD_INDENT).AppendFormat("AttachSortInfoModifier({0}, \"{1}\");", NAME_COLLECTIONSORTINFO, storedProcedure.Name).AppendLine();

                }

                // Paged methods always write "return", so paging is expected only for methods that
                // return a value.
                body.Append(METHOD_INDENT).Append("return ");
            }


            // The public method forwards to the transacted one with a null transaction, which
            // makes the call run outside a caller's transaction.
            body.Append(transactedDbMethod.GetMethodCallStatement(new string[] { "(DbTransaction)null" })).Append(';');

            return MethodBodyWriter(body, GetEntityRetrievalMethodContainer(ms)).Append(Environment.NewLine);

        }

        /// <summary>
        /// Makes copies of the procedure and signature whose input parameters are replaced by the
        /// direct paging parameters. The copied procedure comes back through the out argument as
        /// the source for the statement.
        /// </summary>
        private MethodSignature ConvertToDirectPagingParameterSet(MethodSignature ms, StoredProcedure sp, out StoredProcedure statementSourceSP)
        {
            statementSourceSP = new StoredProcedure(sp, sp.Name);
            statementSourceSP.InputParameters.Clear();
            statementSourceSP.InputParameters.AddRange(DataPaging.GetDirectPagingParameters(_ParameterPrefix));

            MethodSignature mSign = new MethodSignature(ms, ms.Name);
            mSign.InputParameters.Clear();
            mSign.InputParameters.AddRange(DataPaging.GetPagingClassParameters(statementSourceSP.InputParameters, this.ClassName));

            return mSign;
        }

        /// <summary>
        /// Wraps the public method's signature in a declaration with the documentation in front and
        /// a brace block holding the statement placeholder.
        /// </summary>
        private StringBuilder GetEntityRetrievalMethodContainer(MethodSignature ms)
        {
            ms.ExpressionContext = this._DefaultMethodExpressionContext;
            StringBuilder body;
            StringBuilder mainline = ms.GetConcreteClassDefinition("        public", null, null, null, out body, true);

            mainline.Insert(0, body);
            mainline.AppendLine()
                .Append(SPACING_CLASSMEMBER).Append('{').AppendLine()
                .Append(METHOD_INDENT).Append(TEXT_PLACEHOLDER_METHOD_STATEMENTS).AppendLine()
                .Append(SPACING_CLASSMEMBER).Append('}').AppendLine();

            return mainline;
        }

        /// <summary>
        /// Writes the generated parameter setup: defaults for outputs, an "inputValues" array in
        /// signature order, and the "sps" array. With no parameters, an empty "sps" is written.
        /// </summary>
        private StringBuilder WriteSqlInputParameterStatement(string EntityName, MethodSignature mSign, StoredProcedure sp, string indent, StringBuilder Mainline)
        {
            if (mSign.InputParameters.Count > 0)
            {
                StringBuilder TempBuilder = new StringBuilder(100).AppendLine();
                for (int j = 0; j < mSign.InputParameters.Count; j++)
                {
                    ClassField cf = mSign.InputParameters[j];
                    // Output parameters are set to their type's default before the call, because
                    // the generated method assigns them on every path, including the return after
                    // the database call.
                    if (cf.IsOutput)
                    {
                        TempBuilder.Append(indent);
                        TempBuilder.Append(cf.NameAsParam).Append(" = ").Append(MetaType.GetDefaultAsString(cf.TypeName)).Append(';');
                    }
                }

                Mainline.Append(TempBuilder);

                StringBuilder arrayAssign = new StringBuilder(200);
                // Builds the array contents from each parameter's parameter-style name, in
                // signature order; for example, two parameters id and name give "id, name".
                arrayAssign.Append(mSign.InputParameters[0].NameAsParam);
                for (int j = 1; j < mSign.InputParameters.Count; j++)
                {
                    arrayAssign.Append(", ").Append(mSign.InputParameters[j].NameAsParam);
                }


                Mainline.AppendLine().Append(indent).Append("object[] inputValues = new object[] {").Append(arrayAssign).Append("};");
                // The generated "inputValues" array follows mSign.InputParameters, and
                // GetSqlInputParameterStatementComponents indexes it by the same position as
                // "sps". Both orders have to stay in step.
                Mainline.AppendLine().Append(GetSqlInputParameterStatementComponents(EntityName, sp, mSign));
            }
            else
            {
                // With no parameters, an empty array is still declared, because the execution
                // statements always pass "sps".
                Mainline.AppendLine().Append(indent).Append("DbParameter[] sps = new DbParameter[0];");
            }
            return Mainline;
        }

        /// <summary>
        /// For example, with data type "Int32", the generic form is
        /// "GetGenericDbType(CommonDbType.Int32)" and the specific form is "CommonDbType.Int32".
        /// </summary>
        private string GetTypeExpression(DBParameter dbp, string commonDbTypeName)
        {
            string result;
            bool useGeneric = dbp.UseGenericDataTypeForCodeDefinition;
            // Oracle always forces the provider-specific type, overriding each parameter's
            // generic-type setting.
            bool? dbmsSpecificOverride = this.GetDbmsSpecificOverride();
            if (dbmsSpecificOverride.HasValue)
            {
                useGeneric = dbmsSpecificOverride.Value;
            }

            if (useGeneric)
            {
                result = string.Format("GetGenericDbType(CommonDbType.{0})", commonDbTypeName);
            }
            else
            {
                result = string.Format("CommonDbType.{0}", commonDbTypeName);
            }

            return result;
        }

        /// <summary>
        /// Returns false for Oracle and null for every other store; null leaves the parameter's own
        /// setting in effect.
        /// </summary>
        private bool? GetDbmsSpecificOverride()
        {
            bool? specialCaseBool;
            DataStoreTypes dataStoreType = this._Config.DataStoreType;
            switch (dataStoreType)
            {
                case DataStoreTypes.DbmsOracle:
                    specialCaseBool = false;
                    break;
                default:
                    specialCaseBool = null;
                    break;
            }

            return specialCaseBool;
        }

        /// <summary>
        /// Writes one "sps" entry per paired parameter: creation with type and size, direction for
        /// outputs, and value assignment from "inputValues". Indexes follow
        /// CreateFieldAndParameterPairs, so database-only parameters take the slots after the
        /// method's own parameters.
        /// </summary>
        private StringBuilder GetSqlInputParameterStatementComponents(string entityName, StoredProcedure storedProcedure, MethodSignature mSign)
        {
            StringBuilder TempBuilder = new StringBuilder(1000);    //Declaration
            StringBuilder ValueReplacementStatement = new StringBuilder(50);

            List<KeyValuePair<DBParameter, ClassField>> paramAndFieldPairs = CreateFieldAndParameterPairs(storedProcedure, mSign);
            int count = paramAndFieldPairs.Count;

            // The array length includes database-only parameters, so it can be larger than
            // "inputValues".
            TempBuilder.AppendFormat("{0}DbParameter[] sps = new DbParameter[{1}];", METHOD_INDENT, count);
            TempBuilder.AppendLine();
            int currParam = 0;
            foreach (KeyValuePair<DBParameter, ClassField> kvp in paramAndFieldPairs)
            {

                DBParameter DBp = kvp.Key;
                ClassField CF = kvp.Value;
                string commonDbTypeName = DBp.DataType;

                // User-defined types flagged to be handled as primitives take the ordinary path;
                // all other UDTs go to WriteGetDbParameterForUdt.
                if (DBp.DBUserDefinedTypeInfo == null || DBp.DBUserDefinedTypeInfo.HandleAsDbPrimitive)
                {
                    // MaxLength of -1, as well as text, ntext and image, is written without a size
                    // argument, so the provider's default sizing applies.
                    if (DBp.IsNText || DBp.IsImage || DBp.IsText || DBp.MaxLength == -1)
                    {
                        if (_AssignTypeToDBParameters)
                        {
                            // Must declare type as CommonDbType when calling F_DBMS.GetDbParameter
                            TempBuilder
                                .AppendLine()
                                .AppendFormat("{0}sps[{1}] = GetDbParameter(\"{2}\", {3});", METHOD_INDENT, currParam, DBp.ParameterName, GetTypeExpression(DBp, commonDbTypeName))
                                .AppendLine();
                        }
                        else
                        {
                            TempBuilder
                                .AppendLine()
                                .AppendFormat("{0}sps[{1}] = GetDbParameter(\"{2}\");", METHOD_INDENT, currParam, DBp.ParameterName)
                                .AppendLine();
                        }
                    }
                    else
                    {
                        if (_AssignTypeToDBParameters)
                        {
                            // Must declare type as CommonDbType when calling F_DBMS.GetDbParameter
                            TempBuilder
                                .AppendLine()
                                .AppendFormat("{0}sps[{1}] = GetDbParameter(\"{2}\", {3}, {4});", METHOD_INDENT, currParam, DBp.ParameterName, GetTypeExpression(DBp, commonDbTypeName), DBp.MaxLength)
                                .AppendLine();
                        }
                        else
                        {
                            TempBuilder
                                .AppendLine()
                                .AppendFormat("{0}sps[{1}] = GetDbParameter(\"{2}\", {3});", METHOD_INDENT, currParam, DBp.ParameterName, DBp.MaxLength)
                                .AppendLine();
                        }
                    }
                } //simple DB type
                else
                {

                    WriteGetDbParameterForUdt(TempBuilder, currParam, DBp, commonDbTypeName);
                } //UDT Type

                // A database ref parameter is pure output. Other outputs are sent as InputOutput
                // so that the value passed in from the caller still reaches the procedure.
                if (DBp.IsOutput)
                {
                    if (DBp.IsDbRef)
                    {
                        TempBuilder.Append(METHOD_INDENT).Append("sps[").Append(currParam).AppendLine("].Direction = ParameterDirection.Output;");
                    }
                    else
                    {
                        TempBuilder.Append(METHOD_INDENT).Append("sps[").Append(currParam).AppendLine("].Direction = ParameterDirection.InputOutput;");
                    }
                }

                // The fragment builder is reused for every parameter and must be emptied before
                // each use, because WrapWithDataCheck edits it in place.
                ValueReplacementStatement.Length = 0;
                // Nullable database parameters bound to primitive value-type fields are written
                // through a HasValue check, so a null maps to DBNull.Value. Other parameters go
                // through WrapWithDataCheck.
                if (CF != null && !DBp.IsDbRef && DBp.IsNullable && MetaType.IsPrimitiveValueType(CF.TypeName))
                {
                    TempBuilder.Append(METHOD_INDENT).Append("if (").Append(CF.NameAsParam).AppendLine(".HasValue)").Append(METHOD_INDENT).AppendLine("{").Append(METHOD_INDENT).Append(SPACING_TAB);
                    // The HasValue branch passes false, so WrapWithDataCheck does not add a second
                    // null check; the else branch below writes DBNull.Value.
                    TempBuilder.Append("sps[").Append(currParam).Append("].Value = ").Append(WrapWithDataCheck(ValueReplacementStatement.Append("inputValues[").Append(currParam).Append("]"), storedProcedure, DBp, false).AppendLine(";").Append(METHOD_INDENT)).AppendLine("}");
                    TempBuilder.Append(METHOD_INDENT).AppendLine("else").Append(METHOD_INDENT).AppendLine("{").Append(METHOD_INDENT).Append(SPACING_TAB);
                    TempBuilder.Append("sps[").Append(currParam).AppendLine("].Value = DBNull.Value;").Append(METHOD_INDENT).AppendLine("}");

                }
                else if (!DBp.IsDbRef)
                {
                    ValueReplacementStatement.Length = 0;
                    ValueReplacementStatement.Append("inputValues[").Append(currParam).Append("]");
                    // Database ref parameters skip both branches and get no value, which leaves
                    // them pure outputs.
                    TempBuilder.Append(METHOD_INDENT).Append("sps[").Append(currParam).Append("].Value = ").Append(WrapWithDataCheck(ValueReplacementStatement, storedProcedure, DBp, true)).AppendLine(";");
                }

                currParam++;
            }

            return TempBuilder;
        }

        /// <summary>
        /// Pairs each procedure parameter with its signature field by position, then adds the
        /// database-only reference parameters with a null field.
        /// </summary>
        private List<KeyValuePair<DBParameter, ClassField>> CreateFieldAndParameterPairs(StoredProcedure storedProcedure, MethodSignature mSign)
        {
            List<KeyValuePair<DBParameter, ClassField>> paramAndFieldPairs = new List<KeyValuePair<DBParameter, ClassField>>();

            // Pairs are matched by position, so the method's input parameters and the procedure's
            // input parameters must have the same count and order. A procedure with fewer
            // parameters than the signature throws here.
            for (int j = 0; j < mSign.InputParameters.Count; j++)
            {
                ClassField cf = mSign.InputParameters[j];
                DBParameter dbp = storedProcedure.InputParameters[j];

                paramAndFieldPairs.Add(new KeyValuePair<DBParameter, ClassField>(dbp, cf));
            }

            // Parameters that exist only in the database are added after the matched pairs with no
            // class field, so their indexes in "sps" follow the method's own parameters.
            if (storedProcedure.DbOnlyReferenceParameters != null)
            {
                foreach (DBParameter dbOnlyParam in storedProcedure.DbOnlyReferenceParameters)
                {
                    paramAndFieldPairs.Add(new KeyValuePair<DBParameter, ClassField>(dbOnlyParam, null));
                }
            }

            return paramAndFieldPairs;
        }

        /// <summary>
        /// Structured types go through GetDbParameterForStructured with the UDT's full name. Other
        /// UDTs go through GetDbParameterForUdt, with the size added only when MaxLength is
        /// positive.
        /// </summary>
        private void WriteGetDbParameterForUdt(StringBuilder mainline, int paramCount, DBParameter DBp, string commonDbTypeName)
        {
            DBUserDefinedType dbUdt = DBp.DBUserDefinedTypeInfo;
            string typeName = dbUdt.FullName;
            bool isSizable = DBp.MaxLength > 0;

            if (commonDbTypeName.Equals(CommonDbTypes.Structured.ToString(), StringComparison.Ordinal))
            {
                mainline.AppendLine();
                mainline.AppendFormat("{0}sps[{1}] = GetDbParameterForStructured(\"{2}\", {3}, \"{4}\");", METHOD_INDENT, paramCount, DBp.ParameterName, GetTypeExpression(DBp, commonDbTypeName), typeName)
                    .AppendLine();
            }
            else
            {
                if (isSizable)
                {
                    mainline.AppendLine();
                    mainline.AppendFormat("{0}sps[{1}] = GetDbParameterForUdt(\"{2}\", {3}, \"{4}\", {5});", METHOD_INDENT, paramCount, DBp.ParameterName, GetTypeExpression(DBp, commonDbTypeName), typeName, DBp.MaxLength)
                        .AppendLine();
                }
                else
                {
                    mainline.AppendLine();
                    mainline.AppendFormat("{0}sps[{1}] = GetDbParameterForUdt(\"{2}\", {3}, \"{4}\");", METHOD_INDENT, paramCount, DBp.ParameterName, GetTypeExpression(DBp, commonDbTypeName), typeName)
                        .AppendLine();
                }
            }
        }

        /// <summary>
        /// Edits the fragment in place and returns the same builder. Search queries can get
        /// noise-word stripping and never get the DBNull wrapping; other queries get a
        /// null-to-DBNull conditional when useDBNull is true and the parameter is nullable.
        /// </summary>
        private StringBuilder WrapWithDataCheck(StringBuilder ivFrag, StoredProcedure sp, DBParameter param, bool useDBNull)
        {
            switch (sp.QueryType)
            {
                case DataCentricOperationTypes.CustomSearchQuery:
                case DataCentricOperationTypes.CustomSearchQueryPaged:
                    switch (param.SimpleSearchability)
                    {
                        case SimpleSearchabilityTypes.ContainingAlphaAndOrNumeralContent:
                        case SimpleSearchabilityTypes.FullContent:
                            if (param.IsFullTextIndexed)
                            {
                                // For full-text-indexed searchable parameters, noise words are
                                // stripped from the value in the generated code. The value is
                                // assumed to be a string.
                                ivFrag.Insert(0, "FullTextUtil.ReplaceNoiseWords((string)").Append(')');
                            }
                            break;
                    }
                    break;
                default:
                    // Callers that have already handled null through HasValue pass false, so no
                    // second check is written.
                    if (useDBNull)
                    {
                        if (param.IsNullable)
                        {
                            string tempStr = ivFrag.ToString();
                            ivFrag.Length = 0;
                            // For example, "inputValues[2]" becomes "(inputValues[2] == null ?
                            // DBNull.Value : inputValues[2])".
                            ivFrag.Append('(').Append(tempStr).Append(" == null ? DBNull.Value : ").Append(tempStr).Append(')');
                        }
                    }

                    break;
            }

            return ivFrag;
        }
        #region WriteGenericStatements
        /// <summary>
        /// Maps the parameter's common database type name to a system type name through TypeMapper.
        /// </summary>
        private string GetSystemTypeName(DBParameter p)
        {
            return TypeMapper.CommonDBTypeToSystemType(p.DataType);
        }
        #endregion WriteGenericStatements

        #region WriteExecutionStatement

        /// <summary>
        /// Declares the reader "dr", which the ordinal and extraction code written later reads
        /// from.
        /// </summary>
        private StringBuilder WriteDataExecutionStatement(string spName, string entityName, string methodIndent, StringBuilder target)
        {
            target.AppendLine().Append(methodIndent).Append("DbDataReader dr = GetData(sqlcon, tran, \"").Append(spName).AppendLine("\", sps);");
            WriteOnOperationExecutedMethod(methodIndent, target, null, "dr", "DataProviderBase.GetData", false, this.FireOnOperationExecutedEvent);

            return target;
        }

        /// <summary>
        /// The result goes into "obj", which GetScalarRetrievalStatement tests for null before
        /// casting.
        /// </summary>
        private StringBuilder WriteScalarExecutionStatement(string spName, string entityName, string indent, StringBuilder target)
        {
            target.AppendLine()
                .Append(indent).Append("object obj = GetScalar(sqlcon, tran, \"").Append(spName).Append("\",").AppendLine(" sps);");
            WriteOnOperationExecutedMethod(indent, target, null, "obj", "DataProviderBase.GetScalar", false, this.FireOnOperationExecutedEvent);

            return target;
        }

        /// <summary>
        /// Writes the XML call into "xr", then converts it by return type: loads it into xmlDoc,
        /// concatenates its outer XML into xmlString, or leaves the reader as the result.
        /// </summary>
        private StringBuilder WriteXmlExecutionStatement(string spName, string entityName, ReturnType returnType, string indent, StringBuilder target)
        {
            target.AppendLine()
                .Append(indent);
            // When the return type is XmlReader, "xr" is itself the declared return variable, so
            // the type keyword is left out to avoid declaring it twice.
            if (!returnType.IsXmlReader())
            {
                target.Append("XmlReader ");
            }
            target.Append("xr = GetXmlData(sqlcon, tran, \"").Append(spName).Append("\",").AppendLine(" sps);");
            WriteOnOperationExecutedMethod(indent, target, null, "xr", "DataProviderBase.GetXmlData", false, this.FireOnOperationExecutedEvent);

            if (returnType.IsXmlDocument())
            {
                target.Append(indent).AppendLine("xmlDoc = new XmlDocument();")
                    .AppendLine();
                CodeCreator.StartIF(indent, "xr != null", target);
                target.AppendLine()
                    .Append(indent).Append(SPACING_TAB).AppendLine("xmlDoc.Load(xr);")
                    .Append(indent).Append(SPACING_TAB).AppendLine("xr.Close();");
                CodeCreator.EndIF(indent, target);
            }
            else if (returnType.IsString())
            {
                // The reader's outer XML fragments are concatenated. When nothing is read,
                // "xmlString" keeps its default initialization.
                target.Append(indent).AppendLine("if (xr != null) xr.MoveToContent();")
                    .Append(indent).AppendLine("StringBuilder tmpTextBuilder = new StringBuilder(100);")
                    .AppendLine();
                CodeCreator.StartWHILE(indent, " (xr != null) && (! xr.EOF) ", target);
                target.AppendLine()
                    .Append(indent).Append(SPACING_TAB).AppendLine("tmpTextBuilder.Append( xr.ReadOuterXml());");
                CodeCreator.EndWHILE(indent, target);
                target.AppendLine();

                CodeCreator.StartIF(indent, "tmpTextBuilder.Length>0", target);
                target.AppendLine()
                    .Append(indent).Append(SPACING_TAB).AppendLine("xmlString = tmpTextBuilder.ToString();");
                CodeCreator.EndIF(indent, target);
            }

            target.AppendLine();
            return target;
        }

        /// <summary>
        /// Writes the non-query call into rowsAffected, which WriteFinalizationStatements passes to
        /// logging, and then reads output parameters back.
        /// </summary>
        private StringBuilder WriteExecutionNonQueryStatement(MethodSignature mSign, string spName, string entityName, StoredProcedure storedProcedure, ReturnType rt, string indent, StringBuilder mainline)
        {
            mainline.AppendLine().Append(indent);
            if (MetaType.IsInt32(rt.TypeName))
            {
                // When the return type is Int32, "rowsAffected" is the declared return variable,
                // so it is assigned here rather than declared again.
                mainline.Append("rowsAffected = ");
            }
            else
            {
                mainline.Append("int rowsAffected = ");
            }

            mainline.Append("ExecuteNonQuery(sqlcon, tran, \"").Append(spName).AppendLine("\", sps);");
            WriteOnOperationExecutedMethod(indent, mainline, null, "rowsAffected", "DataProviderBase.ExecuteNonQuery", true, this.FireOnOperationExecutedEvent);
            WriteOutputParameterValueRetrieval(mSign, entityName, storedProcedure, mainline);
            return mainline;
        }

        /// <summary>
        /// Writes, for each output parameter, an assignment from its "sps" slot back to the method
        /// argument. The fields are rebuilt from the procedure's parameters rather than taken from
        /// the signature.
        /// </summary>
        private void WriteOutputParameterValueRetrieval(MethodSignature mSign, string entityName, StoredProcedure storedProcedure, StringBuilder mainline)
        {
            List<string> ignoreClasses = new List<string>(1);
            ignoreClasses.Add(entityName);
            List<ClassField> inputFields = BaseClassCreator.ConvertToClassFields(storedProcedure.InputParameters, true, ignoreClasses.ToArray());
            int i = 0;
            bool foundOutput = false;
            foreach (ClassField cf in inputFields)
            {
                // The index i walks storedProcedure.InputParameters alongside the converted
                // fields, so the fields must keep one-to-one order with the procedure parameters.
                // The same i is used as the "sps" slot.
                DBParameter dbp = storedProcedure.InputParameters[i];
                if (dbp.IsOutput)
                {
                    // An output value of DBNull is turned into the type's default instead of being
                    // cast, so the generated cast does not fail on a null result.
                    CodeCreator.StartIFNOT("            ", string.Format("DBNull.Value.Equals(sps[{0}].Value)", i), mainline);
                    // For example, output slot 1 for an Int32 field named total gives "total =
                    // (Int32)(sps[1].Value);".
                    mainline.AppendLine().Append(SPACING_SUBMETHODSTATEMENT).Append(cf.NameAsParam).Append(" = (").Append(cf.TypeName).Append(")(sps[").Append(i).Append("].Value);");
                    CodeCreator.EndIF("            ", mainline);

                    CodeCreator.StartELSE("            ", mainline);
                    mainline.AppendLine().Append(SPACING_SUBMETHODSTATEMENT).Append(cf.NameAsParam).Append(" = ").Append(MetaType.GetDefaultAsString(cf.TypeName)).Append(';');
                    CodeCreator.EndELSE("            ", mainline);

                    foundOutput = true;
                }
                i++;
            }

            // A trailing blank line is added only when at least one output was written.
            if(foundOutput)
            {
                mainline.AppendLine();
            }
        }

        /// <summary>
        /// Writes FinalizeConnection and then a LogDataActivity call that carries the method name,
        /// the procedure name and the row count or -1.
        /// </summary>
        private static void WriteFinalizationStatements(MethodSignature mSign, StoredProcedure storedProcedure, StringBuilder Mainline)
        {

            // The connection is finalized before logging. The logging call still receives sqlcon
            // and sps.
            Mainline.Append(METHOD_INDENT).AppendLine("FinalizeConnection(sqlcon, tran);");

            string rowsAffectedString;
            switch (storedProcedure.ExecutionType)
            {
                case CommandExecutionTypes.ExecuteNonQueryWithRowCount:
                case CommandExecutionTypes.ExecuteNonQueryWithRowsAffected:
                case CommandExecutionTypes.ExecuteNonQuery:
                    rowsAffectedString = "rowsAffected";
                    break;

                default:
                    // Executions that are not non-queries log -1 rows, because no row count is
                    // captured for them.
                    rowsAffectedString = "-1";
                    break;
            }

            Mainline.Append(METHOD_INDENT).Append("LogDataActivity(\"").Append(mSign.Name).Append("\", \"").Append(storedProcedure.Name).Append("\", ").Append(rowsAffectedString).Append(", sqlcon, sps);");

        }


        /// <summary>
        /// Writes code that fills "dataList" row by row. With sub-types it also fills one list per
        /// extra result set and combines them into "multiResults". It then closes the reader and
        /// reads output parameters.
        /// </summary>
        private StringBuilder GetEntityCollectionPopulationStatement(MethodSignature mSign, Entity e, ReturnType returnType, StoredProcedure storedProcedure, RuntimeClass dataClass, string methodIndent, out string returnTypeDeclaration, out string returnVariableName)
        {
            // More than one returned entity means extra result sets, which are read in order
            // through dr.NextResult().
            bool isMultiRecordset;
            if (returnType.SubTypes == null || returnType.SubTypes.Count == 0)
            {
                isMultiRecordset = false;
            }
            else
            {
                isMultiRecordset = true;
            }

            StringBuilder mainline = new StringBuilder(500);

            mainline.AppendLine();
            if (isMultiRecordset == false)
            {
                // The declaration is returned to the caller, not written here; the caller places
                // it at the top of the body or in the intercept pre-statement, before this
                // assignment runs.
                returnTypeDeclaration = returnType.GetDeclaration("dataList", false, true, null).ToString();
                mainline.Append(methodIndent).Append("dataList").Append(" = new ").Append(returnType.TypeName).Append("();");
            }
            else
            {
                returnTypeDeclaration = null;
                // In the multi-result case, the first list is declared locally with the base type.
                // The declared return value is the wrapper built at the end from this list and the
                // extra lists.
                mainline.Append(methodIndent).Append(returnType.GetBaseTypeDeclaration("dataList", false)).Append(" = new ").Append(returnType.BaseType.TypeName).Append("();");
            }
            mainline.AppendLine();

            // The fields' order sets both the ordinal locals and the constructor argument order in
            // the mapping below.
            List<DataClassField> allDataFields = this.GetAllFieldsWithDataSource(dataClass);
            if (allDataFields.Count > 0)
            {
                WriteOrdinalsForDataReader(mainline, allDataFields, methodIndent, TEXT_DR_ORDINALPOSTFIX);
            }

            mainline.AppendLine();
            // Uses METHOD_INDENT rather than methodIndent; the two are equal because
            // GetTransactedDBCallMethod passes METHOD_INDENT.
            GetCreateDataClassFromReaderStatement(returnType, allDataFields, "dataList", mainline, METHOD_INDENT, TEXT_DR_ORDINALPOSTFIX);

            if (isMultiRecordset)
            {
                int j = 0;
                // Extra lists are collected as objects in result-set order and passed to the
                // wrapper's constructor together with the first list.
                mainline.Append(methodIndent).AppendLine("List<object> additionalResultsets = new List<object>(5);");
                foreach (MetaType mt in returnType.SubTypes)
                {
                    // Extra lists are named dataList0, dataList1 and so on, so they never clash
                    // with the first list, "dataList".
                    string enumeratedTableProcName = "dataList" + j;
                    RuntimeClass dc = _EntityModel.FindClass(mt.ItemTypeName, mt.ItemNamespace, ClassTypes.PrimaryData);

                    mainline.AppendLine();
                    // A missing extra result set is skipped at run time, which leaves fewer
                    // entries in additionalResultsets.
                    CodeCreator.StartIF(methodIndent, "dr.NextResult()", mainline);
                    mainline.AppendLine();
                    mainline.Append(SPACING_SUBMETHODSTATEMENT).Append(mt.GetDeclaration(enumeratedTableProcName, false));
                    mainline.Append(" = new ").Append(mt.TypeName).Append("();");
                    mainline.AppendLine();
                    // Each extra result set gets its own ordinal-variable suffix, such as
                    // "Ordinal0" or "Ordinal1", so its names do not clash with the first set's.
                    string postFix = TEXT_DR_ORDINALPOSTFIX + j;
                    List<DataClassField> moreAllDataFields = this.GetAllFieldsWithDataSource(dc);
                    if (moreAllDataFields.Count > 0)
                    {
                        WriteOrdinalsForDataReader(mainline, moreAllDataFields, SPACING_SUBMETHODSTATEMENT, postFix);
                    }
                    mainline.AppendLine();

                    GetCreateDataClassFromReaderStatement(mt, moreAllDataFields, enumeratedTableProcName, mainline, SPACING_SUBMETHODSTATEMENT, postFix);

                    mainline.Append(SPACING_SUBMETHODSTATEMENT).Append("additionalResultsets.Add(").Append(enumeratedTableProcName).AppendLine(");");
                    CodeCreator.EndIF(methodIndent, mainline);
                    j++;
                }
                mainline.AppendLine();
                returnTypeDeclaration = returnType.GetDeclaration("multiResults", false, true, null).ToString();
                mainline.Append(methodIndent).Append("multiResults").Append(" = new ").Append(returnType.TypeName).Append("(").Append("dataList").AppendLine(", additionalResultsets);");
                mainline.AppendLine();
            }

            // The reader is closed before output parameters are read, because ADO.NET fills output
            // parameters only after the reader is closed.
            mainline.Append(methodIndent).AppendLine("dr.Close();");
            mainline.AppendLine();

            WriteOutputParameterValueRetrieval(mSign, e.Name, storedProcedure, mainline);

            // Must match the declaration chosen above, because the caller writes "return" with
            // this name.
            returnVariableName = isMultiRecordset ? "multiResults" : "dataList";
            return mainline;
        }

        /// <summary>
        /// Casts every field of the class (from GetAllFields with the model) to DataClassField; a
        /// field of any other type throws an InvalidCastException.
        /// </summary>
        private List<DataClassField> GetAllFieldsWithDataSource(RuntimeClass newDataClass)
        {
            List<DataClassField> allDataFields = newDataClass.GetAllFields(this._EntityModel).ConvertAll<DataClassField>(delegate(ClassField icf) { return (DataClassField)icf; });
            return allDataFields;
        }

        /// <summary>
        /// Declares the single return variable, initializes it (null for classes, an initialization
        /// statement for structs), maps at most one row, closes the reader and reads output
        /// parameters.
        /// </summary>
        private StringBuilder GetEntityInstancePopulationStatement(MethodSignature mSign, Entity e, ReturnType returnType
                , StoredProcedure storedProcedure, RuntimeClass dataClass, string methodIndent, out string returnStatementDeclaration, string returnVariableName)
        {

            string targetVariable = returnVariableName;

            StringBuilder mainline = new StringBuilder(500);

            mainline.AppendLine();
            returnStatementDeclaration = returnType.GetDeclaration(targetVariable, false, true, null).ToString() ;
            // A struct cannot be set to null, so it gets its initialization statement. A class
            // starts as null and stays null when no row comes back.
            if (dataClass.StructureType == StructureTypes.PartialStruct || dataClass.StructureType == StructureTypes.Struct)
            {
                mainline.Append(methodIndent).Append(dataClass.GetAsInitializationStatement(targetVariable)).AppendLine();
            }
            else
            {
                mainline.Append(methodIndent).Append(targetVariable).AppendLine(" = null;");
            }

            List<DataClassField> allDataFields = this.GetAllFieldsWithDataSource(dataClass);

            // Called even when there are no fields; the writer then adds nothing.
            WriteOrdinalsForDataReader(mainline, allDataFields, methodIndent, TEXT_DR_ORDINALPOSTFIX);

            mainline.AppendLine();
            GetCreateInstanceFromReaderStatement(returnType, allDataFields, targetVariable, mainline, methodIndent, TEXT_DR_ORDINALPOSTFIX);

            mainline.Append(methodIndent).AppendLine("dr.Close();");

            mainline.AppendLine();

            WriteOutputParameterValueRetrieval(mSign, e.Name, storedProcedure, mainline);
            mainline.AppendLine();
            return mainline;
        }


        /// <summary>
        /// Writes a null test on "obj": a non-null result is cast to the return type and a null one
        /// gives the type's default. Output parameters are read afterwards.
        /// </summary>
        private StringBuilder GetScalarRetrievalStatement(MethodSignature mSign, Entity e, ReturnType returnType, StoredProcedure storedProcedure, string methodIndent, out string returnValueDeclaration, string returnVariableName)
        {
            string targetVariable = returnVariableName;

            StringBuilder mainline = new StringBuilder(500);

            mainline.AppendLine();
            returnValueDeclaration = returnType.GetDeclaration(targetVariable, false, true, null).ToString();
            CodeCreator.StartIF(methodIndent, "obj != null", mainline);
            mainline.AppendLine();
            mainline.Append(methodIndent).Append(SPACING_TAB).Append(targetVariable).Append(" = (").Append(returnType.TypeName).Append(")obj;");
            CodeCreator.EndIF(methodIndent, mainline);
            CodeCreator.StartELSE(methodIndent, mainline);
            mainline.AppendLine();
            mainline.Append(methodIndent).Append(SPACING_TAB).Append(targetVariable).Append(" = ").Append(returnType.GetDefaultAsString()).Append(';');
            CodeCreator.EndELSE(methodIndent, mainline);
            mainline.AppendLine();
            WriteOutputParameterValueRetrieval(mSign, e.Name, storedProcedure, mainline);
            mainline.AppendLine();
            return mainline;
        }

        #endregion WriteExecutionStatement

        /// <summary>
        /// Writes a read loop that adds one new item per row, built through a constructor whose
        /// arguments follow the field order. The item type's constructor must accept the fields in
        /// that order.
        /// </summary>
        private void GetCreateDataClassFromReaderStatement(MetaType returnType, List<DataClassField> allDataFields, string ListName, StringBuilder mainline, string spacing, string ordinalPostFix)
        {
            mainline.Append(spacing).AppendLine("while (dr.Read())").Append(spacing).AppendLine("{");
            mainline.Append(spacing).Append(SPACING_TAB).Append(ListName).Append(".Add(new ").Append(returnType.GetFullItemTypeName()).Append("(");

            this.WriteDataExtractionStatements(" ", allDataFields, mainline, ordinalPostFix);

            mainline.AppendLine("));").Append(spacing).AppendLine("}").AppendLine();
        }

        /// <summary>
        /// Same loop shape as the list version, but it assigns one instance of the item type and
        /// stops after the first row.
        /// </summary>
        private void GetCreateInstanceFromReaderStatement(MetaType returnType, List<DataClassField> allDataFields, string instanceName, StringBuilder mainline, string spacing, string ordinalPostFix)
        {
            mainline.Append(spacing).AppendLine("while (dr.Read())").Append(spacing).AppendLine("{");
            mainline.Append(spacing).Append(SPACING_TAB).Append(instanceName).Append(" = new ").Append(returnType.ItemTypeName).Append("(");

            WriteDataExtractionStatements(" ", allDataFields, mainline, ordinalPostFix);

            // Only the first row is mapped; any further rows are ignored.
            mainline.AppendLine(");").Append(spacing).Append(SPACING_TAB).AppendLine("break;").Append(spacing).AppendLine("}").AppendLine();
        }
        #region GetDataExtractionStatement
        /// <summary>
        /// Writes the constructor arguments, separated by a comma, a line break and a fixed indent.
        /// An empty field list writes no arguments, so a parameterless constructor is called.
        /// </summary>
        private void WriteDataExtractionStatements(string spacing, List<DataClassField> allDataFields, StringBuilder mainLine, string ordinalPostFix)
        {
            if (allDataFields.Count > 0)
            {
                DataClassField cf = allDataFields[0];
                // A field with no data source gets its type's default as a constant instead of a
                // reader call, which keeps the constructor's argument positions lined up.
                string staticValue = string.IsNullOrEmpty(cf.DataSourceName) ? MetaType.GetDefaultAsString(cf.TypeName, cf.IsNullable) : null;
                GetDataExtractionStatementForReader(staticValue, cf.TypeName, cf.NameAsParam, mainLine, ordinalPostFix, cf.IsNullable);
                for (int j = 1; j < allDataFields.Count; j++)
                {
                    cf = allDataFields[j];

                    mainLine.AppendLine(", ").Append(spacing).Append(TEXT_SPACING_6_TABS);
                    staticValue = string.IsNullOrEmpty(cf.DataSourceName) ? MetaType.GetDefaultAsString(cf.TypeName, cf.IsNullable) : null;
                    GetDataExtractionStatementForReader(staticValue, cf.TypeName, cf.NameAsParam, mainLine, ordinalPostFix, cf.IsNullable);
                }
            }
        }


        /// <summary>
        /// Writes a single argument: the static default when one is given, a DBNull test for
        /// nullable fields, or a direct typed read otherwise. For example, a nullable Int32 field
        /// id gives "dr.IsDBNull(idOrdinal) ? null : new
        /// Nullable&lt;Int32&gt;(dr.GetInt32(idOrdinal))".
        /// </summary>
        private StringBuilder GetDataExtractionStatementForReader(string staticValue, string fieldType, string fieldName, StringBuilder mthdBuilder, string ordinalPostFix, bool isNullable)
        {
            if (!string.IsNullOrEmpty(staticValue))
            {
                mthdBuilder.Append(staticValue);
            }
            else if (isNullable)
            {

                bool nullableOfType = MetaType.IsPrimitiveValueType(fieldType);
                // The ordinal variable name is the field's parameter name plus the suffix, and it
                // must match the name AppendGetOrdinal declares.
                mthdBuilder.Append("dr.IsDBNull(").Append(fieldName).Append(ordinalPostFix).Append(") ? null : ");
                // Only primitive value types are wrapped in Nullable; reference types such as
                // String can take the null branch directly.
                if (nullableOfType)
                {
                    mthdBuilder.Append("new Nullable<").Append(fieldType).Append(">(");
                }
                WriteDataReaderColumnExtractionCall(fieldType, fieldName, ordinalPostFix, mthdBuilder);

                if (nullableOfType)
                {
                    mthdBuilder.Append(")");
                }
            }
            else
            {
                WriteDataReaderColumnExtractionCall(fieldType, fieldName, ordinalPostFix, mthdBuilder);
            }
            return mthdBuilder;
        }

        private void WriteDataReaderColumnExtractionCall(string fieldType, string fieldName, string ordinalPostFix, StringBuilder target)
        {
            // Type names are matched case-sensitively against short CLR names. Any other type
            // throws, so new field types must be added here.
            switch (fieldType)
            {
                case "String":
                case "DateTime":
                case "Decimal":
                case "Double":
                case "Int32":
                case "Int16":
                case "Byte":
                case "Guid":
                case "Boolean":
                case "Int64":
                    // The type name becomes the reader method name; for example, "Int32" gives
                    // dr.GetInt32(fieldOrdinal).
                    target.Append("dr.Get").Append(fieldType).Append("(").Append(fieldName).Append(ordinalPostFix).Append(")");
                    break;
                case "Single":
                    // The reader method for Single is GetFloat, so this type can't use the
                    // name-based pattern above.
                    target.Append("dr.GetFloat(").Append(fieldName).Append(ordinalPostFix).Append(")");
                    break;
                case "Byte[]":
                    // Byte arrays are read through a ReadBytes helper that takes the reader and
                    // the ordinal.
                    target.Append("ReadBytes(dr, ").Append(fieldName).Append(ordinalPostFix).Append(")");
                    break;
                case "Object":
                    target.Append("dr.GetValue(").Append(fieldName).Append(ordinalPostFix).Append(")");
                    break;
                case "DateTimeOffset":
                    // DateTimeOffset and TimeSpan are read as objects and cast, with no typed
                    // reader call.
                    target.Append("(DateTimeOffset)(dr.GetValue(").Append(fieldName).Append(ordinalPostFix).Append("))");
                    break;
                case "TimeSpan":
                    target.Append("(TimeSpan)(dr.GetValue(").Append(fieldName).Append(ordinalPostFix).Append("))");
                    break;
                default:
                    throw new InvalidOperationException(string.Format("GetDataReaderColumnExtractionCall(). Field Type {0} is not known", fieldType));
            }
        }

        /// <summary>
        /// Declares one ordinal local per field, in field order, using the given suffix so that
        /// each result set's names stay separate.
        /// </summary>
        private void WriteOrdinalsForDataReader(StringBuilder mainline, List<DataClassField> dataClassFields, string indent, string postfix)
        {
            if (dataClassFields.Count > 0)
            {
                DataClassField tmpCF = dataClassFields[0];
                mainline.AppendLine();
                AppendGetOrdinal(mainline, indent, postfix, tmpCF);
                for (int j = 1; j < dataClassFields.Count; j++)
                {
                    tmpCF = dataClassFields[j];
                    AppendGetOrdinal(mainline, indent, postfix, tmpCF);
                }
            }
        }

        /// <summary>
        /// A field with a fixed ordinal gets that number as a constant; for example, Ordinal 3
        /// gives "int idOrdinal = 3;" for a field id.
        /// </summary>
        private static void AppendGetOrdinal(StringBuilder mainline, string indent, string postfix, DataClassField datafield)
        {
            // An ordinal of -1 means the position is looked up by column name at run time. Fields
            // that also have no data source get no ordinal variable, which matches the static
            // defaults used in WriteDataExtractionStatements.
            if (datafield.Ordinal == -1)
            {
                if (!string.IsNullOrEmpty(datafield.DataSourceName))
                {
                    mainline.Append(indent).Append("int ").Append(datafield.NameAsParam).Append(postfix).Append(" = dr.GetOrdinal(\"").Append(datafield.DataSourceName).AppendLine("\");");
                }
            }
            else
            {
                mainline.Append(indent).Append("int ").Append(datafield.NameAsParam).Append(postfix).Append(" = ").Append(datafield.Ordinal).AppendLine(";");
            }
        }
        #endregion

        /// <summary>
        /// Copies the full-text validation methods from the QueriesAndMethods constant into the
        /// class text as a private method.
        /// </summary>
        private void GetPrivateFullTextValidationMethods(StringBuilder mainline)
        {
            BaseClassCreator.WritePrivateMethod(new StringBuilder(QueriesAndMethods.METHODS_PRIVATE_METHODS_FULLTEXT_VALIDATION), mainline);
        }

        #region GetMethodsToWatchStatements
        /// <summary>
        /// Generates the respository watchtable methods call.
        /// </summary>
        /// <param name="tablesToWatch"></param>
        /// <returns></returns>
        private StringBuilder GetGetStatementsToWatch(TableView[] tablesToWatch)
        {
            // The signature declares a private method named GetStatementsToWatch that returns
            // string[], with no parameters and no query type.
            MethodSignature msg = new MethodSignature(new ReturnType("string[]", string.Empty, false, "string[]", string.Empty), "GetStatementsToWatch", null, DataCentricOperationTypes.None, ModelUsageTypes.Unknown);
            // The model's SQL naming option is passed to every table's SELECT generation, so all
            // statements are qualified the same way.
            string sqlQualifier = this._EntityModel.GetAttributeValue(WellKnownAttributes.SQLNamingOption);

            StringBuilder body = new StringBuilder(100);
            // Each watched table contributes one verbatim-string SELECT. An empty array still
            // produces a valid return.
            if (tablesToWatch.Length > 0)
            {
                body.AppendLine("return new string[]{")
                    .Append(METHOD_INDENT).Append('@').Append('"').Append(tablesToWatch[0].GetSelectStatement(sqlQualifier)).Append('"');

                for (int j = 1; j < tablesToWatch.Length; j++)
                {
                    body.AppendLine(",")
                        .Append(METHOD_INDENT).Append('@').Append('"').Append(tablesToWatch[j].GetSelectStatement(sqlQualifier)).Append('"');
                }

                body.Append("};");
            }
            else
            {
                body.Append(METHOD_INDENT).Append("return new string[]{};");
            }

            msg.Description = Comments.Comment_GetStatementsToWatch;
            StringBuilder xml;
            // The documentation comes back separately through xml and is placed in front of the
            // declaration below.
            StringBuilder getStatementsToWatch = msg.GetConcreteClassDefinition(KEYWORD_PRIVATE, null, null, null, out xml, false);

            getStatementsToWatch.Append(this.GetMethodStatementContainer());

            // Inserting at index 0 puts each new text in front, so the spacing goes first and the
            // xml then lands ahead of it; swapping the two lines puts the indent before the
            // documentation.
            getStatementsToWatch.Insert(0, SPACING_CLASSMEMBER);
            getStatementsToWatch.Insert(0, xml);

            // The body built above is combined with the declaration and its statement container by
            // MethodBodyWriter.
            return MethodBodyWriter(body, getStatementsToWatch);
        }
        #endregion

        #endregion WriteDBMethodContainer
        #endregion GetTransactedDBCallMethod
        #endregion Methods - GetClass
        #endregion Methods
    }
}
