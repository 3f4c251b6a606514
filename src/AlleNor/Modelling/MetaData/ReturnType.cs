/*
 * Describes the return type of a generated method and writes the C# text that uses it:
 * declarations, declaration-assignments, return statements and doc-comment descriptors. A type is
 * void, a single type, a generic list of an item type, or a multi-resultset when SubTypes holds
 * further result sets. These flags decide which CodeCreator helper writes the type text. When a
 * method expression context is defined, it processes a declaration's type text before the instance
 * name is added. GetReturnTypeForNewNamespace and ProcessSubTypes rebuild the same shape under a
 * new namespace root and re-derive its description.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;

using AlleNor;

namespace AlleNor.Modelling.MetaData
{
    [Serializable]
    public class ReturnType : MetaType, IMetaDataDescriptorProvider<CommentResultsElement>
    {
        /// <summary>
        /// Text fragments used when writing return statements. TEXT_DEFAULT_INSTANCE_NAME is the
        /// variable name used when callers give none.
        /// </summary>
        public const string TEXT_RETURN = "return";
        public const string TEXT_RETURN_STATEMENT_FRAG = "return ";
        public const string TEXT_VOID = "void";

        public const string TEXT_DEFAULT_INSTANCE_NAME = "value";
        public const string TEXT_RETVAL = "retval";

        /// <summary>
        /// Shared void instance, built once in the static constructor and handed out by
        /// GetVoidReturnType.
        /// </summary>
        private static ReturnType _Void = null;

        private bool _IsCollection;
        private bool _IsVoid;
        /// <summary>
        /// Descriptor list that GetDescriptors builds and caches on its first call.
        /// </summary>
        private List<MetaDataDescriptor> _Comment;
        private List<MetaType> _SubTypes;
        private MetaType _BaseType;

        private CodeExpressionContext _MethodExpressionContext;
        private ReturnTypeRemappingInfo _ReMappedReturnTypeInfo;

        [XmlIgnore]
        public ReturnTypeRemappingInfo ReMappedReturnTypeInfo
        {
            get { return _ReMappedReturnTypeInfo; }
            set { _ReMappedReturnTypeInfo = value; }
        }

        [XmlIgnore]
        public CodeExpressionContext MethodExpressionContext
        {
            get { return _MethodExpressionContext; }
            set { _MethodExpressionContext = value; }
        }

        public MetaType BaseType
        {
            get { return _BaseType; }
            set { _BaseType = value; }
        }

        [XmlArrayItem("SubType", typeof(MetaType))]
        [XmlArray]
        public List<MetaType> SubTypes
        {
            get { return _SubTypes; }
            set { _SubTypes = value; }
        }

        [XmlAttribute]
        public bool IsVoid
        {
            get { return _IsVoid; }
            set { _IsVoid = value; }
        }

        [XmlAttribute]
        public bool IsCollection
        {
            get { return _IsCollection; }
            set { _IsCollection = value; }
        }

        /// <summary>
        /// True when SubTypes holds at least one extra result set; a null or empty list means a
        /// single result set.
        /// </summary>
        [XmlIgnore]
        public bool ContainsMultipleResultSets
        {
            get
            {
                if(_SubTypes != null && _SubTypes.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        static ReturnType()
        {
            // The void type has the type name void and empty namespaces, and it is marked
            // immutable before being shared.
            _Void = new ReturnType(TEXT_VOID, string.Empty, false, string.Empty, string.Empty);
            _Void.IsVoid = true;
            _Void.MakeImmutable();
        }

        public ReturnType() { }

        public ReturnType(string typeName, string namespaceName, bool isCollection)
            :this(typeName, namespaceName, isCollection, null, null)
        {
        }

        public ReturnType(string typeName, string namespaceName, bool isCollection, string itemType, string itemNamespace)
            :base(typeName, namespaceName, itemType, itemNamespace)
        {
            _IsCollection = isCollection;
        }

        /// <summary>
        /// Copies the names of a plain MetaType. The result is never a collection, whatever the
        /// source describes.
        /// </summary>
        public ReturnType(MetaType mType)
            :this(mType.TypeName, mType.Namespace, false, mType.ItemTypeName, mType.ItemNamespace)
        {
        }

        /// <summary>
        /// Starts from BaseType's declaration, so BaseType must be set. With a defined method
        /// expression context, the trimmed text is split at its last space and only the type part
        /// is processed, then rejoined with instanceName; for example, "List&lt;Order&gt; orders"
        /// gives the type part "List&lt;Order&gt;". Text without a space is returned trimmed and
        /// unprocessed.
        /// </summary>
        public StringBuilder GetBaseTypeDeclaration(string instanceName, bool useNamespace)
        {
            StringBuilder mctInstanceDeclaration = BaseType.GetDeclaration( instanceName, useNamespace );
            StringBuilder methodInstanceDeclaration;

            if ( _MethodExpressionContext.IsDefined )
            {
                string mctItSelf = mctInstanceDeclaration.ToString().Trim();
                mctInstanceDeclaration.Length = 0;
                int lastWhiteSpaceInDeclaration = mctItSelf.LastIndexOf(' ');

                if ( lastWhiteSpaceInDeclaration != -1 )
                {
                    string typeName = mctItSelf.Substring( 0, lastWhiteSpaceInDeclaration );
                    typeName = _MethodExpressionContext.ProccessReturnType( typeName );
                    mctInstanceDeclaration.AppendFormat( "{0} {1}", typeName, instanceName );
                    methodInstanceDeclaration = mctInstanceDeclaration;
                }
                else
                {
                    methodInstanceDeclaration = new StringBuilder( mctItSelf );
                }
            }
            else
            {
                methodInstanceDeclaration = mctInstanceDeclaration;
            }
            return methodInstanceDeclaration;
        }

        public string GetFullTypeName(bool fullListName, bool fullListItemName )
        {
            // A collection's name is the generic list of its item type. The item namespace is
            // included only when fullListItemName is set, and the list's own Namespace is prefixed
            // only when fullListName is set. Non-collections use the base name.
            if (IsCollection)
            {
                string listItemTypeName = CodeCreator.CreateGenericListOfItemTypeText(ItemTypeName, fullListItemName ? ItemNamespace : null);
                if(fullListName)
                {
                    return string.Format("{0}.{1}", Namespace, listItemTypeName);
                }
                else
                {
                    return listItemTypeName;
                }            
            }
            return base.GetFullTypeName();            
        }

        public static ReturnType CreateListReturnType(string itemTypeName, string itemNamespace, bool isMultiSet)
        {
            string genericListTypeName;
            string nameSpace;
            // A multi-set is the multi-resultset list of "AlleNor.Data", a single set the generic
            // list of the generic collections namespace.
            if (isMultiSet)
            {
                nameSpace = "AlleNor.Data";
                genericListTypeName = CodeCreator.CreateMultiResultsetOfItemTypeText(itemTypeName, itemNamespace);
            }
            else
            {
                nameSpace = "System.Collections.Generic";
                genericListTypeName = CodeCreator.CreateGenericListOfItemTypeText(itemTypeName, itemNamespace);
            }

            // The item type and namespace are stored alongside the list text, since GetDeclaration
            // rebuilds collection text from ItemTypeName.
            return new ReturnType(genericListTypeName, nameSpace,  true, itemTypeName, itemNamespace);
        }

        /// <summary>
        /// Appends the declaration to target using the type's own item namespace, because a null
        /// item namespace falls back to ItemNamespace in GetDeclaration.
        /// </summary>
        public StringBuilder WriteDeclaration(StringBuilder target, string instanceName, bool useNamespace)
        {
            return GetDeclaration( target, instanceName, useNamespace, true, null );
        }

        public StringBuilder GetDeclaration( string instanceName, bool useNamespace, bool useItemNamespace, string itemNamespace)
        {
            return GetDeclaration( null, instanceName, useNamespace, useItemNamespace, itemNamespace );
        }

        /// <summary>
        /// Writes "Type instanceName" into a new builder, then appends it to target, or returns the
        /// builder when target is null. A void type writes nothing, so target comes back unchanged
        /// or an empty builder is returned.
        /// </summary>
        public StringBuilder GetDeclaration(StringBuilder target, string instanceName, bool useNamespace, bool useItemNamespace, string itemNamespace)
        {
            StringBuilder declaration = new StringBuilder(100);
            if (!_IsVoid)
            {
                if (useNamespace)
                {
                    declaration.Append(Namespace).Append('.');
                }

                if (useItemNamespace)
                {
                    // An empty item namespace argument falls back to the type's own ItemNamespace,
                    // which may itself be empty.
                    if (string.IsNullOrEmpty(itemNamespace))
                    {
                        itemNamespace = ItemNamespace;
                    }

                    if (_IsCollection)
                    {
                        // Without extra result sets the collection is a generic list of the item
                        // type; with them it is a multi-resultset of the same item type.
                        if(SubTypes == null || SubTypes.Count == 0)
                        {
                            CodeCreator.WriteGenericListOfItemTypeText(declaration, ItemTypeName, itemNamespace);
                        }
                        else
                        {
                            declaration.Append( CodeCreator.CreateMultiResultsetOfItemTypeText( ItemTypeName, itemNamespace ) );
                        }
                    }
                    else
                    {
                        if(string.IsNullOrEmpty(itemNamespace))
                        {
                            declaration.Append( TypeName );
                        }
                        else
                        {
                            // Clearing the builder drops any Namespace prefix written above, so a
                            // single type with an item namespace is written as
                            // itemNamespace.TypeName only.
                            declaration.Length = 0;
                            declaration.AppendFormat( "{0}.{1}", itemNamespace, TypeName );
                        }                        
                    }
                }
                else
                {
                    if (_IsCollection)
                    {
                        if(SubTypes == null || SubTypes.Count == 0)
                        {
                            CodeCreator.WriteGenericListOfItemTypeText(declaration, ItemTypeName, null);
                        }
                        else
                        {
                            declaration.Append(CodeCreator.CreateMultiResultsetOfItemTypeText(ItemTypeName, null));
                        }
                        
                    }
                    else
                    {
                        declaration.Append( TypeName );
                    }

                }

                // The context processes the whole type text, including any namespace prefix,
                // before the instance name is added.
                if ( _MethodExpressionContext.IsDefined )
                {
                    string proccessedReturnType = _MethodExpressionContext.ProccessReturnType( declaration.ToString() );
                    declaration.Length = 0;
                    declaration.Append( proccessedReturnType );
                }

                declaration.Append(' ').Append(instanceName);
            }

            if (target != null)
            {
                target.Append(declaration.ToString());
            }
            else
            {
                target = declaration;
            }

            return target;
        }

        public StringBuilder GetDeclarationAssignment(string instanceName, bool useNameSpace, bool useItemNamespace, string itemNamespace)
        {
            // The assignment comes from passing "name = " as the instance name; for example, this
            // gives "Order order = ".
            return GetDeclaration(instanceName + " = ", useNameSpace, useItemNamespace, itemNamespace);
        }

        public StringBuilder GetDeclarationAssignment( bool useNameSpace, bool useItemNamespace )
        {
            return GetDeclaration( TEXT_DEFAULT_INSTANCE_NAME + " = ", useNameSpace, useItemNamespace, null );
        }

        public StringBuilder GetReturnStatement(string instanceName)
        {
            return GetReturnStatement(instanceName, null);
        }

        /// <summary>
        /// An empty name falls back to "value". Text that already contains "return " is treated as
        /// a finished statement and used as it is, with no semicolon added. Otherwise the statement
        /// is built; for example, name "order" with cast "Order" gives "return (Order)order;". A
        /// void type gives an empty builder whatever the name.
        /// </summary>
        public StringBuilder GetReturnStatement(string instanceName, string typeToCastTo)
        {
            StringBuilder returnStatement;

            if (string.IsNullOrEmpty(instanceName))
            {
                instanceName = TEXT_DEFAULT_INSTANCE_NAME;
            }

            if (!_IsVoid)
            {
                if (instanceName.Contains(TEXT_RETURN_STATEMENT_FRAG))
                {
                    returnStatement = new StringBuilder(instanceName);
                }
                else
                {
                    returnStatement = new StringBuilder(100);
                    returnStatement.Append(TEXT_RETURN_STATEMENT_FRAG);
                    if (!string.IsNullOrEmpty(typeToCastTo))
                    {
                        returnStatement.AppendFormat("({0})", typeToCastTo);
                    }
                    returnStatement.Append(instanceName).Append(';');
                }
            }
            else
            {
                returnStatement = new StringBuilder(0);
            }

            return returnStatement;
        }

        public StringBuilder GetReturnStatement()
        {
            return GetReturnStatement( TEXT_DEFAULT_INSTANCE_NAME );
        }

        public static ReturnType GetVoidReturnType()
        {
            // Returns the same instance on every call, built in the static constructor.
            return _Void;
        }

        /// <summary>
        /// The type text a declaration writes without namespaces (MethodSignature.GetText uses it).
        /// </summary>
        public override string ToString()
        {
            // Non-collections give the bare type name. Collections give the generic list text, or
            // the multi-resultset text when there are sub types, both without namespaces.
            if (!IsCollection)
                return TypeName;
            return (SubTypes == null || SubTypes.Count == 0) ? GetFullTypeName(false, false) : CodeCreator.CreateMultiResultsetOfItemTypeText(ItemTypeName, null);
        }

        public ClassField ConvertToOutputParameter(string outputParameterName)
        {
            // The output parameter takes this type's name, nullability and description; the
            // remaining positional arguments are fixed constants.
            ClassField cField = new ClassField(outputParameterName, TypeName, IsNullableValueType(), true,
                    false, null, false, false, false, Description, false, -1,  false, false, false,false, false, false, false);
            cField.NamespaceName = Namespace;
            cField.IsEntityCollection = IsCollection;
            // IsValueType is a nullable flag here and is copied only when it has a value;
            // otherwise the field keeps its own default.
            if ( IsValueType != null )
            {
                cField.IsValueType = IsValueType.Value;
            }
            return cField;
        }

        /// <summary>
        /// Void types and types in System or System.Xml are returned as the same instance. Others
        /// are rebuilt: a collection gets new list text under its old Namespace, and a single type
        /// keeps its TypeName but moves to the new namespace. Both take the new item namespace, sub
        /// types, base type and a newly derived description.
        /// </summary>
        public static ReturnType GetReturnTypeForNewNamespace(ReturnType returnType, string newNamespaceRoot, EntityGroups entityGroups)
        {
            ReturnType returnTypeToReturn = returnType;
            if (!returnType.IsVoid && !returnType.IsInSystem() && !returnType.IsInSystemXml())
            {
                bool hasSubTypes = returnType.SubTypes != null && returnType.SubTypes.Count > 0;
                
                List<MetaType> subTypes;
                MetaType baseType;
                string newNamespace;
                string itemTypeText = ProcessSubTypes(returnType, hasSubTypes, newNamespaceRoot, entityGroups, out subTypes, out baseType, out newNamespace);
                returnTypeToReturn = new ReturnType(returnType.IsCollection ? itemTypeText : returnType.TypeName, returnType.IsCollection ? returnType.Namespace : newNamespace, returnType.IsCollection, returnType.ItemTypeName, newNamespace);
                returnTypeToReturn.SubTypes = subTypes;
                returnTypeToReturn.IsValueType = returnType.IsValueType;
                returnTypeToReturn.BaseType = baseType;
                returnTypeToReturn.Description = returnTypeToReturn.DeriveDescription();
            }
            return returnTypeToReturn;
        }

        private static string ProcessSubTypes(ReturnType returnType, bool hasSubTypes, string newNamespaceRoot, EntityGroups entityGroups, out List<MetaType> subTypes, out MetaType baseType, out string newNamespace)
        {
            // EntityGroups supplies the new namespace for the item type under the given root.
            entityGroups.CreateNewNamespaceForItem(returnType.ItemTypeName, newNamespaceRoot, out newNamespace);
            string itemTypeText;
            if (!hasSubTypes)
            {
                subTypes = null;
                baseType = null;
                itemTypeText = CodeCreator.CreateGenericListOfItemTypeText(returnType.ItemTypeName, newNamespace);
            }
            else
            {
                // With sub types, the main type becomes a multi-resultset and each sub type is
                // rebuilt as a generic list in its own new namespace. BaseType is set to the plain
                // generic list of the main item type.
                itemTypeText = CodeCreator.CreateMultiResultsetOfItemTypeText(returnType.ItemTypeName, newNamespace);
                subTypes = new List<MetaType>(returnType.SubTypes.Count);

                string newItemTypeNamespaceForSubType;
                foreach (MetaType subType in returnType.SubTypes)
                {
                    entityGroups.CreateNewNamespaceForItem(subType.ItemTypeName, newNamespaceRoot, out newItemTypeNamespaceForSubType);
                    subTypes.Add(new MetaType(
                        CodeCreator.CreateGenericListOfItemTypeText(subType.ItemTypeName, newItemTypeNamespaceForSubType),
                        "System.Collections.Generic", subType.ItemTypeName, newItemTypeNamespaceForSubType));
                }

                baseType = new MetaType();
                baseType.TypeName = CodeCreator.CreateGenericListOfItemTypeText(returnType.ItemTypeName, newNamespace);
                baseType.Namespace = "System.Collections.Generic";
                baseType.ItemNamespace = newNamespace;
                baseType.ItemTypeName = returnType.ItemTypeName;                
            }
            return itemTypeText;
        }

        public IList<MetaDataDescriptor> GetDescriptors()
        {
            // Built once and cached. A void type or an empty description gives an empty list;
            // otherwise the list holds a single descriptor. Changes to Description or the
            // remapping info after the first call are not reflected.
            if (_Comment == null)
            {
                if (IsVoid || string.IsNullOrEmpty(Description))
                {
                    _Comment = new List<MetaDataDescriptor>(0);
                }
                else
                {
                    _Comment = new List<MetaDataDescriptor>(1);
                    _Comment.Add(GetDescriptor());
                }
            }
            return _Comment;
        }

        public CommentResultsElement GetDescriptor()
        {
            // A void type gets a descriptor with no text.
            if ( IsVoid )
            {
                return new CommentResultsElement( null, null, null );
            }

            String comment;
            // When remapping info is present, its return type's description is used instead of
            // this type's own.
            if (_ReMappedReturnTypeInfo != null)
            {
                comment = _ReMappedReturnTypeInfo.RemappedReturnType.Description;
            }
            else
            {
                comment = Description;
            }

            return new CommentResultsElement(comment, null, null);
        }

        /// <summary>
        /// Picks the collection or single-instance resource format, fills in ItemTypeName, then
        /// appends the extra result sets.
        /// </summary>
        internal string DeriveDescription()
        {
            StringBuilder comment;
            if ( IsCollection )
            {
                comment = new StringBuilder( String.Format( AlleNor.Modelling.Comments.AlleNor_Modelling_MetaData_ReturnType_Collection, ItemTypeName ) );
            }
            else
            {
                comment = new StringBuilder( String.Format( AlleNor.Modelling.Comments.AlleNor_Modelling_MetaData_ReturnType_SingleInstance, ItemTypeName ) );
            }
            WriteCommentForAdditionalResultSets( comment );            
            return comment.ToString();
        }

        private void WriteCommentForAdditionalResultSets( StringBuilder comment )
        {
            // Adds a new line and a plural or singular lead-in chosen by sub type count. It then
            // appends each sub type's full item type name through the GenericList format,
            // separated by commas; for example, sub types A and B give the lead-in, then formatted
            // A, ", " and formatted B.
            if ( ContainsMultipleResultSets )
            {
                comment.AppendLine();           
                if(_SubTypes.Count > 1)
                {
                    comment.Append(Comments.AlleNor_Modelling_MetaData_ReturnType_Additional);
                }
                else
                {
                    comment.Append(Comments.AlleNor_Modelling_MetaData_ReturnType_Additional_1);
                }

                comment.Append(string.Format(AlleNor.Modelling.Comments.GenericList, _SubTypes[0].GetFullItemTypeName()));
                for (int i = 1; i < _SubTypes.Count; i++)
                {
                    comment.Append(", ");
                    MetaType subType = _SubTypes[i];
                    comment.Append(string.Format(AlleNor.Modelling.Comments.GenericList, subType.GetFullItemTypeName()));
                }
            }
        }

        /// <summary>
        /// Hides the MetaType check and widens it: a name the base check rejects still counts if it
        /// starts with "System.". For "System.Data.DataSet", the character after the six letters is
        /// '.', so it counts as System. "SystemX.Foo" and "System" alone do not, and null or empty
        /// gives false.
        /// </summary>
        public new static bool IsInSystem(string fullTypeName)
        {
            bool inSystem = false;
            if(!string.IsNullOrEmpty(fullTypeName))
            {
                inSystem = MetaType.IsInSystem(fullTypeName);
                if (!inSystem)
                {
                    int systemLength = "System".Length;
                    inSystem = fullTypeName.Length > systemLength && fullTypeName[systemLength] == '.'
                        && fullTypeName.StartsWith("System");
                }
            }
            return inSystem;
        }
    }
}
