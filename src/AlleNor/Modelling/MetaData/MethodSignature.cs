using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using AlleNor.DBMS.MetaData;
using AlleNor.Diagnostics;
using AlleNor.Modelling.Generators;
using AlleNor.Modelling.TypeMapping;
using AlleNor.Text;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Describes one generated method: its name, return type, parameters and query kind. It writes
	/// the declaration, body, call statements, comments, REST URI template and intercept variants
	/// from that, and serializes to XML through the short attribute names on its properties.
	/// </summary>
	[Serializable]
	public class MethodSignature : Attribute, IInterfaceSource, IMetaDataDescriptorProvider<CommentSummaryElement>
	{
		#region Constants

		private const string KEYWORD_OUT = "out ";
		private const string KEYWORD_REF = "ref ";
		private const string PREFIX_INTERCEPT = "Intercept";
		private const string NAME_INTERCEPT_OUTPUTVALUE = "outputValue";
		public const string NAME_INTERCEPT_CANCELDECISION_PARAM = "methodExecutionCancelled";
		public const string NAME_PARTIALMODIFIER = "partial";

		#endregion

		#region Fields


		/// <summary>
		/// Optimization field for the IsPagingQuery Method
		/// </summary>
		private bool? _IsPagedQuery;
		private bool _ExcludeNullabilityFromDefinition;
		private string _HttpMethod;
		/// <summary>
		/// Optimization list for the GetDescriptors
		/// </summary>
		private List<MetaDataDescriptor> _Comment = null;
		private ReturnType _ReturnType;
		private List<ClassField> _InputParameters;
		private DataCentricOperationTypes _QueryType;
		private string _SourceEntityName;
		private ModelUsageTypes _UsageType;
		private TertiaryEntityRelationshipResolutionInfo _RelationshipResolutionInfo;
		private bool _IsDataSourceCached;
		private List<CodeAttribute> _CodeAttributes;
		private bool _AttachCodeAttributesToInterface;
		private MemberSignatureManager _SignatureManager;
		private bool _IsStatic;
		private string _RootQueryId;
		private bool _IsPrivate;
		private StringBuilder _TextBuilder;
		private bool _IsPartial;
		private string _ParentRootQueryId;
		private CodeExpressionContext _ExpressionContext;
		private string _UriTemplate;
		private FieldListToComplexTypeMappingInfo _ComplexTypeRemapper;
		private string _CellAliasName;
		/// <summary>
		/// Optimization field for the GetPagingParametersAsText
		/// </summary>
		private string _InternalPagingParams;

		#endregion

		#region Properties

		[XmlAttribute("CAName")]
		public string CellAliasName
		{
			get { return _CellAliasName; }
			set { _CellAliasName = value; }
		}


		[XmlIgnore]
		internal bool IsInstanceBasedCopy
		{
			get
			{
				// Only an exact, case-sensitive UserDefinedType value marks an instance-based
				// copy.
				return string.Equals("InstanceBasedCopy_87B_", this.UserDefinedType, StringComparison.Ordinal);
			}
		}

		[XmlIgnore]
		internal string HttpMethod
		{
			get { return _HttpMethod; }
			set { _HttpMethod = value; }
		}

		[XmlIgnore]
		public FieldListToComplexTypeMappingInfo ComplexTypeRemapper
		{
			get { return _ComplexTypeRemapper; }
			set { _ComplexTypeRemapper = value; }
		}

		[XmlIgnore]
		internal CodeExpressionContext ExpressionContext
		{
			get { return _ExpressionContext; }
			set { _ExpressionContext = value; }
		}

		[XmlAttribute("PRQId")]
		public string ParentRootQueryId
		{
			get { return _ParentRootQueryId; }
			set { _ParentRootQueryId = value; }
		}

		[XmlAttribute("IsPt")]
		public bool IsPartial
		{
			get { return _IsPartial; }
			set { _IsPartial = value; }
		}

		[XmlAttribute("IsP")]
		public bool IsPrivate
		{
			get { return _IsPrivate; }
			set { _IsPrivate = value; }
		}

		[XmlAttribute("RQId")]
		public string RootQueryId
		{
			get { return _RootQueryId; }
			set { _RootQueryId = value; }
		}

		[XmlAttribute("IsS")]
		public bool IsStatic
		{
			get { return _IsStatic; }
			set { _IsStatic = value; }
		}

		[XmlIgnore]
		public bool AttachCodeAttributesToInterface
		{
			get { return _AttachCodeAttributesToInterface; }
			set { _AttachCodeAttributesToInterface = value; }
		}

		[XmlIgnore]
		public List<CodeAttribute> CodeAttributes
		{
			get { return _CodeAttributes; }
			// Assigned lists pass through CodeAttribute.ProcessForTemplates. A null assignment
			// stores null without processing.
			set { _CodeAttributes = CreateCodeAttributesForInstance(value); }
		}

		[XmlAttribute]
		public bool IsDataSourceCached
		{
			get { return _IsDataSourceCached; }
			set { _IsDataSourceCached = value; }
		}

		public TertiaryEntityRelationshipResolutionInfo RelationshipResolutionInfo
		{
			get { return _RelationshipResolutionInfo; }
			set { _RelationshipResolutionInfo = value; }
		}

		[XmlAttribute]
		public ModelUsageTypes UsageType
		{
			get { return _UsageType; }
			set { _UsageType = value; }
		}

		[XmlAttribute]
		public string SourceEntityName
		{
			get { return _SourceEntityName; }
			set { _SourceEntityName = value; }
		}

		[XmlAttribute]
		public DataCentricOperationTypes QueryType
		{
			get { return _QueryType; }
			set { _QueryType = value; }
		}

		[XmlElement]
		public ReturnType ReturnType
		{
			get { return _ReturnType; }
			set { _ReturnType = value; }
		}

		[XmlArray]
		[XmlArrayItem("InputParameter", typeof(ClassField))]
		public List<ClassField> InputParameters
		{
			get { return _InputParameters; }
			set { _InputParameters = value; }
		}

		[XmlIgnoreAttribute]
		public string UriTemplate
		{
			get
			{
				// The template is built lazily and cached. Parameters, QueryType or ReturnType
				// changed after the first read are not reflected, and an empty result is rebuilt
				// on each read.
				if (string.IsNullOrEmpty(_UriTemplate))
				{
					_UriTemplate = CreateUriTemplate().ToString();
				}

				return _UriTemplate;
			}
		}

		[XmlIgnore]
		internal bool ExcludeNullabilityFromDefinition
		{
			get
			{
				return _ExcludeNullabilityFromDefinition;
			}
			set
			{
				_ExcludeNullabilityFromDefinition = value;
			}
		}


		[XmlIgnore]
		public bool IsPagedQuery
		{
			get
			{
				// The result is cached on first read. Changing QueryType afterwards does not
				// update IsPagedQuery.
				if (!_IsPagedQuery.HasValue)
				{
					_IsPagedQuery = IsPagingQuery();
				}

				return _IsPagedQuery.Value;
			}
		}

		#endregion

		/// <summary>
		/// Checks if the method signature has any parameter whose IsOutput or IsRef is true
		/// </summary>
		public bool HasRefOrOutParams()
		{
			if (this._InputParameters != null && this._InputParameters.Count > 0)
			{
				// Returns true as soon as one parameter has IsOutput or IsRef set.
				return this._InputParameters.Find((p) => { return p.IsOutput || p.IsRef; }) != null;
			}

			return false;
		}

		private bool IsPagingQuery()
		{
			switch (QueryType)
			{
				case DataCentricOperationTypes.GetAllPaged:
				case DataCentricOperationTypes.ForeignKeysPaged:
				case DataCentricOperationTypes.GetAllPagedBatched:
				case DataCentricOperationTypes.ForeignKeysPagedBatched:
				case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
				case DataCentricOperationTypes.CustomSearchQueryPaged:
					return true;
			}

			//we will also return true even single key queries, primary or foriegn, but single pk queries should be treated 
			//in a special way so we return false for them, overide the return type to soley an entity and we are set.
			//That is why we just have a check for the paging queries not a negation-check of the not needed queries
			return false;
		}

		#region Init
		public MethodSignature()
		{
			_InputParameters = new List<ClassField>();
			_QueryType = DataCentricOperationTypes.None;
			_TextBuilder = new StringBuilder(50);
		}

		public MethodSignature(ReturnType returnType, string name, List<ClassField> inputParameters, DataCentricOperationTypes queryType, ModelUsageTypes usageType)
		{
			this.Name = name;
			_ReturnType = returnType;
			// A null parameter list becomes an empty list, so later code can read Count without a
			// null check.
			_InputParameters = inputParameters == null ? new List<ClassField>(0) : inputParameters;
			_UsageType = usageType;
			_QueryType = queryType;
			_TextBuilder = new StringBuilder(50);
		}

		/// <summary>
		/// Copies a MethodSignature Object giving it a new name
		/// </summary>
		/// <param name="mSign">The object to copy</param>
		/// <param name="NewName">the newname if your want one, if you don't want one then pass in null</param>
		public MethodSignature(MethodSignature mSign, string NewName)
		{
			this.Name = (NewName == null ? mSign.Name : NewName);
			this.UserDefinedType = mSign.UserDefinedType;
			this.Description = mSign.Description;
			this.Id = mSign.Id;
			InputParameters = ClassField.CopyClassFields(mSign.InputParameters);
			QueryType = mSign.QueryType;
			ReturnType = mSign.ReturnType;
			this.Value = mSign.Value;
			SourceEntityName = mSign.SourceEntityName;
			UsageType = mSign.UsageType;
			IsDataSourceCached = mSign.IsDataSourceCached;
			AttachCodeAttributesToInterface = mSign.AttachCodeAttributesToInterface;
			// Assigning through the property sends the source's attributes through
			// ProcessForTemplates again, this time against the new instance.
			CodeAttributes = mSign.CodeAttributes;
			RelationshipResolutionInfo = mSign.RelationshipResolutionInfo;
			IsStatic = mSign.IsStatic;
			RootQueryId = mSign.RootQueryId;
			CellAliasName = mSign.CellAliasName;
			_TextBuilder = new StringBuilder(50);
		}

		/// <summary>
		/// This will turn an outputparam to a ref param
		/// </summary>
		public void SetOutParametersToRef()
		{
			if (InputParameters != null)
			{
				foreach (ClassField cf in InputParameters)
				{
					if (cf.IsOutput)
					{
						cf.IsOutput = false;
						cf.IsRef = true;
					}
				}
			}
		}
		#endregion

		public static string CreateXml(string methodName, string description, string returnTypeTypeName, string returnTypeNamespaceName, bool isReturnTypeCollection, string returnTypeItemType, string returnTypeItemNamespace, List<ClassField> inputParameters)
		{
			InputValidator.ArgumentNullOrEmptyCheck(methodName, "methodName");

			// Item type and item namespace are required only for collection return types.
			if (isReturnTypeCollection)
			{
				InputValidator.ArgumentNullOrEmptyCheck(returnTypeItemType, "returnTypeItemType");
				InputValidator.ArgumentNullOrEmptyCheck(returnTypeItemNamespace, "returnTypeItemNamespace");
			}

			// Methods created from XML input are always marked as Select plus ServicePublication.
			ModelUsageTypes usageType = ModelUsageTypes.Select;
			usageType = Flags.Set(usageType, ModelUsageTypes.ServicePublication);
			DataCentricOperationTypes queryType;
			ReturnType returnType;
			// The type name "void", compared exactly, produces a void return and a CustomNonQuery.
			// Any other type name produces a CustomQuery and requires both type name and
			// namespace.
			if ("void".Equals(returnTypeTypeName))
			{
				returnType = ReturnType.GetVoidReturnType();
				queryType = DataCentricOperationTypes.CustomNonQuery;
			}
			else
			{
				InputValidator.ArgumentNullOrEmptyCheck(returnTypeTypeName, "returnTypeTypeName");
				InputValidator.ArgumentNullOrEmptyCheck(returnTypeNamespaceName, "returnTypeNamespaceName");

				returnType = new ReturnType(returnTypeTypeName, returnTypeNamespaceName, isReturnTypeCollection, returnTypeItemType, returnTypeItemNamespace);
				queryType = DataCentricOperationTypes.CustomQuery;
			}

			return XmlCreator.CreateXml(new MethodSignature(returnType, methodName, inputParameters, queryType, usageType) { Description = description });
		}

		/// <summary>
		/// Sets the Id string
		/// </summary>
		public override void SetId()
		{
			// The Id is Name.QueryType.UsageType.hash, with the hash taken over the parameter type
			// names. Overloads that differ only by parameter types therefore get different Ids.
			// With no parameters the hash part is 0, for example "GetById.PrimaryKeys.Select.0".
			int paramListDistinction = _InputParameters.Count > 0 ? Strings.GetHashCodeFromCollection(_InputParameters.ConvertAll(cf => { return cf.TypeName; })) : 0;

			base.Id = _TextBuilder.Append(Name).Append('.')
								  .Append(QueryType).Append('.')
								  .Append(UsageType).Append('.')
								  .Append(paramListDistinction).ToString();
			// The shared builder is cleared so the next SetId starts empty.
			_TextBuilder.Length = 0;
		}

		public List<string> GetDefinitiveSignature()
		{
			// The first entry is the method name. Each following entry is the optional "out " or
			// "ref " keyword followed by the parameter type name. Parameter names are left out, so
			// two methods that differ only in parameter names match.
			List<string> definitiveSigature = new List<string>(InputParameters.Count + 1);
			definitiveSigature.Add(Name);

			if (InputParameters.Count > 0)
			{
				string firstParamkeyword = InputParameters[0].IsOutput ? KEYWORD_OUT : (InputParameters[0].IsRef ? KEYWORD_REF : "");
				definitiveSigature.Add(firstParamkeyword + InputParameters[0].TypeName);

				for (int i = 1; i < InputParameters.Count; i++)
				{
					string keyword = InputParameters[i].IsOutput ? KEYWORD_OUT : (InputParameters[i].IsRef ? KEYWORD_REF : "");
					definitiveSigature.Add(keyword + InputParameters[i].TypeName);
				}
			}

			return definitiveSigature;
		}

		/// <summary>
		/// This function is used to find overloaded methods in the base classes and if there are any, 
		/// then tells the caller to use the "new" modifier in the derived classes. If we didnt use the
		/// "new" modifier the concrete classes would be hiding the bases ones in the default modifier
		/// of private. if we were to use the override modifier the base and child classes would need
		/// to be the exactly the same including number of parameters and types, by using the new
		/// modifier we can have hidden signatures that are calling just subcalls to the base methods
		/// whose signatures basically do the same thing but call different versions of the base methods
		/// with different names
		/// </summary>
		public static bool HideBaseOperation(MethodSignature mSign, List<RuntimeClass> classHierarchy)
		{
			// Index 0 of the hierarchy is taken to be the class being generated. Only entries from
			// index 1 on are collected as base signatures, and with fewer than two entries nothing
			// is hidden.
			if (classHierarchy != null && classHierarchy.Count > 1)
			{
				MemberSignatureManager manager = new MemberSignatureManager();

				for(int i = 1; i<classHierarchy.Count; i++)
				{
					RuntimeClass baseClass = classHierarchy[i];
					foreach (MethodSignature mSignature in baseClass.MethodSignatures)
					{
						manager.SetExistingSignatures(mSignature.GetDefinitiveSignature());
					}
				}

				if (manager.DoesMethodSignatureExist(mSign.GetDefinitiveSignature()))
				{
					return true;
				}
			}

			return false;
		}

		/// <param name="internalMethodToCall">the method to be called internally from the signature that is being written</param>
		/// <param name="declarationSpacing">The amount of spacing before the declaration definition</param>
		/// <param name="statmentSpacing">the amount of spacing before all the statments before the return statement</param>
		/// <param name="declarationPrefix">the method signature declaration prefix</param>
		/// <param name="isStatic">if the method is static or not</param>
		/// <param name="instanceName">the name of the instance of the method container, - is it a local private or static field</param>
		/// <param name="inputType">the type of the input parameters, fields, properties, etc.</param>
		/// <param name="internalMethodOutputName">The name of the output parameter of the internal method call</param>
		/// <param name="interceptBuilder">the global intercept object to add pre and post statments to</param>
		/// <param name="ownerClass">the class containing the method</param>
		/// <param name="inputParameterNameMap">the names to use in place of the signature names</param>
		/// <param name="includeOperationExecutedEvent">should or should not include the basic operationexecute events</param>
		/// <param name="interceptContainerClass">the container for all the interception methods</param>
		/// <param name="useReturnTypeFullName">should or should not write complete return type full name</param>
		/// <param name="useParameterTypeFullName">should or should not write complete parameter type full name</param>
		public StringBuilder WrapInternalCall(MethodSignature internalMethodToCall
											,                     string declarationSpacing
											,                   string statmentSpacing
											,                   string declarationPrefix
											,                   bool isStatic
											,                   string instanceName
											,                   List<string> preStatements
											,                   List<string> postStatements
											,                   string returnInstanceName
											,                   IEnumerable<string> methodAttributes
											,                   bool useItemNamespace
											,                   bool useNamespace
											,                   ParameterInputTypes inputType
											,                   string internalMethodOutputName
											,                   StructuredInterceptBuilder interceptBuilder
											,                   RuntimeClass ownerClass
											,                   List<ExtendedAttribute> inputParameterNameMap
											,                   bool includeOperationExecutedEvent
											,                   RuntimeClass interceptContainerClass
											,                   bool useReturnTypeFullName
											,                   bool useParameterTypeFullName
											,                   ErrorHandlerInfo errorHandlerInfo)
		{
			// Forwards with no return-type omission, no cast type and the inner return value kept.
			return WrapInternalCall(internalMethodToCall
				,                   declarationSpacing
				,                 statmentSpacing
				,                 declarationPrefix
				,                 isStatic
				,                 instanceName
				,                 preStatements
				,                 postStatements
				,                 returnInstanceName
				,                 methodAttributes
				,                 useItemNamespace
				,                 useNamespace
				,                 inputType
				,                 internalMethodOutputName
				,                 interceptBuilder
				,                 ownerClass
				,                 inputParameterNameMap
				,                 includeOperationExecutedEvent
				,                 interceptContainerClass
				,                 false
				,                 null
				,                 false
				,                 useReturnTypeFullName
				,                 useParameterTypeFullName
				,                 errorHandlerInfo);
		}

		/// <param name="internalMethodToCall">the method to be called internally from the signature that is being written</param>
		/// <param name="declarationSpacing">The amount of spacing before the declaration definition</param>
		/// <param name="statmentSpacing">the amount of spacing before all the statments before the return statement</param>
		/// <param name="declarationPrefix">the method signature declaration prefix</param>
		/// <param name="isStatic">if the method is static or not</param>
		/// <param name="instanceName">the name of the instance of the method container, - is it a local private or static field</param>
		/// <param name="inputType">the type of the input parameters, fields, properties, etc.</param>
		/// <param name="internalMethodOutputName">The name of the output parameter of the internal method call</param>
		/// <param name="interceptBuilder">the global intercept object to add pre and post statments to</param>
		/// <param name="ownerClass">the class containing the method</param>
		/// <param name="inputParameterNameMap">the names to use in place of the signature names</param>
		/// <param name="includeOperationExecutedEvent">should or should not include the basic operationexecute events</param>
		/// <param name="interceptContainerClass">the container for all the interception methods</param>
		/// <param name="omitReturnTypeDeclaration">if true the method wont generate a method return type declaraton and assume that the return type variable is passed in as a parameter</param>
		/// <param name="typeToCastTo">a type to cast the result to</param>
		/// <param name="useReturnTypeFullName">should or should not write complete return type full name</param>
		/// <param name="useParameterTypeFullName">should or should not write complete parameter type full name</param>
		/// <param name="ignoreInternalMethodReturnValue">if true will generate internalmethod call without assigning its return value to a variable</param>
		public StringBuilder WrapInternalCall(MethodSignature internalMethodToCall
											,                     string declarationSpacing
											,                   string statmentSpacing
											,                   string declarationPrefix
											,                   bool isStatic
											,                   string instanceName
											,                   List<string> preStatements
											,                   List<string> postStatements
											,                   string returnInstanceName
											,                   IEnumerable<string> methodAttributes
											,                   bool useItemNamespace
											,                   bool useNamespace
											,                   ParameterInputTypes inputType
											,                   string internalMethodOutputName
											,                   StructuredInterceptBuilder interceptBuilder
											,                   RuntimeClass ownerClass
											,                   List<ExtendedAttribute> inputParameterNameMap
											,                   bool includeOperationExecutedEvent
											,                   RuntimeClass interceptContainerClass
											,                   bool omitReturnTypeDeclaration
											,                   string typeToCastTo
											,                   bool ignoreInternalMethodReturnValue
											,                   bool useReturnTypeFullName
											,                   bool useParameterTypeFullName
											,                   ErrorHandlerInfo errorHandlerInfo)
		{
			// The return type must share this method's expression context before any declaration
			// or return statement is generated from it.
			this.ReturnType.MethodExpressionContext = this._ExpressionContext;
			bool hasIntercept = interceptBuilder != null && ownerClass != null;
			StringBuilder methodBuilder = new StringBuilder(300);
			StringBuilder mainLine = new StringBuilder(300);

			if (methodAttributes != null)
			{
				foreach(string attrib in methodAttributes)
				{
					mainLine.Append(declarationSpacing).AppendLine(attrib);
				}
			}

			mainLine.Append(declarationSpacing)
					.Append(declarationPrefix)
					.Append(' ')
					.Append(isStatic ? "static " : " "); //the extra space is important for partial calls to test for need for statiker/instancer-partial method pair
			{
					StringBuilder commentBuilder;
					StringBuilder concreteClassMethodDef = this.GetConcreteClassDefinition(out commentBuilder, false, useReturnTypeFullName, useParameterTypeFullName);
					// The comment block is inserted at position 0. It goes in front of any method
					// attributes already appended to mainLine, so the XML comments come first in
					// the output.
					mainLine.Insert(0, commentBuilder);
					mainLine.Append(concreteClassMethodDef);
					mainLine.AppendLine().Append(declarationSpacing).Append('{').AppendLine();

					if (string.IsNullOrEmpty(returnInstanceName))
					{
						// The default variable name "value" is made unique against this method's
						// parameter names so the generated local cannot clash with a parameter.
						returnInstanceName = GetUniqueVariableName("value");
					}

					if (hasIntercept)
					{
						interceptBuilder.WriteStart();
					}

					if (!ReturnType.IsVoid)
					{
						if (hasIntercept)
						{
							interceptBuilder.PreStatment.Append(statmentSpacing).Append(ReturnType.GetDeclaration(returnInstanceName, useNamespace, useItemNamespace, null)).AppendLine(";");
							methodBuilder.AppendLine();
						}
						else if(omitReturnTypeDeclaration == false)
						{
							methodBuilder.Append(statmentSpacing).Append(ReturnType.GetDeclaration(returnInstanceName, useNamespace, useItemNamespace, null)).AppendLine(";");
						}
					}

					if (preStatements != null)
					{
						foreach (string statement in preStatements)
						{
							methodBuilder.AppendLine(statement);
						}
						methodBuilder.AppendLine();
					}

					methodBuilder.Append(statmentSpacing);

					string internalOutputName = null;
					//assigns the return value from the call to the out parameter if there is one, else we just call the method and param will be ignored
					if (!internalMethodToCall.ReturnType.IsVoid)
					{
						if (string.IsNullOrEmpty(internalMethodOutputName))
						{
							internalMethodOutputName = returnInstanceName;
						}

						// When the return value is ignored, internalOutputName stays null. The
						// operation-executed event then gets no output variable even though the
						// inner method returns a value.
						if (ignoreInternalMethodReturnValue)
						{
							internalMethodOutputName = null;
						}
						else
						{
							methodBuilder.Append(internalMethodOutputName).Append(" = ");
							internalOutputName = internalMethodOutputName;
						}
					}

					//The Instance Name is not included in the Method Call builder 
					//great for internal method calls that rely on partials, where the instance name would break the call
					//use the statmentSpacing to output the method to include the spacing coming before the method call, as we no longer rely on the method call wrapper for formatting
					methodBuilder.Append(instanceName).Append(String.IsNullOrEmpty(instanceName) ? "" : ".").Append(internalMethodToCall.GetMethodCallStatement(null, inputParameterNameMap, null, inputType)).AppendLine(";");

					if (includeOperationExecutedEvent)
					{
						BaseClassCreator.WriteOnOperationExecutedMethod(statmentSpacing, ownerClass, methodBuilder, internalOutputName, internalMethodToCall, isStatic, true);
					}

					if (postStatements != null)
					{
						foreach (string statement in postStatements)
						{
							methodBuilder.AppendLine(statement);
						}
					}

					if (!ReturnType.IsVoid)
					{
						methodBuilder.AppendLine();
					}

					string returnValueExpression = null;
					if (ReturnType.ReMappedReturnTypeInfo == null)
					{
						returnValueExpression = returnInstanceName;
					}
					else
					{
						returnValueExpression = ReturnType.ReMappedReturnTypeInfo.GetReturnValueText(returnInstanceName, statmentSpacing);
					}

					// The trimmed text is checked for "return ". A remapped return value may
					// already supply its own full return statement, and in that case it is used as
					// is rather than wrapped again.
					returnValueExpression = returnValueExpression.TrimEnd();

					StringBuilder returnStatment;
					if(returnValueExpression.Contains("return "))
					{
						returnStatment = new StringBuilder(returnValueExpression);
					}
					else
					{
						returnStatment = ReturnType.GetReturnStatement(returnValueExpression, typeToCastTo);

						if (!ReturnType.IsVoid)
						{
							// The spacing is added only for non-void returns, since a void return
							// statement is not indented here.
							returnStatment.Insert(0, statmentSpacing);
						}
					}

					if (hasIntercept)
					{
						// With an intercept, the return statement becomes part of the
						// post-statement. WriteEnd then assembles pre, body and post into
						// methodBuilder, so the return statement must be appended before that
						// call.
						interceptBuilder.PostStatment.Append(returnStatment.ToString());
						interceptBuilder.WriteEnd(interceptContainerClass, this, statmentSpacing, methodBuilder, returnInstanceName);
					}
					else
					{
						methodBuilder.Append(returnStatment.ToString());
					}

					StringBuilder body;
					if (errorHandlerInfo == null)
					{
						body = methodBuilder;
					}
					else
					{
						// The body is turned into text before wrapping. The try/catch wrapper
						// replaces it entirely when errorHandlerInfo is supplied.
						errorHandlerInfo.BodyText = methodBuilder.ToString();
						body = CodeCreator.WrapWithTryCatch(errorHandlerInfo);
					}
					mainLine.Append(body);
					mainLine.AppendLine().Append(declarationSpacing);
					mainLine.Append('}');

					return mainLine;
				}
		}

		private string GetUniqueVariableName(string suggestedName)
		{
			// Names are compared as parameter names (NameAsParam) because the variable sits in the
			// same scope as the parameters.
			string definitiveSignature;
			List<string> existingParamNames = new List<string>(_InputParameters.Count);

			foreach (ClassField cf in _InputParameters)
			{
				existingParamNames.Add(cf.NameAsParam);
			}

			if (_SignatureManager == null)
			{
				_SignatureManager = new MemberSignatureManager();
			}

			if (existingParamNames.Count > 0)
			{
				_SignatureManager.SetExistingNames(existingParamNames);
				definitiveSignature = _SignatureManager.GetUniqueSignature(suggestedName).ToString();
			}
			else
			{
				definitiveSignature = suggestedName;
			}

			// The shared manager's names are cleared after each call, so one call's parameter
			// names never leak into the next.
			_SignatureManager.ClearExistingNames();
			return definitiveSignature;
		}

		public override string GetText()
		{
			return this.GetText(null, null, false, false).ToString();
		}

		public override string ToString()
		{
			return this.GetText(null, null, false, false).ToString();
		}

		public StringBuilder GetText(ReturnType newReturnType, string newName, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			StringBuilder mainline = new StringBuilder(200);
			//partial comes first in the modifier list
			if (this._IsPartial)
			{
				mainline.Append(NAME_PARTIALMODIFIER).Append(' ');
			}

			string returnType;
			// Precedence is an explicit newReturnType first, then the remapped return type, then
			// the declared one.
			ReturnType returnTypeToUse = newReturnType == null ? (ReturnType.ReMappedReturnTypeInfo == null ? ReturnType : ReturnType.ReMappedReturnTypeInfo.RemappedReturnType) : newReturnType;
			// Types in Microsoft namespaces are never written fully qualified, whatever the caller
			// asked for.
			useReturnTypeFullName = returnTypeToUse.IsInMicrosoftNamespace() ? false : useReturnTypeFullName;
			if (useReturnTypeFullName)
			{
				returnType = returnTypeToUse.GetFullTypeName(false, true);
			}
			else
			{
				returnType = returnTypeToUse.ToString();
			}

			// Unlike the parameter path below, this call is not guarded by IsDefined, so
			// ExpressionContext must be set before GetText runs, including via ToString.
			returnType = _ExpressionContext.ProccessReturnType(returnType);
			mainline.Append(returnType).Append(' ').Append(string.IsNullOrEmpty(newName) ? this.Name : newName).Append('(');
			// A copy is always used, so the additional remap fields are never appended to
			// _InputParameters itself.
			List<ClassField> inputParamList = ComplexTypeRemapper != null ? ComplexTypeRemapper.CreateExpandedParamList(_InputParameters) : new List<ClassField>(_InputParameters);

			if (_ReturnType.ReMappedReturnTypeInfo != null && _ReturnType.ReMappedReturnTypeInfo.AdditionalFields.Count > 0)
			{
				if (inputParamList == null)
				{
					inputParamList = new List<ClassField>();
				}

				// Fields added by a remapped return type become trailing parameters after the
				// regular ones.
				inputParamList.AddRange(_ReturnType.ReMappedReturnTypeInfo.AdditionalFields);
			}

			int paramCount = inputParamList == null ? 0 : inputParamList.Count;

			if (paramCount > 0)
			{
				WriteMethodParameterDeclaration(mainline, inputParamList[0], useParameterTypeFullName);

				for (int i = 1; i < paramCount; i++)
				{
					mainline.Append(", ");

					WriteMethodParameterDeclaration(mainline, inputParamList[i], useParameterTypeFullName);
				}
			}

			mainline.Append(')');
			return mainline;
		}

		private void WriteMethodParameterDeclaration(StringBuilder target, ClassField param, bool useParameterTypeFullName)
		{
			if (param.IsOutput)
			{
				target.Append(KEYWORD_OUT);
			}
			else if (param.IsRef)
			{
				target.Append(KEYWORD_REF);
			}

			string typeName = useParameterTypeFullName ? param.GetFullTypeDefinitionName(false) : param.GetTypeDefinitionName();
			//only affects intercept
			if (this._ExcludeNullabilityFromDefinition == true)
			{
				//we trim off any possible nullable indicators
				typeName = typeName.TrimEnd('?');
			}

			if (_ExpressionContext.IsDefined)
			{
				typeName = _ExpressionContext.ProccessParameterDefinition(typeName);
			}

			target.AppendFormat("{0} {1}", typeName, param.NameAsParam);
		}

		/// <param name="comments">output variable will contain all the comments for the methods and params in the method signature</param>
		/// <param name="writeMethodAttributes">should it write method attributes such as those used in meta assembly schema??</param>
		/// <param name="useFullReturnTypeName">Should the Return type be fully namespace qualified</param>
		/// <param name="useParameterTypeFullName">Should the Parameters type be fully namespace qualified</param>
		public StringBuilder GetConcreteClassDefinition(out StringBuilder comments, bool writeMethodAttributes, bool useFullReturnTypeName, bool useParameterTypeFullName)
		{
			return this.GetConcreteClassDefinition(null, null, null, null, out comments, writeMethodAttributes, useFullReturnTypeName, useParameterTypeFullName);
		}

		public StringBuilder GetConcreteClassDefinition(string modifiers, List<string> additionalParameters, ReturnType newReturnType, string newName, out StringBuilder comments, bool writeMethodAttributes)
		{
			return this.GetConcreteClassDefinition(modifiers, additionalParameters, newReturnType, newName, out comments, writeMethodAttributes, false, false);
		}

		/// <summary>
		/// This is a copy Method Signature style
		/// </summary>
		/// <param name="modifiers">adds the string modifiers such as static or private to the method declaration</param>
		/// <param name="additionalParameters">set additionalParameters to null if you just don't want any additional parameters</param>
		/// <param name="newReturnType">null if don't want to pass a new return type</param>
		/// <param name="newName">null if don't want to change the MethodNames </param>
		/// <param name="comments">output variable will contain all the comments for the methods and params in the method signature</param>
		/// <param name="writeMethodAttributes">should it write method attributes such as those used in meta assembly schema??</param>
		/// <param name="useParameterTypeFullName">Should the Parameters type be fully namespace qualified</param>
		/// <param name="useReturnTypeFullName">Should the return type be fully namespace qualified</param>
		public StringBuilder GetConcreteClassDefinition(string modifiers, List<string> additionalParameters, ReturnType newReturnType, string newName, out StringBuilder comments, bool writeMethodAttributes, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			//create parameters and mainline in one shot
			StringBuilder mainLine = this.GetText(newReturnType, newName, useReturnTypeFullName, useParameterTypeFullName);

			if (modifiers != null && modifiers != string.Empty)
			{
				mainLine.Insert(0, modifiers + ' ');
			}

			//add additonalparameters to the parameter section of the method signature
			if (additionalParameters != null)
			{
				int count = additionalParameters.Count;
				if (count > 0)
				{
					// The closing parenthesis is removed so extra parameters can go inside it,
					// then added back at the end.
					mainLine.Remove(mainLine.Length - 1, 1);
					bool addedParams = false;

					// The separator check uses _InputParameters. Remap-added fields written by
					// GetText are not counted here.
					if (_InputParameters.Count > 0)
					{
						mainLine.Append(", ");
						addedParams = true;
					}

					for (int i = 0; i < count; i++)
					{
						mainLine.Append(additionalParameters[i]);
						mainLine.Append(", ");
						addedParams = true;
					}

					if (addedParams)
					{
						// Removes the trailing ", " left by the loop. When no regular parameters
						// exist this is still correct, because the loop always adds at least one
						// entry when count is greater than 0.
						mainLine.Remove(mainLine.Length - 2, 2);
					}

					mainLine.Append(')');
				}
			}

			// Attributes are written on the concrete definition only when they are not attached to
			// the interface. This keeps them from appearing twice.
			if (writeMethodAttributes && _CodeAttributes != null && _CodeAttributes.Count > 0 && _AttachCodeAttributesToInterface == false)
			{
				StringBuilder attributes = new StringBuilder(50);
				CodeAttribute.WriteCodeAttributes(attributes, _CodeAttributes, "        ");
				mainLine.Insert(0, attributes.ToString());
			}

			comments = CodeDescriptor.GetCommentText<CommentSummaryElement>(this, "        ");
			return mainLine;
		}

		public static void WriteConcreteClassDefinition(string spacing, string declarationPrefix, bool isStatic, StringBuilder mainline, MethodSignature methodSignature, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			WriteConcreteClassDefinition(spacing, declarationPrefix, isStatic, false, mainline, methodSignature, useReturnTypeFullName, useParameterTypeFullName);
		}

		public static void WriteConcreteClassDefinition(string spacing, string declarationPrefix, bool isStatic, bool includeNewModifier, StringBuilder mainline, MethodSignature methodSignature, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			if (methodSignature.CodeAttributes != null && methodSignature.CodeAttributes.Count > 0 && methodSignature.AttachCodeAttributesToInterface == false)
			{
				CodeAttribute.WriteCodeAttributes(mainline, methodSignature.CodeAttributes, spacing);
			}

			mainline.Append(spacing);
			// Partial methods get no access prefix, since C# partial methods without an
			// implementation cannot carry one.
			if (!methodSignature.IsPartial)
			{
				mainline.Append(declarationPrefix).Append(' ');
			}

			StringBuilder comment;

			mainline.Append(isStatic ? "static " : "")
				.Append(includeNewModifier ? "new " : "")
					.Append(methodSignature.GetConcreteClassDefinition(out comment, false, useReturnTypeFullName, useParameterTypeFullName));

			// The comment is inserted at the very start of mainline, ahead of any code attributes
			// written above.
			mainline.Insert(0, comment);
		}

		public static void WriteConcreteClassDefinitionForMethodBody(string spacing, string declarationPrefix, bool isStatic,bool includeNewModifier, StringBuilder mainline, MethodSignature methodDefinition, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			WriteConcreteClassDefinition(spacing, declarationPrefix, isStatic, includeNewModifier, mainline, methodDefinition, useReturnTypeFullName, useParameterTypeFullName);

			mainline.AppendLine().Append(spacing).Append('{').AppendLine();
		}

		public static void WriteConcreteClassDefinitionForMethodBody(string spacing, string declarationPrefix, bool isStatic, StringBuilder mainline, MethodSignature businessMethodDefinition, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			WriteConcreteClassDefinitionForMethodBody(spacing, declarationPrefix, isStatic, false, mainline, businessMethodDefinition, useReturnTypeFullName, useParameterTypeFullName);
		}

		#region Method Call Statement
		/// <summary>
		/// This methodcall uses the className to denote a full name reference which could be level 2-3 nested in naming
		/// Used for BlackBox Intercepts, and such cases.
		/// </summary>
		public StringBuilder GetMethodCallStatement(IList<string> AdditionalParameters, string className)
		{
			List<string> paramList;
			return GetMethodCallStatement(AdditionalParameters, ParameterInputTypes.Parameter, null, className, out paramList);
		}

		public StringBuilder GetMethodCallStatement(IList<string> AdditionalParameters)
		{
			return GetMethodCallStatement(AdditionalParameters, ParameterInputTypes.Parameter, null);
		}

		public StringBuilder GetMethodCallStatement(IList<string> additionalParameters, ParameterInputTypes inputType, List<ExtendedAttribute> inputParameterNameMap)
		{
			List<string> paramList;
			return this.GetMethodCallStatement(additionalParameters, inputType, inputParameterNameMap, null, out paramList);
		}

		public StringBuilder GetMethodCallStatement(IList<string> additionalParameters, ParameterInputTypes inputType, List<ExtendedAttribute> inputParameterNameMap, out List<string> paramList)
		{
			return this.GetMethodCallStatement(additionalParameters, inputType, inputParameterNameMap, null, out paramList);
		}

		/// <param name="additionalParameters">These Parameters are passed after the method Parameters</param>
		public StringBuilder GetMethodCallStatement(IList<string> additionalParameters, ParameterInputTypes inputType, List<ExtendedAttribute> inputParameterNameMap, string className, out List<string> paramList)
		{
			StringBuilder mainLine = new StringBuilder(200);

			if (!string.IsNullOrEmpty(className))
			{
				mainLine.Append(className).Append('.');
			}

			mainLine.Append(Name).Append('(');
			paramList = GenerateParametersList(additionalParameters, inputParameterNameMap, ParameterProcessingTypes.All, inputType);
			IncludeParametersListText(mainLine, paramList);
			mainLine.Append(')');
			return mainLine;
		}

		public void IncludeParametersListText(StringBuilder sb, List<string> paramlist)
		{
			int extraParamCount = paramlist.Count;

			if (extraParamCount > 0)
			{
				sb.Append(paramlist[0]);

				for (int i = 1; i < extraParamCount; i++)
				{
					sb.Append(',').Append(' ').Append(paramlist[i]);
				}
			}
		}

		public List<string> GenerateParametersList(IList<string> additionalParameters, List<ExtendedAttribute> inputParameterNameMap, ParameterProcessingTypes parameterProcessingType, ParameterInputTypes inputType)
		{
			// Parameters are listed in declaration order, and additionalParameters always come
			// after them.
			List<string> paramList = new List<string>();

			if (_InputParameters != null)
			{
				StringBuilder tmpSb = new StringBuilder(100);

				foreach (ClassField cf in _InputParameters)
				{
					switch (parameterProcessingType)
					{
						case ParameterProcessingTypes.All:
							paramList.Add(DeriveParameterName(cf, inputParameterNameMap, cf.IsOutput, cf.IsRef, inputType, tmpSb));
							tmpSb.Length = 0;
							break;

						case ParameterProcessingTypes.OutParameters:
							if (cf.IsOutput)
							{
								paramList.Add(DeriveParameterName(cf, inputParameterNameMap, cf.IsOutput, false, inputType, tmpSb));
								tmpSb.Length = 0;
							}
							break;
						case ParameterProcessingTypes.OutParametersNoKeyWord:
							if (cf.IsOutput)
							{
								paramList.Add(DeriveParameterName(cf, inputParameterNameMap, false, false, inputType, tmpSb));
								tmpSb.Length = 0;
							}
							break;
						case ParameterProcessingTypes.RefParameters:
							if (cf.IsRef)
							{
								paramList.Add(DeriveParameterName(cf, inputParameterNameMap, false, cf.IsRef, inputType, tmpSb));
								tmpSb.Length = 0;
							}
							break;
						case ParameterProcessingTypes.RefParametersNoKeyWord:
							if (cf.IsRef)
							{
								paramList.Add(DeriveParameterName(cf, inputParameterNameMap, false, false, inputType, tmpSb));
								tmpSb.Length = 0;
							}
							break;
						case ParameterProcessingTypes.InParameters:
							if (!cf.IsOutput)
							{
								// InParameters keeps ref parameters, with their keyword, and drops
								// only out parameters.
								paramList.Add(DeriveParameterName(cf, inputParameterNameMap, cf.IsOutput, cf.IsRef, inputType, tmpSb));
								tmpSb.Length = 0;
							}
							break;
						// The default case is placed before None, but switch order does not
						// matter. Unknown enum values still throw.
						default:
							throw new ArgumentException("the specified enum value is not valid", "parameterProcessingType");
						case ParameterProcessingTypes.None:
							break;
					}
				}
			}

			if (additionalParameters != null)
			{
				foreach (string param in additionalParameters)
				{
					paramList.Add(param);
				}
			}

			return paramList;
		}



		/// <summary>
		/// The same filtering as GenerateParametersList, but it returns the fields themselves. The
		/// NoKeyWord variants behave the same as their keyword counterparts because no text is
		/// produced.
		/// </summary>
		public List<ClassField> FilterParameterList(ParameterProcessingTypes parameterProcessingType)
		{
			List<ClassField> fields;
			if (_InputParameters != null)
			{
				fields = new List<ClassField>(_InputParameters.Count);

				foreach (ClassField cf in _InputParameters)
				{
					switch (parameterProcessingType)
					{
						case ParameterProcessingTypes.All:
							fields.Add(cf);
							break;

						case ParameterProcessingTypes.OutParameters:
						case ParameterProcessingTypes.OutParametersNoKeyWord:
							if (cf.IsOutput)
							{
								fields.Add(cf);
							}
							break;

						case ParameterProcessingTypes.RefParameters:
						case ParameterProcessingTypes.RefParametersNoKeyWord:
							if (cf.IsRef)
							{
								fields.Add(cf);
							}
							break;
						case ParameterProcessingTypes.InParameters:
							if (!cf.IsOutput)
							{
								fields.Add(cf);
							}
							break;
						case ParameterProcessingTypes.None:
							break;
					}
				}
			}
			else
			{
				fields = new List<ClassField>(0);
			}

			return fields;
		}

		/// <summary>
		/// Creates the method call statement with the given prefixes in front and the postfix at the end
		/// </summary>
		/// <param name="Prefixes">the prefixes are written in the given order before the method call</param>
		public StringBuilder GetMethodCallStatement(List<string> additionalParameters, List<ExtendedAttribute> inputParameterNameMap, string postfix, ParameterInputTypes inputType, params string[] Prefixes)
		{
			//get the base types
			StringBuilder basicReturnType = this.GetMethodCallStatement(additionalParameters, inputType, inputParameterNameMap);

			if ((Prefixes != null) && Prefixes.Length > 0)
			{
				//each Insert(0,string) goes in front of the previous one, 
				//so we iterate backwards our string
				for (int i = Prefixes.Length - 1; i > -1; i--)
				{
					basicReturnType.Insert(0, Prefixes[i]);
				}
			}

			basicReturnType.Append(postfix);
			return basicReturnType;
		}
		#endregion
		#region Descriptor
		public void WriteDescription(TextWriter output)
		{
			IList<MetaDataDescriptor> comments = GetDescriptors();

			CodeExpressionContext context = ExpressionContext;
			// Smart join is applied only when the expression context is defined. Otherwise the
			// descriptors keep their own setting.
			if (context.IsDefined)
			{
				// This changes the cached descriptor objects from GetDescriptors, so the setting
				// also persists for later callers.
				foreach (MetaDataDescriptor comment in comments)
				{
					comment.UseSmartJoin = ExpressionContext.UseSmartJoinForComments;
				}
			}

			foreach (MetaDataDescriptor item in comments)
			{
				item.WriteContent(output, ". ");
			}
		}
		#endregion

		#region Intercept

		/// <summary>
		/// This method Creates a partial method signature to be used in intercept intercept pair generation
		/// </summary>
		/// <param name="returnVariableName">The variable name to use for the return value aka the outputParameter</param>
		/// <param name="textBuilder">A textBuilder to be used for comment generation</param>
		internal MethodSignature CreatePartialMethodIntercept(string returnVariableName, StringBuilder textBuilder, out List<ClassField> resetOutparameters)
		{
			// Callers use this list to copy values back after the call. It holds the original out
			// parameters and the added return parameter, which are the ones the intercept can
			// assign.
			resetOutparameters = new List<ClassField>(2);
			// The intercept is built from a copy, so changing its parameter flags does not change
			// this signature's parameters.
			MethodSignature output = new MethodSignature(this, GetInterceptName(this));
			output.IsPartial = true;

			ReturnType returnType = output.ReturnType;
			

			output.UsageType = Flags.Set(output.UsageType, ModelUsageTypes.StructuredIntercept);

			output.Description = String.Format(Comments.Method_Intercept_Descrption, GetMethodCallStatement(null).ToString());

			// make all params ref parameters so they dont have to be assigned
			for (int i = output.InputParameters.Count - 1; i >= 0; i--)
			{
				ClassField cf = output.InputParameters[i];

				//we reset output parameters after the call
				if (cf.IsOutput)
				{
					resetOutparameters.Add(cf);
				}

				// Every parameter becomes ref, including former out parameters, so the partial
				// method can be called without assigning them first.
				cf.IsRef = true;
				cf.IsOutput = false;
			}

			if (!returnType.IsVoid)
			{
				//add the return parameter as the last ref parameter ...
				ClassField returnParam = returnType.ConvertToOutputParameter(string.IsNullOrEmpty(returnVariableName) ? NAME_INTERCEPT_OUTPUTVALUE : returnVariableName);
				// The shared textBuilder is used for the description and then cleared for the
				// caller's next use.
				returnParam.Description = textBuilder.Append(returnParam.Description).AppendLine().Append(Comments.Method_Intercept_OutputParameter).ToString();
				textBuilder.Length = 0;

				returnParam.IsOutput = false;
				returnParam.IsRef = true;
				output.InputParameters.Add(returnParam);
				resetOutparameters.Add(returnParam);
			}

			//set the return to Void, since a partial method should not return a value.
			output.ReturnType = ReturnType.GetVoidReturnType(); 

			// The cancel flag is always the last parameter, after the return-value parameter.
			ClassField cf1 = new ClassField(NAME_INTERCEPT_CANCELDECISION_PARAM, "Boolean", false, false, false, null, false, false, false, null, false, -1, false, false, false, true, false, false, false);
			cf1.Description = Comments.Method_Intercept_Return;

			output.InputParameters.Add(cf1);

			return output;
		}

		/// <summary>
		/// This method Creates a method signature to be used in intercept intercept pair generation, this is specifically
		/// crafted for the PreOperation life current method of the Intercept pair
		/// </summary>
		/// <param name="returnVariableName">The variable name to use for the return value aka the outputParameter</param>
		/// <param name="textBuilder">A textBuilder to be used for comment generation</param>
		internal MethodSignature CreateStubMethodIntercept(string returnVariableName, StringBuilder textBuilder)
		{
			MethodSignature output = new MethodSignature(this, GetInterceptName(this));
			output.UsageType = Flags.Set(output.UsageType, ModelUsageTypes.StructuredIntercept);

			output.Description = String.Format(Comments.Method_Intercept_Descrption, GetMethodCallStatement(null).ToString());

			// make all params ref parameters so they dont have to be assigned
			for (int i = output.InputParameters.Count - 1; i >= 0; i--)
			{
				ClassField cf = output.InputParameters[i];
				
				// Out parameters keep their out keyword in the stub. Only the in parameters become
				// ref.
				if (!cf.IsOutput)
				{
					cf.IsRef = true;
				}
			}

			if (!output.ReturnType.IsVoid)
			{
				//add the return parameter as the last ref parameter ...
				ClassField returnParam = output.ReturnType.ConvertToOutputParameter(string.IsNullOrEmpty(returnVariableName) ? NAME_INTERCEPT_OUTPUTVALUE : returnVariableName);
				returnParam.Description = textBuilder.Append(returnParam.Description).AppendLine().Append(Comments.Method_Intercept_OutputParameter).ToString();
				textBuilder.Length = 0;

				// Unlike the partial variant, the stub's return parameter stays an out parameter
				// as ConvertToOutputParameter produced it.
				output.InputParameters.Add(returnParam);
			}

			//the reasoning here, is that this a single handler for all three intercept point (pre, post, error), so the user can coalesce the logic as one in one place,
			//but the intercept scope variable lets the developer know when a intercept even type occurs and they can use Boolean Intercept variables to
			//separate behavior for each Intercept even that they care about , while coalescing alot of the intercept related logic in one place. 
			output.ReturnType = new ReturnType(MetaType.GetBoolean());
			((Attribute)output.ReturnType).Description = Comments.Method_Intercept_Return;
			return output;
		}

		public static void WritePartialMethodDefinition(string methodDeclarationIndent, bool isStatic, StringBuilder mainline, MethodSignature methodDefinition, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			WriteConcreteClassDefinition(methodDeclarationIndent, null, isStatic, false, mainline, methodDefinition, useReturnTypeFullName, useParameterTypeFullName);
			mainline.AppendLine(";");
		}

		/// <summary>
		/// This method writes the default generateded behavior  intercept pair of operations, the current method and the internal method, may optionally include default logging statements 
		/// </summary>
		public static void WriteConcreteClassDefinitionWithDefaultBody(ApplicationLayers AppLayer, bool useDefaultLogging, string methodDeclarationIndent, string statementIndent, string declarationPrefix, bool isStatic, StringBuilder mainline, MethodSignature methodDefinition, bool useReturnTypeFullName, bool useParameterTypeFullName)
		{
			//start signature
			WriteConcreteClassDefinitionForMethodBody(methodDeclarationIndent, declarationPrefix, isStatic, mainline, methodDefinition, useReturnTypeFullName, useParameterTypeFullName);

			if (useDefaultLogging)
			{
				// Only ref parameters are logged, written without the ref keyword.
				List<string> paramListHolder = methodDefinition.GenerateParametersList(null, null, ParameterProcessingTypes.RefParametersNoKeyWord, ParameterInputTypes.Parameter);
				string parameterText = String.Join(", ", paramListHolder.ToArray());
				BaseClassCreator.WriteDefaultLoggingStatement(statementIndent, parameterText.ToString(), AppLayer, mainline, isStatic);
			}

			foreach (ClassField cf in methodDefinition.InputParameters)
			{
				if (cf.IsOutput)
				{
					// Each out parameter is assigned its type's default before returning, as C#
					// requires for out parameters. The value-type flag decides between a null and
					// a value default.
					MetaType cmt = new MetaType(cf.TypeName, cf.NamespaceName);
					if (cf.IsValueType.HasValue)
					{
						cmt.IsValueType = cf.IsValueType.Value;
					}

					mainline.Append(statementIndent).Append(cf.NameAsParam).Append(" = ").Append(cmt.GetDefaultAsString()).AppendLine(";");
				}
			}



			//This must be this way as the method signature counterpart is a bool res operation, so this must be false to complete the pair operation properly.
			mainline.Append(statementIndent).AppendLine("return false;");
			mainline.Append(methodDeclarationIndent).Append('}');
		}
		#endregion

		#region Other Code Generation

		internal static void ProcessParametersForNewNamespace(string namespaceRoot, EntityGroups entityGroups, MethodSignature mSign)
		{
			//if has a input parameters we process each of those as well
			if (mSign != null && !(mSign._InputParameters == null) && mSign._InputParameters.Count > 0)
			{
				string newNamespaceName;
				foreach (ClassField cf in mSign._InputParameters)
				{
					// Each parameter's namespace is replaced with one derived from namespaceRoot,
					// and the signature is changed in place.
					entityGroups.CreateNewNamespaceForItem(cf.TypeName, namespaceRoot, out newNamespaceName);
					cf.NamespaceName = newNamespaceName;
				}
			}
		}

		private string GetInterceptName(MethodSignature methodSignature)
		{
			return PREFIX_INTERCEPT + methodSignature.Name;
		}

		#endregion Other Code Generation

		#region Private
		private string CreateUriTemplate()
		{
			List<ClassField> inputParamList;
			if (ComplexTypeRemapper != null)
			{
				inputParamList = ComplexTypeRemapper.CreateExpandedParamList(InputParameters);
			}
			else
			{
				inputParamList = new List<ClassField>(InputParameters);
			}

			if (ReturnType.ReMappedReturnTypeInfo != null)
			{
				if (ReturnType.ReMappedReturnTypeInfo.AdditionalFields != null)
				{
					inputParamList.AddRange(ReturnType.ReMappedReturnTypeInfo.AdditionalFields);
				}
			}
			
			ClassField pageSize = null;
			ClassField pageNr = null;
			//removes complex parameters as removing a paging info is much easier, but there wont be any primitive valueTypes if you deal with complex objects exclusively

			for (int i = inputParamList.Count - 1; i >= 0; i--)
			{
				ClassField cf = inputParamList[i];
				bool removeParam = false;

				if (cf.InstanceClassification == InstanceClassifications.AutoGen)
				{
					if (cf.Name == "PageNr")
					{
						pageNr = cf;
						removeParam = true;
					}
					else if (cf.Name == "PageSize")
					{
						pageSize = cf;
						removeParam = true;
					}
				}

				// Parameters that are neither a primitive value type nor a string are dropped,
				// since they cannot be bound from a query string. This check also runs on paging
				// fields already flagged.
				if (MetaType.IsPrimitiveValueType(cf.TypeName) == false && MetaType.IsString(cf.TypeName) == false)
				{
					removeParam = true;
				}

				if (removeParam)
				{
					inputParamList.RemoveAt(i);
				}
			}

			// The path begins with SourceEntityName. A null name gives an empty builder.
			StringBuilder tempParamNames = new StringBuilder(SourceEntityName);
			// Value overrides Name as the path segment when it is set.
			string tempName = string.IsNullOrEmpty(Value) ? Name : Value;

			switch (_QueryType)
			{
				case DataCentricOperationTypes.ForeignKeys:
				case DataCentricOperationTypes.ForeignKeysPaged:
				case DataCentricOperationTypes.CustomQuery:
				case DataCentricOperationTypes.ResolvedQuery:
				case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
				case DataCentricOperationTypes.Delete:
				case DataCentricOperationTypes.ForeignKeyDelete:
				case DataCentricOperationTypes.ForeignKeyUpdate:
				case DataCentricOperationTypes.OptimisticUpdate:
				case DataCentricOperationTypes.CustomSearchQuery:
				case DataCentricOperationTypes.ResolvedTertiaryQueryPagedBatched:
				case DataCentricOperationTypes.CustomNonQuery:
				case DataCentricOperationTypes.CustomNonQueryWithRowsAffected:
				case DataCentricOperationTypes.CustomNonQueryWithRowCount:
				case DataCentricOperationTypes.PrimaryKeysBinaryColumn:
					tempParamNames.AppendFormat("/{0}", tempName);
					break;

				case DataCentricOperationTypes.EntityCount:
					{
						tempParamNames.Append("/Count");
					}
					break;
				case DataCentricOperationTypes.PrimaryKeys:
					{
						// Single-entity primary-key lookups add no path segment, so they address
						// the entity route directly.
						if (ReturnType.IsCollection)
						{
							tempParamNames.AppendFormat("/{0}", tempName);
						}
					}
					break;
				case DataCentricOperationTypes.CustomSearchQueryPaged:
					{
						tempParamNames.Append("/Search");
					}
					break;
				case DataCentricOperationTypes.GetAll:
				case DataCentricOperationTypes.GetAllPaged:
					{
						tempParamNames.Append("/List");
						break;
					}
				case DataCentricOperationTypes.Insert:
					{
						tempParamNames.Append("/Insert");
					}
					break;
				case DataCentricOperationTypes.PrimaryKeyDelete:
					{
						tempParamNames.Append("/Delete");
					}
					break;
				case DataCentricOperationTypes.Update:
					{
						tempParamNames.Append("/Update");
					}
					break;
				case DataCentricOperationTypes.None:
					break;
			}

			StringBuilder builder = new StringBuilder();
			builder.Append(tempParamNames.ToString());

			if ((inputParamList.Count > 0) || (pageSize != null) || (pageNr != null))
			{
				builder.Append("?");

				if (inputParamList.Count > 0)
				{
					foreach (ClassField currParam in inputParamList)
					{
						builder.Append(currParam.NameAsParam).Append("={").Append(currParam.NameAsParam).Append("}");
						builder.Append("&");
					}
				}

				if (pageSize != null)
				{
					builder.Append(pageSize.NameAsParam).Append("={").Append(pageSize.NameAsParam).Append("}");
					builder.Append("&");
				}

				if (pageNr != null)
				{
					builder.Append(pageNr.NameAsParam).Append("={").Append(pageNr.NameAsParam).Append("}");
				}
			}

			string returnString = builder.ToString();
			// Trailing separators are trimmed. For example, "Customer/ById?id={id}&" becomes
			// "Customer/ById?id={id}", and an entity with no parameters loses only the trailing
			// "/".
			returnString = returnString.TrimEnd('/', '?', '&');

			return returnString;
		}

		private List<CodeAttribute> CreateCodeAttributesForInstance(List<CodeAttribute> value)
		{
			if (value == null)
			{
				return null;
			}

			return CodeAttribute.ProcessForTemplates(this, value);
		}

		/// <param name="useOutKeyWord">out parameter usage or naked parameter usage</param>
		private string DeriveParameterName(ClassField cf, List<ExtendedAttribute> inputParameterNameMap, bool useOutKeyWord, bool useRefKeyword, ParameterInputTypes inputType, StringBuilder tmpSb)
		{
			// A field with a containing instance is written as instance.member, and no ref or out
			// keyword is applied.
			if (string.IsNullOrEmpty(cf.ContainingInstanceName))
			{
				// Ref takes precedence over out when both are requested.
				if (useRefKeyword)
				{
					tmpSb.Append(KEYWORD_REF).Append(ReMapFieldName(cf, inputParameterNameMap, ParameterInputTypes.Parameter));
				}
				else if (useOutKeyWord)
				{
					tmpSb.Append(KEYWORD_OUT).Append(ReMapFieldName(cf, inputParameterNameMap, ParameterInputTypes.Parameter));
				}
				else
				{
					// Value-copy fields are always named as parameters, whatever inputType asks
					// for.
					if (cf.IsValueCopy)
					{
						tmpSb.Append(ReMapFieldName(cf, inputParameterNameMap, ParameterInputTypes.Parameter));
					}
					else
					{
						tmpSb.Append(ReMapFieldName(cf, inputParameterNameMap, inputType));
					}
				}
			}
			else
			{
				// A per-field ParameterOverride replaces inputType unless it is None.
				tmpSb.Append(cf.ContainingInstanceName).Append('.').Append(ReMapFieldName(cf, inputParameterNameMap, cf.ParameterOverride == ParameterInputTypes.None ? inputType : cf.ParameterOverride));
			}

			return tmpSb.ToString();
		}

		private List<string> GetTypeComments()
		{
			List<string> typeComment = new List<string>(2);
			string queryParamList = GetParamNamesAsText(true);
			string pagingParams = GetPagingParametersAsText();
			bool isInRestMode = IsInRestCommentExpressionMode();

			switch (_QueryType)
			{
				case DataCentricOperationTypes.PrimaryKeysBinaryColumn:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryKeysBinaryColumn, ReturnType.TypeName));
					}
					break;

				case DataCentricOperationTypes.PrimaryKeys:
					{
						// In REST comment modes the primary-key and custom-query summaries are
						// left out.
						if (!isInRestMode)
						{
							typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryKeysQuery, ReturnType.TypeName));
						}
					}

					break;

				case DataCentricOperationTypes.GetAll:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_GetAllQuery, ReturnType.ItemTypeName));
					}
					break;

				case DataCentricOperationTypes.ForeignKeys:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_ForeignKeysQuery, ReturnType.ItemTypeName, queryParamList));
					}
					break;

				case DataCentricOperationTypes.GetAllPaged:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PagedResultSetGetAllQuery, ReturnType.ItemTypeName, pagingParams));
					}
					break;
				case DataCentricOperationTypes.CustomSearchQueryPaged:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PagedSearchQuery, ReturnType.ItemTypeName, pagingParams));
					}
					break;

				case DataCentricOperationTypes.CustomSearchQuery:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_SearchQuery, ReturnType.ItemTypeName));
					}
					break;

				case DataCentricOperationTypes.ForeignKeysPaged:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PagedResultSetForeignKeysQuery, ReturnType.ItemTypeName, queryParamList, pagingParams));
					}
					break;
				case DataCentricOperationTypes.GetAllPagedBatched:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_BatchedGetAllQuery, ReturnType.ItemTypeName, queryParamList, pagingParams));
					}
					break;
				case DataCentricOperationTypes.ForeignKeysPagedBatched:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_BatchedForeignKeysQuery, ReturnType.ItemTypeName, queryParamList, pagingParams));
					}
					break;
				case DataCentricOperationTypes.CustomQuery:
					{
						if (!isInRestMode)
						{
							AddCustomQueryComment(typeComment);
						}
					}
					break;
				case DataCentricOperationTypes.CustomNonQuery:
					{
						typeComment.Add(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_CustomNonQuery);
					}
					break;
				case DataCentricOperationTypes.CustomNonQueryWithRowsAffected:
					{
						typeComment.Add(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_CustomNonQueryWithRowsAffected);
					}
					break;
				case DataCentricOperationTypes.CustomNonQueryWithRowCount:
					{
						typeComment.Add(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_CustomNonQueryWithRowCount);
					}
					break;
				case DataCentricOperationTypes.ResolvedQuery:
					{
						typeComment.Add(GetResolvedQueryComments());
					}
					break;
				case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PagedCustomQuery, ReturnType.ItemTypeName, queryParamList, pagingParams));
					}
					break;
				case DataCentricOperationTypes.Delete:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_Delete, _SourceEntityName));
					}
					break;
				case DataCentricOperationTypes.PrimaryKeyDelete:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryKeyDelete, _SourceEntityName, queryParamList));
					}
					break;
				case DataCentricOperationTypes.ForeignKeyDelete:
					{
						// Foreign-key deletes reuse the primary-key delete text.
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryKeyDelete, _SourceEntityName, queryParamList));
					}
					break;
				case DataCentricOperationTypes.Update:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryUpdate, _SourceEntityName));
					}
					break;
				case DataCentricOperationTypes.ForeignKeyUpdate:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_ForeignKeyUpdate, _SourceEntityName, queryParamList));
					}
					break;
				case DataCentricOperationTypes.OptimisticUpdate:
					{
						if (Flags.Is(_UsageType, ModelUsageTypes.ServicePublication))
						{
							typeComment.Add(String.Format(Comments.Comment_BusinessService_UpdateMethod, _SourceEntityName));

						}
						else
						{
							typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_OptimisticUpdate, _SourceEntityName));
						}

					}
					break;
				case DataCentricOperationTypes.Insert:
					{
						typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_Insert, _SourceEntityName));
					}
					break;
				case DataCentricOperationTypes.PrimaryKeyUpdate:
					{
						typeComment.Add(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryUpdate);
					}
					break;
				case DataCentricOperationTypes.None:
					break;
			}

			if (IsDataSourceCached && !isInRestMode)
			{
				typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_MethodSignature_IsDataSourceCached));
			}


			return typeComment;
		}

		private bool IsInRestCommentExpressionMode()
		{
			CodeExpressionContext context = ExpressionContext;
			return context.CommentMode == CommentExpressionModes.WCFRest || context.CommentMode == CommentExpressionModes.WCFRestCustom || ExpressionContext.CommentMode == CommentExpressionModes.WCFWebApi;
		}

		private void AddCustomQueryComment(List<string> typeComment)
		{
			if (_ReturnType != null && !_ReturnType.IsVoid)
			{
				if (_ReturnType.IsCollection == true)
				{
					typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_CustomQuery, this.ReturnType.ItemTypeName, GetParamNamesAsText()));
				}
				else
				{
					typeComment.Add(String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_PrimaryKeysQuery, ReturnType.TypeName));
				}
			}
		}

		private string GetPagingParametersAsText()
		{
			// The result is cached. An empty result is recomputed each time because emptiness is
			// the cache test.
			if (String.IsNullOrEmpty(_InternalPagingParams))
			{
				string paramSeperator = ", ";
				StringBuilder sb = new StringBuilder();
				string pgTypeName = DataPaging.GetPagingInfoTypeName();

				// The paging-info type is matched by suffix, so namespace-qualified type names
				// also match.
				if (_InputParameters.FindIndex(p => p.TypeName.EndsWith(pgTypeName)) > -1)
				{
					// When the remapper expands the paging type, its consolidated fields are
					// listed instead of the single paging parameter.
					if (ComplexTypeRemapper != null && string.Equals(ComplexTypeRemapper.TypeName, pgTypeName, StringComparison.Ordinal))
					{
						foreach (ClassField cf in ComplexTypeRemapper.FieldsToConsolidate)
						{
							sb.Append(cf.NameAsParam).Append(paramSeperator);
						}
					}
					else
					{
						sb.Append(CLRNamingManager.GetIdentifierAsParameter(pgTypeName)).Append(paramSeperator);
					}
				}

				if (_InputParameters.FindIndex(p => p.Name.Equals("EndingRowNumber")) > -1)
				{
					sb.Append("EndingRowNumber").Append(paramSeperator);
				}

				if (_InputParameters.FindIndex(p => p.Name.Equals("PageNr")) > -1)
				{
					sb.Append("PageNr").Append(paramSeperator);
				}

				if (_InputParameters.FindIndex(p => p.Name.Equals("PageSize")) > -1)
				{
					sb.Append("PageSize").Append(paramSeperator);
				}

				if (_InputParameters.FindIndex(p => p.Name.Equals("StartingRowNumber")) > -1)
				{
					sb.Append("StartingRowNumber").Append(paramSeperator);
				}

				if (_InputParameters.FindIndex(p => p.Name.Equals("TotalCount")) > -1)
				{
					sb.Append("TotalCount").Append(paramSeperator);
				}

				if (sb.Length > 0)
				{
					// Removes the last ", " separator. For example, "PageNr, PageSize, " becomes
					// "PageNr, PageSize".
					sb.Remove(sb.Length - paramSeperator.Length, paramSeperator.Length);
				}

				_InternalPagingParams = sb.ToString();
			}

			return _InternalPagingParams;
		}

		private string GetResolvedQueryComments()
		{
			if (_RelationshipResolutionInfo != null)
			{
				return String.Format(Comments.AlleNor_Modelling_MetaData_DBStatementTypes_ResolvedQuery
					, _RelationshipResolutionInfo.MiddleEntity
					, _RelationshipResolutionInfo.DataSourceEntity);
			}

			// Without resolution info the summary line is an empty string and is still added to
			// the comment list.
			return "";
		}

		private string GetParamNamesAsText()
		{
			return GetParamNamesAsText(false);
		}

		private string GetParamNamesAsText(bool excludePagingParams)
		{
			StringBuilder sb;
			List<ClassField> inParams = this.FilterParameterList(ParameterProcessingTypes.InParameters);

			if (excludePagingParams)
			{
				//simplest way to exclude paging info is to change what we include as the parameters, since paginginfo is always the first param,
				//no change to length is needed
				ExcludePagingParameters(inParams);
			}

			if (inParams.Count > 0)
			{
				sb = new StringBuilder(20);
				sb.Append(inParams[0].Name);

				for (int i = 1; i < inParams.Count; i++)
				{
					sb.Append(", ");
					sb.Append(inParams[i].Name);
				}
			}
			else
			{
				sb = new StringBuilder(0);
			}

			return sb.ToString();
		}

		private void ExcludePagingParameters(List<ClassField> inParams)
		{
			//remove entire paginginfo
			string pagingInfoTypeName = DataPaging.GetPagingInfoTypeName();
			// Only the first parameter whose type name contains the paging type is removed, then
			// the individual paging parameters are removed.
			int startPgParamIndex = inParams.FindIndex(p => p.TypeName.Contains(pagingInfoTypeName));
			if (startPgParamIndex != -1)
			{
				inParams.RemoveAt(startPgParamIndex);
			}

			DataPaging.RemovePagingParameters(inParams);
		}

		private string ReMapFieldName(ClassField cf, List<ExtendedAttribute> inputParameterNameMap, ParameterInputTypes inputType)
		{
			string tmpFieldName;
			switch (inputType)
			{
				case ParameterInputTypes.Parameter:
					tmpFieldName = cf.NameAsParam;
					break;
				case ParameterInputTypes.PrivateField:
					tmpFieldName = cf.NameAsPrivateField;
					break;
				case ParameterInputTypes.PublicProperty:
					tmpFieldName = cf.NameAsProperty;
					break;
				default:
					tmpFieldName = cf.Name;
					break;
			}

			StringBuilder tagSb = new StringBuilder(30);
			if (inputParameterNameMap != null && inputParameterNameMap.Count > 0)
			{
				foreach (ExtendedAttribute ea in inputParameterNameMap)
				{
					//if we have a match then use the provide name and optional tag
					if (cf.Name.Equals(ea.Value, StringComparison.Ordinal) == true)
					{
						// Every matching map entry overwrites the name, so the last match wins.
						// tagSb is never cleared, so a second tagged match appends to the first.
						if (string.IsNullOrEmpty(ea.Tag))
						{
							tmpFieldName = ea.Name;
						}
						else
						{
							tmpFieldName = tagSb.Append(ea.Name).Append(ea.Tag).ToString();
						}
					}
				}
			}

			return tmpFieldName;
		}

		private List<ClassField> GetFieldsForContainerDefinitionOnly()
		{
			List<ClassField> outputFields = new List<ClassField>();

			// Fields are listed in the expanded form used by the declaration, so parameter
			// comments match the written parameters.
			if (ComplexTypeRemapper != null && ComplexTypeRemapper.FieldsToConsolidate != null)
			{
				outputFields.AddRange(ComplexTypeRemapper.CreateExpandedParamList(_InputParameters));
			}
			else if (_InputParameters != null && _InputParameters.Count > 0)
			{
				outputFields.AddRange(_InputParameters);
			}

			if (_ReturnType.ReMappedReturnTypeInfo != null)
			{
				outputFields.AddRange(_ReturnType.ReMappedReturnTypeInfo.AdditionalFields);
			}

			return outputFields;
		}
		#endregion

		#region IInterfaceSource Members

		public StringBuilder GetInterface(params InterfaceSections[] exclusionList)
		{
			StringBuilder comment;
			StringBuilder attributes = new StringBuilder(100);
			StringBuilder output = new StringBuilder(50);

			if (_AttachCodeAttributesToInterface)
			{
				CodeAttribute.WriteCodeAttributes(attributes, this._CodeAttributes, "        ");
			}

			// Interface members always use fully qualified return and parameter types, at an
			// eight-space indent, ending with ';'.
			output = this.GetConcreteClassDefinition(out comment, false, true, true).Append(';').Insert(0, "        ");
			// Order of inserts: attributes first, then the comment in front of them.
			output.Insert(0, attributes);
			output.Insert(0, comment);
			return output;
		}

		#endregion

		#region IMetaDataDescriptorProvider<CommentSummaryElement> Members

		public IList<MetaDataDescriptor> GetDescriptors()
		{
			// Descriptors are built once and cached. Later changes to parameters, return type or
			// expression context are not reflected.
			if (this._Comment == null)
			{
				this._Comment = new List<MetaDataDescriptor>(7);
				this._Comment.Add(GetDescriptor());

				if (InputParameters != null)
				{
					List<ClassField> consolidatesFields = GetFieldsForContainerDefinitionOnly();

					foreach (ClassField field in consolidatesFields)
					{
						this._Comment.AddRange(field.GetDescriptors());
					}
				}

				if (!ReturnType.IsVoid)
				{
					// In REST comment modes, primary-key lookups carry no return-value comment.
					if (!(IsInRestCommentExpressionMode() == true && this.QueryType == DataCentricOperationTypes.PrimaryKeys))
					{
						this._Comment.AddRange(ReturnType.GetDescriptors());
					}
				}
			}

			return this._Comment;
		}

		public CommentSummaryElement GetDescriptor()
		{
			List<string> description = new List<string>(5);
			List<string> typeComments = GetTypeComments();
			// The third argument is always an empty list here.
			return new CommentSummaryElement(Description, typeComments, description);
		}
		#endregion

		internal bool IsCustomRelatedParent()
		{
			switch (QueryType)
			{
				case DataCentricOperationTypes.CustomQuery:
				case DataCentricOperationTypes.ResolvedTertiaryQueryPaged:
				case DataCentricOperationTypes.CustomNonQuery:
				case DataCentricOperationTypes.CustomNonQueryWithRowsAffected:
				case DataCentricOperationTypes.CustomNonQueryWithRowCount:
					// Only custom or resolved-paged kinds can be related parents, and only when
					// the RelatedParent flag is set.
					if (Flags.Is(UsageType, ModelUsageTypes.RelatedParent))
					{
						return true;
					}
					break;
			}

			return false;
		}

		#region enums
		public enum ParameterProcessingTypes
		{
			None,
			All,
			InParameters,
			OutParameters,
			OutParametersNoKeyWord,
			RefParameters,
			RefParametersNoKeyWord
		}

		public enum ParameterInputTypes
		{
			None,
			Parameter,
			PrivateField,
			PublicProperty
		}
		#endregion

		internal static bool IncludesSorting(MethodSignature bizMethod)
		{
			bool hasSorting = false;
			if (bizMethod != null && bizMethod.InputParameters != null)
			{
				foreach (ClassField field in bizMethod.InputParameters)
				{
					// The check is an exact, case-sensitive match on the short type name, so a
					// qualified name does not match.
					if (string.Equals(field.TypeName, "CollectionSortInfo", StringComparison.Ordinal))
					{
						hasSorting = true;
						break;
					}
				}
			}

			return hasSorting;
		}
	}
}
