using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public struct CodeExpressionContext
    {
        private string _RootNamespace;
        private string _ClassDefinitionNamespace;
        private NamespaceExpressionModes _ReturnTypeNamespaceExpressionMode;
        private NamespaceExpressionModes _ParameterNamespaceExpressionMode;
        private NamespaceExpressionModes _MemberNamespaceExpressionMode;
        private bool _AlwaysExcludeSystemNamespaces;
        private bool _RationalizeNamespaceUse;
        private bool _IsDefined;
        private bool _UseSmartJoinForComments;
        private CommentExpressionModes _CommentMode;
        /// <summary>
        /// The intercept field to coross intercept on a caller parameter
        /// </summary>
        /// <preliminary/>
        private List<ClassField> _CrossInterceptFields;
        /// <summary>
        /// 
        /// </summary>
        public List<ClassField> CrossInterceptFields
        {
            get { return _CrossInterceptFields; }
            set { _CrossInterceptFields = value; }
        }
        /// <summary>
        /// 
        /// </summary>
        public CommentExpressionModes CommentMode
        {
            get { return _CommentMode; }
            set { _CommentMode = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool UseSmartJoinForComments
        {
            get { return _UseSmartJoinForComments; }
            set { _UseSmartJoinForComments = value; }
        }
        /// <summary>
        /// Has the context been defined
        /// </summary>
        [XmlIgnore]
        public bool IsDefined
        {
            get { return _IsDefined; }
        }
        /// <summary>
        /// If true the processor will replace every occurance of System.Collections.Generic.List&lt;System.String&gt with List&lt;String&gt; depending on the value of ClassDefinitionNamespace
        /// </summary>
        /// <remarks>Overrides <see cref="NamespaceExpressionModes"/> since values does not matter when rationalize namespace use is true</remarks>
        public bool RationalizeNamespaceUse
        {
            get { return _RationalizeNamespaceUse; }
            set { _RationalizeNamespaceUse = value; }
        }
        /// <summary>
        /// When true removes the 'System.' namespace element(including 'System.Collections.Generic') from the front of any type name as System is always addressable even if not declared in a using statement
        /// </summary>
        /// <remarks>Overrides <see cref="NamespaceExpressionModes"/> since it can only delete and does not matter when the other modes are set to exclude the System namespace in all cases</remarks>
        public bool AlwaysExcludeSystemNamespaces
        {
            get { return _AlwaysExcludeSystemNamespaces; }
            set { _AlwaysExcludeSystemNamespaces = value; }
        }

        /// <summary>
        /// How to declare the namespace in parameters. Controls how it appears in method signatures
        /// </summary>
        /// <remarks>RationalizeNamespaceUse and AlwaysExcludeSystemNamespaces have priority</remarks>
        public NamespaceExpressionModes ParameterNamespaceExpressionMode
        {
            get { return _ParameterNamespaceExpressionMode; }
            set { _ParameterNamespaceExpressionMode = value; }
        }
        /// <summary>
        /// The current namespace that the class that uses this context is defined in
        /// </summary>
        /// <seealso cref="RationalizeNamespaceUse"/>
        /// <seealso cref="NamespaceExpressionModes"/>
        public string ClassDefinitionNamespace
        {
            get { return _ClassDefinitionNamespace; }
            set { _ClassDefinitionNamespace = value; }
        }
        /// <summary>
        /// Root namespace of the generated code
        /// </summary>
        public string RootNamespace
        {
            get { return _RootNamespace; }
            set { _RootNamespace = value; }
        }
        /// <summary>
        /// The how the namespace should be output. Controls the namespace in return type definitions
        /// </summary>
        public NamespaceExpressionModes NamespaceExpressionMode
        {
            get { return _ReturnTypeNamespaceExpressionMode; }
            set { _ReturnTypeNamespaceExpressionMode = value; }
        }
        /// <summary>
        /// Constructs a Code Expression Context with defined values
        /// </summary>
        /// <param name="rootNamespace"></param>
        /// <param name="classDefinitionNamespace"></param>
        /// <param name="returnTypeNamespaceExpressionMode"></param>
        /// <param name="parameterNamespaceExpressionMode"></param>
        /// <param name="memberNamespaceExpressionMode"></param>
        /// <param name="alwaysExcludeSystemNamespaces"></param>
        /// <param name="rationalizeNamespaceUse"></param>
        public CodeExpressionContext(string rootNamespace, string classDefinitionNamespace,
            NamespaceExpressionModes returnTypeNamespaceExpressionMode,
            NamespaceExpressionModes parameterNamespaceExpressionMode,
            NamespaceExpressionModes memberNamespaceExpressionMode,
            bool alwaysExcludeSystemNamespaces,
            bool rationalizeNamespaceUse)
        {
            _RootNamespace = rootNamespace;
            _ClassDefinitionNamespace = classDefinitionNamespace;
            _ReturnTypeNamespaceExpressionMode = returnTypeNamespaceExpressionMode;
            _ParameterNamespaceExpressionMode = parameterNamespaceExpressionMode;
            _MemberNamespaceExpressionMode = memberNamespaceExpressionMode;
            _AlwaysExcludeSystemNamespaces = alwaysExcludeSystemNamespaces;
            _RationalizeNamespaceUse = rationalizeNamespaceUse;
            // Only these constructors set this flag; a default struct has it false, and Proccess
            // then passes text through untouched.
            _IsDefined = true;
            _UseSmartJoinForComments = true; //default
            _CommentMode = CommentExpressionModes.Unknown; //default
            _CrossInterceptFields = null;
        }
        /// <summary>
        /// Constructs an accepted Code Expression Context with "boilerplate values"
        /// </summary>
        /// <param name="rootNamespace"></param>
        /// <param name="classDefinitionNamespace"></param>
        public CodeExpressionContext(string rootNamespace, string classDefinitionNamespace)
        {
            _RootNamespace = rootNamespace;
            _ClassDefinitionNamespace = classDefinitionNamespace;

            _ReturnTypeNamespaceExpressionMode = string.IsNullOrEmpty(rootNamespace) ? NamespaceExpressionModes.Full : NamespaceExpressionModes.ExcludeRoot;
            _ParameterNamespaceExpressionMode = _ReturnTypeNamespaceExpressionMode;
            _MemberNamespaceExpressionMode = _ReturnTypeNamespaceExpressionMode;
            _AlwaysExcludeSystemNamespaces = true;
            _RationalizeNamespaceUse = !string.IsNullOrEmpty(classDefinitionNamespace);
            _IsDefined = true;
            _UseSmartJoinForComments = true; //default
            _CommentMode = CommentExpressionModes.Unknown;//default
            _CrossInterceptFields = null;
        }
        /// <summary>
        /// Copy a context
        /// </summary>
        /// <param name="expCxt"></param>
        /// <param name="commentMode"></param>
        public CodeExpressionContext(CodeExpressionContext expCxt, CommentExpressionModes commentMode)
        {
            _CommentMode = commentMode;
            _AlwaysExcludeSystemNamespaces = expCxt._AlwaysExcludeSystemNamespaces;
            _ClassDefinitionNamespace = expCxt._ClassDefinitionNamespace;
            _IsDefined = expCxt._IsDefined;
            _MemberNamespaceExpressionMode = expCxt._MemberNamespaceExpressionMode;
            _ParameterNamespaceExpressionMode = expCxt._ParameterNamespaceExpressionMode;
            _RationalizeNamespaceUse = expCxt._RationalizeNamespaceUse;
            _ReturnTypeNamespaceExpressionMode = expCxt._ReturnTypeNamespaceExpressionMode;
            _RootNamespace = expCxt._RootNamespace;
            _UseSmartJoinForComments = expCxt._UseSmartJoinForComments;
            // The copy never carries the intercept list over, so callers that need it must set it
            // again.
            _CrossInterceptFields = null; //tooooo complicated a scenario for this field to be set, always null
        }

        internal string ProccessReturnType(string returnTypeText)
        {
            return Proccess(returnTypeText, _ReturnTypeNamespaceExpressionMode);
        }

        internal string ProccessParameterDefinition(string paramTypeDef)
        {
            return Proccess(paramTypeDef, _ParameterNamespaceExpressionMode);
        }

        /// <summary>
        /// Applies the namespace rules in a fixed order: rationalize first, then strip System, then
        /// the per-position mode. If rationalizing changed the text, its result wins and the mode
        /// is not applied. An undefined context, such as a default-constructed struct, returns the
        /// input unchanged.
        /// </summary>
        private string Proccess(string typeDefinition, NamespaceExpressionModes namespaceExpressionMode)
        {
            string processOutputSoFar = null;
            bool isRationalized = false;
            if (_IsDefined)
            {

                if (_RationalizeNamespaceUse)
                {
                    processOutputSoFar = CodeCreator.RationalizeNamespaceUse(_ClassDefinitionNamespace, typeDefinition);
                    // Comparing against the unmodified input tells whether rationalizing had any
                    // effect; an unchanged string falls through to the mode handling below.
                    isRationalized = processOutputSoFar != typeDefinition;
                }
                string systemRemovedDefintion;
                // This runs whether or not rationalizing succeeded, but its output only matters
                // when it did not, because a rationalized result is returned as it stands.
                if (RemoveSystemNamespace(typeDefinition, out systemRemovedDefintion))
                {
                    typeDefinition = systemRemovedDefintion;
                }

                if (!isRationalized)
                {
                    switch (namespaceExpressionMode)
                    {
                        case NamespaceExpressionModes.ExcludeRoot:
                            // This is a plain substring test, so a root namespace appearing
                            // anywhere in the text, including inside a generic argument, triggers
                            // removal. If _RootNamespace is null, Contains throws.
                            if (typeDefinition.Contains(_RootNamespace))
                                processOutputSoFar = CodeCreator.RemoveNamespaceFromTypeDefinition(typeDefinition, _RootNamespace);
                            else
                                processOutputSoFar = typeDefinition;
                            break;
                        default:
                            processOutputSoFar = typeDefinition;
                            break;
                    }
                }
            }

            // Under ExcludeRoot with no root match, as in the other modes, the System-stripped
            // definition is returned; an undefined context returns the input unchanged.
            return processOutputSoFar ?? typeDefinition;
        }

        /// <summary>
        /// Returns true only when stripping actually changed the text. processOutput is always
        /// assigned, holding the input when nothing is removed.
        /// </summary>
        private bool RemoveSystemNamespace(string fullTypeDefinition, out string processOutput)
        {
            bool output = false;
            processOutput = fullTypeDefinition;
            if (_AlwaysExcludeSystemNamespaces && ReturnType.IsInSystem(fullTypeDefinition))
            {
                processOutput = CodeCreator.RemoveNamespaceFromTypeDefinition(fullTypeDefinition);
                if (processOutput != fullTypeDefinition)
                {
                    output = true;
                }
            }
            return output;
        }

        internal bool IsCrossInterceptField(ClassField callerParam)
        {
            // The conditional binds looser than the and, so an undefined context or a null list
            // both give false. Matching uses List.Contains, which relies on ClassField equality.
            return _IsDefined && CrossInterceptFields != null ? _CrossInterceptFields.Contains(callerParam) : false;
        }
    }
}
