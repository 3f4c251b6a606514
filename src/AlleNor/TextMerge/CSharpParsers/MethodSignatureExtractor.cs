/*
 * Turns C# source text into MethodSignature objects, using the return type and parameter strings
 * that ClassParser groups per method. GetMethodSignatures reads each group. ParseReturnType turns
 * the group's Value into a ReturnType built on a MetaType, and ParseClassField turns each
 * parameter string into a ClassField. ParseReturnType splits the namespace from the type name at
 * the last dot before any '<'. Return types containing List<, IList< or MultiResultset< are
 * treated as collections, and their item type is read from inside the angle brackets. The parser
 * and text are fixed at construction and are the only state.
 */
namespace AlleNor.TextMerge.CSharpParsers {
    using AlleNor.Collections;
    using AlleNor.Modelling;
    using AlleNor.Modelling.MetaData;
    using AlleNor.TextMerge.MSILLanguages;
    using System;
    using System.Collections.Generic;


    public class MethodSignatureExtractor {
        //
        // Fields
        //
        private const String TEXT_GENERIC_LIST_SIG = "System.Collections.Generic.List<{0}>";
        private const String TEXT_MULTIRESULTSET_LIST_SIG = "AlleNor.Data.MultiResultset<{0}>";
        /// <summary>
        /// These fragments are matched anywhere in the return type text, case-sensitively, so a
        /// List&lt; nested inside another generic also makes the return type a collection.
        /// </summary>
        private const String TEXT_GENERIC_ILIST_FRAG = "IList<";
        private const String TEXT_GENERIC_LIST_FRAG = "List<";
        private const String TEXT_MULTIRESULTSET_LIST_FRAG = "MultiResultset<";
        /// <summary>
        /// Compared ordinally after trimming, so only lowercase void yields the void return type.
        /// </summary>
        private const String TEXT_VOID = "void";
        private ClassParser _Parser;
        private String _Text;
        //
        // Ctor
        //
        public MethodSignatureExtractor(ClassParser parser, String text) {
            InputValidator.ArgumentNullOrEmptyCheck(text, "text");
            // A null parser is replaced by a default ClassParser, which lets the single-argument
            // constructor pass null.
            if ( parser == null ) {
                parser = new ClassParser();
            }
            _Parser = parser;
            _Text = text;
        }
        public MethodSignatureExtractor(String text)
            : this(null, text) {
        }
        //
        // Public Methods
        //
        public List<MethodSignature> GetMethodSignatures(FilterTypes filterType) {
            List<MethodSignature> methodSignatures = new List<MethodSignature>(50);
            NamedGroups<String> sigGroups = _Parser.GetMethodSignatures(_Text, true, true);
            String text;
            ReturnType returnType;
            List<ClassField> cFields;
            MethodSignature methodSignature;
            foreach ( var sigGroup in sigGroups ) {
                // The first item is kept as the signature text, and the items after it are
                // parameter strings.
                text = sigGroup.Items[0];
                // The result may be null when the return type text cannot be split into a type
                // name; the signature is still created with that null.
                returnType = ParseReturnType(sigGroup.Value);
                cFields = new List<ClassField>(sigGroup.Items.Count);
                for ( int i = 1; i < sigGroup.Items.Count; i++ ) {
                    var signatureText = sigGroup.Items[i];
                    var cField = ParseClassField(signatureText);
                    // Parameter strings with fewer than two '|'-separated parts give null and are
                    // dropped without error.
                    if ( cField != null ) {
                        cFields.Add(cField);
                    }
                }
                // Every signature gets the fixed values None and Unknown for its operation and
                // usage types.
                methodSignature = new MethodSignature(returnType, text, cFields, DataCentricOperationTypes.None, ModelUsageTypes.Unknown);
                methodSignatures.Add(methodSignature);
            }
            return methodSignatures;
        }

        /// <summary>
        /// Rewrites space-separated parameter text into the "type|name" form that ParseClassField
        /// expects. For example, "out int count" splits into three words, becomes "out int|count",
        /// and yields an out field named count of type int. Any words after the third are ignored,
        /// and a single word gives null.
        /// </summary>
        public ClassField ParseSimpleClassField(string subString) {
            ClassField classField;
            if ( String.IsNullOrEmpty(subString) ) {
                classField = null;
            }
            else {
                String[] subStrArr = new String[2];
                var splitStrings = subString.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if ( splitStrings.Length == 1 ) {
                    classField = null;
                }
                else {
                    if ( splitStrings.Length > 2 ) {
                        subStrArr[0] = String.Join(" ", splitStrings, 0, 2);
                        subStrArr[1] = splitStrings[2];
                    }
                    else {
                        subStrArr[0] = splitStrings[0];
                        subStrArr[1] = splitStrings[1];
                    }
                    classField = ParseClassField(String.Join("|", subStrArr));
                }
            }
            return classField;
        }

        public ReturnType ParseReturnType(string subString) {
            subString = subString.Trim();
            ReturnType returnType;
            // Otherwise the type name and namespace are split apart. For example,
            // "System.Collections.Generic.List<Foo.Bar>" gives the type name "List<Foo.Bar>" and
            // the namespace "System.Collections.Generic". From that type name, the item type Bar
            // in namespace Foo is read.
            if ( subString.Equals(TEXT_VOID, StringComparison.Ordinal) ) {
                returnType = ReturnType.GetVoidReturnType();
            }
            else {
                bool isCollection = IsCollectionType(subString);
                String typeName;
                String nameSpaceName;
                GetTypeAndNamespace(subString, out typeName, out nameSpaceName);
                MetaType metaType = null;
                // The type name can be empty, for example when the text ends in a dot; the result
                // is then null.
                if ( String.IsNullOrEmpty(typeName) ) {
                    returnType = null;
                }
                else if ( isCollection ) {
                    var itemType = GetItemTypeFullName(typeName);
                    // A collection fragment always supplies '<', but a missing closing '>' leaves
                    // no item type and the result is null.
                    if ( !String.IsNullOrEmpty(itemType) ) {
                        String itemTypeName;
                        String itemTypeNameSpaceName;

                        GetTypeAndNamespace(itemType, out itemTypeName, out itemTypeNameSpaceName);
                        metaType = new MetaType(typeName, nameSpaceName, itemTypeName, itemTypeNameSpaceName);
                    }
                    else {
                        returnType = null;
                    }
                }
                else {
                    metaType = new MetaType(typeName, nameSpaceName);
                }
                if ( metaType != null ) {
                    returnType = new ReturnType(metaType);
                    returnType.IsCollection = isCollection;
                }
                else {
                    returnType = null;
                }
            }
            return returnType;
        }

        /// <summary>
        /// Expects "type|name", where the type part may carry a leading "out" or "ref" word. The
        /// name is taken from the last '|' segment, so any segments in between are ignored.
        /// </summary>
        private ClassField ParseClassField(String subString) {
            ClassField classField = null;
            var classFieldArr = subString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            if ( classFieldArr.Length < 2 ) {
                 classField = null;
            }
            else {
                bool isOut = false;
                bool isRef = false;
                bool isNullable = false;
                String typeName;
                // Splitting is on single spaces. With two or more words, any first word other than
                // out or ref is simply dropped, and the second word becomes the type.
                var splitArr = classFieldArr[0].Split(new char[] { ' ' });
                if ( splitArr.Length > 1 ) {
                    if ( splitArr[0].Equals("out", StringComparison.Ordinal) ) {
                        isOut = true;
                    }
                    else if ( splitArr[0].Equals("ref", StringComparison.Ordinal) ) {
                        isRef = true;
                    }
                    typeName = splitArr[1];
                }
                else {
                    typeName = splitArr[0];
                }
                // A '?' anywhere marks the field as nullable, but only trailing '?' and space
                // characters are trimmed. For example, "int?" becomes "int".
                if ( typeName.Contains("?") ) {
                    isNullable = true;
                    typeName = typeName.TrimEnd(new char[2] { '?', ' ' });
                }
                var fieldName = classFieldArr[classFieldArr.Length - 1];
                typeName = MetaType.GetCTSName(typeName);
                classField = new ClassField(fieldName, typeName, isNullable, isOut, false, null, false, false, false, null, false, 0, false, false, false, false, false, false, false);
                // Ref is set afterwards.
                classField.IsRef = isRef;
            }
            return classField;
        }

        private String GetItemTypeFullName(string subString) {
            String typeMetaType;
            // Pairs the first '<' with the last '>' so that nested generics keep their inner
            // brackets. For example, "List<List<int>>" gives "List<int>". The result is null when
            // either bracket is missing.
            var closingBracket = subString.LastIndexOf('>');
            if ( closingBracket == -1 ) {
                typeMetaType = null;
            }
            else {
                var openingBracket = subString.IndexOf('<');
                if ( openingBracket == -1 ) {
                    typeMetaType = null;
                }
                else {
                    typeMetaType = ClassParser.GetAllInclusiveSubString(subString,
                        openingBracket + 1, closingBracket - 1);
                }
            }
            return typeMetaType;
        }

        private void GetTypeAndNamespace(string subString, out String typeName, out String namespaceName) {
            var openingBracket = subString.IndexOf('<');
            if ( openingBracket == -1 ) {
                // Without a '<', the search for a dot starts from the last character of the text.
                openingBracket = subString.Length - 1;
            }
            // The backward search covers only the characters up to the first '<'. This keeps dots
            // inside generic arguments from being read as a namespace separator. For example,
            // "Foo.Bar" finds the dot at index 3 and splits into namespace Foo and type Bar.
            var dotIndex = subString.LastIndexOf('.', openingBracket, openingBracket + 1);
            if ( dotIndex == -1 ) {
                // Text with no dot, such as "int", is taken whole as the type name, with a null
                // namespace.
                typeName = subString;
                namespaceName = null;
            }
            else {
                typeName = ClassParser.GetAllInclusiveSubString(subString, (dotIndex + 1), subString.Length - 1);
                namespaceName = ClassParser.GetAllInclusiveSubString(subString, 0, dotIndex - 1);
            }
            if ( !String.IsNullOrEmpty(typeName) ) {
                typeName = MetaType.GetCTSName(typeName);
            }
            return;
        }

        private bool IsCollectionType(String subString) {
            bool isCollection;
            
            isCollection = subString.Contains(TEXT_GENERIC_ILIST_FRAG)
                || subString.Contains(TEXT_GENERIC_LIST_FRAG)
                || subString.Contains(TEXT_MULTIRESULTSET_LIST_FRAG);

            return isCollection;
        }
    }
}
