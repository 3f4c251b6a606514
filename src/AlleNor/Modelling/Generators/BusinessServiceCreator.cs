/*
 * Generates the source text of a business service class that wraps the published methods of a
 * group of business classes. GetClass writes the class shell, then passes each eligible method
 * signature of each group class to WrapBusinessMethod. WrapBusinessMethod picks a Create...
 * builder by query type; each builder returns the method text, which is appended to the shared
 * class text, and a MethodSignature recorded on the output class. _OutputClass and
 * _InterceptContainer carry state from GetClass into the builders, so WrapBusinessMethod relies on
 * GetClass having set them. With structured intercepts on, declaration and return lines go to
 * InterceptBuilder instead of the body, and recorded intercepts become partial classes handed back
 * to the caller.
 */
using AlleNor.Diagnostics;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling.MetaData;
using static AlleNor.Modelling.Generators.RuntimeStatements;
using System;
using System.Collections.Generic;
using System.Text;

namespace AlleNor.Modelling.Generators
{
	internal class BusinessServiceCreator : BaseClassCreator
	{
        public const string PLACEHOLDER_METHODNAME = "/-*MethodName*-/";
        public const string PLACEHOLDER_INSTANCENAME = "/-*InstanceName*-/";
        public const string PLACEHOLDER_CLASSNAME = "/-*ClassName*-/";
        /// <summary>
        /// This is a placeholder that is used when a BusinessService class is created, .
        /// It will be replaced by the name of the paging information needed to execute the method
        /// </summary>
        public const string PLACEHOLDER_PAGINGINFO = "/-*PagingInfoName*-/";
        /// <summary>
        /// This refers to a statement which selects which business logic method to invoke - the Paged method (which is implicitly, the standard method) or the
        /// non-paging method if the signature explicitly contains NO paging parameters
        /// </summary>
        public const string STATEMENT_IF_PAGINGINFO = "if (" + PLACEHOLDER_PAGINGINFO + " == null || " + PLACEHOLDER_PAGINGINFO + ".GetAll)";
        /// <summary>
        /// Argument text appended to a paged call. With an instance named pagingInfo it reads
        /// "pagingInfo.PageSize, pagingInfo.StartingRowNumber, pagingInfo.PageNr, out totalCount",
        /// which relies on the generated method declaring a local totalCount.
        /// </summary>
        public const string STATEMENT_PAGINGINFO_PARAMETERS = PLACEHOLDER_PAGINGINFO + ".PageSize, " + PLACEHOLDER_PAGINGINFO +
            ".StartingRowNumber, " + PLACEHOLDER_PAGINGINFO + ".PageNr, out totalCount";
        /// <summary>
        /// Same as the plain list, with pagingInfo.SortInfo placed before the out argument; chosen
        /// when the business method's signature includes sorting.
        /// </summary>
        public const string STATEMENT_PAGING_SORTING_INFO_PARAMS = PLACEHOLDER_PAGINGINFO + ".PageSize, " + PLACEHOLDER_PAGINGINFO +
            ".StartingRowNumber, " + PLACEHOLDER_PAGINGINFO + ".PageNr, " + PLACEHOLDER_PAGINGINFO + ".SortInfo, out totalCount";
        /// <summary>
        /// Written in the paged branch, after the call has filled totalCount.
        /// </summary>
        public const string STATEMENT_TOTAL_COUNT_ASSIGNEMNT = PLACEHOLDER_PAGINGINFO + ".TotalCount = totalCount;";
        /// <summary>
        /// Written in the non-paged branch, which also runs when the paging instance is null, hence
        /// the guard. The count is taken from the result's Count, so that branch expects a
        /// collection held in val.
        /// </summary>
        public const string STATEMENT_TOTAL_COUNT_ASSIGNEMNT_2 = "if(" + PLACEHOLDER_PAGINGINFO + "!=null) " + PLACEHOLDER_PAGINGINFO + ".TotalCount = val.Count;";
        /// <summary>
        /// Local variable name in the generated non-paged wrappers; it holds the business call's
        /// result and is what the wrapper returns.
        /// </summary>
        public const string NAME_DEFAULT_BUSINESS_INSTANCE_NAME = "businessValue";
        /// <summary>
        /// This value is used as the default naming prefix when the businessService class is created
        /// and there is a method usage PublishAsService with the attribute QueryType=GetAll.
        /// The created method is then given the name GetAllWhatever where Whatever is the name of
        /// the business object/class
        /// </summary>
        public const string GETALL_BUSINESSSERVICE_METHODNAME_TEXT_PREFIX = "GetAll";
		// groups of runtime classes can be traited as one interface for a business service
		private bool _GeneratePaging = false;
		/// <summary>
		/// Classes whose methods are gathered into this one service; GetClass iterates it, so it
		/// must be set by then.
		/// </summary>
		private List<RuntimeClass> _ClassGroup;
		/// <summary>
		/// Set by GetClass to the class being emitted. Instance-based wrappers are built against
		/// it, and every collected wrapper signature is added to it.
		/// </summary>
		private RuntimeClass _OutputClass = null;
		/// <summary>
		/// Type name of the paging parameter added to paged wrappers; its parameter-style
		/// identifier also names that argument in the generated code.
		/// </summary>
		private string _PagingInfoClassName;
        /// <summary>
        /// Non-null only while GetClass calls WrapBusinessMethod. It is the per-group class that
        /// InterceptBuilder.WriteEnd receives, and GetClass checks its Intercepts afterward.
        /// </summary>
        private RuntimeClass _InterceptContainer = null;

        private string _RootNamespaceName;
        /// <summary>
        /// Built once from the root and class namespaces, and attached to every service signature
        /// and return type built here.
        /// </summary>
        private CodeExpressionContext _DefaultMethodExpressionContext;

        private EntityGroup _EntityGroup = null;
        public EntityGroup EntityGroup { get { return _EntityGroup; } set { _EntityGroup = value; } }
        /// <summary>
		/// The group of runtimeClasses that are related and that will be combined into a single
		/// interface when a business service class is created
		/// </summary>
        public List<RuntimeClass> ClassGroup { get { return _ClassGroup; } set { _ClassGroup = value; } }

        /// <summary>
        /// Passes ClassTypes.PrimaryBusinessService and "private" to the base. The root namespace
        /// is kept separately for the paging parameter and the expression context.
        /// </summary>
        public BusinessServiceCreator(string rootNamespace, string namespaceName, string className, bool encapsulatefields, StructureTypes structureType, List<RuntimeClass> classGroup, string pagingInfoClassName, List<ClassField> fieldDefinitions, bool generatePaging, IPersistanceAttributesProvider<EntityModel> parentGenerator, string shortName, IList<string> baseClassAndInterfaces)
            : base(namespaceName, className, "private", fieldDefinitions, encapsulatefields, ClassTypes.PrimaryBusinessService, structureType, baseClassAndInterfaces, parentGenerator, shortName)
		{
			_GeneratePaging = generatePaging;
			_PagingInfoClassName = pagingInfoClassName;
			_ClassGroup = classGroup;
            _RootNamespaceName = rootNamespace;
            _DefaultMethodExpressionContext = new CodeExpressionContext (_RootNamespaceName, namespaceName);
		}
		
		/// <summary>
		/// Returns the full class text. rClass goes by reference to the base GetClass and then
		/// becomes _OutputClass, receiving the description and every wrapper signature. Partial
		/// intercept classes produced for group classes are added to intercepts.
		/// </summary>
		public StringBuilder GetClass(ref RuntimeClass rClass, List<ClassStatement<RuntimeClass>> intercepts, bool includeBusinessContext)
		{
			// Reset on each call, so a default constructor is written only together with the
			// keyValues constructor.
			WriteDefaultConstructor = false;
			StringBuilder strbContextSection = null;
			if (includeBusinessContext)
			{
				// Built before the base class text, so WriteDefaultConstructor is already true
				// when base.GetClass runs; the constructor text itself is appended only once the
				// shell exists.
				strbContextSection = GetConstructor(new string[ ] { "Dictionary<string, string> keyValues" }, false, "keyValues");
                WriteDefaultConstructor = true;
            }
			StringBuilder strb = base.GetClass (ref rClass, CodeCreator.AddToCollection (null, TEXT_USING_ALLENOR_BUSINESS),
                                            CodeCreator.AddToCollection(DataNamespaces), false, false);

			_OutputClass = rClass;
			if (strbContextSection != null)
				AppendClassMember(strbContextSection, strb);

			_OutputClass.Description = Comments.Comments_BusinessServiceClass;
			strb.AppendLine();
			bool bGeneratingPaging = _GeneratePaging;

			RuntimeClass runtimeClass=null;
			MethodSignature outputMs;
            ClassStatement<RuntimeClass> interceptCS=null;
            BusinessServicesGenerator generator;
            foreach (RuntimeClass rc in _ClassGroup)
			{
                // A fresh copy of the output class's identity is made for each group class and
                // serves as its intercept container, so each group class's intercepts go into
                // their own partial class.
                runtimeClass = new RuntimeClass(rClass.Name, null, rClass.Namespace, rClass.Type, rClass.AccessibilityLevel,
                    rClass.Description, rClass.ShortName);
                foreach (MethodSignature ms in rc.MethodSignatures)
				{
					// Methods marked as structured intercepts are not published.
					if(Flags.Is(ms.UsageType, ModelUsageTypes.StructuredIntercept))
						continue;
					// With paging on, ForeignKeys methods are skipped entirely and get no
					// wrapper.
					if (bGeneratingPaging && ms.QueryType == DataCentricOperationTypes.ForeignKeys)
					{
						continue;
					}

                    // Set just for this call so the builders can route intercept code to this
                    // group's container, and cleared right after so no later call writes into it.
                    _InterceptContainer = runtimeClass;
                    outputMs = WrapBusinessMethod(strb, rc, ms);
                    _InterceptContainer = null;
                    // Null means the method was not flagged for service publication and produced
                    // no text.
                    if (outputMs != null)
					{
						_OutputClass.MethodSignatures.Add(outputMs);
						outputMs.SetId();
					}
				}
                // The parent generator writes a partial class only when wrapping recorded
                // intercepts. It goes under Generated\Intercepts, named group short name plus
                // service short name; for example, Customer and CustomerService give
                // CustomerCustomerService.
                if (runtimeClass.Intercepts != null && runtimeClass.Intercepts.Count > 0)
                {
                    // The cast assumes this creator was made by a BusinessServicesGenerator; any
                    // other parent type throws InvalidCastException here.
                    generator = (BusinessServicesGenerator)this.ParentGenerator;
                    if (generator.GetInterceptPartialClass<RuntimeClass>(runtimeClass, out interceptCS, runtimeClass, @"Generated\Intercepts",
                        null, "internal", GetBusinessServiceInterceptName(rc.ShortName, rClass.ShortName)))
                    {
                        intercepts.Add(interceptCS);
                        runtimeClass = null;
                    }
                }
            }

			if (AddOperationExecutedEventDefinition)
			{
                AppendClassMember(QueriesAndMethods.OperationExecutedEventSegment, strb);
			}

            // Written last, after every wrapper signature has been added to _OutputClass.
            AddClassComment(_OutputClass, strb);

			return strb;
		}

        private string GetBusinessServiceInterceptName(string businessClassName, string businessServiceClassName)
        {
            return businessClassName + businessServiceClassName;
        }

		/// <summary>
		/// Builds the extra arguments of a paged call by substituting the instance name and
		/// splitting on commas. Every piece after the first keeps its leading space, e.g. "
		/// pagingInfo.PageNr", and the last is " out totalCount".
		/// </summary>
		private List<string> GetPagingParameters(string pagingInstanceName, bool includesSorting)
		{
			string strText = includesSorting ? STATEMENT_PAGING_SORTING_INFO_PARAMS : STATEMENT_PAGINGINFO_PARAMETERS;
			StringBuilder strb = new StringBuilder(strText);
			string [] strbParams = strb.Replace(PLACEHOLDER_PAGINGINFO, pagingInstanceName).ToString().Split(',');
			return new List<string>(strbParams);
		}

		

		/// <summary>
		/// Produces a wrapper whose parameters are the business method's minus any paging ones, and
		/// which calls the static business method once and returns its result. The generated body
		/// is e.g. businessValue = Customer.Find(...); return businessValue. The wrapper's
		/// signature comes back through serviceMethod.
		/// </summary>
		private StringBuilder CreateBusinessServiceNonPagedQueryMethod(MethodSignature bizMethod,
            RuntimeClass businessClass, out MethodSignature serviceMethod, string serviceMethodName)
		{
            StringBuilder strbPagingInstance = new StringBuilder (CLRNamingManager.GetIdentifierAsParameter(_PagingInfoClassName));
			StringBuilder methodBody= new StringBuilder(50);
			ReturnType returnType = bizMethod.ReturnType;
            MethodSignature ms = CloneMethodSignatureAsNonePaging(bizMethod);
            serviceMethod = new MethodSignature(ms, serviceMethodName);
            serviceMethod.ExpressionContext = _DefaultMethodExpressionContext;
            returnType.MethodExpressionContext = _DefaultMethodExpressionContext;
			StringBuilder strbMethodDefinition;
			// The signature text is followed by the statement container and prefixed with
			// class-member spacing; strbMethodDefinition, filled by the same call, is then
			// inserted in front of it all.
			StringBuilder strb = serviceMethod.GetConcreteClassDefinition(KEYWORD_PUBLIC, null, null, null, out strbMethodDefinition, true)
				.Append(GetMethodStatementContainer()).Insert(0, SPACING_CLASSMEMBER);		// not including a return type
            
            strb.Insert(0, strbMethodDefinition);

			// no variable declaration for methodName because we are calling this method on an existing business object instance
			
			StringBuilder strbRet;
			// With structured intercepts the result declaration goes into the intercept prologue
			// instead of the body, which gets only a blank line.
			if (UseStructuredIntercepts)
			{
                InterceptBuilder.WriteStart();
                InterceptBuilder.PreStatment.Append(returnType.GetDeclaration(NAME_DEFAULT_BUSINESS_INSTANCE_NAME, false, true, null)).AppendLine(SYMBOL_STATEMENT_END);
				methodBody.AppendLine();
			}
			else
                methodBody.Append(returnType.GetDeclaration(NAME_DEFAULT_BUSINESS_INSTANCE_NAME, false, true, null)).AppendLine(SYMBOL_STATEMENT_END);
			// The call is made on the business class name, not an instance, using the cloned
			// signature so no paging arguments are passed.
			methodBody.Append(SPACING_METHODSTATEMENT).Append(NAME_DEFAULT_BUSINESS_INSTANCE_NAME)
			.Append(STATEMENT_ASSIGNMENT).Append(businessClass.Name).Append(SYMBOL_DOT)
			.Append(ms.GetMethodCallStatement(null).AppendLine(SYMBOL_STATEMENT_END));
            // Written after the assignment and before the return.
            WriteOnOperationExecutedMethod(SPACING_METHODSTATEMENT, businessClass, methodBody, NAME_DEFAULT_BUSINESS_INSTANCE_NAME, bizMethod, false,
                FireOnOperationExecutedEvent);
			// The return goes either into the intercept epilogue, after which
			// InterceptBuilder.WriteEnd receives the body, the signature and _InterceptContainer,
			// or straight into the body.
			if (UseStructuredIntercepts)
			{
				InterceptBuilder.PostStatment.Append(SPACING_METHODSTATEMENT).Append("return ").Append(NAME_DEFAULT_BUSINESS_INSTANCE_NAME)
					.AppendLine(STATEMENT_END);
				InterceptBuilder.WriteEnd(_InterceptContainer, serviceMethod, SPACING_METHODSTATEMENT, methodBody,
					NAME_DEFAULT_BUSINESS_INSTANCE_NAME);
			}
			else
				methodBody.Append(SPACING_METHODSTATEMENT).Append("return ").Append(NAME_DEFAULT_BUSINESS_INSTANCE_NAME)
					.AppendLine(STATEMENT_END);

			AppendMethodLine(methodBody, strb, string.Empty);
			
			// Clears the body builder once AppendMethodLine has used it.
			methodBody.Length = 0;
			return strb;
		}

        /// <summary>
        /// Produces a paged wrapper. Its signature gains a paging info parameter, and its body
        /// chooses the business call at run time. With paging null or GetAll, it makes the plain
        /// call and, when paging is set, sets TotalCount from val.Count. Otherwise it calls
        /// Normalize, makes the paged call with out totalCount, and sets TotalCount from it.
        /// </summary>
        private StringBuilder CreateBusinessServiceQueryMethod(MethodSignature bizMethod, RuntimeClass businessClass,
            out MethodSignature serviceMethod, string serviceMethodName)
        {
            StringBuilder strbPagingInstance = new StringBuilder(CLRNamingManager.GetIdentifierAsParameter(_PagingInfoClassName));
            StringBuilder methodBody = new StringBuilder(50);
            ReturnType returnType = bizMethod.ReturnType;
            // Read from the original signature, before the clone drops paging parameters.
            bool includesSorting = MethodSignature.IncludesSorting(bizMethod);
            MethodSignature ms = CloneMethodSignatureAsNonePaging(bizMethod);
            serviceMethod = new MethodSignature(ms, serviceMethodName);
            // Added last, so the paging container is the final parameter of the service method.
            serviceMethod.InputParameters.Add(GetPagingInfoParameter(strbPagingInstance));
            serviceMethod.ExpressionContext = _DefaultMethodExpressionContext;
            returnType.MethodExpressionContext = _DefaultMethodExpressionContext;
            StringBuilder strbMethodDefinition;
            StringBuilder strb = serviceMethod.GetConcreteClassDefinition(KEYWORD_PUBLIC, null, null, null, out strbMethodDefinition, true)
                .Append(GetMethodStatementContainer()).Insert(0, SPACING_CLASSMEMBER);		// not including a return type
            
			strb.Insert(0, strbMethodDefinition);
			string strPagingInstance = strbPagingInstance.ToString();

			if (UseStructuredIntercepts)
			{
                InterceptBuilder.WriteStart(); InterceptBuilder.PreStatment.Append(returnType.GetDeclaration (NAME_ITEM, false, true, null).AppendLine(SYMBOL_STATEMENT_END));
				methodBody.AppendLine();
			}
			else
                methodBody.Append(returnType.GetDeclaration(NAME_ITEM, false, true, null).AppendLine(SYMBOL_STATEMENT_END));
			// Declared outside both branches because the paged call's out argument needs it.
			methodBody.Append(SPACING_METHODSTATEMENT).AppendLine("long totalCount;");
			methodBody.Append(SPACING_METHODSTATEMENT);
			// Replace acts on the entire body built so far, turning the placeholder into the
			// paging instance name in the new if line.
			methodBody = methodBody.Append(STATEMENT_IF_PAGINGINFO).Replace(PLACEHOLDER_PAGINGINFO, strPagingInstance);
			methodBody.AppendLine();
			methodBody.Append(SPACING_METHODSTATEMENT).AppendLine(STATEMENT_BLOCK_OPEN);
			// Two call texts from the same paging-free signature: one bare, one with the paging
			// argument list from GetPagingParameters appended.
			StringBuilder noPagingCall = ms.GetMethodCallStatement(null);
			StringBuilder pagingCall = ms.GetMethodCallStatement(GetPagingParameters(strPagingInstance, includesSorting));
			methodBody.Append(SPACING_SUBMETHODSTATEMENT)
				.Append("val = ")
				.Append(businessClass.Name)
				.Append(SYMBOL_DOT)
				.Append(noPagingCall)
				.AppendLine(STATEMENT_END)
				.Append(SPACING_SUBMETHODSTATEMENT)
				.AppendLine(STATEMENT_TOTAL_COUNT_ASSIGNEMNT_2.Replace(PLACEHOLDER_PAGINGINFO, strPagingInstance))
				.AppendLine();
			WriteOnOperationExecutedMethod(SPACING_SUBMETHODSTATEMENT, methodBody, null, NAME_ITEM, noPagingCall.ToString(), false, FireOnOperationExecutedEvent);
			methodBody.Append(SPACING_METHODSTATEMENT).AppendLine(STATEMENT_BLOCK_CLOSE)
				.Append(SPACING_METHODSTATEMENT).AppendLine(STATEMENT_ELSE)
				.Append(SPACING_METHODSTATEMENT).AppendLine(STATEMENT_BLOCK_OPEN);
			// Normalize is called on the paging instance before its values are read for the call.
			methodBody.Append(SPACING_SUBMETHODSTATEMENT).Append(strPagingInstance).AppendLine(".Normalize();")
				.Append(SPACING_SUBMETHODSTATEMENT).Append("val = ").Append(businessClass.Name).Append(SYMBOL_DOT)
				.Append(pagingCall).AppendLine(STATEMENT_END);
			// The paged branch passes ", totalCount" as extra text to the event writer, where the
			// non-paged branch passes null.
			WriteOnOperationExecutedMethod(SPACING_SUBMETHODSTATEMENT, methodBody, ", totalCount", NAME_ITEM, pagingCall.ToString(), false,
				FireOnOperationExecutedEvent);
			methodBody.Append(SPACING_SUBMETHODSTATEMENT)
			.AppendLine(STATEMENT_TOTAL_COUNT_ASSIGNEMNT.Replace(PLACEHOLDER_PAGINGINFO, strPagingInstance))
			.AppendLine().Append(SPACING_METHODSTATEMENT).AppendLine(STATEMENT_BLOCK_CLOSE);
			if (UseStructuredIntercepts)
			{
				InterceptBuilder.PostStatment.Append(SPACING_METHODSTATEMENT).Append(returnType.GetReturnStatement(NAME_ITEM));
				InterceptBuilder.WriteEnd(_InterceptContainer, serviceMethod, SPACING_METHODSTATEMENT, methodBody, NAME_ITEM);
			}
			else
				methodBody.Append(SPACING_METHODSTATEMENT).Append(returnType.GetReturnStatement(NAME_ITEM));
			MethodBodyWriter(methodBody, strb);
			return strb;
		}

		/// <summary>
		/// The paging parameter is a ClassField of type _PagingInfoClassName in the root namespace,
		/// named from the given builder.
		/// </summary>
		private ClassField GetPagingInfoParameter(StringBuilder pagingInfoInstanceName)
		{
            ClassField ci = new ClassField(pagingInfoInstanceName.ToString(), _PagingInfoClassName, false, false, false,
                null, false, false, false, "a container for the paging parameters", false, -1, false, false, false, false, false, false, false);
			ci.NamespaceName = _RootNamespaceName;
            return ci;
		}

		/// <summary>
		/// Copies the signature under the same name, keeping every input parameter except those
		/// classified PagingAndSorting, in their original order. The kept fields go into a new
		/// list, so the original's parameter list is not changed here.
		/// </summary>
		private MethodSignature CloneMethodSignatureAsNonePaging(MethodSignature ms)
		{
			List<ClassField> fields = new List<ClassField>(ms.InputParameters.Count);
			foreach (ClassField cf in ms.InputParameters)
			{
				if (cf.InstanceClassification == InstanceClassifications.PagingAndSorting)
					continue;		// skip paging classifications
				fields.Add(cf);
			}
			MethodSignature msClone = new MethodSignature (ms, ms.Name);
			msClone.InputParameters = fields;
			return msClone;
		}

        /// <summary>
        /// Emits a wrapper only for signatures flagged ServicePublication. It chooses a builder by
        /// QueryType, appends the built text to mainLine and returns its signature; any other
        /// signature yields null and no text.
        /// </summary>
        private MethodSignature WrapBusinessMethod(StringBuilder mainLine, RuntimeClass businessClass, MethodSignature ms)
		{
			MethodSignature nM = null;
			if (Flags.Is(ms.UsageType, ModelUsageTypes.ServicePublication))
			{
				StringBuilder createdMethod;
				string bizMethodName = ms.Name;
				string qualifierForBizMethodCall = "value";
				string returnVariableName = "value";	// the value will attempt to be the same name in both the input and output classes
                switch (ms.QueryType)
                {
                    case DataCentricOperationTypes.Insert:
                        nM = CreateInternalInstanceBasedMethodCall(_OutputClass, ms, businessClass, bizMethodName, false,
                                    qualifierForBizMethodCall, returnVariableName, _InterceptContainer, false,
                                    false, _DefaultMethodExpressionContext, out createdMethod);
                        break;
                    case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
                        createdMethod = CreateBusinessServiceQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.CustomQuery:
                        // Collection results use the instance-based builder with both trailing
                        // flags set; single results use the plain non-paged wrapper.
                        if (ms.ReturnType.IsCollection)
                        {
                            nM = CreateInternalInstanceBasedMethodCall(_OutputClass, ms, businessClass, bizMethodName, false,
                                    qualifierForBizMethodCall, returnVariableName, _InterceptContainer, true,
                                    true, _DefaultMethodExpressionContext, out createdMethod);
                        }
                        else
                        {
                            createdMethod = CreateBusinessServiceNonPagedQueryMethod(ms, businessClass, out nM, bizMethodName);
                        }
                        break;
                    case DataCentricOperationTypes.GetAll:
                        // GetAll wrappers are named from the class name and the GetAll prefix; the
                        // paged variant below is named the same way.
                        bizMethodName = GetActionBasedMethodName(businessClass.Name, GETALL_BUSINESSSERVICE_METHODNAME_TEXT_PREFIX);
                        createdMethod = CreateBusinessServiceNonPagedQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.ForeignKeys:
                        createdMethod = CreateBusinessServiceNonPagedQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.GetAllPaged:
                        bizMethodName = GetActionBasedMethodName(businessClass.Name, GETALL_BUSINESSSERVICE_METHODNAME_TEXT_PREFIX);
                        createdMethod = CreateBusinessServiceQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.ForeignKeysPaged:
                        createdMethod = CreateBusinessServiceQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.PrimaryKeys:
                        createdMethod = CreateBusinessServiceNonPagedQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.ValueList:
                        createdMethod = CreateBusinessServiceQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.PrimaryKeyDelete:
                    case DataCentricOperationTypes.Delete:
                        // Both delete kinds get the same name, e.g. DeleteCustomer for class
                        // Customer.
                        bizMethodName = "Delete" + businessClass.Name;
                        nM = CreateInternalInstanceBasedMethodCall(_OutputClass, ms, businessClass, bizMethodName, false,
                            qualifierForBizMethodCall, returnVariableName, _InterceptContainer, false, false,
                            _DefaultMethodExpressionContext, out createdMethod);
                        break;
                    case DataCentricOperationTypes.Update:
                        // Update names are built from the class name and the business method's own
                        // name.
                        bizMethodName = GetActionBasedMethodName(businessClass.Name, ms.Name);
                        nM = CreateBusinessServiceUpdateMethod(ms, businessClass, bizMethodName, out createdMethod);
                        break;
                    case DataCentricOperationTypes.OptimisticUpdate:
                        bizMethodName = GetActionBasedMethodName(businessClass.Name, ms.Name);
                        nM = CreateBusinessServiceUpdateMethod(ms, businessClass, bizMethodName, out createdMethod);
                        break;
                    case DataCentricOperationTypes.EntityCount:
                        bizMethodName = GetActionBasedMethodName(businessClass.Name, ms.Name);
                        nM = CreateInternalInstanceBasedMethodCall(_OutputClass, ms, businessClass, bizMethodName, false,
                            qualifierForBizMethodCall, returnVariableName, _InterceptContainer, true, true, 
                            _DefaultMethodExpressionContext, out createdMethod);
                        break;
                    case DataCentricOperationTypes.CustomSearchQuery:
                        createdMethod = CreateBusinessServiceNonPagedQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.CustomSearchQueryPaged:
                        createdMethod = CreateBusinessServiceQueryMethod(ms, businessClass, out nM, bizMethodName);
                        break;
                    case DataCentricOperationTypes.CustomNonQuery:
                    case DataCentricOperationTypes.CustomNonQueryWithRowCount:
                    case DataCentricOperationTypes.CustomNonQueryWithRowsAffected:
                        nM = CreateInternalInstanceBasedMethodCall(_OutputClass, ms, businessClass, bizMethodName, false,
                            qualifierForBizMethodCall, returnVariableName, _InterceptContainer, false, false,
                            _DefaultMethodExpressionContext, out createdMethod);
                        break;
                    // No Sql Query
                    case DataCentricOperationTypes.None:
                    default:
                        throw new NotImplementedException("Specified QueryType is not implemented");
                }
				AppendClassMember(createdMethod, mainLine);
				// Service methods are made instance members, whatever IsStatic value the builder
				// left.
				if (nM != null)
					nM.IsStatic = false;
			}
			return nM;
		}

        

		

        /// <summary>
        /// Update wrapper: calls Update on the first parameter; for OptimisticUpdate a second
        /// parameter chooses between instance.Update() when it is null and the static
        /// Class.Update(a, b) otherwise.
        /// </summary>
        private MethodSignature CreateBusinessServiceUpdateMethod(MethodSignature bizMethod,
            RuntimeClass businessClass, string newMethodName, out StringBuilder methodText)
        {
            // Throws for a null or empty name before anything is built.
            InputValidator.ArgumentNullOrEmptyCheck(newMethodName);
            MethodSignature serviceMethod = new MethodSignature(bizMethod, newMethodName);
            serviceMethod.ExpressionContext = _DefaultMethodExpressionContext;
            ReturnType returnType = serviceMethod.ReturnType;
            returnType.MethodExpressionContext = _DefaultMethodExpressionContext;

            string primaryInputValue = CLRNamingManager.GetIdentifierAsParameter(businessClass.Name);
            StringBuilder methodStatements = new StringBuilder (100);
            StringBuilder methodDef = new StringBuilder (100);
            // Writes the method header into methodDef; the statements are appended afterward and
            // the closing brace at the very end.
            MethodSignature.WriteConcreteClassDefinitionForMethodBody(SPACING_CLASSMEMBER, KEYWORD_PUBLIC, false, methodDef,
                serviceMethod, false, false);
            if (UseStructuredIntercepts)
            {
                InterceptBuilder.WriteStart();
                InterceptBuilder.PreStatment.Append(SPACING_METHODSTATEMENT).Append(returnType.GetDeclaration (NAME_ITEM, false, true, null))
                    .AppendLine(SYMBOL_STATEMENT_END);
                methodStatements.AppendLine();
            }
            else
                methodStatements.Append(SPACING_METHODSTATEMENT).Append(returnType.GetDeclaration(NAME_ITEM, false, true, null))
                    .AppendLine(SYMBOL_STATEMENT_END);
            methodStatements.AppendLine();
            // OptimisticUpdate needs at least two input parameters, since the second is indexed
            // below; the other update type uses only the first.
            bool ifThenElseNeeded = (serviceMethod.QueryType == DataCentricOperationTypes.OptimisticUpdate);
            // Inside the if/else the statements sit one level deeper; without the branch they use
            // normal method spacing.
            string nextSpacing = SPACING_SUBMETHODSTATEMENT;
            if (ifThenElseNeeded)
            {
                CodeCreator.StartIF(SPACING_METHODSTATEMENT, new StringBuilder()
                    .Append(serviceMethod.InputParameters[1].NameAsParam).Append(" == null").ToString(), methodStatements);
                methodStatements.AppendLine();
            }
            else nextSpacing = SPACING_METHODSTATEMENT;
            // Text of the call handed to the event writer, matching the statement written next.
            string methodCall = serviceMethod.InputParameters[0].NameAsParam + ".Update()";
            methodStatements.Append(nextSpacing).Append("val = ")
                .Append(serviceMethod.InputParameters[0].NameAsParam).Append(".Update()")
                .AppendLine(SYMBOL_STATEMENT_END);
            WriteOnOperationExecutedMethod(nextSpacing, methodStatements, null, NAME_ITEM, methodCall, false, FireOnOperationExecutedEvent);
            if (ifThenElseNeeded)
            {
                CodeCreator.EndIF(SPACING_METHODSTATEMENT, methodStatements);
                CodeCreator.StartELSE(SPACING_METHODSTATEMENT, methodStatements);
                methodStatements.AppendLine();
                // The else branch passes both parameters to the static Update of the business
                // class.
                StringBuilder secondMethodCall = new StringBuilder(50).Append(businessClass.Name).Append(".Update(")
                    .Append(serviceMethod.InputParameters[0].NameAsParam).Append(", ").Append(serviceMethod.InputParameters[1].NameAsParam)
                    .Append(")");
                methodStatements.Append(SPACING_SUBMETHODSTATEMENT).Append("val = ").Append(secondMethodCall)
                    .AppendLine(SYMBOL_STATEMENT_END);
                WriteOnOperationExecutedMethod(SPACING_SUBMETHODSTATEMENT, methodStatements, null, NAME_ITEM, secondMethodCall.ToString(), false,
                    FireOnOperationExecutedEvent);
                CodeCreator.EndELSE(SPACING_METHODSTATEMENT, methodStatements);
            }
            // As in the other builders, the return goes to the intercept epilogue or directly into
            // the body.
            if (UseStructuredIntercepts)
            {
                
                InterceptBuilder.PostStatment.Append(SPACING_METHODSTATEMENT)
                    .Append("return val;").AppendLine();
                InterceptBuilder.WriteEnd(_InterceptContainer, serviceMethod,
                    SPACING_METHODSTATEMENT, methodStatements, NAME_ITEM);
            }
            else
                methodStatements.Append(SPACING_METHODSTATEMENT)
                    .Append("return val;").AppendLine();
            methodDef.Append(methodStatements);
            // Closes the method with class-member spacing after a line break.
            methodDef.AppendLine().Append(SPACING_CLASSMEMBER).Append(STATEMENT_BLOCK_CLOSE);
            methodText = methodDef;
            return serviceMethod;
        }
	}
}
