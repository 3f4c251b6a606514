using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using AlleNor.Data.Caching;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.Generators;

namespace AlleNor.Modelling.MetaData
{
	using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

	/// <summary>
	/// Defines the ASPUserControlBridge, a markup type for explicitly building
	/// an asp.net user control file, which is created along with a code behind class
	/// file.
	/// </summary>
	public class ASPUserControlBridge : MarkUpPlaceHolder
	{
        /// <summary>
        /// Binding info for a property of the placeholder tag; IsBind is false unless the
        /// three-argument constructor sets it.
        /// </summary>
        public class PropertyBindInfo : Attribute
        {
            private bool _IsBind;

            public bool IsBind
            {
                get { return _IsBind; }
                set { _IsBind = value; }
            }

            public PropertyBindInfo( string name, string value ) : base( name, value ) { }
            public PropertyBindInfo( string name, string value, bool isBind ) : base( name, value ) { _IsBind = isBind; }

        }
        #region const

		/// <summary>
		/// Prefix of the tag name.
		/// </summary>
		public const string TEXT_TAGPREFIX = "oxy";

		/// <summary>
		/// Placeholder for the class name.
		/// </summary>
		public const string PLACEHOLDER_CLASSNAME = "[ClassName]";

		/// <summary>
		/// Placeholder for the namespace.
		/// </summary>
		public const string PLACEHOLDER_NAMESPACE = "[Namespace]";

		/// <summary>
		/// Placeholder for the UserControl's inherited class.
		/// </summary>
		public const string PLACEHOLDER_INHERITED_CLASS = "[InheritedClass]";

		/// <summary>
		/// Placeholder for the custom BaseClass Construct.
		/// </summary>
		public const string PLACEHOLDER_CONSTRUCT_INHERITANCE = "[InheritanceConstruct]";

        /// <summary>
        /// Postfix for the codebehind class in cases when the code behind is stored in the database rather than in the file system.
        /// </summary>
        public const string POSTFIX_DERIVEDBASE = "Base";

        public const string NAME_USERCONTROL = "UserControl";

        #endregion
		#region local members

		private UserControlBaseClassParameters _BaseClassWriteParameters;

        private ASPRegister _Register;
        private ASPUserControl _UserControl;
        private ASPTemplateControl _Placeholder;
        private ASPRenderModes _RenderMode;
        private MarkUp _Parent;
        private string _UserControlName;
        private string _ContainerName;
        private bool _IncludeCodeBehindClass;
        private string _TagName;
        private string _UINamespace;
        private string _CodeFileBaseClass;
        private bool _UseWebAppProj;
        private IList<PropertyBindInfo> _PropertiesBindingInfo;
        private static bool _UseUIFacade;
        private string _FullTypeName;
        private bool _UseDerivedBase;
        private string _GroupName;
        private string _DebugValue;
        private bool _AssigneCodeToCodeFile;
        private bool _WritePlaceHolder = true;

		#endregion

		#region public members
        public string TagName
        {
            get { return _TagName; }
        }

        public UserControlBaseClassParameters BaseClassWriteParameters
        {
            get { return _BaseClassWriteParameters; }
            set { _BaseClassWriteParameters = value; }
        }

        public bool WritePlaceHolder
        {
            get { return _WritePlaceHolder; }
            set { _WritePlaceHolder = value; }
        }

        /// <summary>
        /// Static, so one setting applies to every bridge in the process, not to each instance.
        /// </summary>
        internal static bool UseUIFacade
        {
            get { return _UseUIFacade; }
            set { _UseUIFacade = value; }
        }

        public static Configuration Config
        {
            get { return (Configuration)GenerationManager.ActiveManager.GetContextValue( "65A54BE24B694ddd8A12B7C290F648BA" ); }
        }

		/// <summary>
		/// Designates how a user control placeholder is being rendered.
		/// </summary>
		/// <example>
		/// 
		/// See Also : <see cref="AlleNor.Modelling.GenerationManagement.ASPRenderModes"  />
		/// 
		/// </example>
		public ASPRenderModes RenderMode
		{
			get
			{
				return _RenderMode;
			}
			set
			{
				_RenderMode = value;
			}
		}

		/// <summary>
		/// Name of this instance of the UserControl markup serviceContext.
		/// </summary>
		/// <remarks>
		/// This is equal to the root name + DisplayType alias + instance number ( if > 0 )
		/// plus a '.ascx' file name extension.
		/// </remarks>
		public string UserControlName
		{
			get
			{
				return _UserControlName;
			}
			set
			{
				_UserControlName = value;
			}
		}

        public string UINamespace
        {
            get { return _UINamespace; }
        }

        public bool IncludeCodeBehindClass
        {
            get { return _IncludeCodeBehindClass; }
        }

		[XmlIgnore]
        public ASPTemplateControl Placeholder
		{
			get
			{
                return _Placeholder;
			}
			set
			{
                _Placeholder = value;
			}
		}

        [XmlIgnore]
        public ASPUserControl UserControl
		{
			get
			{
                return _UserControl;
			}
			set
			{
                _UserControl = value;
            }
		}

		/// <summary>
		/// Registration markup to be specified at the point where this bridge
		/// is first invoked.
		/// </summary>
		[XmlIgnore]
		public ASPRegister Register
		{
			get
			{
				return _Register;
			}
			set
			{
				_Register = value;
			}
		}
        #endregion
		#region ctor
		/// <summary>
		/// Creates an instance of this class. Initializes with most likely values.
		/// </summary>
		/// <param name="parent">The MarkUp serviceContext instance which took this instance to further
		/// its MarkUp work</param>
		/// <param name="shortEntityName">The entity name of the pertinent expression.</param>
		/// <param name="displayType">The alias name of the display mode of the pertinent
		/// expression.</param>
		/// <param name="nameRoot">The name of the source outputsFromQuery of the pertinent expression.
		/// If the expression is a composition, this should be the name of the source outputsFromQuery of
		/// the composed expression with the greatest nesting level</param>
		/// <param name="instanceNumber">The instance number of the display mode particular to the nameRoot.
		/// If the expression is a composition, this should be the instance number of the display mode particular to
		/// the source outputsFromQuery of the composed expression with the greatest nesting level</param>
		/// <param name="prerequisteMarkUps">list of markups expected in the full generation
		/// cycle, but not managed by this markup serviceContext.</param>
        public ASPUserControlBridge( string groupName, string uiNamespace, string shortEntityName, InformationDisplayTypes displayType, string nameRoot, MarkUp parent, int instanceNumber, ASPRenderModes renderMode, string codeFileBaseClass, bool useDerivedBase, IList<PropertyBindInfo> propertiesBindingInfo, bool disableViewState, params MarkUp[] prerequisteMarkUps )
		{
			InputValidator.ArgumentNullOrEmptyCheck( shortEntityName, "shortEntityName" );
			InputValidator.ArgumentNullOrEmptyCheck( nameRoot, "nameRoot" );
			InputValidator.ArgumentNullCheck( parent, "parent" );
			InputValidator.ArgumentNullOrEmptyCheck( uiNamespace, "uiNamespace" );
            _PropertiesBindingInfo = propertiesBindingInfo;
			_UINamespace = uiNamespace;
			_RenderMode = renderMode;
            _IncludeCodeBehindClass = Config.IncludeCodeBehindClass;

            _UseWebAppProj = (bool)GenerationManager.ActiveManager.Context[ "589CB2ED55CA46ca90415B7B576D676A" ];
            // In a web application project the Debug value is cleared and no code file is
            // assigned; otherwise Debug is "true" and code is assigned to the code file.
            if (_UseWebAppProj)
            {
                _DebugValue = null;
                _AssigneCodeToCodeFile = false;
            }
            else
            {
                _DebugValue = "true";
                _AssigneCodeToCodeFile = true;
            }
            _Parent = parent;
			_UseDerivedBase = useDerivedBase;
			_CodeFileBaseClass = codeFileBaseClass;
            _GroupName = groupName;
			// Init needs _UINamespace, _UseDerivedBase, _RenderMode, _GroupName and
			// _AssigneCodeToCodeFile, so it must run after they are set.
			Init( shortEntityName, nameRoot, displayType, prerequisteMarkUps, instanceNumber, disableViewState );
            ActivityMessages = parent.ActivityMessages;
        }

		/// <summary>
		/// Creates an instance of this class with default values.
		/// </summary>
		public ASPUserControlBridge()
		{
			_RenderMode = ASPRenderModes.Inline;
		}
		#endregion

        #region static methods
        /// <summary>
        /// This must be available to the classsrouce outputStyle to get build the script used to generate
        /// the code behind class.
        /// </summary>
        public static string GetUINamespace()
        {
            return (string)GenerationManager.ActiveManager.Context[ "946259D95AFD435c9B0D508B289465A1" ];
        }

        /// <summary>
        /// Emit the code to a .cs file.
        /// </summary>
        public static void WriteCodeToFile( string code, string fileName, string containerName )
        {
            System.Collections.Generic.List<OutputStatement> collection = (System.Collections.Generic.List<OutputStatement>)GenerationManager.ActiveManager.Context[ "173C355F1C2C49cc8324FB56C76D2390" ];
            VirtualLocation location = (VirtualLocation)GenerationManager.ActiveManager.Context[ "554BD947BB1A460384B685BC21D2701A" ];
            OutputStatement org = new OutputStatement( BaseClassCreator.NormalizeContent( code ), fileName, fileName, location );
            org.ContainerName = containerName;
            collection.Add( org );
        }

        public static string CreateInformationDisplayTypeAlias( InformationDisplayTypes displayType )
        {
            switch ( displayType )
            {
                case InformationDisplayTypes.Add:
                    return InformationDisplayTypes.Add.ToString();
                case InformationDisplayTypes.Delete:
                    return InformationDisplayTypes.Delete.ToString();
                case InformationDisplayTypes.Detail:
                    return InformationDisplayTypes.Detail.ToString();
                case InformationDisplayTypes.View:
                    return InformationDisplayTypes.View.ToString();
                case InformationDisplayTypes.Edit:
                    return InformationDisplayTypes.Edit.ToString();
                default:
                    // Display types not listed give null, which StringBuilder.Append skips, so the
                    // tag name then has no alias.
                    return null;
            }
        }

        /// <summary>
        /// Establishes the final output outputStyle of a serviceContext or markup file.
        /// </summary>
        public static string CreateTagName( string nameRoot, int instanceNumber, InformationDisplayTypes displayType, StringBuilder nBuilder)
        {
            if (nBuilder == null)
                nBuilder = new StringBuilder();
            string returnValue = nBuilder
                                     .Append( nameRoot )
                                     .Append( CreateInformationDisplayTypeAlias( displayType ) )
                                     .Append( instanceNumber < 1 ? null : instanceNumber.ToString() )
                                     .ToString();
            nBuilder.Length = 0;
            return returnValue;
           }
        #endregion

        #region methods

        private void Init( string shortEntityName, string nameRoot, InformationDisplayTypes displayType, MarkUp[] prerequists, int instanceNumber, bool disableViewState )
		{
			string ctlRootFolder = (string)GenerationManager.ActiveManager.Context["ECCB44AD94FE43c397A2383DB2673300"];
			InputValidator.InvalidOperationIfNullOrEmptyCheck( ctlRootFolder, "ctlRootFolder" );

			if ( !string.IsNullOrEmpty( _GroupName ) )
			{
                // The group name becomes a subfolder of the control root, for example
                // "Controls\Sales".
                ctlRootFolder = string.Format( "{0}\\{1}", ctlRootFolder, _GroupName );
			}

			string tagPrefix = TEXT_TAGPREFIX;

			StringBuilder workBuilder = new StringBuilder();
			_TagName = CreateTagName( nameRoot, instanceNumber, displayType, workBuilder );
			workBuilder.Length = 0;
			_UserControlName = workBuilder.Append( _TagName ).Append( ".ascx" ).ToString();
			workBuilder.Length = 0;
			_ContainerName = workBuilder.Append( ctlRootFolder ).Append( "\\" ).Append( shortEntityName ).ToString();
			workBuilder.Length = 0;
			// The application-relative path uses forward slashes: "Controls\Sales", entity "Order"
			// and "OrderEdit.ascx" give "~/Controls/Sales/Order/OrderEdit.ascx".
			string srcFragment = workBuilder.Append( "~/" ).Append( ctlRootFolder.Replace( '\\', '/' ) ).Append( "/" ).Append( shortEntityName ).Append( "/" ).Append( _UserControlName ).ToString();
			workBuilder.Length = 0;
			string placeHolderName = workBuilder.Append( tagPrefix ).Append( ':' ).Append( _TagName ).ToString();
			workBuilder.Length = 0;

			_FullTypeName = string.Format( "{0}.{1}", _UINamespace, _TagName );
			if ( _UseDerivedBase )
			{
                // With a derived base the code file base class is replaced by the namespace, the
                // tag name and "Base", and any value that was passed in is lost.
                _CodeFileBaseClass = string.Format( "{0}.{1}{2}", _UINamespace, _TagName, POSTFIX_DERIVEDBASE );
			}

			// Register, user control and placeholder are made for every mode WriteText writes as a
			// user control (unset included). In Inline mode they stay null, so WriteUserControlFile
			// must not run in that mode.
			switch ( _RenderMode )
			{
				case ASPRenderModes.Unknown:
				case ASPRenderModes.UserControl:
				case ASPRenderModes.Placeholder:
					{
						_Register = new ASPRegister( srcFragment, _TagName, tagPrefix );
                        _UserControl = new ASPUserControl(_FullTypeName, _AssigneCodeToCodeFile);
						_Placeholder = new ASPTemplateControl( placeHolderName, _TagName, _PropertiesBindingInfo, disableViewState );
						if ( prerequists != null )
						{
							foreach ( MarkUp markUp in prerequists )
							{
								if ( markUp != null )
								{
                                    // Each non-null prerequisite markup is preceded by a new line,
                                    // and one more new line closes the list only when a list was
                                    // given.
                                    _UserControl.PostStartTagList.Add(new TEXTNewLine());
                                    _UserControl.PostStartTagList.Add(markUp);
								}
							}
							_UserControl.PostStartTagList.Add( new TEXTNewLine() );
                          }
						break;
					}
			}
		}

		private void WriteUserControlFile()
        {
            System.Collections.Generic.List<OutputStatement> collection = (System.Collections.Generic.List<OutputStatement>)GenerationManager.ActiveManager.Context[ "173C355F1C2C49cc8324FB56C76D2390" ];
            VirtualLocation location = (VirtualLocation)GenerationManager.ActiveManager.Context[ "554BD947BB1A460384B685BC21D2701A" ];
            
            StringBuilder workBuilder = new StringBuilder();

            string inheritedClass;
            if ( string.IsNullOrEmpty( _CodeFileBaseClass ) )
            {
                inheritedClass = NAME_USERCONTROL;
            }
            else
            {
                inheritedClass = _CodeFileBaseClass;
            }
			// The bridge's own children are moved into the user control before it is written.
			_UserControl.Children.AddRange( Children );
            if (_IncludeCodeBehindClass)
            {
                StringBuilder temp = new StringBuilder( AspNetLayerFiles.UserControlCodeBehindTemplate );
                temp.Replace( PLACEHOLDER_CLASSNAME, _TagName );
                temp.Replace( PLACEHOLDER_NAMESPACE, _UINamespace );
                temp.Replace( PLACEHOLDER_INHERITED_CLASS, inheritedClass );

                // The code-behind file is named after the control file: "OrderEdit.ascx" gives
                // "OrderEdit.ascx.cs".
                string obFile = _UserControlName + ".cs";
                OutputStatement org = new OutputStatement( temp.ToString(), obFile, obFile, location );
                org.ContainerName = _ContainerName;
                collection.Add( org );

                _UserControl.Inherits = new StringBuilder( 50 )
                                            .Append( _UINamespace )
                                            .Append( '.' )
                                            .Append( _TagName )
                                            .ToString();
                _UserControl.AssignedCode = obFile;
                if ( !string.IsNullOrEmpty (_CodeFileBaseClass))
                {
                    _UserControl.CodeFileBaseClass = _CodeFileBaseClass;
                }
            }

            using ( StringWriter output = new StringWriter( workBuilder ) )
				_UserControl.WriteText( output );

            // Registrations of child controls are added after the control markup has been written
            // into the same builder.
            _UserControl.IncludeChildControlsRegistrationMarkUp(workBuilder);

			// Nothing is emitted, not even the base class code, when the control wrote no text.
			if ( workBuilder.Length > 0 )
			{
                OutputStatement org = new OutputStatement(workBuilder.ToString(), _UserControlName, _UserControlName, location);
                org.ContainerName = _ContainerName;
                collection.Add(org);
				if ( _BaseClassWriteParameters != null )
				{
					UserInputCodeCreator.WriteCodeBehindCode( _BaseClassWriteParameters.DisplayType, _BaseClassWriteParameters.ShortEntityName, _BaseClassWriteParameters.RootName, _BaseClassWriteParameters.NamespaceName, _BaseClassWriteParameters.CodeToWrite, _BaseClassWriteParameters.InstanceNumber, _BaseClassWriteParameters.ControlsToDeclare, _BaseClassWriteParameters.InheritanceConstruct, _BaseClassWriteParameters.CodeLocation );
				}
			}
		}
        
		/// <summary>
		/// Operation implemented to generate either a register markup or 
		/// a placeholder markup output. Emitted to the serviceContext's initial 
		/// markup output contruct when in 'Inline' render mode.
		/// </summary>
		/// <param name="output"></param>
		public override void WriteText( System.IO.TextWriter output )
		{
            // Inline writes inline through the base class. Every other mode, unknown values
            // included, registers the control, optionally writes the placeholder tag, and queues
            // the separate control file, so each WriteText call queues one more set of output
            // files.
            switch (_RenderMode)
            {
                case ASPRenderModes.Inline:
                    base.WriteText(output);
                    return;
                case ASPRenderModes.Placeholder:
                case ASPRenderModes.UserControl:
                default:
                    {
                        ExternalControlContainer.RegisterControlToActiveContainer(_Register);
                        if (_WritePlaceHolder)
                        {
                            _Placeholder.WriteText(output);
                        }
                        WriteUserControlFile();
                        return;
                    }
            }
        }
        #endregion
    }
}
