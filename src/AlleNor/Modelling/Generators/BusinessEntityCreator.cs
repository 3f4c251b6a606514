/*
 * Generates the C# source text of the business-model class for one data entity, building it in a
 * single StringBuilder and recording every member it creates as signatures, properties and fields
 * on the output RuntimeClass. The constructor asks the data provider for its methods of each
 * operation type and keeps them in private fields. GetClass then walks those lists in a fixed
 * order, writing in turn: constructors, static query wrappers, instance-based insert, delete and
 * update pairs, custom and search queries, paging counts, resolved and related-entity members,
 * reference-type helpers and finally Load. Most members go through GetDataProviderCall, which
 * registers the signature and picks a body writer for non-queries, collections, single instances
 * or their cached forms. Cached query writers collect cache-expiry statements that later non-query
 * bodies emit, so the section order in GetClass decides which expirations each write method
 * carries.
 */
namespace AlleNor.Modelling.Generators
{
    using System;
    using Attribute = AlleNor.Modelling.Attribute;
    using System.Collections.Generic;
    using System.Text;

    using AlleNor;
    using AlleNor.Diagnostics;
    using AlleNor.Modelling.MetaData;
    using AlleNor.DBMS.MetaData;

    /// <summary>
    /// Generator for the primary business-model class of one data entity; it relies on
    /// BaseClassCreator for class scaffolding, writing helpers and shared naming constants.
    /// </summary>
    internal class BusinessEntityCreator : BaseClassCreator
    {
        /// <summary>
        /// Cache-expiry statements collected without duplicates while cached query bodies are
        /// written. GetDataProviderNonQueryCall appends every one collected so far after each
        /// insert, update or delete call, so a non-query written before a cached query does not
        /// carry that query's expiry.
        /// </summary>
        private List<string> _CacheExpirationStatements = new List<string>();
        /// <summary>
        /// Entity grouping used to move return types into the business namespace and to look up
        /// namespaces and full type names of extra result-set item types.
        /// </summary>
        private EntityGroups _EntityGroups;

        /// <summary>
        /// Generated guard text that throws when the data collection is empty or its first element
        /// is null.
        /// </summary>
        private const string TEXT_EXCEPTION_STATEMENT_DB_CALL_INVALID = @"
			if(dataEntityCollection.Count == 0 || dataEntityCollection[0]==null)
			{
				throw new InvalidOperationException(""Object can't be instantiated: key(s) may be invalid"");
			}
";
        /// <summary>
        /// Generated guard text that GetLoadMethodBody inserts right after the primary-key query
        /// call; it throws InvalidOperationException on an empty result, so the cast of element 0
        /// that follows never runs on an empty collection. The text names dataEntityCollection
        /// directly, so it has to agree with the variable declared under NAME_DATA_COLLECTION.
        /// </summary>
        private const string TEXT_EXCEPTION_STATEMENT_STRUCT_DB_CALL_INVALID = @"
			if(dataEntityCollection.Count == 0)
			{
				throw new InvalidOperationException(""Object can't be instantiated: key(s) may be invalid"");
			}
";
        
        /// <summary>
        /// Name of the generated Load method; GetPrimaryConstructorBody writes a call to it and
        /// GetLoadMethod declares it, so both rely on this one constant.
        /// </summary>
        private const string NAME_BIZ_CLASS_INIITALIZER = "Load";
        /// <summary>
        /// Local variable name for one item in generated bodies: the cast first element in Load,
        /// the cached single instance, and the item name passed when filling extra result-set
        /// lists.
        /// </summary>
        private const string NAME_COLLECTIONITEM = "val";
        
        
        /// <summary>
        /// Stores the provider, data entity and options, then queries the provider once per
        /// operation type. _DataProvider and _DataEntityClass must be assigned before the Set calls
        /// because each of them reads both; ClassName, used by DeriveRelatedMethods, comes from the
        /// base constructor. No text is produced here; GetClass does that later.
        /// </summary>
        public BusinessEntityCreator(string namespaceRoot, string namespaceName, string className, string fieldModifier,
                                            List<ClassField> fieldDefinitions, bool encapsulatefields, DataProviderBase dal,
                                            RuntimeClass dataEntityClass, StructureTypes structureType,
                                            IList<string> baseClassesAndInterfaces, 
                                            List<ClassMemberCodeAttributes> classMemberCodeAttributes, bool writeCodeAttribute,
                                            bool generatePaging,
                                            IPersistanceAttributesProvider<EntityModel> parentGenerator, string shortName,
                                            EntityGroups entityGroups) : 
               base(namespaceName, className, fieldModifier, fieldDefinitions, encapsulatefields, ClassTypes.PrimaryModel,
                    structureType, baseClassesAndInterfaces, classMemberCodeAttributes, writeCodeAttribute, parentGenerator, shortName)

        {
            _NamespaceRoot = namespaceRoot;
            _EntityGroups = entityGroups;
            _GeneratePaging = generatePaging;
            _DataProvider = dal;
            _DataEntityClass = dataEntityClass;

            // Shared by every business and provider signature written through GetDataProviderCall;
            // it needs _NamespaceRoot, so it is created after that field is set.
            _DefaultMethodExpressionContext = new CodeExpressionContext(_NamespaceRoot, namespaceName);

            // Sets _DataProviderPrimaryKeyQueryMethod and _HasPrimaryQueryMethod, which decide
            // whether GetClass writes the key constructor, the GetInstance method and Load.
            SetDataProviderPrimaryKeyQueryMethod();
            SetDataProviderPKBinaryColQueryMethod();
            // Keeps only the first GetAll method the provider offers.
            SetDataProviderGetAllMethod();
            SetDataProviderForeignKeyQueryMethod();
            // Sorts the provider's foreign-key methods into child and parent relationship lists
            // for the related-entity section of GetClass.
            SetDataProviderRelatedMethods();
            SetDataProviderInsertMethods();
            SetDataProviderUpdateMethods();
            SetDataProviderDeleteMethods();
            // This and the other paged Set calls append the count companions found by the data
            // entity class, so each paged list holds queries and counts together.
            SetDataProviderPagedForeignKeyQueryMethod();
            SetDataProviderPagedGetAllMethod();
            // Custom and paged custom queries, resolved queries, searches and the three kinds of
            // custom non-query are fetched below in the same way.
            SetDataProviderCustomMethod();
            SetDataProviderPagedCustomMethod();
            SetDataProviderResolvedQueryMethod();
            SetDataProviderSearchMethod();
            SetDataProviderPagedSearchMethod();
            SetDataProviderCustomNonQueryMethod();
            SetDataProviderCustomNonQueryWithRowCountMethod();
            SetDataProviderCustomNonQueryWithRowsAffectedMethod();
        }

        #region methods

        #region Public Methods

        /// <summary>
        /// Builds the whole class text: the base supplies the skeleton with member placeholders,
        /// and each section below appends members in the order the generated class shows them.
        /// Returns the buffer the base produced and leaves rClass holding every signature, property
        /// and field created along the way.
        /// </summary>
        public StringBuilder GetClass(ref RuntimeClass rClass, RuntimeClass baseClass, 
                                      List<RuntimeClass> classHierarchy,
                                      ClassInheritanceHierarchy inheritanceHierarchy)
        {
            // One signature manager for the whole class, passed to the resolved-query, child and
            // parent naming helpers so their method and property names do not collide with each
            // other.
            MemberSignatureManager SignatureManager = new MemberSignatureManager();
            
            // Set before the base call; the interface list is written by InsertImplementationList
            // near the end of this method, after the reference-type section may have added
            // IInstanceIdentifier.
            DelayInterfaceImplementation = true;
            
            // The base writes the class declaration against DataNamespaces and fills rClass; its
            // result is the buffer every later section appends to.
            StringBuilder ClassMainLine =
                        base.GetClass(ref rClass, null, DataNamespaces, true, false);
            
            #region SetupLocalData

            // _OutputClass must be set before any helper runs, because GetDataProviderCall and the
            // related-entity helpers add signatures, properties and fields to it, and
            // CreateInstanceBasedInternalMethodCall reads its name and fields.
            _OutputClass = rClass;
            _OutputClass.InheritanceHierarchy = inheritanceHierarchy;
            _ClassHierarchy = classHierarchy;
            _InheritanceHierarchy = inheritanceHierarchy;

            #endregion

            // Stays null when there is no usable primary-key query; the insert section passes it
            // on, and null there means inserted instances are not reloaded to pick up computed
            // fields.
            MethodSignature primaryKeyBizMethod = null;

            #region Generate Constructors

            #region constructors region

            // Constructors are grouped inside their own region, closed after the internal
            // constructor.
            AppendClassMember(GetStartRegion("Constructors"), ClassMainLine);

            #endregion
            
            #region WithPrimaryKey

            // A key-taking constructor needs at least one key parameter; with none, only the
            // internal data-entity constructor is written.
            if (_HasPrimaryQueryMethod && _DataProviderPrimaryKeyQueryMethod.InputParameters.Count > 0)
            {
                // Constructor parameters are the primary-key query inputs; its body assigns them
                // and then calls Load.
                StringBuilder PrimaryKeyConstructorContainer = GetPrimaryConstructorContainer(null);
                MethodBodyWriter(this.GetPrimaryConstructorBody(), PrimaryKeyConstructorContainer);
                AppendClassMember(PrimaryKeyConstructorContainer, ClassMainLine);
            }

            #endregion


            #region Instantiate with object

            // Written in every case: an internal constructor taking the data entity and copying
            // each non-collection field from it.
            StringBuilder InternalDataConstructorContainer = GetPrivateDataEntityBasedConstructorContainer();
            MethodBodyWriter(GetPrivateDataEntityBasedConstructorBody(classHierarchy), InternalDataConstructorContainer);
            AppendClassMember(InternalDataConstructorContainer, ClassMainLine);

            #endregion

            #region constructors Region

            AppendClassMember(GetEndRegion(), ClassMainLine);

            #endregion

            #endregion

            #region GeneratePublic Methods

            #region Public Methods Region

            // Everything from here up to the GetEndRegion after the related-entity section lands
            // inside the Public Methods region.
            AppendClassMember(GetStartRegion("Public Methods"), ClassMainLine);

            #endregion

            #region Static GetAll method

            // Receives the GetAll signature last written, so the paged branch below overwrites it
            // on each pass.
            MethodSignature GetAllBizMethod = null;

            if (_DataProviderGetAllMethod != null)
            {
                // The unpaged GetAll exists only when the provider offered a GetAll method.
                AppendClassMember(this.GetStaticGetAll(_DataProviderGetAllMethod, out GetAllBizMethod), ClassMainLine);
            }

            //Extra Methods
            if (_DataProviderPagedGetAllMethod.Count == 0)
            {
                // Without paged variants the plain GetAll is the one published to services; when
                // paged variants exist they take the ServicePublication flag instead and the plain
                // one keeps its own flags.
                if (GetAllBizMethod!=null)
                {
                    GetAllBizMethod.UsageType = Flags.Set(GetAllBizMethod.UsageType, ModelUsageTypes.ServicePublication);
                    GetAllBizMethod.SetId();
                }
            }
            else
            {
                // Every entry, including count companions appended by
                // GetMethodsAndRelatedCountMethodsFromProvider, goes through GetStaticGetAll and
                // so is named GetAll.
                foreach (MethodSignature methodDefinition in _DataProviderPagedGetAllMethod)
                {
                    ClassMainLine.AppendLine();
                    AppendClassMember(this.GetStaticGetAll(methodDefinition, out GetAllBizMethod), ClassMainLine);

                    GetAllBizMethod.UsageType = Flags.Set(GetAllBizMethod.UsageType, ModelUsageTypes.ServicePublication);
                    GetAllBizMethod.SetId();
                }
            }

            #endregion

            #region Primary Key method and Related methods

            // A missing key query, or one without inputs, means no GetInstance method: a warning
            // is logged and primaryKeyBizMethod stays null.
            if (!_HasPrimaryQueryMethod || _DataProviderPrimaryKeyQueryMethod.InputParameters.Count == 0)
            {
                ActivityMessages.AddWarning("The GetInstance method can't be created", "No primary key");
            }
            else
            {
                // Business copy of the provider key query, with its return type moved into the
                // business namespace.
                MethodSignature primaryKeyMethod =
                    this.GetBusinessMethodSignatureFromDataProviderSignature(_DataProviderPrimaryKeyQueryMethod, null);

                #region Internal Call
                
                //internal call -  don't put this in the static call, as the data provider class may be the same one.
                AppendClassMember(
                    this.GetDataProviderCall(ref primaryKeyMethod, _DataProviderPrimaryKeyQueryMethod, KEYWORD_PUBLIC,
                                             true, false, MethodSignature.ParameterInputTypes.Parameter),
                    ClassMainLine);
                primaryKeyMethod.IsStatic = true;
                #endregion

                #region GetInstance or Retrieve

                // Description template filled with the returned item type name, so item type
                // Customer yields the GetInstance comment with Customer substituted.
                string description =
                    string.Format(Comments.Comment_GetInstanceMethod + Comments.Comment_Instance_IfNull, primaryKeyMethod.ReturnType.ItemTypeName);    

                // Writes a second method named Get plus the class name, for example GetCustomer
                // for class Customer, that calls primaryKeyMethod and returns only its first item;
                // the method text comes back through sb.
                primaryKeyBizMethod = BaseClassCreator.CreateReturnFirstItemFromMethodCall(primaryKeyMethod, null,
                                                                                           GET_ENTITYCREATOR_METHODNAME_TEXT_PREFIX +
                                                                                           _OutputClass.Name, description, true, 
                                                                                           KEYWORD_PUBLIC,
                                                                                           out StringBuilder sb, 
                                                                                           ModelUsageTypes.GetInstance,
                                                                                           MethodSignature.ParameterInputTypes.Parameter, null, null);
                AppendClassMember(sb, ClassMainLine);

                // Both the collection-returning key query and the single-instance getter are
                // marked for service publication.
                primaryKeyMethod.UsageType = Flags.Set(primaryKeyMethod.UsageType, ModelUsageTypes.ServicePublication);
                primaryKeyBizMethod.UsageType = Flags.Set(primaryKeyBizMethod.UsageType, ModelUsageTypes.ServicePublication);

                primaryKeyBizMethod.IsStatic = true;

                if (primaryKeyMethod!=null)
                {
                    primaryKeyMethod.SetId();
                }

                if (primaryKeyBizMethod!=null)
                {
                    primaryKeyBizMethod.SetId();
                }

                // primaryKeyMethod was already registered by GetDataProviderCall; the first-item
                // wrapper is registered here because it was built outside that path.
                _OutputClass.MethodSignatures.Add(primaryKeyBizMethod);
                
                #endregion
            }
            #endregion

            //add BinaryColPrimeryKeygetMethod
            
            foreach (MethodSignature iMs in this._DataProviderPKBinaryColQueryMethod)
            {
                // Binary-column key queries become plain static wrappers with no publication flag
                // and no SetId call.
                ClassMainLine.AppendLine();
                MethodSignature bizMethod=null;
                AppendClassMember(
                    this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter),
                    ClassMainLine);
            }

            #region GetCustomGetAll

            // Paged foreign-key queries and their count companions; each is flagged for service
            // publication but is not given an ID here.
            foreach (MethodSignature iMs in this._DataProviderPagedForeignKeyQueryMethod)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod=null;
                AppendClassMember(
                    this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter),
                    ClassMainLine);

                bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);
            }

            #endregion

            #region GetCustomForeignKeyMethods

            // Unpaged foreign-key queries; they are published to services only when no paged
            // foreign-key query exists, the same rule as for GetAll.
            foreach (MethodSignature iMs in this._DataProviderForeignKeyQueryMethods)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod=null;
                AppendClassMember(
                    this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter),
                    ClassMainLine);

                if (_DataProviderPagedForeignKeyQueryMethod.Count == 0)
                {
                    bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);
                }

                if (bizMethod != null)
                {
                    bizMethod.SetId();
                }
            }

            #endregion

            #region InstanceBasedCRUDMethods

            #region Insert

            MethodSignature bizMethodInsert;
            MethodSignature callerMethodInsert;

            // Each provider insert becomes two members: a static wrapper taking an instance,
            // written straight into ClassMainLine by CreateInstanceBasedInternalMethodCall, and
            // the parameter-based method returned as methodText and appended after it.
            foreach (MethodSignature iMs in _DataProviderInsertMethods)
            {
                // primaryKeyBizMethod lets the insert wrapper reload the new row and copy computed
                // fields back into the instance.
                StringBuilder methodText = GetWrappedInstanceBasedBusinessMethods(iMs, ClassMainLine, false, false,
                                                                                  primaryKeyBizMethod, out bizMethodInsert,
                                                                                  out callerMethodInsert);

                //Moving end brace from class to local
                AppendClassMember(methodText, ClassMainLine);

                if (bizMethodInsert!=null)
                {
                    bizMethodInsert.SetId();
                }

                // Only the wrapper is registered here; the business method was registered inside
                // GetDataProviderCall.
                if (callerMethodInsert != null)
                {
                    callerMethodInsert.SetId();
                    _OutputClass.MethodSignatures.Add(callerMethodInsert);
                }
            }

            #endregion

            #region Delete

            MethodSignature bizMethodDelete;
            MethodSignature callerMethodDelete;

            // Delete wrappers get no get-instance method, so nothing is reloaded after a delete.
            foreach (MethodSignature iMs in _DataProviderDeleteMethods)
            {
                StringBuilder methodText = GetWrappedInstanceBasedBusinessMethods(iMs, ClassMainLine, false, false,
                                                                                  null, out bizMethodDelete,
                                                                                  out callerMethodDelete);

                if (bizMethodDelete!=null)
                {
                    bizMethodDelete.SetId();
                }

                if (callerMethodDelete != null)
                {
                    callerMethodDelete.SetId();
                    _OutputClass.MethodSignatures.Add(callerMethodDelete);
                }

                //Moving end brace from class to local
                AppendClassMember(methodText, ClassMainLine);
            }

            #endregion

            #region Update

            MethodSignature bizMethodUpdate;
            MethodSignature callerMethodUpdate;

            // Holds plain updates first, then optimistic ones, in the order
            // SetDataProviderUpdateMethods combined them.
            foreach (MethodSignature iMs in _DataProviderUpdateMethods)
            {
                // GetUpdateMethods writes the instance wrapper into ClassMainLine and returns the
                // instance Update text, which is appended below after the IDs are set.
                StringBuilder methodText = GetUpdateMethods(iMs, ClassMainLine, out bizMethodUpdate,
                                                                                  out callerMethodUpdate);

                if (bizMethodUpdate!=null)
                {
                    bizMethodUpdate.SetId();
                }

                if (callerMethodUpdate != null)
                {
                    callerMethodUpdate.SetId();
                    _OutputClass.MethodSignatures.Add(callerMethodUpdate);
                }

                //Moving end brace from class to local
                AppendClassMember(methodText, ClassMainLine);
            }
            #endregion
            #endregion

            #region GetCustomNonQueries

            // Custom non-queries are written with isNonQuery true, so their bodies come from
            // GetDataProviderNonQueryCall.
            foreach (MethodSignature iMs in this._DataProviderCustomNonQueryMethod)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod = null;
                StringBuilder businessMethodStatement = this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, true, 
                                                                                 MethodSignature.ParameterInputTypes.Parameter);
                bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);
                if (bizMethod != null)
                {
                    bizMethod.SetId();
                }
                AppendClassMember(businessMethodStatement, ClassMainLine);
            }

            // Same treatment for non-queries of the row-count operation type.
            foreach (MethodSignature iMs in this._DataProviderCustomNonQueryWithRowCountMethod)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod = null;
                StringBuilder businessMethodStatement = this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, true, 
                                                                                 MethodSignature.ParameterInputTypes.Parameter);
                bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);
                if (bizMethod!=null)
                {
                    bizMethod.SetId();
                }
                AppendClassMember(businessMethodStatement, ClassMainLine);
            }

            // Same treatment for non-queries of the rows-affected operation type.
            foreach (MethodSignature iMs in this._DataProviderCustomNonQueryWithRowsAffectedMethod)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod = null;
                StringBuilder businessMethodStatement = this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, true, 
                                                                                 MethodSignature.ParameterInputTypes.Parameter);
                bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);
                if (bizMethod != null)
                {
                    bizMethod.SetId();
                }
                AppendClassMember(businessMethodStatement, ClassMainLine);
            }

            #endregion

            #region GetCustomQueries

            // A query descriptor named "CustomQueryNaming" can rename the generated custom method.
            // When the descriptor gives a description, it is used as the method's description.
            foreach (MethodSignature iMs in this._DataProviderCustomQueryMethod)
            {
                ClassMainLine.AppendLine();
                // The business signature is built before GetDataProviderCall here, unlike the
                // other loops, so a descriptor rename takes effect before the method text is
                // written.
                MethodSignature bizMethod = this.GetBusinessMethodSignatureFromDataProviderSignature(iMs, null);

                //This handles method renaming

                if (_DataEntityClass.QueryDescriptors!=null)
                {
                    // Looks up the descriptor named CustomQueryNaming for custom queries on the
                    // data entity; without one the provider's method name stands.
                    QueryDescriptor queryDescriptor = QueryDescriptor.GetQueryDescriptor(
                        _DataEntityClass.QueryDescriptors,
                        "CustomQueryNaming",
                        DataCentricOperationTypes.CustomQuery);

                    if (queryDescriptor!=null)
                    {
                        // The target summary identifies this class, model type and provider
                        // method; GetTargetOutputValue uses it with the provider name to find the
                        // new name and description.
                        string targetSummary = QueryDescriptor.DeriveTargetSummary(
                            QueryDescriptor.TargetSummaryActions.ClassCustomMethodNameChange, _OutputClass.Name,
                            ClassTypes.PrimaryModel, iMs);

                        string targetDescription;
                        string targetOutputValue = QueryDescriptor.GetTargetOutputValue(ParentGenerator.ProviderName, targetSummary,
                                                        queryDescriptor, out targetDescription);

                        // A null output leaves the name unchanged; the description is replaced
                        // independently, so a descriptor may supply either one.
                        if (targetOutputValue!= null)
                        {
                            bizMethod.Name =  targetOutputValue;
                        }

                        if (targetDescription!=null)
                        {
                            bizMethod.Description = targetDescription;
                        }
                    }
                }

                StringBuilder businessMethodStatement = this.GetDataProviderCall(ref bizMethod, iMs, 
                    KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter);

                // Unpaged custom queries are published only when no paged custom query exists.
                if (_DataProviderPagedCustomQueryMethod.Count == 0)
                {
                    bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);
                }

                if (bizMethod != null)
                {
                    bizMethod.SetId();
                }

                AppendClassMember(businessMethodStatement, ClassMainLine);

            }

            #endregion

            #region GetCustomPagedQueries

            // Paged custom queries and their count companions are each flagged for service
            // publication.
            foreach (MethodSignature iMs in this._DataProviderPagedCustomQueryMethod)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod=null;
                StringBuilder businessMethodStatement = this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter);
                bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);

                AppendClassMember(businessMethodStatement, ClassMainLine);
            }

            #endregion

            #region GetSearchMethods

            // Searches follow the same rule: published only when there is no paged search.
            foreach (MethodSignature iMs in this._DataProviderSearchMethod)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod = null;
                StringBuilder businessMethodStatement = this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter);

                // Checked against the paged search list, which includes count companions, so a
                // companion alone also suppresses publication.
                if (this._DataProviderPagedSearchMethod.Count == 0)
                {
                    bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);
                }

                if (bizMethod != null)
                {
                    bizMethod.SetId();
                }
                AppendClassMember(businessMethodStatement, ClassMainLine);

            }

            #endregion

            #region GetSearchPagedMethods

            // Paged searches and their count companions are each published and given an ID.
            foreach (MethodSignature iMs in this._DataProviderPagedSearchMethod)
            {
                ClassMainLine.AppendLine();
                MethodSignature bizMethod = null;
                StringBuilder businessMethodStatement = this.GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter);

                bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);

                if (bizMethod != null)
                {
                    bizMethod.SetId();
                }
                AppendClassMember(businessMethodStatement, ClassMainLine);

            }

            #endregion

            #region Paging methods

            // Paging adds a pair of count methods built from the first paged GetAll query; without
            // one a warning is logged instead.
            if (_GeneratePaging)
            {
                // When the provider returned any paged GetAll, index 0 is one of those queries,
                // because count companions are appended after them.
                if (_DataProviderPagedGetAllMethod != null && _DataProviderPagedGetAllMethod.Count > 0 &&
                    _DataProviderPagedGetAllMethod[0] != null)
                {
                    MethodSignature pagedGetAll = _DataProviderPagedGetAllMethod[0];
                    // The provider's own count companion for that paged query, if it has one.
                    MethodSignature companionMethod = _DataProvider.FindQueryCountCompanionMethod(pagedGetAll);
                    MethodSignature localCountMethod = null;

                    // Name shared by the local count overload and the parameterless public count;
                    // the two differ only by parameters.
                    string getCountMethodName = DataPaging.GetCountMethodName(this._OutputClass.Name);

                    const bool isParameterLess = true;
                    
                    // Signature of the parameterless public count: total-count return type, no
                    // inputs, EntityCount and Select.
                    MethodSignature countSignature = this.CreateEntityCount(getCountMethodName);

                    // With no companion, the paged query itself is the count source: the local
                    // overload is built from it without adding row-number parameters and marked
                    // PrimaryCount, and the public count then wraps the paged query.
                    if (companionMethod==null)
                    {
                        localCountMethod = this.CreateAndWriteLocalQueryCountMethod(ClassMainLine, pagedGetAll, getCountMethodName, false);
                        localCountMethod.UsageType = ModelUsageTypes.PrimaryCount;
                        companionMethod = pagedGetAll;
                    }
                    else
                    {
                        // With a companion, the local overload copies it and
                        // EnsureRowNumberParameters makes sure the paging parameters are present.
                        localCountMethod = this.CreateAndWriteLocalQueryCountMethod(ClassMainLine, companionMethod, getCountMethodName, true);
                    }

                    // The local overload is registered here because it was written outside
                    // GetDataProviderCall.
                    _OutputClass.MethodSignatures.Add(localCountMethod);

                    bool requiresNewModifier;
                    CodeAttribute ca;
                    // Decides whether the public count hides a base-class member and, if so, which
                    // DataObjectMethod attribute to write on it.
                    this.GetCodeAttributesBasedOnInheritanceVisibility(countSignature, out requiresNewModifier, out ca);

                    // The public count wraps companionMethod, declaring each of its non-output
                    // parameters with value 1 and passing its output parameter's name as the value
                    // returned.
                    AppendClassMember(this.GetEntityCountMethodText(countSignature, 
                        ca, requiresNewModifier, getCountMethodName, 
                        companionMethod, isParameterLess), ClassMainLine);

                    countSignature.IsStatic = true;

                    if(countSignature != null)
                    {
                        countSignature.SetId();
                    }
                    
                    _OutputClass.MethodSignatures.Add(countSignature);
                }
                else
                {
                    ActivityMessages.AddWarning("Paging was specified but the 'GetCount' method couldn't be generated.",
                                               "The 'PagedGetAll' query type was absent");
                }
                
            }

            #endregion

            #region productRelationships

            // Every signature registered up to this point is flagged for UI publication; the
            // resolved-query methods, private related-child methods and related-parent methods
            // added below are not.
            if (_OutputClass.MethodSignatures != null)
            {
                foreach (MethodSignature mSign in _OutputClass.MethodSignatures)
                {
                    mSign.UsageType = Flags.Set(mSign.UsageType, ModelUsageTypes.UIPublication);
                }    
            }
            
            #endregion

            #region  Create Resolved query Methods

            // Properties and backing fields from resolved and related-child relationships are
            // gathered here and written only after both loops, once all their names have been
            // taken from SignatureManager.
            List<ClassField> childFields = new List<ClassField>(6);
            List<ClassProperty> childProperties = new List<ClassProperty>(6);

            #region Resolved query Methods

            // Middle-entity names of resolved many-to-many queries; a one-to-many child
            // relationship to any of these entities is skipped later so the same collection is not
            // generated twice.
            List<string> ResolvedClassMembers = new List<string>();

            foreach (DataProviderMethodSignature dpMethod in _DataProviderResolvedQueryMethod)
            {

                // Recorded before the field-count check, so a compound relationship also
                // suppresses the matching child relationship even though it generates nothing
                // itself.
                ResolvedClassMembers.Add(dpMethod.RelationshipResolutionInfo.MiddleEntity);

                //Only single field matches are processed, compound field matches are not
                List<OneToManyFieldPair> foreignKeyReferences = dpMethod.ExpressedRelationship.FieldRelationships;
                // Only single-field relationships are resolved; compound keys produce a warning
                // and no member.
                if (foreignKeyReferences.Count == 1)
                {

                    ClassMainLine.AppendLine();

                    bool methodHasCustomName;
                    DataProviderMethodSignature msClone;
                    // Names the business method, possibly from a query descriptor, and rewrites a
                    // clone of the provider method so its first input takes this entity's key
                    // field; msClone is null when that rewrite fails.
                    MethodSignature bizMethod = this.CreateResolvedQueryBusinessMethod(SignatureManager, dpMethod, out msClone, out methodHasCustomName);
                    
                    if (msClone != null)
                    {
                        // Written as an instance method (isStatic false) reading inputs from
                        // private fields, so the generated call passes this object's own key
                        // value.
                        StringBuilder methodCodeText = GetDataProviderCall(ref bizMethod, msClone, KEYWORD_PUBLIC, false, false, MethodSignature.ParameterInputTypes.PrivateField);
                        AppendClassMember(methodCodeText, ClassMainLine);

                        string privatePropertyName = null;
                        string description = null;

                        //Get name from query descriptors
                        if (_DataEntityClass.QueryDescriptors != null)
                        {
                            // Property names are looked up under the method's final, already
                            // uniquified name.
                            string targetSummary = QueryDescriptor.DeriveTargetSummary(
                                QueryDescriptor.TargetSummaryActions.ClassPropertyNameChange, _OutputClass.Name,
                                ClassTypes.PrimaryModel, bizMethod.Name); //Using the 'final' name

                            privatePropertyName = GetResolvedQueryCustomName(targetSummary, _DataEntityClass.QueryDescriptors, out description);
                        }

                        //If not found, use return type name to create name
                        if (privatePropertyName == null)
                        {
                            // A custom method name would be lost if the property were named from
                            // the return type, so the property becomes P_ plus the method name,
                            // for example method GetBuyers gives P_GetBuyers, and an information
                            // message suggests naming it.
                            if (methodHasCustomName)
                            {
                                //So as to not lose the method name, give it a prefix
                                privatePropertyName = "P_" + bizMethod.Name;
                                ActivityMessages.AddInformation("a property derived from a named method has a default name. consider naming the property as well", privatePropertyName);
                            }
                            else
                            {
                                // The default property name is the plural of the returned item
                                // type name, as CLRNamingManager.GetPluralForm produces it.
                                privatePropertyName = dpMethod.ReturnType.ItemTypeName;
                                privatePropertyName = CLRNamingManager.GetPluralForm(privatePropertyName);
                            }
                        }

                        // Made unique against the names already taken in this class.
                        privatePropertyName = SignatureManager.GetUniqueSignature(new List<string> { privatePropertyName }, privatePropertyName).ToString();

                        //Create class property
                        ClassField fieldDetails;
                        // Wraps the method in a property with a backing field; fieldDetails
                        // receives that field.
                        ClassProperty childProperty = ClassProperty.WrapMethodInProperty(bizMethod, bizMethod.ReturnType, privatePropertyName, out fieldDetails, _OutputClass.Name);
                        // Marking the field as an entity collection keeps
                        // AddFieldInstantiationStatment from copying it in the data-entity
                        // constructor and in Load.
                        fieldDetails.IsEntityCollection = true;

                        //Hold until we've cleared the signature space
                        childFields.Add(fieldDetails);
                        childProperties.Add(childProperty);

                    }
                    else
                    {
                        // Reached when GetResolvedQueryCallerMethod could not match or rename the
                        // key input; no member is written for this relationship.
                        ActivityMessages.AddError("couldn't create Resolved query", "CreateResolvedQueryBusinessMethod(SignatureManager, ms, out msClone, out methodHasCustomName) returned a null 'msClone'");
                    }

                }
                else
                {
                    ActivityMessages.AddWarning("Resolved Many to Many functionality will not be generated",
                                 " Resolved Many to Many can only be generated for single field relationships");
                }
            }

            #endregion

            #region RelatedMethods and AncestralProperties


            //First handle standard one to many relationships
            foreach (DataProviderMethodSignature dpm in _MethodsToRelateToChildEntities)
            {
                //Exclude inherited relationships and those already found in a Resolved query relationship
                if (dpm.ExpressedRelationship.Reason != RelationshipReasonTypes.Inherited
                    && !ResolvedClassMembers.Contains(dpm.ExpressedRelationship.ManyEntityName))
                {

                    ClassField fieldDetails;
                    ClassProperty childProperty;
                    // Writes a private method returning the list of related child entities and
                    // builds the property and backing field that wrap it.
                    StringBuilder methodCodeText = GetRelatedChildEntity(dpm, out fieldDetails, out childProperty, SignatureManager);

                    // Prefixes the description, so one side Customer and many side Order give
                    // 'Relates Customer to Order. ' followed by the previous description.
                    dpm.Description = string.Format("Relates {0} to {1}. {2}",
                                                dpm.ExpressedRelationship.OneEntityName, dpm.ExpressedRelationship.ManyEntityName, dpm.Description);

                    // Same collection marking as for resolved properties, so field copying skips
                    // it.
                    fieldDetails.IsEntityCollection = true;

                    //Hold until we've cleared the signature space
                    childFields.Add(fieldDetails);
                    childProperties.Add(childProperty);

                    // Written through WritePrivateMethod rather than AppendClassMember.
                    WritePrivateMethod(methodCodeText, ClassMainLine);
                }
            }


            // Each property is added to the model and its text placed at the class's property
            // placeholder rather than at the current end of the buffer.
            foreach (ClassProperty cp in childProperties)
            {
                _OutputClass.Properties.Add(cp);
                CodeCreator.StatementWriter(cp.CreateText(), ClassMainLine, TEXT_PLACEHOLDER_CLASS_MEMBERSPROPERTIES);
            }

            // Backing fields go to the field placeholder in the same way.
            foreach (ClassField cf in childFields)
            {
                _OutputClass.Fields.Add(cf);
                // The field's initial value text is passed through SafeRuntimeName.GetSafeName
                // with the class name as the name to avoid.
                CodeCreator.StatementWriter(GetFieldDefinition(cf, cf.TypeName, SafeRuntimeName.GetSafeName(cf.Value, new string[] { ClassName })), ClassMainLine, TEXT_PLACEHOLDER_CLASS_MEMBERSFIELDS);
            }


            //Now process ancestral entities

            foreach (DataProviderMethodSignature dpm in _MethodsToRelateToParentEntities)
            {

                if (dpm.ExpressedRelationship.Reason != RelationshipReasonTypes.Inherited)
                {
                    
                    StringBuilder methodCodeText=null;
                    try
                    {
                        // Returns null text for relationships whose reason is Primary, and when
                        // the parent or its key method is missing.
                        methodCodeText = GetRelatedParentEntityMethod(dpm, SignatureManager);
                    }
                    catch(Exception err)
                    {
                        // Any failure is rethrown with context, keeping the original as the inner
                        // exception, and ends generation of this class.
                        throw new Exception("Error processing for related entity methods: GetRelatedParentEntityMethod call failed", err);
                    }

                    // Null or empty text means no method was produced for this relationship, so
                    // nothing is appended.
                    if (methodCodeText!=null && methodCodeText.Length>0)
                    {
                        AppendClassMember(methodCodeText, ClassMainLine);
                    }
                }   
                else
                {
                    //these methods have been modified in the dataprovider signatures
                    //to ensure we have information about inherited field mappings
                    //we use this information to set the inherited field options
                    
                    TransferInheritedFieldAssets(dpm);
                }
            }
            #endregion

            #endregion

            #endregion

            #region Region CloseTag

            // Closes the Public Methods region opened before GetAll.
            AppendClassMember(GetEndRegion(), ClassMainLine);

            #endregion

            #region Append Event Hooks

            // The operation-executed event segment is only added to a class with no generated base
            // class, and only when AddOperationExecutedEventDefinition is set.
            if (baseClass == null && AddOperationExecutedEventDefinition)
            {
                AppendClassMember(QueriesAndMethods.OperationExecutedEventSegment, ClassMainLine); //this is to ensure we don't call a field with the same name
            }

            #endregion

            #region Related ref methods

            // Reference-type information the data provider holds for this class, if any.
            RefTypeInfo refInfo = RefTypeInfo.Find(_OutputClass.Name, _DataProvider.ReferenceTypes);

            if (refInfo != null)
            {
                // All four of the ID and name method and type names must be present; otherwise a
                // warning is logged and no reference-type methods are written.
                if (!string.IsNullOrEmpty(refInfo.GetIDMethodName) &&
                !string.IsNullOrEmpty(refInfo.GetNameMethodName) &&
                !string.IsNullOrEmpty(refInfo.IDTypeName) &&
                !string.IsNullOrEmpty(refInfo.NameTypeName))
                {
                    // The class must also have properties over fields named exactly ID and Name;
                    // if either is missing nothing is written and no warning is logged.
                    ClassProperty idProperty = _OutputClass.Properties.Find(cp => cp.EncapsulatedField.Name == "ID");
                    ClassProperty nameProperty = _OutputClass.Properties.Find(cp => cp.EncapsulatedField.Name == "Name");

                    if (idProperty != null && nameProperty != null)
                    {
                        // The ID property's type alias replaces T, so an alias int gives
                        // IInstanceIdentifier<int>; the template holds no other capital T, so only
                        // the type argument changes.
                        if (InterfacesImplemented == null)
                        {
                            InterfacesImplemented = new string[] {
                                "IInstanceIdentifier<T>".Replace("T", MetaType.GetAlias(idProperty.ReturnType.TypeName))
                            };
                            
                        }
                        else
                        {
                             InterfacesImplemented.Add("IInstanceIdentifier<T>".Replace("T", MetaType.GetAlias(idProperty.ReturnType.TypeName)));
                        }

                        // Records on the model that the class carries the reference-type members.
                        _OutputClass.IsRef = true;

                        AppendClassMember(CodeCreator.GetStartRegion("Reference Type Methods"), ClassMainLine);

                        // Default-value texts for the ID and name types fill the default
                        // placeholders in the GetID and GetName templates.
                        string idTypeDefault = MetaType.GetDefaultAsString(refInfo.IDTypeName);
                        string nameTypeDefault = MetaType.GetDefaultAsString(refInfo.NameTypeName);

                        // The entity name, method names and both type names are substituted into
                        // each template.
                        AppendClassMember(this.GetRefTypeGetIDMethod(refInfo.EntityName,
                            refInfo.GetIDMethodName, refInfo.IDTypeName,
                            refInfo.NameTypeName, idTypeDefault), ClassMainLine);
                        
                        AppendClassMember(this.GetRefTypeGetNameMethod(refInfo.EntityName,
                            refInfo.GetNameMethodName, refInfo.IDTypeName,
                            refInfo.NameTypeName, nameTypeDefault), ClassMainLine);
                        
                        AppendClassMember(CodeCreator.GetEndRegion(), ClassMainLine);
                    }
                }
                else
                {
                    // Reached when any of the four names is empty.
                    ActivityMessages.AddWarning("The GetID and the GetName methods required for the Reference Type Marker feature will not be created",
                        "The GetID and/or GetName methods may have been renamed");
                }                
            }
            #endregion

            #region Insert Interface Implementation code

            // Writes the delayed interface list, which now includes any IInstanceIdentifier added
            // above.
            InsertImplementationList(InterfacesImplemented, ClassMainLine);

            #endregion

            #region Copy from other(s) method - if first item valid, copy over else create empty instance

            // Load needs the primary-key query; without one no Load method exists, matching the
            // key constructor being skipped.
            if (_HasPrimaryQueryMethod)
            {
                // Load is written through WritePrivateMethod after every public member.
                WritePrivateMethod(this.GetLoadMethod(rClass, this._DataProvider, classHierarchy), ClassMainLine);
            }
            else
            {
                ActivityMessages.AddInformation("This entity has no primary keys");
            }
            #endregion

            // The class text with all generated members placed.
            return ClassMainLine;
        }

        #endregion

        #region Private Methods

        #region Count methods

        /// <summary>
        /// Computes the new-modifier flag and a matching DataObjectMethod attribute for a count
        /// signature. The attribute is added to the signature's list and then removed again, so the
        /// list ends unchanged apart from a null list becoming empty; the caller receives the
        /// attribute through ca and passes it on explicitly.
        /// </summary>
        private void GetCodeAttributesBasedOnInheritanceVisibility(MethodSignature countMethodSignature, out bool requiresNewModifier, out CodeAttribute ca)
        {
            // True when the signature hides an operation somewhere in _ClassHierarchy, which
            // GetClass must already have set.
            requiresNewModifier = MethodSignature.HideBaseOperation(countMethodSignature, _ClassHierarchy);
            ca = null;

            // An attribute is only sought when the method hides a base member; otherwise ca stays
            // null.
            if (requiresNewModifier)
            {
                ca = GetDataObjectMethodCodeAttribute(countMethodSignature.UsageType);
                if (ca != null)
                {
                    if (countMethodSignature.CodeAttributes == null)
                    {
                        countMethodSignature.CodeAttributes = new List<CodeAttribute>();
                    }
                    countMethodSignature.CodeAttributes.Add(ca);
                }
            }

            if (ca != null)
            {
                countMethodSignature.CodeAttributes.Remove(ca);
            }
        }

        /// <summary>
        /// Builds a count overload from countSourceMethod under the count name, writes it into
        /// mainLine and returns its signature for the caller to register.
        /// ensureCompletePagingSignature is true only when the source is a provider count
        /// companion.
        /// </summary>
        private MethodSignature CreateAndWriteLocalQueryCountMethod(StringBuilder mainLine, MethodSignature countSourceMethod,
                                                                    string getCountMethodName, bool ensureCompletePagingSignature)
        {
            MethodSignature countMethod = new MethodSignature(countSourceMethod, getCountMethodName);
            // Total-count return type; the argument true differs from the false used by
            // CreateEntityCount for the public count.
            countMethod.ReturnType = DataPaging.GetTotalCountAsReturnType(true);

            if (ensureCompletePagingSignature)
            {
                DataPaging.EnsureRowNumberParameters(countMethod.InputParameters);
            }

            bool requiresNewModifier;
            CodeAttribute ca;
            GetCodeAttributesBasedOnInheritanceVisibility(countMethod, out requiresNewModifier, out ca);

            mainLine.AppendLine();
            // callingMethodIsParameterless is false, so no placeholder declarations are written
            // and the overload forwards its own parameters.
            AppendClassMember(GetEntityCountMethodText(countMethod, ca, requiresNewModifier, getCountMethodName, countSourceMethod, false), mainLine);

            return countMethod;
        }

        /// <summary>
        /// Signature for the parameterless public count: no inputs, EntityCount query type and
        /// Select usage.
        /// </summary>
        private MethodSignature CreateEntityCount(string getCountMethodName)
        {
            return new MethodSignature(DataPaging.GetTotalCountAsReturnType(false), getCountMethodName, null,
                                       DataCentricOperationTypes.EntityCount, ModelUsageTypes.Select);
        }

        #endregion

        #region Resolved queries

        /// <summary>
        /// Chooses the business method name for a resolved query, builds the rewritten provider
        /// clone, and returns a business signature with no inputs under a unique name.
        /// customNameFound tells the caller whether a descriptor supplied the name.
        /// </summary>
        private MethodSignature CreateResolvedQueryBusinessMethod(MemberSignatureManager SignatureManager, DataProviderMethodSignature ms,
                                                                  out DataProviderMethodSignature msClone, out bool customNameFound)
        {
            MethodSignature bizMethod = null;
            string methodName = null;
            string description = null;
            customNameFound = false;

            // Without query descriptors on the data entity the default name is used.
            if (_DataEntityClass.QueryDescriptors != null)
            {
                string targetSummary = QueryDescriptor.DeriveTargetSummary(
                    QueryDescriptor.TargetSummaryActions.ClassRelationshipMethodNameChange, _OutputClass.Name,
                    ClassTypes.PrimaryModel, ms);

                methodName = GetResolvedQueryCustomName(targetSummary, _DataEntityClass.QueryDescriptors, out description);
            }

            // The default name is Get plus the returned item type, for example GetProduct for item
            // type Product.
            if (methodName == null)
            {
                methodName = GET_ENTITYCREATOR_METHODNAME_TEXT_PREFIX + ms.ReturnType.ItemTypeName;
            }
            else
            {
                customNameFound = true;
            }

            msClone = null;

            // A failure is logged with a hint about externally created XML and msClone stays null,
            // which the caller reports as an error and skips.
            try
            {
                msClone = GetResolvedQueryCallerMethod(ms);
            }
            catch (Exception err)
            {
                ActivityMessages.AddError(ExceptionWriter.GetMessages(err).Append(" .Was Xml externally created?").ToString());
            }

            // Passing null additional parameters leaves the business method without inputs; its
            // key comes from the instance.
            bizMethod = ConvertToInternallySourcedMethodSignature(ms, methodName, null);

            List<string> existingNames = new List<string>(1);
            existingNames.Add(methodName);
            // existingNames holds only the candidate name, and the manager returns a name not yet
            // used in this class.
            bizMethod.Name = SignatureManager.GetUniqueSignature(existingNames, methodName).ToString();

            if (description != null)
            {
                bizMethod.Description = description;
            }

            return bizMethod;
        }

        /// <summary>
        /// Returns the name the resolved-query naming descriptor gives for targetSummary under the
        /// current provider, plus its description; both are null when no such descriptor exists.
        /// </summary>
        private string GetResolvedQueryCustomName(string targetSummary, List<QueryDescriptor> queryDescriptors, out string targetOutputDescription)
        {
            // A null or empty summary is rejected before any lookup.
            InputValidator.ArgumentNullOrEmptyCheck(targetSummary, "targetSummary");

            string customName;
            QueryDescriptor queryDescriptor = QueryDescriptor.GetParentChildNamingForResolvedQueryDescriptor(queryDescriptors);

            if (queryDescriptor != null)
            {
                customName = QueryDescriptor.GetTargetOutputValue(ParentGenerator.ProviderName, targetSummary, queryDescriptor, out targetOutputDescription);
            }
            else
            {
                customName = null;
                targetOutputDescription = null;
            }

            return customName;
        }

        /// <summary>
        /// Clones a resolved-query provider method and renames its first input from the many-side
        /// field to the one-side field of the matching child relationship, so Order's CustomerId
        /// becomes Customer's Id and the call can be fed from this entity's own key. Returns null
        /// when no matching field pair is found or the rename throws.
        /// </summary>
        private DataProviderMethodSignature GetResolvedQueryCallerMethod(DataProviderMethodSignature dpm)
        {
            if (dpm == null)
            {
                throw new InvalidOperationException("Resolved queries must use DataProviderMethodSignature types");
            }

            DataProviderMethodSignature dpmClone = new DataProviderMethodSignature(dpm);
            OneToManyFieldPair fieldPair = null;

            // Candidates are the data entity's child relationships whose many side is the same
            // entity as the query's.
            List<ClassRelationship> relationships = _DataEntityClass.ChildRelationships.FindAll(
                cr => cr.ManyEntityName == dpm.ExpressedRelationship.ManyEntityName);

            if (relationships != null)
            {
                // Among them, the one whose first field pair has a many-side field named like the
                // clone's first input.
                ClassRelationship relationship = relationships.Find(
                    cr => cr.FieldRelationships[0].ManyFieldName == dpmClone.InputParameters[0].Name);

                if (relationship != null)
                {
                    fieldPair = relationship.FieldRelationships[0];
                }
            }

            // Without a matching pair the clone is discarded and null returned.
            if (fieldPair != null)
            {
                try
                {
                    dpmClone.InputParameters[0].Name = fieldPair.OneFieldName;
                }
                catch
                {
                    dpmClone = null;
                }
            }
            else
            {
                dpmClone = null;
            }

            return dpmClone;
        }

        #endregion

        #region Related entities

        /// <summary>
        /// Builds a private method returning the list of child entities for a one-to-many
        /// relationship, registers its signature as private, and wraps it in a property whose
        /// backing field comes out through cf.
        /// </summary>
        private StringBuilder GetRelatedChildEntity(DataProviderMethodSignature dpm, out ClassField cf, out ClassProperty childProperty,
                                                    MemberSignatureManager signatureManager)
        {
            ClassRelationship relationship = dpm.ExpressedRelationship;

            string propertyName;
            // Also yields the property name, made unique through the same manager.
            string methodName = GetRelatedChildEntityMethodName(dpm, relationship, out propertyName, signatureManager);
            // Return type text is a generic list of the many-side entity.
            string returnTypeName = CodeCreator.CreateGenericListOfItemTypeText(relationship.ManyEntityName, null);

            StringBuilder methodContainer = GetMethodContainer(methodName, returnTypeName, null, true);

            // The relationship's field pairs turned into name maps for the call statement.
            List<Attribute> fieldPairs = relationship.FieldRelationships.ConvertAll<Attribute>(om => om);
            List<ExtendedAttribute> nameMaps = ExtendedAttribute.CopyAttributes(fieldPairs);

            // For each field of this class, the first map entry with the same name under ordinal
            // comparison is renamed to that field's property name, so the generated call reads the
            // property.
            foreach (ClassField field in _OutputClass.Fields)
            {
                for (int i = 0; i < nameMaps.Count; i++)
                {
                    Attribute nameMap = nameMaps[i];
                    if (field.Name.Equals(nameMap.Name, StringComparison.Ordinal))
                    {
                        nameMap.Name = field.NameAsProperty;
                        break;
                    }
                }
            }

            // The prefix 'return ', the many entity name and a dot are written before the call, so
            // the method returns the result of the many entity's static query.
            StringBuilder methodBody = dpm.GetMethodCallStatement(null, nameMaps, ";", MethodSignature.ParameterInputTypes.PrivateField,
                                                                  new string[] { "return ", relationship.ManyEntityName, "." });
            MethodBodyWriter(methodBody, methodContainer);

            // Marked as a collection whose items are the many-side entity in this namespace.
            ReturnType returnType = new ReturnType(returnTypeName, NAME_NAMESPACE_GENERIC_LIST_OF_ENTITY, true, relationship.ManyEntityName, NamespaceName);

            MethodSignature methodSignature = new MethodSignature(returnType, methodName, new List<ClassField>(), dpm.QueryType, ModelUsageTypes.Select);
            // Private, so only the wrapping property is exposed.
            methodSignature.IsPrivate = true;
            _OutputClass.MethodSignatures.Add(methodSignature);

            // The property wraps the private method; cf receives its backing field.
            childProperty = ClassProperty.WrapMethodInProperty(methodSignature, returnType, propertyName, out cf, _OutputClass.Name);

            return methodContainer;
        }

        /// <summary>
        /// For a relationship where this class is the many side, writes an instance method
        /// returning the parent entity by calling the parent's GetInstance with this object's
        /// foreign-key properties. Returns null text when the parent class or its key method is
        /// missing, and also for relationships whose reason is Primary, which write nothing and log
        /// nothing.
        /// </summary>
        private StringBuilder GetRelatedParentEntityMethod(DataProviderMethodSignature dpm, MemberSignatureManager SignatureManager)
        {
            ClassRelationship relationship = dpm.ExpressedRelationship;
            string parentEntityName = relationship.OneEntityName;
            // Parent looked up as a primary model in this namespace.
            RuntimeClass parentClass = ParentGenerator.GetSource().FindClass(parentEntityName, NamespaceName, ClassTypes.PrimaryModel);

            StringBuilder methodText = null;

            // The parent must exist and have a primary-key query.
            if (parentClass != null && parentClass.HasPrimaryQueryMethod)
            {
                string parentFullName = parentClass.GetFullName();
                MethodSignature parentGetInstanceMethod;
                string declarationPrefix = KEYWORD_PUBLIC;
                string namePrefix = string.Empty;

                if (relationship.Reason != RelationshipReasonTypes.Primary)
                {
                    // The parent's GetInstance signature: a PrimaryKeys query carrying the
                    // GetInstance usage flag.
                    parentGetInstanceMethod = parentClass.MethodSignatures.Find(
                        ms => ms.QueryType == DataCentricOperationTypes.PrimaryKeys && Flags.Is(ms.UsageType, ModelUsageTypes.GetInstance));

                    List<Attribute> fieldPairs = relationship.FieldRelationships.ConvertAll<Attribute>(om => om);
                    List<ExtendedAttribute> nameMaps = ExtendedAttribute.CopyAttributes(fieldPairs);
                    List<ClassField> nullableFields = new List<ClassField>(2);

                    for (int i = 0; i < nameMaps.Count; i++)
                    {
                        ExtendedAttribute newMap = nameMaps[i];
                        // A map's Value names the local field, looked up by ordinal name.
                        ClassField localField = _OutputClass.Fields.Find(iField => iField.Name.Equals(newMap.Value, StringComparison.Ordinal));

                        if (localField != null)
                        {
                            // Swaps the map so Name is the local property supplying the value and
                            // Value the parent field it feeds: Name Id, Value CustomerId becomes
                            // the CustomerId property name and Id.
                            string parentFieldName = newMap.Name;
                            newMap.Name = localField.NameAsProperty;
                            newMap.Value = parentFieldName;

                            // A nullable primitive key field is read through .Value and recorded,
                            // so the generated method first returns null when any such field has
                            // no value.
                            if (localField.IsNullable && MetaType.IsPrimitiveValueType(localField.TypeName))
                            {
                                newMap.Tag = ".Value";
                                nullableFields.Add(localField);
                            }
                        }
                    }

                    string description;
                    // Builds a name such as GetCustomerByCustomerId and its description from the
                    // swapped maps.
                    string methodName = GetRelatedParentEntityMethodName(namePrefix, relationship, nameMaps, SignatureManager, out description);

                    if (parentGetInstanceMethod != null)
                    {
                        // Null when no nullable fields were found, so no guard is written.
                        List<string> nullableFieldsCheck = GetNullableFieldsCheck(nullableFields);

                        // Starts from the parent's GetInstance signature and turns it into a
                        // parameterless instance method flagged RelatedParent and CustomQuery.
                        MethodSignature bizMethod = new MethodSignature(parentGetInstanceMethod, methodName);
                        bizMethod.QueryType = DataCentricOperationTypes.CustomQuery;
                        bizMethod.UsageType = ModelUsageTypes.RelatedParent;
                        bizMethod.InputParameters = new List<ClassField>(0);
                        bizMethod.IsStatic = false;
                        bizMethod.Description = description;

                        // Wraps the parent call with the guard lines passed as line items, inputs
                        // read from public properties through the name maps, and the parent's full
                        // type name as the call target.
                        methodText = bizMethod.WrapInternalCall(parentGetInstanceMethod, SPACING_CLASSMEMBER, SPACING_METHODSTATEMENT,
                                                                declarationPrefix, false, parentFullName, nullableFieldsCheck, null,
                                                                null, null, false, false, MethodSignature.ParameterInputTypes.PublicProperty,
                                                                null, InterceptBuilder, _OutputClass, nameMaps, false, _OutputClass,
                                                                true, true, null);
                        bizMethod.SetId();
                        _OutputClass.MethodSignatures.Add(bizMethod);
                    }
                    else
                    {
                        methodText = null;
                        ActivityMessages.AddWarning("Failed to create the method that returns the related parent", "Could not find the primary key method on the parent");
                    }
                }
            }
            else
            {
                // Logged when the parent class is missing or has no primary-key query.
                ActivityMessages.AddWarning("Failed to create the method that returns the related parent", "Could not find the parent entity");
            }

            return methodText;
        }

        /// <summary>
        /// For an inherited relationship, marks each local field that maps to a parent key or
        /// identity field with the matching inherited option, then lets
        /// ClassField.TransferInheritedOptions copy the parent's remaining options. Pairs whose
        /// local or parent field is not found are skipped.
        /// </summary>
        private void TransferInheritedFieldAssets(DataProviderMethodSignature dpm)
        {
            ClassRelationship relationship = dpm.ExpressedRelationship;
            string parentEntityName = relationship.OneEntityName;
            RuntimeClass parentClass = ParentGenerator.GetSource().FindClass(parentEntityName, NamespaceName, ClassTypes.PrimaryModel);

            if (parentClass != null && relationship.Reason == RelationshipReasonTypes.Inherited)
            {
                List<Attribute> fieldPairs = relationship.FieldRelationships.ConvertAll<Attribute>(om => om);
                List<ExtendedAttribute> nameMaps = ExtendedAttribute.CopyAttributes(fieldPairs);

                for (int i = 0; i < nameMaps.Count; i++)
                {
                    ExtendedAttribute newMap = nameMaps[i];
                    // Local field matched by the map's Value and parent field by its Name, both
                    // with ordinal comparison.
                    ClassField localField = _OutputClass.Fields.Find(iField => iField.Name.Equals(newMap.Value, StringComparison.Ordinal));
                    ClassField parentField = parentClass.Fields.Find(iField => iField.Name.Equals(newMap.Name, StringComparison.Ordinal));

                    if (localField != null && parentField != null)
                    {
                        if (parentField.InPrimaryKey)
                        {
                            localField.AddInheritedOption(ClassField.OptionNames.InPrimaryKey);
                        }

                        if (parentField.IsIdentity)
                        {
                            localField.AddInheritedOption(ClassField.OptionNames.IsIdentity);
                        }

                        // Runs for every matched pair, whether or not the key or identity options
                        // were added.
                        ClassField.TransferInheritedOptions(parentField, localField);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a guard that makes the generated method return null unless every nullable key
        /// field has a value. For fields with private names _a and _b the condition is (_a.HasValue
        /// &amp;&amp; _b.HasValue), wrapped by CodeCreator.StartIFNOT. Returns a one-item list, or
        /// null for an empty input.
        /// </summary>
        private List<string> GetNullableFieldsCheck(List<ClassField> primaryFields)
        {
            List<string> result;

            if (primaryFields.Count > 0)
            {
                StringBuilder checkStatement = new StringBuilder(100);
                StringBuilder condition = new StringBuilder(50);

                condition.Append('(');
                condition.Append(primaryFields[0].NameAsPrivateField).Append(".HasValue");

                for (int i = 1; i < primaryFields.Count; i++)
                {
                    condition.Append(" && ").Append(primaryFields[i].NameAsPrivateField).Append(".HasValue");
                }

                condition.Append(')');

                CodeCreator.StartIFNOT(SPACING_METHODSTATEMENT, condition.ToString(), checkStatement);
                checkStatement.AppendLine();
                checkStatement.Append(SPACING_SUBMETHODSTATEMENT).Append("return null;");
                CodeCreator.EndIF(SPACING_METHODSTATEMENT, checkStatement);

                result = new List<string>(1);
                result.Add(checkStatement.ToString());
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Builds Get, the prefix, the parent entity name, By and the first map name, then And
        /// before each further name: parent Customer with map CustomerId gives
        /// GetCustomerByCustomerId, and maps OrderId and LineNo on Order give
        /// GetOrderByOrderIdAndLineNo. The description lists the same names joined by ' and '.
        /// </summary>
        private string GetRelatedParentEntityMethodName(string namePrefix, ClassRelationship ExpressedRelationship,
                                                        List<ExtendedAttribute> tmpNameMaps, MemberSignatureManager SignatureManager,
                                                        out string description)
        {
            description = null;
            string entityName = ExpressedRelationship.OneEntityName;

            StringBuilder methodName = new StringBuilder(25).Append(GET_ENTITYCREATOR_METHODNAME_TEXT_PREFIX).Append(namePrefix).Append(entityName);
            StringBuilder fieldNames = new StringBuilder();

            string descriptionTemplate;

            // More than one map selects the multi-field description template.
            if (tmpNameMaps.Count > 1)
            {
                descriptionTemplate = Comments.Comment_GetParentEntity_2;
            }
            else
            {
                descriptionTemplate = Comments.Comment_GetParentEntity;
            }

            // With no maps the name is just Get plus the entity, and description stays null.
            if (tmpNameMaps != null && tmpNameMaps.Count > 0)
            {
                fieldNames.Append(tmpNameMaps[0].Name);
                methodName.Append("By").Append(tmpNameMaps[0].Name);

                for (int i = 1; i < tmpNameMaps.Count; i++)
                {
                    fieldNames.Append(" and ").Append(tmpNameMaps[i].Name);
                    methodName.Append("And").Append(tmpNameMaps[i].Name);
                }

                description = string.Format(descriptionTemplate, entityName, fieldNames.ToString());
            }

            // Made unique by the shared manager before returning.
            methodName = SignatureManager.GetUniqueSignature(methodName.ToString());
            return methodName.ToString();
        }

        /// <summary>
        /// Names the child method Get plus the many-side entity, made unique, and derives the
        /// property name by pluralising the part after Get; Order gives GetOrder and a property
        /// named from GetPluralForm of Order, also made unique.
        /// </summary>
        private string GetRelatedChildEntityMethodName(DataProviderMethodSignature dpm, ClassRelationship ExpressedRelationship,
                                                       out string PropertyName, MemberSignatureManager SignatureManager)
        {
            string entityName = ExpressedRelationship.ManyEntityName;
            string methodName = GET_ENTITYCREATOR_METHODNAME_TEXT_PREFIX + entityName;

            List<string> existingNames = new List<string>(1);
            existingNames.Insert(0, methodName);
            methodName = SignatureManager.GetUniqueSignature(existingNames, methodName).ToString();

            // The prefix is cut off by length, so whatever GetUniqueSignature produced after it is
            // what gets pluralised.
            PropertyName = CLRNamingManager.GetPluralForm(methodName.Substring(GET_ENTITYCREATOR_METHODNAME_TEXT_PREFIX.Length));
            PropertyName = SignatureManager.GetUniqueSignature(new List<string>(new string[] { PropertyName }), PropertyName).ToString();

            return methodName;
        }

        #endregion

        #region GetLoadMethod

        /// <summary>
        /// BizEntities.Load(int key);
        /// </summary>
        /// <returns></returns>
        private StringBuilder GetLoadMethod(RuntimeClass rclass, DataProviderBase dpMSign, List<RuntimeClass> baseClasses)
        {
            // The Load container gets the XML comment from Comments.CommentXML_Load inserted at
            // its start.
            StringBuilder returnStatementBuilder = GetMethodContainer(NAME_BIZ_CLASS_INIITALIZER, true);
            returnStatementBuilder.Insert(0, Comments.CommentXML_Load);

            StringBuilder bodyBuilder = this.GetLoadMethodBody(rclass, dpMSign, baseClasses);
            return MethodBodyWriter(bodyBuilder, returnStatementBuilder);
        }
        /// <summary>
        /// Make sure that the previously created GetBy method has 
        /// the right parameters available
        /// </summary>
        private StringBuilder GetLoadMethodBody(RuntimeClass rclass, DataProviderBase dpMSign, List<RuntimeClass> classHierarchy)
        {
            // Stays empty when there is no primary-key query; GetClass only calls this when one
            // exists.
            StringBuilder methodBodyStringBuilder = new StringBuilder(500);

            if (_DataProviderPrimaryKeyQueryMethod != null)
            {
                #region Concatenate data invocation parameters

                StringBuilder concatenatedData = new StringBuilder(500);

                // Arguments are the key parameters' property names: keys Id and Code build 'Id,
                // Code, ', and removing the last two characters leaves 'Id, Code'. With no key
                // parameters the call has no arguments.
                if (_DataProviderPrimaryKeyQueryMethod.InputParameters.Count > 0)
                {
                    #region Concatenate data invocation parameters

                    for (int i = 0; i < _DataProviderPrimaryKeyQueryMethod.InputParameters.Count; i++)
                    {
                        ClassField cf = _DataProviderPrimaryKeyQueryMethod.InputParameters[i];
                        concatenatedData.Append(cf.NameAsProperty).Append(", ");
                    }

                    //remove the trailing comma if necessary
                    concatenatedData.Remove(concatenatedData.Length - 2, 2);

                    #endregion
                }
                #endregion

                #region Data Assignment Statements

                methodBodyStringBuilder.AppendLine().Append(SPACING_METHODSTATEMENT);
                // Generated statement: a list of this class's items assigned from the current data
                // provider's key query, called with the key properties.
                CodeCreator.WriteGenericListOfItemTypeText(methodBodyStringBuilder, rclass.Name, dpMSign.Namespace).Append(" ").Append(NAME_DATA_COLLECTION).Append(" = ").Append(_DataProvider.GetCurrentDataProviderStatement()).Append('.').Append(_DataProviderPrimaryKeyQueryMethod.Name).Append('(').Append(concatenatedData).Append(");");
				
				methodBodyStringBuilder.AppendLine().Append(SPACING_METHODSTATEMENT);
				// The guard throws on an empty result before element 0 is read.
				methodBodyStringBuilder.Append(TEXT_EXCEPTION_STATEMENT_STRUCT_DB_CALL_INVALID);

                // Casts element 0 to the provider's item type into val, the variable the field
                // copies below read from.
                methodBodyStringBuilder.AppendLine().Append(SPACING_METHODSTATEMENT).Append(_DataProviderPrimaryKeyQueryMethod.ReturnType.ItemNamespace).Append('.').Append(_DataProviderPrimaryKeyQueryMethod.ReturnType.ItemTypeName).Append(" ").Append(NAME_COLLECTIONITEM).Append(" = ").Append('(').Append(_DataProviderPrimaryKeyQueryMethod.ReturnType.ItemNamespace).Append('.').Append(_DataProviderPrimaryKeyQueryMethod.ReturnType.ItemTypeName).Append(")(").Append(NAME_DATA_COLLECTION).Append("[0]);");

                methodBodyStringBuilder.AppendLine();
                // Copies each non-collection field from val into this instance, including fields
                // from later classes in the hierarchy.
                AddFieldInstantiationStatment(methodBodyStringBuilder, "val", classHierarchy);

                #endregion
            }
            return methodBodyStringBuilder;
        }

        #endregion

        #region Primary key constructor

        #region container

        /// <summary>
        /// Parameters are the primary-key query inputs; when a base-class parameter list is given,
        /// its parameters are merged in with AddUniqueAttributes and pre-construction statements
        /// are written for them. GetClass passes null, so the constructor takes the key inputs
        /// only.
        /// </summary>
        private StringBuilder GetPrimaryConstructorContainer(List<ClassField> baseClassParamList)
        {
            StringBuilder primaryKeyConstructor = new StringBuilder(100);

            List<ClassField> constructorParams = new List<ClassField>(_DataProviderPrimaryKeyQueryMethod.InputParameters);
            string preParameterInitializeStatement = null;

            if (baseClassParamList != null)
            {
                StringBuilder preParameterInitializeBuilder = new StringBuilder();
                Attribute.AddUniqueAttributes(constructorParams, baseClassParamList);
                WritePreConstructParameters(baseClassParamList, preParameterInitializeBuilder);
                preParameterInitializeStatement = preParameterInitializeBuilder.ToString();
            }

            StringBuilder sb = GetMethodParametersDefinition(constructorParams, true, false);
            primaryKeyConstructor = GetConstructor(new string[] { sb.ToString() }, false, preParameterInitializeStatement);
            return primaryKeyConstructor;
        }

        #endregion

        #region Body

        private StringBuilder GetPrimaryConstructorBody()
        {
            StringBuilder mainLine = new StringBuilder(300);
            // Assignments come before the Load call so the key properties are set when Load reads
            // them.
            mainLine.AppendLine().Append(GetPrimaryFieldAssignmentStatements()).AppendLine();
            mainLine.Append(SPACING_METHODSTATEMENT).Append(NAME_BIZ_CLASS_INIITALIZER).Append("();");
            return mainLine;
        }

        /// <summary>
        /// Writes one assignment per key parameter from its parameter name, to the property when
        /// fields are encapsulated and to the field otherwise.
        /// </summary>
        private StringBuilder GetPrimaryFieldAssignmentStatements()
        {
            StringBuilder mainLine = new StringBuilder(300);

            foreach (ClassField cf in _DataProviderPrimaryKeyQueryMethod.InputParameters)
            {
                // Sets Value on the provider key signature's own parameter objects as a side
                // effect.
                cf.Value = cf.NameAsParam;

                if (EncapsulateFields)
                {
                    mainLine.Append(SPACING_METHODSTATEMENT).Append(cf.NameAsProperty).Append(" = ").Append(cf.Value).AppendLine(";");
                }
                else
                {
                    mainLine.Append(SPACING_METHODSTATEMENT).Append(cf.Name).Append(" = ").Append(cf.Value).AppendLine(";");
                }
            }
            return mainLine;
        }

        #endregion

        #endregion

        #region Data object constructor

        #region Constructor

        #region Container

        /// <summary>
        /// Internal constructor whose single parameter is the data entity, in the parameter form
        /// the data class provides.
        /// </summary>
        private StringBuilder GetPrivateDataEntityBasedConstructorContainer()
        {
            //Generate private constructor
            StringBuilder InternalDataConstructorContainer = GetConstructor(new string[] { _DataEntityClass.GetAsParameterSignature().ToString() }, "internal", null);

            return InternalDataConstructorContainer;
        }

        #endregion

        #region body

        /// <summary>
        /// Generate Assignment and output statements - e.g. this.ID=input.ID;
        /// Here we don't use the GetBy method because there's no last-ditch effort 
        /// to load the data.
        /// </summary>
        private StringBuilder GetPrivateDataEntityBasedConstructorBody(List<RuntimeClass> classHierarchy)
        {

            StringBuilder body = new StringBuilder(500);

            // Name under which the data entity arrives in that constructor, as the data class
            // defines it.
            string InputVariableName = _DataEntityClass.GetAsDefaultInternalVariableName();

            AddFieldInstantiationStatment(body, InputVariableName, classHierarchy);

            return body;
        }

        /// <summary>
        /// Writes a copy statement for every field of this class and of each hierarchy entry from
        /// index 1 on, skipping fields marked as entity collections. Index 0 is not read here; this
        /// class's own fields come from FieldDefinitions.
        /// </summary>
        private void AddFieldInstantiationStatment(StringBuilder Mainline, string InputVariableName, List<RuntimeClass> classHierarchy)
        {
            foreach (ClassField cf in FieldDefinitions)
            {
                if (!cf.IsEntityCollection)
                {
                    WriteFieldinstantiation(Mainline, InputVariableName, cf);
                }
            }

            if (classHierarchy != null)
            {
                for (int i = 1; i < classHierarchy.Count; i++)
                {
                    RuntimeClass Source = classHierarchy[i];
                    foreach (ClassField cf in Source.Fields)
                    {
                        if (!cf.IsEntityCollection)
                        {
                            WriteFieldinstantiation(Mainline, InputVariableName, cf);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes one statement on a fresh line; property Name with input val gives 'Name =
        /// val.Name;'.
        /// </summary>
        private static void WriteFieldinstantiation(StringBuilder Mainline, string InputVariableName, ClassField cf)
        {
            string fieldNameAsProperty = cf.NameAsProperty;
			
			//it should be always on a new line.

            Mainline.AppendLine().Append(SPACING_METHODSTATEMENT);
            Mainline.Append(fieldNameAsProperty);

			Mainline.Append(" = ").Append(InputVariableName).Append('.').Append(fieldNameAsProperty).Append(";");

            Mainline.AppendLine();
        }

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Builds the static GetAll business method over a provider query and returns its text,
        /// with the signature through businessMethod.
        /// </summary>
        private StringBuilder GetStaticGetAll(MethodSignature mSign, out MethodSignature businessMethod)
        {
            businessMethod = new MethodSignature(mSign, GETALL_ENTITYCREATOR_METHODNAME_TEXT);
            // Return type moved into the business namespace using the entity groups.
            businessMethod.ReturnType = ReturnType.GetReturnTypeForNewNamespace(mSign.ReturnType, _NamespaceRoot,
                                                                                _EntityGroups);


            // Compared with ==, so only a usage exactly equal to PrimarySelect keeps
            // PrimarySelect; any other usage gets Select added.
            businessMethod.UsageType = Flags.Set(businessMethod.UsageType,
                                                     mSign.UsageType == ModelUsageTypes.PrimarySelect
                                                         ? ModelUsageTypes.PrimarySelect
                                                         : ModelUsageTypes.Select);

            businessMethod.IsStatic = true;

            
            // GetDataProviderCall registers the signature on the output class.
            return this.GetDataProviderCall(ref businessMethod, mSign, KEYWORD_PUBLIC, true, false, MethodSignature.ParameterInputTypes.Parameter);
        }

        /// <summary>
        /// Creates the business signature for an instance-based operation, writes its static
        /// wrapper into classMainLine at once, and returns the parameter-based static method for
        /// the caller to append, so the wrapper comes first in the output.
        /// </summary>
        private StringBuilder GetWrappedInstanceBasedBusinessMethods(MethodSignature iMs, StringBuilder classMainLine,
                                                                     bool useReturnTypeFullName,
                                                                     bool useParameterTypeFullName,
                                                                     MethodSignature bizGetInstanceMethod,
                                                                     out MethodSignature bizMethod,
                                                                     out MethodSignature caller)
        {

            bizMethod = this.GetBusinessMethodSignatureFromDataProviderSignature(iMs, null);
            bizMethod.CodeAttributes = MethodAttributes;

            CreateInstanceBasedInternalMethodCall(classMainLine, bizMethod, MethodSignature.ParameterInputTypes.PublicProperty,
                                                  useReturnTypeFullName, useParameterTypeFullName, bizGetInstanceMethod, out caller);

            return GetDataProviderCall(ref bizMethod, iMs, KEYWORD_PUBLIC, true, true, MethodSignature.ParameterInputTypes.Parameter);
        }

        /// <summary>
        /// Updates have two inputs; old and new instance
        /// </summary>
        private StringBuilder GetUpdateMethods(MethodSignature mSign, StringBuilder classMainLine,
                                                                     out MethodSignature bizMethod,
                                                                     out MethodSignature caller)
        {
            //compute the how to setup the incoming class property variables
            List<ClassField> additionalParameters;

            // For optimistic updates, provider inputs whose names match no field of this class,
            // inherited fields included, become explicit parameters of the instance Update: inputs
            // Id, Name and Stamp against fields Id and Name leave just Stamp. Plain updates take
            // no parameters.
            if (mSign.QueryType == DataCentricOperationTypes.OptimisticUpdate)
            {
                additionalParameters = new List<ClassField>(mSign.InputParameters.Count);
                List<ClassField> locallyDeclaredFields = _OutputClass.GetAllFields(ParentGenerator.GetSource()); 
            
                bool fieldInThisClass;
            
                foreach (ClassField iField in mSign.InputParameters)
                {
                    fieldInThisClass = false;
            
                    foreach (ClassField localField in locallyDeclaredFields)
                    {
                        if (iField.Name.Equals(localField.Name, StringComparison.Ordinal))
                        {
                            fieldInThisClass = true;
                            break;
                        }
                    }
                    if (!fieldInThisClass)
                    {
                        additionalParameters.Add(iField);
                    }    
                }
                
            }
            else
            {
                additionalParameters = new List<ClassField>();    
            }


            // Named Update with only those extra inputs; all other values come from the instance's
            // public properties.
            bizMethod = ConvertToInternallySourcedMethodSignature(mSign, UPDATE_ENTITYCREATOR_METHODNAME_TEXT, additionalParameters);
            bizMethod.IsStatic = false;

            
            // The wrapper is a static Update taking the instance, written before the instance
            // method.
            CreateInstanceBasedInternalMethodCall(classMainLine, bizMethod, MethodSignature.ParameterInputTypes.PublicProperty,
                                                   false, false, null, out caller);

            // Written non-static as a non-query, reading inputs from public properties.
            return GetDataProviderCall(ref bizMethod, mSign, KEYWORD_PUBLIC, false, true, MethodSignature.ParameterInputTypes.PublicProperty);
        }

        /// <summary>
        /// Builds an instance method named Get plus the return item type over a provider method.
        /// </summary>
        private StringBuilder GetGetParentEntityMethods(MethodSignature mSign, StringBuilder ClassMainLine,
                                                                            out MethodSignature bizMethod)
        {
            bizMethod = ConvertToInternallySourcedMethodSignature(mSign, this.GetMethodNameForParentEntity(mSign), null);
            bizMethod.IsStatic = false;

            return GetDataProviderCall(ref bizMethod, mSign, KEYWORD_PUBLIC, false, false, MethodSignature.ParameterInputTypes.PublicProperty);
        }

        private string GetMethodNameForParentEntity(MethodSignature mSign)
        {
            return GET_ENTITYCREATOR_METHODNAME_TEXT_PREFIX + mSign.ReturnType.ItemTypeName;
        }
        
        /// <summary>
        /// Copies a signature under a new name, or its own when newMethodName is null or empty,
        /// moves the return type into the business namespace, and replaces its inputs with the
        /// given list or an empty one for null.
        /// </summary>
        private MethodSignature ConvertToInternallySourcedMethodSignature(MethodSignature mSign,
                                                                        string newMethodName, List<ClassField> AdditionalInputParameters)
        {
            MethodSignature bizMethod = new MethodSignature(mSign, string.IsNullOrEmpty(newMethodName) ? mSign.Name : newMethodName);
            bizMethod.ReturnType = ReturnType.GetReturnTypeForNewNamespace(mSign.ReturnType, _NamespaceRoot, _EntityGroups);

            if (AdditionalInputParameters==null)
            {
                AdditionalInputParameters = new List<ClassField>(0);
            }

            bizMethod.InputParameters = AdditionalInputParameters;

            return bizMethod;
        }

        /// <summary>
        /// Sets up the private method that calls the data provider
        /// </summary>
        /// <param name="classMainLine"></param>
        /// <param name="bizMethod"></param>
        /// <param name="inputType"></param>
        /// <param name="useReturnTypeFullName"></param>
        /// <param name="useParameterTypeFullName"></param>
        /// <param name="bizGetInstanceMethod"></param>
        private MethodSignature CreateInstanceBasedInternalMethodCall(StringBuilder classMainLine,
                                                               MethodSignature bizMethod,
                                                               MethodSignature.ParameterInputTypes inputType,
                                                               bool useReturnTypeFullName, bool useParameterTypeFullName,
                                                               MethodSignature bizGetInstanceMethod,
                                                               out MethodSignature caller)
        {

            // Starts from a copy of the business method; its inputs are replaced by one parameter
            // typed as the output class and named from the source entity in parameter form.
            caller = new MethodSignature(bizMethod, bizMethod.Name);

            string containingInstanceName = CLRNamingManager.GetIdentifierAsParameter(caller.SourceEntityName);
            ClassField cf = new ClassField(containingInstanceName, _OutputClass.Name, false, false, false, containingInstanceName,
                                           false, false, false, string.Format(Comments.Parameters_Current_Instance, containingInstanceName),
                                           false, -1, false, false, false, false, false, false, false);

            cf.NamespaceName = _OutputClass.Namespace;

            caller.InputParameters.Clear();
            caller.InputParameters.Add(cf);
            
            //this is to ensure that the developer doesn't get hoisted on the 
            //petard of a name clash.
            caller.UserDefinedType = "InstanceBasedCopy_87B_"; 

            
            // A second copy whose inputs are rewritten per operation so the wrapped call reads
            // them from the instance parameter.
            MethodSignature bizCaller = new MethodSignature(bizMethod, bizMethod.Name);
            string DeclarationPrefix = KEYWORD_PUBLIC;
            bool isStatic = true;

            // Target of the wrapped call; insert and key delete switch it to the class name.
            string methodOutputInvocationName = cf.Name;

            //Need customizations based on query type
            List<string> lineItemOverrides = null;

            List<string> postStatements = null;

            // Variable the wrapper returns; every branch except Insert sets it to value.
            string returnVariableName = NAME_DEFAULT_DATA_INSTANCE_NAME;

            const string NAME_METHODPARAMETERNAME_RETURNVALUE = "value";

            switch (caller.QueryType)
            {
                // Plain update: the wrapper is published to services and returns value.
                case DataCentricOperationTypes.Update:
                    caller.UsageType = Flags.Set(caller.UsageType, ModelUsageTypes.ServicePublication);
                    returnVariableName = NAME_METHODPARAMETERNAME_RETURNVALUE;
                    break;
                // Optimistic update: a primary update sets the wrapper's usage to PrimaryUpdate
                // plus ServicePublication, replacing its previous flags, and swaps the business
                // method's Update flag for PrimaryUpdate. A second instance parameter supplies the
                // original values.
                case DataCentricOperationTypes.OptimisticUpdate:

                    if (Flags.Is(bizMethod.UsageType, ModelUsageTypes.PrimaryUpdate))
                    {
                      caller.UsageType = ModelUsageTypes.PrimaryUpdate;
                      caller.UsageType = Flags.Set(caller.UsageType, ModelUsageTypes.ServicePublication);
                      bizMethod.UsageType = Flags.Replace(bizMethod.UsageType, ModelUsageTypes.Update, ModelUsageTypes.PrimaryUpdate);
                    }

                    // If the instance parameter is x, the original-values parameter is x_Original.
                    string OldValueParameterName = containingInstanceName + "_Original";

                    ClassField cfOldValue = new ClassField(OldValueParameterName, _OutputClass.Name, false, false, false, OldValueParameterName,
                                                           false, false, false, string.Format(Comments.Parameters_Original_Instance, containingInstanceName),
                                                           false, -1, false, false, false, false, false, false, false);
                    cfOldValue.NamespaceName = cf.NamespaceName;

                    caller.InputParameters.Add(cfOldValue);

                    // Value-copy inputs are read from the original instance under their target
                    // field names.
                    foreach (ClassField classField in bizCaller.InputParameters)
                    {
                        if (classField.IsValueCopy)
                        {
                            classField.ContainingInstanceName = cfOldValue.Name;
                            classField.Name = classField.TargetFieldName;

                        }
                    }

                    returnVariableName = NAME_METHODPARAMETERNAME_RETURNVALUE;

                    break;
                // Insert: the wrapper is named Insert; ref and out values are copied between the
                // instance and locals around the call, and computed fields are refreshed from a
                // reload when possible.
                case DataCentricOperationTypes.Insert:
                    
                    caller.Name = INSERT_ENTITYCREATOR_METHODNAME_TEXT;

                    if (Flags.Is(bizMethod.UsageType, ModelUsageTypes.PrimaryInsert))
                    {
                        caller.UsageType = Flags.Set(caller.UsageType, ModelUsageTypes.PrimaryInsert);
                        caller.UsageType = Flags.Set(caller.UsageType, ModelUsageTypes.ServicePublication);
                        bizMethod.UsageType = Flags.Replace(bizMethod.UsageType, ModelUsageTypes.Insert, ModelUsageTypes.PrimaryInsert);
                    }

                    
                    lineItemOverrides = new List<string>(1);
                    postStatements = new List<string>(1);

                    //the caller needs to be able to pass out the ref and output parameters
                    List<ClassField> refAndOutputFields = new List<ClassField>(5);
                    StringBuilder statementBuilder = new StringBuilder(50);

                    // For each ref or out input, a local is declared from the instance property
                    // before the call and written back to the property after it; out field Id on
                    // instance x gives a declaration set to x.Id and a post statement setting x.Id
                    // from the parameter-form name.
                    foreach (ClassField iField in bizMethod.InputParameters)
                    {
                        if (iField.IsOutput || iField.IsRef)
                        {
                            refAndOutputFields.Add(iField);

                            statementBuilder.Append(SPACING_METHODSTATEMENT);
                            iField.WriteDeclaration(statementBuilder).Append(" = ").Append(cf.Name).Append('.').Append(iField.NameAsProperty).Append(';');
                            lineItemOverrides.Add(statementBuilder.ToString());
                            // The shared builder is cleared after each statement so the next one
                            // starts empty.
                            statementBuilder.Length = 0;

                            postStatements.Add(Environment.NewLine);
                            postStatements.Add(string.Format("{0}//{1}", SPACING_METHODSTATEMENT, "Reassign ref and out parameters"));
                            postStatements.Add(statementBuilder.Append(SPACING_METHODSTATEMENT).Append(cf.Name).Append('.').Append(iField.NameAsProperty).Append(" = ").Append(iField.NameAsParam).Append(';').ToString());
                            statementBuilder.Length = 0;
                        }
                    }
                    
                    //retrieve and set up any computed data
                    
                    List<ClassField> computedFields = _OutputClass.Fields.FindAll(p => p.IsComputed);

                    // A reload needs both computed fields and the primary GetInstance method;
                    // newInstance is then fetched and each computed property copied from it to the
                    // instance.
                    if (computedFields.Count > 0 && bizGetInstanceMethod!=null)
                    {
                        string bizGetInstanceVariableName = "newInstance";
                        
                        // GetInstance inputs that are not ref or out fields are fed from the
                        // instance's properties; ref and out ones are left out of the map.
                        List<ExtendedAttribute> getInstanceNameMap = CreateNameMap(refAndOutputFields, bizGetInstanceMethod, cf.Name);
                        
                        StringBuilder sb = bizGetInstanceMethod.GetMethodCallStatement(null, MethodSignature.ParameterInputTypes.Parameter, getInstanceNameMap);
                        sb.Insert(0, bizGetInstanceMethod.ReturnType.GetDeclarationAssignment(bizGetInstanceVariableName,false,false, null));
                        sb.Insert(0, SPACING_METHODSTATEMENT);
                        sb.Append(';');

                        postStatements.Add(Environment.NewLine);
                        postStatements.Add(string.Format("{0}//{1}", SPACING_METHODSTATEMENT, "Reassign computed values"));
                        postStatements.Add(sb.ToString());
                        
                        foreach (ClassField cField in computedFields)
                        {
                            postStatements.Add(string.Format("{0}{1}.{2} = {3}.{4};", SPACING_METHODSTATEMENT, cf.Name, cField.NameAsProperty, bizGetInstanceVariableName, cField.NameAsProperty));
                        }

                    }


                    // Remaining inputs are read from the instance parameter.
                    foreach (ClassField iField in bizCaller.InputParameters)
                    {
                        if (!(iField.IsOutput || iField.IsRef))
                        {
                            iField.ContainingInstanceName = cf.Name;
                        }
                    }

                    methodOutputInvocationName = _OutputClass.Name;
                    break;

                // Key delete: a primary delete is renamed Delete and both signatures get
                // PrimaryDelete and ServicePublication; inputs are read from the instance.
                case DataCentricOperationTypes.PrimaryKeyDelete:
                    if (Flags.Is(bizMethod.UsageType,ModelUsageTypes.PrimaryDelete))
                    {
                        caller.Name = DELETE_ENTITYCREATOR_METHODNAME_TEXT;
                        caller.UsageType = Flags.Set(caller.UsageType, ModelUsageTypes.PrimaryDelete);
                        bizMethod.UsageType = Flags.Replace(bizMethod.UsageType, ModelUsageTypes.Delete, ModelUsageTypes.PrimaryDelete);
                        bizMethod.UsageType = Flags.Set(bizMethod.UsageType, ModelUsageTypes.ServicePublication);

                        caller.UsageType = Flags.Set(caller.UsageType, ModelUsageTypes.ServicePublication);
                    }
                    
                    foreach (ClassField iField in bizCaller.InputParameters)
                    {
                        if (!(iField.IsOutput || iField.IsRef))
                        {
                            iField.ContainingInstanceName = cf.Name;
                        }
                    }

                    methodOutputInvocationName = _OutputClass.Name;
                    returnVariableName = NAME_METHODPARAMETERNAME_RETURNVALUE;
                    break;
                default:
                    returnVariableName = NAME_METHODPARAMETERNAME_RETURNVALUE;
                    break;
            }

            // Every wrapper is written as static.
            caller.IsStatic = isStatic;

            string spacing = SPACING_CLASSMEMBER;

            // Class method attributes processed for this wrapper's templates.
            List<CodeAttribute> attributeList = CodeAttribute.ProcessForTemplates(caller, MethodAttributes);

            // Writes the wrapper calling bizCaller, with the overrides and post statements from
            // the switch and value as the return parameter name.
            AppendClassMember(caller.WrapInternalCall(bizCaller, spacing, SPACING_METHODSTATEMENT, DeclarationPrefix, 
                                                      isStatic, methodOutputInvocationName, 
                                                      lineItemOverrides, postStatements, 
                                                      NAME_METHODPARAMETERNAME_RETURNVALUE, CodeAttribute.Convert(attributeList), false, true, inputType, 
                                                      returnVariableName, InterceptBuilder, _OutputClass, null, false, _OutputClass,
                                                      useReturnTypeFullName, useParameterTypeFullName, null), 
                              classMainLine);



            return caller;
        }

        /// <summary>
        /// Maps each input of methodToCall that is not among locallyDeclaredFields to the text
        /// instance.Property, with this as the instance when none is given; input Code with
        /// instance x gives x.Code.
        /// </summary>
        private List<ExtendedAttribute> CreateNameMap(List<ClassField> locallyDeclaredFields, 
            MethodSignature methodToCall, string classInstanceName)
        {
            if (string.IsNullOrEmpty(classInstanceName))
            {
                classInstanceName = "this";
            }

            List<ExtendedAttribute> result = new List<ExtendedAttribute>(5);

            string assignmentValue;

            foreach (ClassField cf in methodToCall.InputParameters)
            {
                if (locallyDeclaredFields.Find(p=>p.Name.Equals(cf.Name,StringComparison.Ordinal))==null)
                {
                    assignmentValue = string.Format("{0}.{1}", classInstanceName, cf.NameAsProperty);
                    result.Add(new ExtendedAttribute(assignmentValue, cf.Name));
                }
            }

            return result;
        }

        private StringBuilder GetStaticGetAllBy(MethodSignature mSign)
        {
            MethodSignature def = null;
            const bool returnFullName = true;
            const bool parameterFullName = false;
            return GetDataProviderCall(ref def, mSign, KEYWORD_PUBLIC, returnFullName, parameterFullName, MethodSignature.ParameterInputTypes.Parameter);
        }

        /// <summary>
        /// Copies a provider signature, keeping its name when newName is empty, and gives it the
        /// business-namespace return type.
        /// </summary>
        private MethodSignature GetBusinessMethodSignatureFromDataProviderSignature(MethodSignature internalDataProviderCall, string newName)
        {
            ReturnType r = ReturnType.GetReturnTypeForNewNamespace(internalDataProviderCall.ReturnType, _NamespaceRoot, _EntityGroups);
            MethodSignature def = new MethodSignature(internalDataProviderCall, string.IsNullOrEmpty(newName) ? internalDataProviderCall.Name : newName) { ReturnType = r };
            return def;
        }

        /// <summary>
        /// Returns a DataObjectMethod attribute whose type argument comes from the first matching
        /// group, checked as select-like usages, then insert, delete and update; a usage in none of
        /// them gives null. A usage with flags from two groups takes the earlier group.
        /// </summary>
        private CodeAttribute GetDataObjectMethodCodeAttribute(ModelUsageTypes usageType)
        {
            CodeAttribute ca = new CodeAttribute("System.ComponentModel.DataObjectMethod");

            bool shouldReturn = false;

            if (Flags.IsAny(usageType, new ModelUsageTypes[] { ModelUsageTypes.PrimarySearch, 
                                                                ModelUsageTypes.PrimarySelect,
                                                                ModelUsageTypes.Select,
                                                                ModelUsageTypes.SimpleSearch, 
                                                                ModelUsageTypes.GetInstance,
                                                                ModelUsageTypes.PrimaryGetInstance}))
            {
                ca.AddParameter(null, "System.ComponentModel.DataObjectMethodType.Select", false);
                shouldReturn = true;
            }
            else if (Flags.IsAny(usageType, new ModelUsageTypes[] { 
                                                        ModelUsageTypes.PrimaryInsert, 
                                                        ModelUsageTypes.Insert}))
            {
                ca.AddParameter(null, "System.ComponentModel.DataObjectMethodType.Insert", false);
                shouldReturn = true;
            }
            else if (Flags.IsAny(usageType, new ModelUsageTypes[] { 
                                                                    ModelUsageTypes.Delete, 
                                                                    ModelUsageTypes.PrimaryDelete }))
            {
                ca.AddParameter(null, "System.ComponentModel.DataObjectMethodType.Delete", false);
                shouldReturn = true;
            }
            else if (Flags.IsAny(usageType, new ModelUsageTypes[] { 
                                                                    ModelUsageTypes.PrimaryUpdate, 
                                                                    ModelUsageTypes.Update}))
            {
                ca.AddParameter(null, "System.ComponentModel.DataObjectMethodType.Update", false);
                shouldReturn = true;
            }

            if (!shouldReturn)
            {
                ca = null;
            }

            return ca;
        }

        /// <summary>
        /// Writes one business method calling a provider method. A null businessMethodDefinition is
        /// first derived from the provider signature and handed back through the ref. The signature
        /// is registered on _OutputClass and gets the class method attributes, plus a
        /// DataObjectMethod attribute while its declaration is written when it hides a base
        /// operation. The body writer depends on isNonQuery, then a collection return type, then
        /// whether the provider method is cached.
        /// </summary>
        private StringBuilder GetDataProviderCall(ref MethodSignature businessMethodDefinition, 
                                                  MethodSignature dataProviderMethod, string declarationPrefix,
                                                  bool isStatic, bool isNonQuery,
                                                  MethodSignature.ParameterInputTypes inputType)
        {

            if (businessMethodDefinition == null)
            {
                businessMethodDefinition =
                    GetBusinessMethodSignatureFromDataProviderSignature(dataProviderMethod, null);
            }

            businessMethodDefinition.IsStatic = isStatic;
            businessMethodDefinition.CodeAttributes = MethodAttributes;
            // Registered here, so callers only add signatures they build outside this method.
            _OutputClass.MethodSignatures.Add(businessMethodDefinition);
            StringBuilder mainLine = new StringBuilder(300);

            // HideBaseOperation checks the signature against _ClassHierarchy; the result is also
            // passed to WriteConcreteClassDefinition.
            bool hideBaseOperation = MethodSignature.HideBaseOperation(businessMethodDefinition, _ClassHierarchy);
            CodeAttribute hideOverridedCallsBasedOnUsageType = null;
            if (hideBaseOperation)
            {
                hideOverridedCallsBasedOnUsageType = this.GetDataObjectMethodCodeAttribute(businessMethodDefinition.UsageType);
                if (hideOverridedCallsBasedOnUsageType!=null)
                {
                    if (businessMethodDefinition.CodeAttributes == null )
                    {
                        businessMethodDefinition.CodeAttributes = new List<CodeAttribute>();
                    }
                    businessMethodDefinition.CodeAttributes.Add(hideOverridedCallsBasedOnUsageType);
                }
                
            }

            // Both signatures and the provider return type share the class expression context
            // before any text is produced.
            businessMethodDefinition.ExpressionContext = _DefaultMethodExpressionContext;
            dataProviderMethod.ExpressionContext = _DefaultMethodExpressionContext;
            if (dataProviderMethod.ReturnType != null)
            {
                dataProviderMethod.ReturnType.MethodExpressionContext = _DefaultMethodExpressionContext;
            }

            MethodSignature.WriteConcreteClassDefinition(SPACING_CLASSMEMBER, declarationPrefix, isStatic, hideBaseOperation, mainLine, businessMethodDefinition,
                                        false, false);


            //The code attribute was only needed while writing the definition; remove it from the metadata again
            if (hideOverridedCallsBasedOnUsageType != null)
            {
                businessMethodDefinition.CodeAttributes.Remove(hideOverridedCallsBasedOnUsageType);
            }


            // Opening brace, then the body, then the closing brace at class-member spacing.
            mainLine.AppendLine().Append(SPACING_CLASSMEMBER).Append('{').AppendLine();
            if (isNonQuery)
            {
                mainLine.Append(GetDataProviderNonQueryCall(dataProviderMethod, businessMethodDefinition, inputType));
            }
            else if (businessMethodDefinition.ReturnType.IsCollection)
            {
                // IsDataSourceCached on the provider method selects the cached writers.
                if (dataProviderMethod.IsDataSourceCached)
                {
                    mainLine.Append(this.GetDataProviderCachedQueryCall(dataProviderMethod, businessMethodDefinition, inputType));
                }
                else
                {
                    mainLine.Append(this.GetDataProviderQueryCall(dataProviderMethod, businessMethodDefinition, inputType));
                }
            }
            else
            {
                if (dataProviderMethod.IsDataSourceCached)
                {
                    mainLine.Append(this.GetDataProviderCachedQueryCallForSingleInstance(dataProviderMethod, businessMethodDefinition, inputType));
                }
                else
                {
                    mainLine.Append(this.GetDataProviderQueryCallForSingleInstance(dataProviderMethod, businessMethodDefinition, inputType));
                }
            }

            mainLine.AppendLine().Append(SPACING_CLASSMEMBER);
            mainLine.Append('}');

            return mainLine;
        }

        
        /// <summary>
        /// Generated body for a provider method returning a collection: call the provider into the
        /// data collection, run the operation-executed hook, declare a null result, fill it when
        /// the data is not null or create an empty one otherwise, then return it. Extra result sets
        /// in the return type become their own lists, wrapped with the main list in a
        /// multi-result-set object.
        /// </summary>
        private StringBuilder GetDataProviderQueryCall(MethodSignature dataProviderMethod, MethodSignature businessCaller,
                                                    MethodSignature.ParameterInputTypes inputType)
        {


            StringBuilder mainLine = new StringBuilder(300);

            ReturnType returnTypeFromDataLayer = dataProviderMethod.ReturnType;

            // Extra result sets exist when the provider return type lists subtypes.
            bool includeAdditionalResultSet = returnTypeFromDataLayer.SubTypes != null && returnTypeFromDataLayer.SubTypes.Count > 0;


            mainLine.AppendLine().Append(SPACING_METHODSTATEMENT);
            returnTypeFromDataLayer.WriteDeclaration(mainLine, NAME_DATA_COLLECTION, false);
            mainLine.Append(" = ").Append(_DataProvider.GetCurrentDataProviderStatement()).Append('.').Append(dataProviderMethod.GetMethodCallStatement(null, inputType, null)).Append(";").AppendLine();
            mainLine.AppendLine();

            WriteOnOperationExecutedMethod(BaseClassCreator.SPACING_METHODSTATEMENT,
                                    _DataProvider,
                                    mainLine, NAME_DATA_COLLECTION,
                                    dataProviderMethod, true, FireOnOperationExecutedEvent);

            string declarationVariableName = null;
            StringBuilder assignmentMainLine = null;

            // With structured intercepts the result declaration goes into the intercept's
            // pre-statement and the return into its post-statement; otherwise both go into the
            // main body.
            if (UseStructuredIntercepts)
            {
                InterceptBuilder.WriteStart();
                assignmentMainLine = InterceptBuilder.PreStatment;
                StringBuilder returnMainLine = InterceptBuilder.PostStatment;
            }
            else
            {
                assignmentMainLine = mainLine;
            }

            // With extra result sets the main list's item type is the base type's item name.
            string returnTypeItemDataTypename = (includeAdditionalResultSet) ? returnTypeFromDataLayer.BaseType.ItemTypeName : returnTypeFromDataLayer.ItemTypeName;
            string returnTypeItemNamespace = businessCaller.ReturnType.ItemNamespace;
            string businessCallerReturnTypeFullname = businessCaller.ReturnType.GetFullItemTypeName().ToString();

            //Initialize output collections
            if (includeAdditionalResultSet)
            {
                // Declares the multi-result variable and the main list, both null, and returns the
                // multi-result variable.
                declarationVariableName = NAME_ITEM_MULTISET;
                assignmentMainLine.Append(SPACING_METHODSTATEMENT).Append(returnTypeFromDataLayer.GetDeclaration(NAME_ITEM_MULTISET,false,true,returnTypeItemNamespace)).Append(" = null;").AppendLine().AppendLine();
                assignmentMainLine.Append(SPACING_METHODSTATEMENT);
                CodeCreator.WriteGenericListOfItemTypeText(assignmentMainLine, returnTypeItemDataTypename, returnTypeItemNamespace).Append(" ").Append(NAME_ITEM_COLLECTION).Append(" = null;").AppendLine();
            }
            else
            {
                declarationVariableName = NAME_ITEM_COLLECTION;

                assignmentMainLine.Append(SPACING_METHODSTATEMENT).Append(returnTypeFromDataLayer.GetDeclaration(NAME_ITEM_COLLECTION,false,true,returnTypeItemNamespace)).Append(" = null;").AppendLine();
            }



            //Evaluate collection and retrieve records from data layer
            if (UseStructuredIntercepts)
            {
                mainLine.AppendLine();
            }
            // The result is filled only when the provider returned a collection.
            mainLine.Append(SPACING_METHODSTATEMENT).Append("if(").Append(NAME_DATA_COLLECTION).Append(" != null) ");mainLine.AppendLine();
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("{");

            mainLine.Append(GetCollectionPopulationStatement(returnTypeFromDataLayer.GetFullItemTypeName(), businessCallerReturnTypeFullname, string.Empty));
            mainLine.AppendLine();

            StringBuilder declarationNameBuilder = new StringBuilder(30);
            if (includeAdditionalResultSet)
            {

                List<MetaType> additionalResultSets = returnTypeFromDataLayer.SubTypes;
                mainLine.Append(SPACING_SUBMETHODSTATEMENT).AppendLine("List<object> additionalResultsets = new List<object>(5);");

                for (int i = 0; i < additionalResultSets.Count; i++)
                {
                    MetaType subTypeInResultSet = additionalResultSets[i];

                    // Per-subtype names combine item type and index: item type Address at index 0
                    // gives AddressDataCollection0 and AddressCollection0.
                    string additionalResultDataCollection = declarationNameBuilder.Append(subTypeInResultSet.ItemTypeName).Append("DataCollection").Append(i).ToString();
                    declarationNameBuilder.Length = 0;

                    string additionalResultltCollection = declarationNameBuilder.Append(subTypeInResultSet.ItemTypeName).Append("Collection").Append(i).ToString();
                    declarationNameBuilder.Length = 0;

                    // The condition names dataEntityCollection directly, so it has to match the
                    // variable declared under NAME_DATA_COLLECTION.
                    CodeCreator.StartIF(SPACING_SUBMETHODSTATEMENT, "dataEntityCollection.AdditionalResultsets != null", mainLine);
                    mainLine.AppendLine();
                    // Extra result set i is read by index, so index order follows the subtype
                    // order.
                    mainLine.Append(SPACING_SUB_SUBMETHODSTATEMENT).Append(subTypeInResultSet.GetDeclaration(additionalResultDataCollection, false)).Append(" = ").Append(NAME_DATA_COLLECTION).Append(".GetAdditionalResultset<").Append(subTypeInResultSet.GetFullItemTypeName()).Append(">(").Append(i).Append(");");
                    mainLine.AppendLine();

                    string additionalResultsetItemFullClassname;
                    // Looks up the business namespace and full type name of the subtype's item.
                    string additionalBusinessEntityItemNamespace = _EntityGroups.GetNamespaceAndFullTypeName(subTypeInResultSet.ItemTypeName, out additionalResultsetItemFullClassname);
                    
                    mainLine.Append(SPACING_SUB_SUBMETHODSTATEMENT);
                    CodeCreator.WriteGenericListOfItemTypeText(mainLine, subTypeInResultSet.ItemTypeName, additionalBusinessEntityItemNamespace).Append(" ").Append(additionalResultltCollection).Append(";").AppendLine();
                    mainLine.Append(GetCollectionPopulationStatement(subTypeInResultSet.GetFullItemTypeName(), additionalResultsetItemFullClassname, SPACING_TAB, additionalResultltCollection, additionalResultDataCollection, NAME_COLLECTIONITEM));
                    mainLine.AppendLine();

                    mainLine.Append(SPACING_SUB_SUBMETHODSTATEMENT).Append("additionalResultsets.Add(").Append(additionalResultltCollection).AppendLine(");");

                    CodeCreator.EndIF(SPACING_SUBMETHODSTATEMENT, mainLine);
                    mainLine.AppendLine();
                }


                // Wraps the main list and the extra lists into the multi-result set.
                mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append(NAME_ITEM_MULTISET).Append(" = new ").Append(CodeCreator.CreateMultiResultsetOfItemTypeText(returnTypeItemDataTypename, returnTypeItemNamespace)).Append("(").Append(NAME_ITEM_COLLECTION).AppendLine(", additionalResultsets);");
            }

            mainLine.Append(SPACING_METHODSTATEMENT).Append('}').AppendLine();
            // Null data yields an empty result created with capacity 0 rather than null.
            mainLine.Append(SPACING_METHODSTATEMENT).Append("else").AppendLine();
            mainLine.Append(SPACING_METHODSTATEMENT).Append("{").AppendLine();

            if (includeAdditionalResultSet)
            {
                mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append(NAME_ITEM_MULTISET).Append(" = new ").Append(CodeCreator.CreateMultiResultsetOfItemTypeText(returnTypeItemDataTypename, returnTypeItemNamespace)).Append("(0);").AppendLine();
            }
            else
            {
                mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append(NAME_ITEM_COLLECTION).Append(" = new ");
                CodeCreator.WriteGenericListOfItemTypeText(mainLine, returnTypeItemDataTypename, returnTypeItemNamespace).Append("(0);").AppendLine();
            }
            mainLine.Append(SPACING_METHODSTATEMENT).Append("}").AppendLine();

            #region return

            if (UseStructuredIntercepts)
            {
                InterceptBuilder.PostStatment.Append(SPACING_METHODSTATEMENT).Append("return ").Append(declarationVariableName).Append(";").AppendLine();
                InterceptBuilder.WriteEnd(_OutputClass, businessCaller, SPACING_METHODSTATEMENT, mainLine, declarationVariableName);
            }
            else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append("return ").Append(declarationVariableName).Append(";").AppendLine();
            }

            #endregion

            return mainLine;
        }

        /// <summary>
        /// Generated body for a single-instance provider call: declare the result at its default,
        /// call the provider, run the hook, then assign a System or System.Xml value directly or,
        /// for entity types, build a business instance only when the data is not null; finally
        /// return the result.
        /// </summary>
        private StringBuilder GetDataProviderQueryCallForSingleInstance(MethodSignature dataProviderMethod, 
                                                                        MethodSignature businessCaller,
                                                                        MethodSignature.ParameterInputTypes inputType)
        {

            StringBuilder mainLine = new StringBuilder(200);

            ReturnType returnTypeFromDataLayer = dataProviderMethod.ReturnType;
            ReturnType returnTypeFromBizLayer = businessCaller.ReturnType;

            string assignmentMethodCallText;
            
            string returnTypeItemNamespace;
            string single_InstanceVariableName;
            string single_ReturnVariableName;

            returnTypeItemNamespace = businessCaller.ReturnType.ItemNamespace;

            // Call text built once from the provider signature and the input mode.
            assignmentMethodCallText = dataProviderMethod.GetMethodCallStatement(null, inputType, null).ToString();

            if (UseStructuredIntercepts)
            {
                //Return type
                InterceptBuilder.WriteStart();
                // The result starts at the return type's default, so a null provider result
                // returns that default.
                InterceptBuilder.PreStatment.Append(SPACING_METHODSTATEMENT).Append(returnTypeFromBizLayer.GetFullItemTypeName()).Append(" ").Append(NAME_METHOD_RETURN_VARIABLE).Append(" = ").Append(returnTypeFromBizLayer.GetDefaultAsString()).AppendLine(";");
                mainLine.AppendLine();
            }
            else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append(returnTypeFromBizLayer.GetFullItemTypeName()).Append(" ").Append(NAME_METHOD_RETURN_VARIABLE).Append(" = ").Append(returnTypeFromBizLayer.GetDefaultAsString()).AppendLine(";");
            }
            mainLine.AppendLine();


            single_InstanceVariableName = NAME_DATA_SINGLE_INSTANCE;
            single_ReturnVariableName = NAME_METHOD_RETURN_VARIABLE;


            mainLine.Append(SPACING_METHODSTATEMENT);

            returnTypeFromDataLayer.WriteDeclaration(mainLine, single_InstanceVariableName, true);

            mainLine.Append(" = ").Append(_DataProvider.GetCurrentDataProviderStatement()).Append('.').Append(assignmentMethodCallText);

            mainLine.Append(";").AppendLine();

            mainLine.AppendLine();

            WriteOnOperationExecutedMethod(BaseClassCreator.SPACING_METHODSTATEMENT,
                                    _DataProvider,
                                    mainLine, single_InstanceVariableName,
                                    dataProviderMethod, true, FireOnOperationExecutedEvent);

            #region NOT_Standard_Primitive
            
            // System and System.Xml types are passed through unchanged.
            if(returnTypeFromDataLayer.IsInSystem() || returnTypeFromDataLayer.IsInSystemXml())
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append(single_ReturnVariableName).Append(" = ").Append(single_InstanceVariableName).AppendLine(";");
            }
			else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append("if(").Append(single_InstanceVariableName).Append(" != null)");
                mainLine.AppendLine();
                
                mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("{");

                // The business instance is built from the data instance inside the null check.
                mainLine.Append(GetEntityInstantiationStatement(returnTypeFromDataLayer.GetFullItemTypeName(), businessCaller.ReturnType.GetFullItemTypeName().ToString(), string.Empty, single_ReturnVariableName));
                mainLine.Append(SPACING_METHODSTATEMENT).Append('}').AppendLine();
            }

            #endregion

            #region return

            if (UseStructuredIntercepts)
            {
                InterceptBuilder.PostStatment.Append(SPACING_METHODSTATEMENT).Append("return ").Append(single_ReturnVariableName).Append(";").AppendLine();
                InterceptBuilder.WriteEnd(_OutputClass, businessCaller, SPACING_METHODSTATEMENT, mainLine, single_ReturnVariableName);
            }
            else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append("return ").Append(single_ReturnVariableName).Append(";").AppendLine();
            }

            #endregion

            return mainLine;


        }

        /// <summary>
        /// Cached collection body: the cache is read under the collection type name, the provider
        /// method name and the input values; on a miss the provider is called, the result filled
        /// and stored with out-parameter values, and on a hit the stored array is unpacked. Also
        /// records the expiry statement for the collection type.
        /// </summary>
        private StringBuilder GetDataProviderCachedQueryCall(MethodSignature dataProviderMethod, MethodSignature businessCaller,
            MethodSignature.ParameterInputTypes inputType)
        {

            StringBuilder mainLine = new StringBuilder(300);


            ReturnType returnTypeFromDataLayer = dataProviderMethod.ReturnType;


            // Input argument texts, used for both the cache lookup and the store.
            List<string> getParameters = dataProviderMethod.GenerateParametersList(null, null, MethodSignature.ParameterProcessingTypes.InParameters, inputType);

            // Out argument texts without the out keyword, stored after the collection.
            List<string> setParameters = dataProviderMethod.GenerateParametersList(null, null, MethodSignature.ParameterProcessingTypes.OutParametersNoKeyWord, inputType);


            string entityCollectionName = CodeCreator.CreateGenericListOfItemTypeText(returnTypeFromDataLayer.ItemTypeName,
                                                        businessCaller.ReturnType.ItemNamespace);


            // Registers the expiry for this collection type once; non-query bodies written later
            // append it.
            AddUnique(_CacheExpirationStatements,_DataProvider.GetTypeExpireCacheStatement(entityCollectionName));

            #region return type and cached storage setup

            // Result list declared null, in the intercept pre-statement when intercepts are used.
            if (UseStructuredIntercepts)
            {
                //Setup IO collection
                InterceptBuilder.WriteStart();
                InterceptBuilder.PreStatment.Append(SPACING_METHODSTATEMENT).Append(entityCollectionName).Append(" ").Append(NAME_ITEM_COLLECTION).Append(" = null;").AppendLine();

                mainLine.AppendLine();
            }
            else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append(entityCollectionName).Append(" ").Append(NAME_ITEM_COLLECTION).Append(" = null;").AppendLine();
            }

            //Setup cache storage
            mainLine.Append(SPACING_METHODSTATEMENT).Append("object[] ").Append(NAME_CACHED_SET).Append(" = null;").AppendLine();
            // Cache manager obtained from the current data provider and held in currentCache.
            mainLine.Append(SPACING_METHODSTATEMENT).Append("AlleNor.Data.Caching.CacheManager ").Append(NAME_CACHE).Append(" = ").Append(_DataProvider.GetCurrentDataProviderCacheStatement()).Append(';').AppendLine();
            // The lookup key is the collection type name, the method name, then every input
            // argument.
            mainLine.Append(SPACING_METHODSTATEMENT).Append(NAME_CACHED_SET).Append(" = (object[])(").Append(NAME_CACHE).Append(".GetData(\"").Append(entityCollectionName).Append("\", \"").Append(dataProviderMethod.Name).Append("\"");

            if (getParameters.Count > 0)
            {
                mainLine.Append(", ");
                dataProviderMethod.IncludeParametersListText(mainLine, getParameters);
            }

            mainLine.AppendLine("));").AppendLine();
            #endregion

            // A null cached array means a cache miss.
            mainLine.Append(SPACING_METHODSTATEMENT).Append("if (").Append(NAME_CACHED_SET).AppendLine(" == null)");
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("{");


            // Alias of the provider return type used in the population call below.
            ReturnType badFix = returnTypeFromDataLayer;




            mainLine.Append(SPACING_SUBMETHODSTATEMENT);
            returnTypeFromDataLayer.WriteDeclaration(mainLine, NAME_DATA_COLLECTION, false);
            mainLine.Append(" = ").Append(_DataProvider.GetCurrentDataProviderStatement()).Append('.').Append(
                dataProviderMethod.GetMethodCallStatement(null, inputType, null)).Append(";").AppendLine();
            mainLine.AppendLine();

            WriteOnOperationExecutedMethod(SPACING_SUBMETHODSTATEMENT,
                                    _DataProvider,
                                    mainLine, NAME_DATA_COLLECTION,
                                    dataProviderMethod, true, FireOnOperationExecutedEvent);

            // Nested inside the cache-miss block, so spacing is one level deeper than in the
            // uncached form.
            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append("if(").Append(NAME_DATA_COLLECTION).Append(" != null)");
            mainLine.AppendLine();

            mainLine.Append(SPACING_SUBMETHODSTATEMENT).AppendLine("{");






            mainLine.Append(GetCollectionPopulationStatement(badFix.GetFullItemTypeName(), returnTypeFromDataLayer.ItemTypeName, SPACING_TAB));

            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append('}').AppendLine();
            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append("else").AppendLine();
            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append("{").AppendLine();

            // A null provider result caches an empty list.
            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append(SPACING_TAB).Append(NAME_ITEM_COLLECTION).Append(" = new ").Append(entityCollectionName).Append("(0);").AppendLine();

            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append("}").AppendLine().AppendLine();






            // Stored array layout: the collection at index 0, then the out values in setParameters
            // order.
            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append(NAME_CACHED_SET).Append(" = new object[] { ").Append(NAME_ITEM_COLLECTION);

            if (setParameters.Count > 0)
            {
                mainLine.Append(", ");
                dataProviderMethod.IncludeParametersListText(mainLine, setParameters);
            }



            mainLine.AppendLine(" };");

            // Stored under the same key parts as the lookup.
            mainLine.Append(SPACING_SUBMETHODSTATEMENT).Append(NAME_CACHE).Append(".SetData(").Append(NAME_CACHED_SET).Append(", \"").Append
                (entityCollectionName).Append("\", \"").Append(dataProviderMethod.Name).Append("\"");

            if (getParameters.Count > 0)
            {
                mainLine.Append(",");
                dataProviderMethod.IncludeParametersListText(mainLine, getParameters);
            }

            mainLine.AppendLine(");").AppendLine();
            #region else for cached object

            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("}");
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("else");
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("{");

            List<ClassField> outputParams = new List<ClassField>(dataProviderMethod.FilterParameterList(MethodSignature.ParameterProcessingTypes.OutParameters));

            // The collection is inserted at position 0 of the unpack list so it takes element 0 of
            // the cached array, followed by the out parameters.
            outputParams.Insert(0, new ClassField(NAME_ITEM_COLLECTION, entityCollectionName, false, false, false, null, false, false, false, null, false, 0, false, false, false, false, false, false, false));

            // Assigns from cachedItemsSet starting at index 0, in list order.
            IncludeAssignFromObjectArrayText(outputParams, NAME_CACHED_SET, 0, mainLine, SPACING_SUBMETHODSTATEMENT);


            mainLine.AppendLine();
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("}");
            #endregion

            #region return

            if (UseStructuredIntercepts)
            {
                InterceptBuilder.PostStatment.Append(SPACING_METHODSTATEMENT).Append("return ").Append(NAME_ITEM_COLLECTION).AppendLine(";");
                InterceptBuilder.WriteEnd(_OutputClass, businessCaller, SPACING_METHODSTATEMENT, mainLine, NAME_ITEM_COLLECTION);
            }
            else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append("return ").Append(NAME_ITEM_COLLECTION).AppendLine(";");
            }

            #endregion

            return mainLine;
        }

        /// <summary>
        /// Cached form of the single-instance body, keyed by the business return type's full name;
        /// element 0 of the cached array is the instance, followed by out values.
        /// </summary>
        private StringBuilder GetDataProviderCachedQueryCallForSingleInstance(MethodSignature dataProviderMethod, MethodSignature businessCaller,
                MethodSignature.ParameterInputTypes inputType)
        {

            StringBuilder mainLine = new StringBuilder(300);


            ReturnType returnTypeFromDataLayer = dataProviderMethod.ReturnType;


            List<string> getParameters = dataProviderMethod.GenerateParametersList(null, null, MethodSignature.ParameterProcessingTypes.InParameters, inputType);

            List<string> setParameters = dataProviderMethod.GenerateParametersList(null, null, MethodSignature.ParameterProcessingTypes.OutParametersNoKeyWord, inputType);


            string entityTypeName = businessCaller.ReturnType.GetFullItemTypeName().ToString();
			

            // Expiry registered under the entity type name, the same name used in the cache key
            // below.
            AddUnique(_CacheExpirationStatements, _DataProvider.GetTypeExpireCacheStatement(entityTypeName));

            #region return type and cached storage setup

            if (UseStructuredIntercepts)
            {
                //Setup return value
                InterceptBuilder.WriteStart();
                InterceptBuilder.PreStatment.Append(SPACING_METHODSTATEMENT).Append(entityTypeName).Append(" ").Append(NAME_COLLECTIONITEM).Append(" = ").Append(businessCaller.ReturnType.GetDefaultAsString()).AppendLine(";");

                mainLine.AppendLine();
            }
            else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append(entityTypeName).Append(" ").Append(NAME_COLLECTIONITEM).Append(" = ").Append(businessCaller.ReturnType.GetDefaultAsString()).AppendLine(";");
            }

            //Setup cache storage
            mainLine.Append(SPACING_METHODSTATEMENT).Append("object[] ").Append(NAME_CACHED_SET).Append(" = null;").AppendLine();
            mainLine.Append(SPACING_METHODSTATEMENT).Append("AlleNor.Data.Caching.CacheManager ").Append(NAME_CACHE).Append(" = ").Append(_DataProvider.GetCurrentDataProviderCacheStatement()).Append(';').AppendLine();
            mainLine.Append(SPACING_METHODSTATEMENT).Append(NAME_CACHED_SET).Append(" = (object[])(").Append(NAME_CACHE).Append(".GetData(\"").Append(entityTypeName).Append("\", \"").Append(dataProviderMethod.Name).Append("\"");

            if (getParameters.Count > 0)
            {
                mainLine.Append(", ");
                dataProviderMethod.IncludeParametersListText(mainLine, getParameters);
            }

            mainLine.AppendLine("));").AppendLine();
            #endregion

            mainLine.Append(SPACING_METHODSTATEMENT).Append("if (").Append(NAME_CACHED_SET).AppendLine(" == null)");
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("{");

            mainLine.Append(SPACING_METHODSTATEMENT).Append(SPACING_TAB);
            returnTypeFromDataLayer.WriteDeclaration(mainLine, NAME_DATA_SINGLE_INSTANCE, true);
            mainLine.Append(" = ").Append(_DataProvider.GetCurrentDataProviderStatement()).Append('.').Append(
                dataProviderMethod.GetMethodCallStatement(null, inputType, null));
            mainLine.Append(";").AppendLine();

            WriteOnOperationExecutedMethod(SPACING_SUBMETHODSTATEMENT,
                                    _DataProvider,
                                    mainLine, NAME_DATA_SINGLE_INSTANCE,
                                    dataProviderMethod, true, FireOnOperationExecutedEvent);
			mainLine.AppendLine();

            // Pass-through for System and System.Xml types, as in the uncached form.
            if (returnTypeFromDataLayer.IsInSystem() || returnTypeFromDataLayer.IsInSystemXml())
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append(NAME_COLLECTIONITEM).Append(" = ").Append(NAME_DATA_SINGLE_INSTANCE).AppendLine(";");
            }
            else
            {
				mainLine.Append(SPACING_METHODSTATEMENT).Append(SPACING_TAB).Append("if(").Append(NAME_DATA_SINGLE_INSTANCE).Append(" != null)");
                mainLine.AppendLine();

                mainLine.Append(SPACING_METHODSTATEMENT).Append(SPACING_TAB).AppendLine("{");

                mainLine.Append(GetEntityInstantiationStatement(returnTypeFromDataLayer.GetFullItemTypeName(), entityTypeName, SPACING_TAB, NAME_COLLECTIONITEM));
                mainLine.Append(SPACING_METHODSTATEMENT).Append(SPACING_TAB).Append('}').AppendLine();
			}

            // The store runs even when the provider returned null, so val is cached with its
            // default value.
            mainLine.Append(SPACING_METHODSTATEMENT).Append(SPACING_TAB).Append(NAME_CACHED_SET).Append(" = new object[] { ").Append(NAME_COLLECTIONITEM);

            if (setParameters.Count > 0)
            {
                mainLine.Append(", ");
                dataProviderMethod.IncludeParametersListText(mainLine, setParameters);
            }



            mainLine.AppendLine(" };");

            mainLine.Append(SPACING_METHODSTATEMENT).Append(SPACING_TAB).Append(NAME_CACHE).Append(".SetData(").Append(NAME_CACHED_SET).Append(", \"").Append
                (entityTypeName).Append("\", \"").Append(dataProviderMethod.Name).Append("\"");

            if (getParameters.Count > 0)
            {
                mainLine.Append(",");
                dataProviderMethod.IncludeParametersListText(mainLine, getParameters);
            }

            mainLine.AppendLine(");").AppendLine();
            #region else for cached object

            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("}");
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("else");
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("{");

            List<ClassField> outputParams = new List<ClassField>(dataProviderMethod.FilterParameterList(MethodSignature.ParameterProcessingTypes.OutParameters));

            outputParams.Insert(0, new ClassField(NAME_COLLECTIONITEM, entityTypeName, false, false, false, null, false, false, false, null, false, 0, false, false, false, false, false, false, false));

            IncludeAssignFromObjectArrayText(outputParams, NAME_CACHED_SET, 0, mainLine, SPACING_SUBMETHODSTATEMENT);
            mainLine.AppendLine();
            mainLine.Append(SPACING_METHODSTATEMENT).AppendLine("}");
            #endregion

            #region return

            if (UseStructuredIntercepts)
            {
                InterceptBuilder.PostStatment.Append(SPACING_METHODSTATEMENT).Append("return ").Append(NAME_COLLECTIONITEM).AppendLine(";");
                InterceptBuilder.WriteEnd(_OutputClass, businessCaller, SPACING_METHODSTATEMENT, mainLine, NAME_COLLECTIONITEM);
            }
            else
            {
                mainLine.Append(SPACING_METHODSTATEMENT).Append("return ").Append(NAME_COLLECTIONITEM).AppendLine(";");
            }

            #endregion

            return mainLine;
        }

        /// <summary>
        /// Adds value unless the list is null or already contains it under ordinal equality.
        /// </summary>
        private void AddUnique(List<string> target, string value)
        {
            if(target!=null && !target.Contains(value))
            {
                target.Add(value);
            }
        }
        /// <summary>
        /// Non-query body: for a non-void business return, declare retval and assign the provider
        /// call to it, otherwise make a bare call. Write-type query types then get every collected
        /// cache expiration, the operation-executed hook runs with retval or null for void, and
        /// retval is returned.
        /// </summary>
        private StringBuilder GetDataProviderNonQueryCall(MethodSignature dataProviderMethod, MethodSignature businessCaller,
                                                            MethodSignature.ParameterInputTypes inputType)
        {


            StringBuilder mainLine = new StringBuilder(300);


            ReturnType returnTypeFromBizLayer = businessCaller.ReturnType;

            mainLine.Append(SPACING_METHODSTATEMENT);

            if (UseStructuredIntercepts)
            {
                InterceptBuilder.WriteStart();
            }

            string declaration = null;
            // Void business methods get no retval, so the provider call stands alone.
            if (!returnTypeFromBizLayer.IsVoid)
            {
                declaration = "retval";

                if (UseStructuredIntercepts)
                {
                    InterceptBuilder.PreStatment.Append(SPACING_METHODSTATEMENT);
                    returnTypeFromBizLayer.WriteDeclaration(InterceptBuilder.PreStatment, declaration, false).AppendLine(";");
                    mainLine.AppendLine();
                }
                else
                {
                    returnTypeFromBizLayer.WriteDeclaration(mainLine, declaration, false).AppendLine(";");
                }


                // The provider call text below completes this assignment.
                mainLine.Append(SPACING_METHODSTATEMENT).Append(declaration).Append(" = ");
            }
            else
            {
                if (UseStructuredIntercepts)
                {
                    mainLine.AppendLine();
                }
            }

            mainLine.Append(_DataProvider.GetCurrentDataProviderStatement()).Append('.').Append(dataProviderMethod.GetMethodCallStatement(null, inputType, null)).AppendLine(";");


            // Only deletes, updates and inserts expire caches; other non-query types append
            // nothing.
            switch (dataProviderMethod.QueryType)
            {
                case DataCentricOperationTypes.Delete:
                case DataCentricOperationTypes.PrimaryKeyDelete:
                case DataCentricOperationTypes.ForeignKeyDelete:
                case DataCentricOperationTypes.Update:
                case DataCentricOperationTypes.ForeignKeyUpdate:
                case DataCentricOperationTypes.OptimisticUpdate:
                case DataCentricOperationTypes.Insert:
                    foreach (string cacheExpiration in this._CacheExpirationStatements)
                    {
                        mainLine.AppendFormat("{0}{1}", SPACING_METHODSTATEMENT, cacheExpiration);
                    }
                    break;

            }


			// The hook receives null as the result name for void methods.
			WriteOnOperationExecutedMethod(BaseClassCreator.SPACING_METHODSTATEMENT,
                        _DataProvider,
                        mainLine, declaration,
                        dataProviderMethod, true, FireOnOperationExecutedEvent);


            #region return

            // With intercepts GetReturnStatement is added to the post-statement without the void
            // check used below.
            if (UseStructuredIntercepts)
            {
                InterceptBuilder.PostStatment.AppendLine().Append(SPACING_METHODSTATEMENT).Append(returnTypeFromBizLayer.GetReturnStatement("retval"));
                InterceptBuilder.WriteEnd(_OutputClass, businessCaller, SPACING_METHODSTATEMENT, mainLine, "retval");
            }
            else if (!returnTypeFromBizLayer.IsVoid)
            {
                // Without intercepts a void method gets no return statement.
                mainLine.AppendLine().Append(SPACING_METHODSTATEMENT).Append(returnTypeFromBizLayer.GetReturnStatement("retval"));
            }

            return mainLine;

            #endregion



        }

        /// <summary>
        /// Only primary-key deletes become delete wrappers.
        /// </summary>
        private void SetDataProviderDeleteMethods()
        {
            _DataProviderDeleteMethods = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.PrimaryKeyDelete);
        }

        private void SetDataProviderUpdateMethods()
        {
            List<MethodSignature> updateMethods = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.Update);
            List<MethodSignature> customUpdateMethods = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.OptimisticUpdate);

            // Plain updates first, optimistic updates after them.
            _DataProviderUpdateMethods = new List<MethodSignature>(updateMethods);
            _DataProviderUpdateMethods.AddRange(customUpdateMethods);
        }

        private void SetDataProviderInsertMethods()
        {
            _DataProviderInsertMethods = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.Insert);
        }

        /// <summary>
        /// Both relationship lists are allocated before DeriveRelatedMethods fills them.
        /// </summary>
        private void SetDataProviderRelatedMethods()
        {
            // Capacity sized to the provider's method count.
            _MethodsToRelateToChildEntities = new List<DataProviderMethodSignature>(_DataProvider.MethodSignatures.Count);
            _MethodsToRelateToParentEntities = new List<DataProviderMethodSignature>(5);
            DeriveRelatedMethods();
        }

        /// <summary>
        /// Foreign-key provider methods where this class is the one side relate to children, and
        /// those where it is the many side relate to parents. A self-referencing relationship has
        /// this class on both sides and goes only to the child list because the parent test is an
        /// else-if. Signatures that are not DataProviderMethodSignature are skipped.
        /// </summary>
        private void DeriveRelatedMethods()
        {
            const DataCentricOperationTypes queryType = DataCentricOperationTypes.ForeignKeys;

            DataProviderMethodSignature dpm;
            foreach (MethodSignature mSign in _DataProvider.MethodSignatures)
            {
                if (mSign.QueryType == queryType)
                {
                    // Only DataProviderMethodSignature instances carry the relationship read here.
                    dpm = mSign as DataProviderMethodSignature;
                    if (dpm != null)
                    {

                        if (ClassName.Equals(dpm.ExpressedRelationship.OneEntityName,StringComparison.Ordinal))
                        {
                            _MethodsToRelateToChildEntities.Add(dpm);
                        }
                        else if (ClassName.Equals(dpm.ExpressedRelationship.ManyEntityName, StringComparison.Ordinal))
                        {
                            _MethodsToRelateToParentEntities.Add(dpm);
                        }
                    }
                }
            }
        }

        private void SetDataProviderForeignKeyQueryMethod()
        {
            _DataProviderForeignKeyQueryMethods = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.ForeignKeys);
        }

        /// <summary>
        /// Only the first GetAll method is kept; with none the field stays null.
        /// </summary>
        private void SetDataProviderGetAllMethod()
        {
            List<MethodSignature> methods = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.GetAll);
            if (methods != null && methods.Count > 0)
            {
                _DataProviderGetAllMethod = methods[0];
            }
        }

        private void SetDataProviderPagedGetAllMethod()
        {
            _DataProviderPagedGetAllMethod = this.GetMethodsAndRelatedCountMethodsFromProvider(_DataEntityClass,
                                                                                               DataCentricOperationTypes.GetAllPaged);
        }

        private void SetDataProviderSearchMethod()
        {
            _DataProviderSearchMethod = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.CustomSearchQuery);
        }

        private void SetDataProviderPagedSearchMethod()
        {
            _DataProviderPagedSearchMethod = this.GetMethodsAndRelatedCountMethodsFromProvider(_DataEntityClass, DataCentricOperationTypes.CustomSearchQueryPaged);
        }


        private void SetDataProviderPagedForeignKeyQueryMethod()
        {
            _DataProviderPagedForeignKeyQueryMethod = this.GetMethodsAndRelatedCountMethodsFromProvider(_DataEntityClass,
                DataCentricOperationTypes.ForeignKeysPaged);
        }

        private void SetDataProviderPrimaryKeyQueryMethod()
        {
            List<MethodSignature> methods = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.PrimaryKeys);
            // Null for a null or empty list, otherwise the first key query; _HasPrimaryQueryMethod
            // follows from it.
            _DataProviderPrimaryKeyQueryMethod = (methods == null) ? null : ((methods.Count == 0) ? null : methods[0]);
            _HasPrimaryQueryMethod = (_DataProviderPrimaryKeyQueryMethod != null);
        }

        private void SetDataProviderPKBinaryColQueryMethod()
        {
            _DataProviderPKBinaryColQueryMethod = _DataProvider.GetMethods(_DataEntityClass.Name, 
                                          DataCentricOperationTypes.PrimaryKeysBinaryColumn);
        }

        /// <summary>
        /// Paged custom queries come from the ResolvedTertiaryQueryPaged operation type, together
        /// with their count companions.
        /// </summary>
        private void SetDataProviderPagedCustomMethod()
        {
            _DataProviderPagedCustomQueryMethod = this.GetMethodsAndRelatedCountMethodsFromProvider(_DataEntityClass,
                DataCentricOperationTypes.ResolvedTertiaryQueryPaged);
        }

        /// <summary>
        /// Unpaged custom queries are the provider's CustomQuery methods.
        /// </summary>
        private void SetDataProviderCustomMethod()
        {
            _DataProviderCustomQueryMethod = _DataProvider.GetMethods(_DataEntityClass.Name, DataCentricOperationTypes.CustomQuery);
        }

        private void SetDataProviderCustomNonQueryMethod()
        {
            _DataProviderCustomNonQueryMethod = _DataProvider.GetMethods(_DataEntityClass.Name,
                DataCentricOperationTypes.CustomNonQuery);
        }

        private void SetDataProviderCustomNonQueryWithRowCountMethod()
        {
			_DataProviderCustomNonQueryWithRowCountMethod = _DataProvider.GetMethods(_DataEntityClass.Name,
				DataCentricOperationTypes.CustomNonQueryWithRowCount);
        }

        private void SetDataProviderCustomNonQueryWithRowsAffectedMethod()
        {
            _DataProviderCustomNonQueryWithRowsAffectedMethod = _DataProvider.GetMethods(_DataEntityClass.Name,
                DataCentricOperationTypes.CustomNonQueryWithRowsAffected);
        }

        private void SetDataProviderResolvedQueryMethod()
        {
            _DataProviderResolvedQueryMethod = _DataProvider.GetMethods(_DataEntityClass.Name,
                                                                        DataCentricOperationTypes.ResolvedQuery);
        }

        /// <summary>
        /// Returns the provider's methods of one type, or a new empty list when the provider gave
        /// null, followed by the count companions the data class finds for them.
        /// </summary>
        private List<MethodSignature> GetMethodsAndRelatedCountMethodsFromProvider(RuntimeClass dataClass, 
                                                                        DataCentricOperationTypes queryType)
        {
            List<MethodSignature> mSigns = _DataProvider.GetMethods(dataClass.Name, queryType);
            if (mSigns == null)
            {
                mSigns = new List<MethodSignature>(5);
            }

            //get the relevant count methods
            mSigns.AddRange(dataClass.FindQueryCountCompanionMethod(mSigns));

            return mSigns;
        }

        /// <summary>
        /// Writes a public static count method wrapping dlQueryCountMethod. Attributes are the
        /// class method attributes processed for this signature, plus codeAttribute when given. The
        /// wrapped method's output parameter supplies the returned total. When
        /// callingMethodIsParameterless is true each other parameter is declared with value 1
        /// before the call, and requiresNewModifier yields 'public new '.
        /// </summary>
        private StringBuilder GetEntityCountMethodText(MethodSignature entityCountMethod,
                                                    CodeAttribute codeAttribute,
                                                    bool requiresNewModifier,
                                                    string methodName,
                                                    MethodSignature dlQueryCountMethod,
                                                    bool callingMethodIsParameterless)
        {


            List<CodeAttribute> attributeList;

            // With codeAttribute given and no class method attributes, the list holds just
            // codeAttribute.
            if (codeAttribute != null)
            {
                if (MethodAttributes != null )
                {
                    attributeList = CodeAttribute.ProcessForTemplates(entityCountMethod, MethodAttributes);
                }
                else
                {
                    attributeList = new List<CodeAttribute>(1);
                }
                attributeList.Add(codeAttribute);
            }
            else
            {
                attributeList = CodeAttribute.ProcessForTemplates(entityCountMethod, MethodAttributes);
            }


            List<string> attributeText = CodeAttribute.Convert(attributeList);

            // The first output parameter of the wrapped method carries the total, so that method
            // must have one.
            ClassField totalCountCF = dlQueryCountMethod.InputParameters.Find(p => p.IsOutput);

            string targetTotalCountCFName = totalCountCF.NameAsParam;

            List<string> preInvocationLineItems = null;
            if (callingMethodIsParameterless)
            {
                // Wrapped parameters startRow, pageSize and an out total give declarations of
                // startRow and pageSize, each followed by ' = 1;'.
                preInvocationLineItems = dlQueryCountMethod.InputParameters.FindAll(
                    p => p != totalCountCF).ConvertAll(
                        p2 => string.Format("{0}{1}{2}", SPACING_METHODSTATEMENT, p2.GetDeclaration(), " = 1;"));

            }


            string completeMethodDeclaration;

            if (requiresNewModifier)
            {
                completeMethodDeclaration = "public new ";
            }
            else
            {
                completeMethodDeclaration = "public ";
            }

            // Null when the total parameter and the count return type share a type name; otherwise
            // the return type name is passed to WrapInternalCall.
            string NameOfSettingClass = (totalCountCF.TypeName.Equals(entityCountMethod.ReturnType.TypeName,StringComparison.Ordinal)) ? null : entityCountMethod.ReturnType.TypeName;

            //convert attribute to text
            StringBuilder sb2 = new StringBuilder(1800);
            // The wrapper is static and calls through the current data provider statement, passing
            // the total parameter's name as the value returned.
            sb2.Append(entityCountMethod.WrapInternalCall(dlQueryCountMethod, SPACING_CLASSMEMBER, SPACING_METHODSTATEMENT,
                                completeMethodDeclaration,
                                true, _DataProvider.GetCurrentDataProviderStatement().ToString(), preInvocationLineItems, null,
                                targetTotalCountCFName, attributeText, false, false, MethodSignature.ParameterInputTypes.Parameter, null,
                                null, _OutputClass, null, false, null, !callingMethodIsParameterless,
                                NameOfSettingClass, true, false, false, null));

            return sb2;
        }

        /// <summary>
        /// Fills the GetID template's placeholders with the entity, method, ID and name type names
        /// and the ID default value, and prefixes an XML comment built from summary, Name parameter
        /// and result descriptors.
        /// </summary>
        private StringBuilder GetRefTypeGetIDMethod(string EntityName, string MethodName, string IDTypeName, 
                    string NameTypeName, string idTypeDefault)
        {

            IList<MetaDataDescriptor> descriptors = new List<MetaDataDescriptor>(3);
            descriptors.Add(new CommentSummaryElement(Comments.Comment_GetRefTypeGetIDMethod, null, null));
            descriptors.Add(new CommentParamElement(Comments.Comment_GetRefTypeGetIDMethod_Param_Name, null, null) { name="Name"});
            descriptors.Add(new CommentResultsElement(Comments.Comment_GetRefTypeGetIDMethod_Result, null, null));

            StringBuilder comment = CodeDescriptor.GetCommentText(descriptors, SPACING_CLASSMEMBER);
            
            StringBuilder sb = new StringBuilder(QueriesAndMethods.METHOD_DEFINITION_TEMPLATE_REFTYPE_GetID);
            sb.Replace("<EntityName>", EntityName)
              .Replace("<MethodName>", MethodName)
              .Replace("<IDTypeName>", IDTypeName)
              .Replace("<NameTypeName>", NameTypeName)
              .Replace(PLACEHOLDER_REFIDTYPEDEFAULTVALUE, idTypeDefault);

            return sb.Insert(0,comment);
        }

        /// <summary>
        /// Same as GetRefTypeGetIDMethod for the GetName template, with an ID parameter comment and
        /// the name default value.
        /// </summary>
        private StringBuilder GetRefTypeGetNameMethod(string EntityName, string MethodName, string IDTypeName, 
                string NameTypeName, string nameTypeDefault)
        {
            
            IList<MetaDataDescriptor> descriptors = new List<MetaDataDescriptor>(3);
            descriptors.Add(new CommentSummaryElement(Comments.Comment_GetRefTypeGetNameMethod, null, null));
            descriptors.Add(new CommentParamElement(Comments.Comment_GetRefTypeGetNameMethod_Param_ID, null, null) { name = "ID" });
            descriptors.Add(new CommentResultsElement(Comments.Comment_GetRefTypeGetNameMethod_Result, null, null));

            StringBuilder comment = CodeDescriptor.GetCommentText(descriptors, SPACING_CLASSMEMBER);

            StringBuilder sb = new StringBuilder(QueriesAndMethods.METHOD_DEFINITION_TEMPLATE_REFTYPE_GetName);
            sb.Replace("<EntityName>", EntityName)
              .Replace("<MethodName>", MethodName)
              .Replace("<IDTypeName>", IDTypeName)
              .Replace("<NameTypeName>", NameTypeName)
              .Replace(PLACEHOLDER_REFNAMETYPEDEFAULTVALUE, nameTypeDefault);

            return sb.Insert(0,comment);
        }

        #endregion

        #endregion

        #region properties

        /// <summary>
        /// Set in the constructor from whether a primary-key query was found; gates the key
        /// constructor, GetInstance and Load.
        /// </summary>
        private bool _HasPrimaryQueryMethod;

        /// <summary>
        /// Source of every provider method list and of the generated data-provider and cache
        /// statements.
        /// </summary>
        private DataProviderBase _DataProvider;
        private RuntimeClass _DataEntityClass;

        /// <summary>
        /// First PrimaryKeys method from the provider, or null; its inputs are the key parameters
        /// of the constructor and Load.
        /// </summary>
        private MethodSignature _DataProviderPrimaryKeyQueryMethod;
        /// <summary>
        /// First GetAll method, or null when the provider has none.
        /// </summary>
        private MethodSignature _DataProviderGetAllMethod;
        private List<MethodSignature> _DataProviderForeignKeyQueryMethods;
        /// <summary>
        /// Foreign-key methods where this class is the one side (child lists) or the many side
        /// (parent getters), filled by DeriveRelatedMethods.
        /// </summary>
        private List<DataProviderMethodSignature> _MethodsToRelateToChildEntities;
        private List<DataProviderMethodSignature> _MethodsToRelateToParentEntities;

        private List<MethodSignature> _DataProviderInsertMethods;
        private List<MethodSignature> _DataProviderUpdateMethods;
        private List<MethodSignature> _DataProviderDeleteMethods;

        /// <summary>
        /// Each paged list holds provider queries followed by their count companions.
        /// </summary>
        private List<MethodSignature> _DataProviderPagedGetAllMethod;
        private List<MethodSignature> _DataProviderPagedForeignKeyQueryMethod;
        private List<MethodSignature> _DataProviderCustomQueryMethod;
        private List<MethodSignature> _DataProviderPagedCustomQueryMethod;
        private List<MethodSignature> _DataProviderResolvedQueryMethod;
        private List<MethodSignature> _DataProviderPagedSearchMethod;
        private List<MethodSignature> _DataProviderSearchMethod;

        private List<MethodSignature> _DataProviderCustomNonQueryMethod;
        private List<MethodSignature> _DataProviderCustomNonQueryWithRowCountMethod;
        private List<MethodSignature> _DataProviderCustomNonQueryWithRowsAffectedMethod;

        private List<MethodSignature> _DataProviderPKBinaryColQueryMethod;

        /// <summary>
        /// The class being generated; set by GetClass and read by most helpers.
        /// </summary>
        private RuntimeClass _OutputClass;

        private bool _GeneratePaging;

        /// <summary>
        /// Hierarchy set in GetClass and used by HideBaseOperation to detect hidden base members.
        /// </summary>
        private List<RuntimeClass> _ClassHierarchy;
        private ClassInheritanceHierarchy _InheritanceHierarchy;

        private string _NamespaceRoot;

        /// <summary>
        /// Expression context assigned to every signature GetDataProviderCall writes.
        /// </summary>
        private CodeExpressionContext _DefaultMethodExpressionContext;

        #endregion

		/// <summary>
		/// Return variable name for generated instance wrappers before a branch switches it to
		/// value.
		/// </summary>
		public const string NAME_DEFAULT_DATA_INSTANCE_NAME = "dataValue";

		private const string DESCRIPTION_DOMAIN_MODEL_CLASS = ". This is domain model class";

		public const string GETALL_ENTITYCREATOR_METHODNAME_TEXT = "GetAll";
		/// <summary>
		/// Prefix for generated getters, also cut off by length when deriving child property names.
		/// </summary>
		public const string GET_ENTITYCREATOR_METHODNAME_TEXT_PREFIX = "Get";
		public const string UPDATE_ENTITYCREATOR_METHODNAME_TEXT = "Update";
		public const string DELETE_ENTITYCREATOR_METHODNAME_TEXT = "Delete";
		public const string INSERT_ENTITYCREATOR_METHODNAME_TEXT = "Insert";
		/// <summary>
		/// Variable names used in generated cached query bodies for the stored array and the cache
		/// manager.
		/// </summary>
		private const string NAME_CACHED_SET = "cachedItemsSet";
		private const string NAME_CACHE = "currentCache";

        /// <summary>
        /// Placeholders in the reference-type templates replaced by the ID and name default values.
        /// </summary>
        public const string PLACEHOLDER_REFIDTYPEDEFAULTVALUE = "<IDTypeDefaultValue>";
        public const string PLACEHOLDER_REFNAMETYPEDEFAULTVALUE = "<NameTypeDefaultValue>";
    }
}
