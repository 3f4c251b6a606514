using System;
using System.Collections.Generic;
using System.Text;
using AlleNor;
using AlleNor.Text;
using System.Collections;


namespace AlleNor.Modelling
{
    /*
     * Provides the common functionality for 
     * creating the partial class body, partial
     * interface body and container class using code.
     * 
     */
    internal abstract class CodeCreator
    {
        #region Constants
        //top level constants
        protected internal const string TEXT_LIST = "List";
        protected internal const string TEXT_MULTIRESULTSET = "MultiResultset";
        protected internal const string SYMBOL_STATEMENT_END = ";";
        protected internal const string STATEMENT_END = ";";
        protected internal const string STATEMENT_ASSIGNMENT = " = ";
        protected internal const string SYMBOL_DOT = ".";
        protected internal const char CHAR_DOT = '.';
        protected internal const string STATEMENT_BLOCK_OPEN = "{";
        protected internal const string STATEMENT_BLOCK_CLOSE = "}";
        protected internal const string STATEMENT_ELSE = "else";
        protected internal const string TEXT_SPACE = " ";
        protected internal const string TEXT_COMMA_SPACE = ", ";
        protected internal const string NAME_ACCESSIBILITYLEVEL_PUBLIC = "public";
        protected internal const string NAME_ACCESSIBILITYLEVEL_INTERNAL = "internal";

        protected internal const string TEXT_PLACEHOLDER_FILEHEADER_COMMENT = "//Fileheader Comments " + "00";
        protected internal const string TEXT_PLACEHOLDER_TYPE_DEFINITIONS = "//Type declarations";
        protected internal const string TEXT_PLACEHOLDER_STRUCTURE_TYPE =   "/-*Structure_Type*-/";
        protected internal const string TEXT_PLACEHOLDER_STRUCTURE_NAME = "/-*Structure_Name*-/";

        protected internal const string TEXT_USING_SYSTEM = "using System;";
        protected internal const string TEXT_USING_SYSTEM_DATA = "using System.Data;";
        protected internal const string TEXT_USING_SYSTEM_DATA_SQLCLIENT = "using System.Data.SqlClient;";
        protected internal const string TEXT_USING_SYSTEM_DATA_SQLTYPES = "using System.Data.SqlTypes;";
        protected internal const string TEXT_USING_SYSTEM_COLLECTIONS = "using System.Collections;";
        protected internal const string TEXT_USING_SYSTEM_COLLECTIONS_GENERIC = "using System.Collections.Generic;";
        protected internal const string TEXT_USING_SYSTEM_TEXT = "using System.Text;";
        protected internal const string TEXT_USING_ALLENOR_DATA_CACHING = "using AlleNor.Data.Caching;";
        protected internal const string TEXT_USING_ALLENOR_DATA = "using AlleNor.Data;";
        protected internal const string TEXT_USING_ALLENOR_WS = "using AlleNor.WS;";
        protected internal const string TEXT_USING_ALLENOR_BUSINESS = "using AlleNor.Business;";

        protected internal const string TEXT_USING_SYSTEM_DATA_COMMON = "using System.Data.Common;";
        protected internal const string TEXT_USING_SYSTEM_XML = "using System.Xml;";
        protected internal const string TEXT_USING_SYSTEM_WEB = "using System.Web;";
        protected internal const string TEXT_USING_SYSTEM_WEB_SERVICES = "using System.Web.Services;";
        protected internal const string TEXT_USING_SYSTEM_WEB_SERVICES_PROTOCOLS = "using System.Web.Services.Protocols;";
        protected internal const string TEXT_USING_SYSTEM_SERVICEMODEL = "using System.ServiceModel;";
        protected internal const string TEXT_USING_SYSTEM_RUNTIME_SERIALIZATION = "using System.Runtime.Serialization;";
        protected internal const string TEXT_USING_SYSTEM_SERVICEMODEL_WEB = "using System.ServiceModel.Web;";
        protected internal const string TEXT_USING_SYSTEM_SERVICEMODEL_ACTIVATION = "using System.ServiceModel.Activation;";
        protected internal const string TEXT_USING_SYSTEM_NET = "using System.Net;";
        protected internal const string TEXT_USING_SYSTEM_IO = "using System.IO;";
        protected internal const string TEXT_USING_SYSTEM_COMPONENTMODEL = "using System.ComponentModel;";

        //these are the structure type names.
        protected internal const string TEXT_STRUCTURE_TYPE_CLASS = "class";
        protected internal const string TEXT_STRUCTURE_TYPE_PARTIAL_CLASS = "partial class";
        protected internal const string TEXT_STRUCTURE_TYPE_STRUCT = "struct";
        protected internal const string TEXT_STRUCTURE_TYPE_PARTIAL_STRUCT = "partial struct";
        protected internal const string TEXT_STRUCTURE_TYPE_PARTIAL_INTERFACE = "partial interface";
        protected internal const string TEXT_STRUCTURE_TYPE_INTERFACE = "interface";
        protected internal const string TEXT_STRUCTURE_TYPE_ENUM = "enum";

        //these are spacing constants for indenting things
        public const string SPACING_CLASSMEMBER = "        ";
        public const string SPACING_METHODSTATEMENT = "            ";
        public const string SPACING_SUBMETHODSTATEMENT = "               ";
        public const string SPACING_SUB_SUBMETHODSTATEMENT = "                  ";
        public const string SPACING_TAB = "   ";
        public const string SPACING_NAMESPACEMEMBER = "    ";

        public const string NAME_RETURNTYPE_ENTITYLIST_RETRIEVAL = "ArrayList";
        public const string NAME_NAMESPACE_ENTITYLIST_RETRIEVAL = "System.Collections";
        public const string NAME_NAMESPACE_GENERIC_LIST_OF_ENTITY = "System.Collections.Generic";

        public const string NAME_NAMESPACE_MULTIRESULTSET_OF_ENTITY = "AlleNor.Data";

        //these are the strings for accessibility declarations.
        public const string KEYWORD_PUBLIC = "public";
        public const string KEYWORD_PROTECTED = "protected";
        public const string KEYWORD_PRIVATE = "private";

       
        #endregion

        #region Fields
        //holds the namespace of the output CS file.
        //used for file headers.
        private string _NamespaceName;
        #endregion

        #region Properties
        //provides access to namespace name of output CS file.
        public string NamespaceName
        {
            get { return _NamespaceName; }
            set { _NamespaceName = value; }
        }
        #endregion

        #region Constructor
        //provides primary NamespaceName typing and storage.
        public CodeCreator( string namespaceName )
        {
            // The namespace name must be neither null nor empty, because it is used in the
            // generated namespace line.
            InputValidator.ArgumentNullOrEmptyCheck( namespaceName, "namespaceName" );

            _NamespaceName = namespaceName;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Returns the container with the placeholder swapped for the statement, a line break and
        /// the placeholder again. The placeholder therefore stays at the end of the inserted text,
        /// so each later call lands after the earlier ones and insertion order is kept.
        /// statementToAdd is appended to, so the caller's builder changes too.
        /// </summary>
        protected static StringBuilder StatementWriter( StringBuilder statementToAdd, StringBuilder container,
            string placeHolderConstant )
        {
            StringBuilder replacementString =
                statementToAdd.AppendLine().Append( placeHolderConstant );

            return container.Replace( placeHolderConstant, replacementString.ToString() );
        }

        protected internal StringBuilder GetNameSpaceContainer()
        {
            return GetNameSpaceContainer( _NamespaceName );
        }//end GetNameSpaceContainer

        protected internal static StringBuilder AddTypeDefinitionToNameSpace( StringBuilder typedefinition,
            StringBuilder NamespaceContainer )
        {
            return StatementWriter( typedefinition, NamespaceContainer,
                TEXT_PLACEHOLDER_TYPE_DEFINITIONS );
        }
        #endregion

        #region Static methods
        protected internal static StringBuilder GetStartRegion( string regionName )
        {
            StringBuilder sb = new StringBuilder();
            //#region {regionName} 
            sb.AppendLine().Append( SPACING_CLASSMEMBER ).Append( "#region " ).Append( regionName )
                .Append( ' ' ).AppendLine();
            return sb;
        }//end GetStartRegion

        protected internal static StringBuilder GetEndRegion()
        {
            //#endregion 
            return new StringBuilder().Append( SPACING_CLASSMEMBER ).Append( "#endregion " )
                .AppendLine();
        }

        /// <summary>
        /// Wraps a text block in a try catch.
        /// It is assumed that the language allows try catch as part of 
        /// its grammar.
        /// </summary>
        /// <param name="errorHandlerInfo">Settings describing the try catch to write.</param>
        public static StringBuilder WrapWithTryCatch( ErrorHandlerInfo errorHandlerInfo )
        {
            InputValidator.ArgumentNullCheck( errorHandlerInfo );
            return WrapWithTryCatch( errorHandlerInfo.InitialSpacing, errorHandlerInfo.BodyText,
                errorHandlerInfo.ErrorHandlingText, errorHandlerInfo.UseException,
                errorHandlerInfo.ExceptionName, errorHandlerInfo.RethrowException );
        }

        /// <summary>
        /// Wraps a text block in a try catch.
        /// It is assumed that the language allows try catch as part of 
        /// its grammar.
        /// </summary>
        /// <param name="initialSpacing">Indent of the try statement, usually 8 spaces.</param>
        /// <param name="bodyText">Text from try body.</param>
        /// <param name="errorHandlingText">Text from catch body.</param>
        /// <param name="useException">True if should use exception variable.</param>
        /// <param name="exceptionName">The name of the exception.</param>
        /// <param name="rethrowException">True if should pass exception to outer caller.</param>
        public static StringBuilder WrapWithTryCatch( string initialSpacing, string bodyText,
            string errorHandlingText, bool useException,
            string exceptionName, bool rethrowException )
        {
            // A null or empty name falls back to "exception". This name is also used by the
            // rethrow line when useException is set; otherwise a bare "throw;" is written.
            exceptionName = String.IsNullOrEmpty( exceptionName ) ? 
                "exception" : exceptionName;
            string exceptionDefinition = String.Format( "(Exception {0})",
                exceptionName );
            // When useException is false the catch has no exception variable.
            if ( !useException )
            {
                exceptionDefinition = String.Empty;
            }
            StringBuilder bodyTextBuilder = new StringBuilder( bodyText );
            //all body statements standard tab set
            bodyTextBuilder.PadLines( SPACING_TAB );
            StringBuilder catchBodyBuilder = new StringBuilder( errorHandlingText );
            //catch is one indent lower, so its statements need 
            //an extra indent.
            catchBodyBuilder.PadLines( SPACING_TAB );

            // Both the body and the catch text get one SPACING_TAB more than initialSpacing. The
            // output ends with the closing catch brace and no line break, so the caller adds one.
            StringBuilder methodBody = new StringBuilder();
            //try
            methodBody.AppendFormat( "{0}try", initialSpacing ).AppendLine();
            //{
            methodBody.AppendFormat( "{0}{{", initialSpacing ).AppendLine();
            //body
            methodBody.Append( bodyTextBuilder.ToString() ).AppendLine();
            //}
            methodBody.AppendFormat( "{0}}}", initialSpacing ).AppendLine();
            //catch (Exception exception)
            methodBody.AppendFormat( "{0}catch{1}", initialSpacing, exceptionDefinition ).AppendLine();
            //{
            methodBody.AppendFormat( "{0}{{", initialSpacing ).AppendLine();

            //catch body goes here

            methodBody.Append( catchBodyBuilder.ToString() ).AppendLine();

            if ( rethrowException )
            {
                //throw exception;
                methodBody.AppendFormat( "{0}{1}throw{2};",
                    initialSpacing, SPACING_TAB, useException ? " " + exceptionName : "" ).AppendLine();
            }

            //close catch braces.
            //}
            //there is no implicit line return after this
            methodBody.AppendFormat( "{0}}}", initialSpacing );

            return methodBody;
        }//end WrapWithTryCatch

        /// <summary>
        /// Always returns a new list and never changes initialList. A null initialList is treated
        /// as empty, and null or empty additionalItems add nothing.
        /// </summary>
        public static List<T> AddToCollection<T>( IEnumerable<T> initialList, 
            params T[] additionalItems )
        {
            List<T> newList;
            if ( initialList == null)
            {
                newList = new List<T>();
            }
            else
            {
                newList = new List<T>( initialList );
            }

            if ( additionalItems != null && additionalItems.Length > 0 )
            {
                newList.AddRange( additionalItems );
            }

            return newList;
        }//end AddToCollection

        /// <summary>
        /// This uses the one static builder shared by all calls. Its length is set back to 0 after
        /// each call so the next statement starts empty.
        /// </summary>
        internal static string CreateUsingStatement( string namespaceName )
        {
            //using {namespacename};
            _UsingStatementBuilder.Append( "using " ).Append( namespaceName ).Append( ';' );
            string retVal = _UsingStatementBuilder.ToString();
            //recycle understanding that allocation is minimized
            _UsingStatementBuilder.Length = 0;

            return retVal;

        }//end CreateUsingStatement

        internal static string GetStructureTypeText( StructureTypes sType )
        {
            //returns the proper strings based on enumeration, or partial class if unknown.
            string retVal;

            // StructureTypes.None and any value not listed here give "partial class".
            switch ( sType )
            {
                case StructureTypes.Enum:  
                    retVal = TEXT_STRUCTURE_TYPE_ENUM;
                    break;
                case StructureTypes.PartialInterface: 
                    retVal = TEXT_STRUCTURE_TYPE_PARTIAL_INTERFACE;
                    break;
                case StructureTypes.Interface:  
                    retVal = TEXT_STRUCTURE_TYPE_INTERFACE;
                    break;
                case StructureTypes.Class:  
                    retVal = TEXT_STRUCTURE_TYPE_CLASS;
                    break;
                case StructureTypes.PartialStruct:  
                    retVal = TEXT_STRUCTURE_TYPE_PARTIAL_STRUCT;
                    break;
                case StructureTypes.Struct: 
                    retVal = TEXT_STRUCTURE_TYPE_STRUCT;
                    break;
                case StructureTypes.None: 
                default:  
                    retVal = TEXT_STRUCTURE_TYPE_PARTIAL_CLASS;
                    break;
            }//end switch

            return retVal;
        }//end GetStructureTypeText

        protected internal static string CreateGenericListOfItemTypeText( string itemTypeName, string itemNamespace )
        {
            StringBuilder sb = new StringBuilder(80);
            WriteGenericListOfItemTypeText( sb, itemTypeName, itemNamespace );
            return sb.ToString();
        }

        /// <summary>
        /// An empty or null namespace gets no leading period. For example, ("T", "") gives
        /// "List&lt;T&gt;" and ("T", "N") gives "List&lt;N.T&gt;".
        /// </summary>
        protected internal static StringBuilder WriteGenericListOfItemTypeText( StringBuilder target, string itemTypeName,
            string itemNamespace)
        {
            target.Append( TEXT_LIST ).Append( "<" ).Append( itemNamespace )
                    .Append( string.IsNullOrEmpty( itemNamespace ) ? "" : "." ).Append( itemTypeName ).Append( '>' );
            return target;
        }

        protected internal static string CreateMultiResultsetOfItemTypeText( string itemTypeName, string itemNamespace )
        {
            StringBuilder sb = new StringBuilder(80);
            // Builds the same shape as the List text, but with the MultiResultset prefix.
            sb.Append( CodeCreator.TEXT_MULTIRESULTSET ).Append( "<" ).Append( itemNamespace )
                .Append( string.IsNullOrEmpty( itemNamespace ) ? "" : "." ).Append( itemTypeName ).Append( '>' );
            return sb.ToString();
        }//end CreateMultiResultsetOfItemTypeText

        /// <summary>
        /// Creates the default framework of partial class and gets it ready to 
        /// accept generated code.
        /// </summary>
        /// <param name="nameSpace">String; name space qualifier for active namespace.</param>
        /// <returns>StringBuilder containing namespace container code dom.</returns>
        protected internal static StringBuilder GetNameSpaceContainer( string nameSpace )
        {
            // The type-definition placeholder sits inside the braces, indented by SPACING_TAB.
            // AddTypeDefinitionToNameSpace relies on that exact text being present.
            StringBuilder strContainer = new StringBuilder( 200 );

            //namespace {nameSpace}
            //{
            strContainer.AppendLine().Append( "namespace " ).AppendLine( nameSpace ).AppendLine( "{" )
                .Append( SPACING_TAB ).AppendLine( TEXT_PLACEHOLDER_TYPE_DEFINITIONS ).AppendLine( "}" )
                .AppendLine();
            //}

            return strContainer;
        }//end GetNameSpaceContainer

        /// <summary>
        /// Creates an output container for the file header information.
        /// </summary>
        /// <param name="NamespaceUsingStatements">List&lt;string> containing using statements.</param>
        /// <returns>StringBuilder holding file header</returns>
        protected internal static StringBuilder GetUsingStatements( List<string> NamespaceUsingStatements )
        {
            // The file-header placeholder comes before the using lines so header comments can be
            // put in later. The list must not be null, because foreach would throw.
            StringBuilder outputFile = new StringBuilder( 1000 );

            outputFile.AppendLine();
            outputFile.AppendLine( TEXT_PLACEHOLDER_FILEHEADER_COMMENT );
            foreach ( string usingStatement in NamespaceUsingStatements )
            {
                outputFile.AppendLine( usingStatement );
            }
            outputFile.AppendLine();

            return outputFile;
        }//end GetUsingStatements

        /// <summary>
        /// Provides a means of getting a unique code name.
        /// </summary>
        /// <returns>String representing unique GUIDbased name.</returns>
        public static string GetUniqueCodeName()
        {
            // The 'A' prefix keeps the name a valid identifier, since a GUID string can start with
            // a digit. The GUID's default form uses hyphens, which are removed, so the name is 'A'
            // plus 32 hex characters, 33 in all.
            StringBuilder sb = new StringBuilder(39);
            sb.Append('A').Append( Guid.NewGuid().ToString() );
            return sb.Replace( "{", "" ).Replace( "-", "" ).Replace( "}", "" ).ToString();
        }//end GetUniqueCodeName

        public static string GetUniqueCodeName( string candidateName )
        {
            // Braces, hyphens and spaces are removed from the candidate, and 'A' is put in front.
            // Other characters that are not valid in an identifier are kept as they are.
            StringBuilder sb = new StringBuilder(39);
            sb.Append( 'A' ).Append( candidateName );
            return sb.Replace( "{", "" ).Replace( "-", "" ).Replace( "}", "" ).Replace( " ", "" ).ToString();
        }
        #endregion


        #region  Control Flow methods

        public static void StartWHILE( string spacing, string expression, 
            StringBuilder target )
        {
            //while (expression)
            target.Append( spacing ).Append( "while(" ).Append( expression ).Append( ')' );
            // WriteOpenBraces adds the brace after the condition. The matching End method must be
            // called with the same spacing to close it.
            CodeFormatManager.WriteOpenBraces( target, spacing );
            //{
            //}
        }//end StartWHILE method

        public static void EndWHILE( string spacing, StringBuilder target )
        {
            CodeFormatManager.WriteCloseBraces( target, spacing );
        }//end EndWHILE method

        public static void StartIF( string spacing, string expression, 
            StringBuilder target)
        {
            //this method defines only the basic wrapper boilerplate
            //for an if statement, it will then apply to the one line
            //case or the multi-line case

            //if (expression)
            target.Append( spacing ).Append( "if(" ).Append( expression ).Append( ')' );
            CodeFormatManager.WriteOpenBraces( target, spacing );
            //{
            //   statementbody directly here
            //}
        }//end StartIf method

        public static void StartIFNOT( string spacing, string expression,
            StringBuilder target )
        {
            //this method defines only the basic wrapper boilerplate
            //for an if NOT statement, it will then apply to the one line
            //case or the multi-line case

            // if( ! expression )
            target.Append( spacing ).Append( "if( ! " ).Append( expression ).Append( " )" );
            CodeFormatManager.WriteOpenBraces( target, spacing );
            //{
            //   codesegment
            //}
        }//end StartIFNOT method

        public static void EndIF( string spacing, StringBuilder target)
        {
            CodeFormatManager.WriteCloseBraces( target, spacing );
        }//end EndIf method

        public static void StartELSE( string spacing, StringBuilder target )
        {
            //else
            target.Append( spacing ).Append( "else" );
            CodeFormatManager.WriteOpenBraces( target, spacing );
            //{
            //}
        }//end StartElse method

        public static void EndELSE( string spacing, StringBuilder target )
        {
            CodeFormatManager.WriteCloseBraces( target, spacing );
        }//end EndElse method

        #endregion

        //these are the using statements used most in AlleNor code generation
        internal static string[] UsingStatementList = new string[] { 
            CodeCreator.TEXT_USING_SYSTEM, CodeCreator.TEXT_USING_SYSTEM_COLLECTIONS, 
            CodeCreator.TEXT_USING_SYSTEM_COLLECTIONS_GENERIC,
            CodeCreator.TEXT_USING_SYSTEM_TEXT, CodeCreator.TEXT_USING_SYSTEM_XML, 
            CodeCreator.TEXT_USING_SYSTEM_DATA,
            CodeCreator.TEXT_USING_SYSTEM_DATA_SQLCLIENT, CodeCreator.TEXT_USING_SYSTEM_DATA_SQLTYPES, 
            CodeCreator.TEXT_USING_SYSTEM_DATA_COMMON, CodeCreator.TEXT_USING_ALLENOR_DATA
        };//end UsingStatementList
        

        /// <summary>
        /// Removes the namespace prefix from the definition.
        /// </summary>
        /// <param name="fullTypeDefinition">Type definition, qualified or no.</param>
        /// <returns>Unqualified type definition.</returns>
        internal static string RemoveNamespaceFromTypeDefinition( string fullTypeDefinition )
        {
            // An example: "List<A.B.C>" has item "A.B.C", whose last period is at index 3, so the
            // item becomes "C" and the result is "List<C>". A period at index 0 is left alone,
            // because only an index above 0 strips anything.
            string typeDefinition;

            GenericListParser parser = new GenericListParser( fullTypeDefinition );

            string itemDefinition = parser.ItemTypeName;

            int childStructureIndex = itemDefinition.IndexOf( '<' );

            int lastIndexOfPeriod;
            // When the item is itself generic and a period comes before '<', only periods before
            // '<' count. For example, "A.B.Foo<C.D>" becomes "Foo<C.D>" and the type arguments
            // keep their qualifiers.
            if ( childStructureIndex != -1 )
            {
                //call has to be one level deep to see 
                //namespace qualifiers above
                int firstIndexOfPeriod = itemDefinition.IndexOf( '.' );
                if ( firstIndexOfPeriod < childStructureIndex )
                {
                    lastIndexOfPeriod = ( itemDefinition.Substring( 0, childStructureIndex ).LastIndexOf( '.' ) );
                }
                else
                {
                    lastIndexOfPeriod = -1;
                }
            }
            else
            {
                lastIndexOfPeriod = itemDefinition.LastIndexOf( '.' );
            }

            if ( lastIndexOfPeriod > 0 )
            {
                string itemDefinitionWithoutNamespaceInfo = itemDefinition.Substring( lastIndexOfPeriod + 1 );

                typeDefinition = parser.ReconstructionWithNewItemType( itemDefinitionWithoutNamespaceInfo );
                // When rebuilding gives back the original text unchanged (compared
                // case-insensitively), the bare shortened item is returned instead. This covers
                // generics other than List and MultiResultset, and the check runs after
                // ReconstructionWithNewItemType.
                if ( String.Equals( typeDefinition, fullTypeDefinition, StringComparison.OrdinalIgnoreCase ) )
                {
                    typeDefinition = itemDefinitionWithoutNamespaceInfo;
                }
            }
            else
            {
                typeDefinition = fullTypeDefinition;
            }

            return typeDefinition;
        }//end RemoveNamespaceFromTypeDefinition

        /// <summary>
        /// Removes the namespace prefix from the definition.
        /// </summary>
        /// <param name="typeDefinition">Type definition, qualified or no.</param>
        /// <param name="rootNamespace">String containing namespace root.</param>
        /// <returns>Unqualified type definition.</returns>
        internal static string RemoveNamespaceFromTypeDefinition( string typeDefinition,
            string rootNamespace )
        {
            // The item type must start with rootNamespace followed by one separator character. For
            // example, "List<My.Ns.T>" with root "My.Ns" becomes "List<T>". A null type or an
            // empty root comes back unchanged.
            string returnTypeDefinition;
            if ( typeDefinition != null && !string.IsNullOrEmpty( rootNamespace ) 
                && typeDefinition.Contains( rootNamespace ) )
            {
                GenericListParser parsedType = new GenericListParser( typeDefinition );
                string itemTypeWithNamespace = parsedType.ItemTypeName;

                if ( itemTypeWithNamespace.StartsWith( rootNamespace + ".", StringComparison.Ordinal ) )
                {
                    //+1 removes the "."
                    returnTypeDefinition = parsedType.ReconstructionWithNewItemType(
                        itemTypeWithNamespace.Substring( rootNamespace.Length
                        + 1 ) );
                }
                else
                {
                    returnTypeDefinition = typeDefinition;
                }
            }
            else
            {
                returnTypeDefinition = typeDefinition;
            }

            return returnTypeDefinition;
        }//end RemoveNamespaceFromTypeDefinition

        internal static bool IsInTheSameNamespace( string namespaceName, string typeDefinition )
        {
            bool isSameNamespace;
            //determine whether the type definition has additional periods for namespaces.
            if ( RemoveNamespaceFromTypeDefinition( typeDefinition, namespaceName ).Contains( "." ) )
            {
                isSameNamespace = false;
            }
            else
            {
                isSameNamespace = true;
            }

            return isSameNamespace;
        }//end IsInTheSameNamespace

        internal static string RationalizeNamespaceUse( string namespaceName, string fullTypeDefinition )
        {
            string rationalizedType;

            // A type is shortened only when it sits directly in namespaceName. Types in deeper or
            // other namespaces keep their full qualification.
            if ( IsInTheSameNamespace( namespaceName, fullTypeDefinition ) )
            {
                rationalizedType = RemoveNamespaceFromTypeDefinition( fullTypeDefinition, namespaceName );
            }
            else
            {
                rationalizedType = fullTypeDefinition;
            }

            return rationalizedType;
        }

        #region Member data
        private static StringBuilder _UsingStatementBuilder = new StringBuilder( 100 );
        #endregion

        #region Nested classes
        public class GenericListParser
        {
            #region Fields
            private string _FullListDefinition;
            private bool _IsList;
            private string _ListTypeName;
            #endregion

            #region Constructor
            public GenericListParser( string fullListDefinition )
            {
                _FullListDefinition = fullListDefinition;
                _IsList = IsList( fullListDefinition );
            }
            #endregion

            #region Properties
            public string OriginalString
            {
                get { return _FullListDefinition; }
            }

            public string ItemTypeName
            {
                get { return GetItemTypeFromListDefinition(); }
            }
            #endregion

            #region Public methods
            /// <summary>
            /// There are three cases. A List or MultiResultset wrapper is rebuilt around
            /// newItemType, so "List" with "C" gives "List&lt;C&gt;". A generic with any other
            /// prefix, or one whose item type was never read, comes back unchanged. A non-generic
            /// definition is replaced by newItemType.
            /// </summary>
            public string ReconstructionWithNewItemType( string newItemType )
            {
                string zReturnValue;

                if ( String.IsNullOrEmpty( _ListTypeName ) )
                {
                    if ( _IsList )
                    {
                        zReturnValue = _FullListDefinition;
                    }
                    else
                    {
                        zReturnValue = newItemType;
                    }
                }
                else
                {
                    zReturnValue = _IsList 
                        ? String.Format("{0}<{1}>", _ListTypeName, newItemType)
                        : newItemType;
                }

                return zReturnValue;
            }

            /// <summary>
            /// Returns true only when the text is non-empty, ends with '&gt;' and contains '&lt;'.
            /// Any generic passes, not just List.
            /// </summary>
            public static bool IsList( string fullListDefinition )
            {
                return !String.IsNullOrEmpty( fullListDefinition ) && fullListDefinition.EndsWith( ">" ) &&
                    fullListDefinition.Contains( "<" );
            }
            #endregion

            #region Private helpers
            /// <summary>
            /// This getter also sets _ListTypeName when the definition starts with MultiResultset
            /// or List. ReconstructionWithNewItemType depends on that field, so ItemTypeName must
            /// be read before reconstructing. For example, "List&lt;A.B&gt;" gives "A.B".
            /// </summary>
            private string GetItemTypeFromListDefinition()
            {
                string zReturnValue = _FullListDefinition;

                if ( _IsList )
                {
                    bool containsList = false;
                    StringBuilder sb = new StringBuilder( _FullListDefinition );
                    if ( _FullListDefinition.StartsWith( CodeCreator.TEXT_MULTIRESULTSET ) )
                    {
                        _ListTypeName = CodeCreator.TEXT_MULTIRESULTSET;
                        sb.Remove( 0, CodeCreator.TEXT_MULTIRESULTSET.Length );
                        containsList = true;
                    }
                    else if ( _FullListDefinition.StartsWith( CodeCreator.TEXT_LIST ) )
                    {
                        _ListTypeName = CodeCreator.TEXT_LIST;
                        sb.Remove( 0, CodeCreator.TEXT_LIST.Length );
                        containsList = true;
                    }

                    if ( containsList )
                    {
                        // Only the outer pair of angle brackets is removed, and the result
                        // is trimmed.
                        string itemText = sb.ToString().Trim();
                        zReturnValue = itemText.StartsWith( "<" )
                            ? itemText.Substring( 1, itemText.Length - 2 ).Trim()
                            : sb.Replace( "<", "" ).Replace( ">", "" ).ToString().Trim();
                    }
                }

                return zReturnValue;
            }
            #endregion
        }//end interior class
        #endregion
    }//end class
}//end namespace
