using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlleNor;
using AlleNor.Text;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Pairs a markup control with placeholder replacements and fills the ControlAsProperty
    /// resource template to declare that control as a property. Static helpers write those
    /// declarations in sequence and turn control lists into class field definitions, keeping only
    /// controls that have both a type name and an identity.
    /// </summary>
    internal class ControlDeclarationInfo
    {
        public const String PLACEHOLDER_PROPERTYPREFIX = "[PropertyPrefix]";
        public const String PLACEHOLDER_TYPENAME = "[TypeName]";
        public const String PLACEHOLDER_PROPERTYNAME = "[PropertyName]";
        public const String PLACEHOLDER_INSTANCENAME = "[InstanceName]";

        private MarkUp _Control;
        private Dictionary<String , String> _Replacements;
        private Boolean _DeclareAsProperty;

        public Boolean DeclareAsProperty
        {
            get { return _DeclareAsProperty; }
            set { _DeclareAsProperty = value; }
        }

        public Dictionary<String , String> Replacements
        {
            get { return _Replacements; }
            set { _Replacements = value; }
        }

        public MarkUp Control
        {
            get { return _Control; }
            set { _Control = value; }
        }

        /// <summary>
        /// Leaves Replacements null and DeclareAsProperty false, so property text is empty unless
        /// both are set later.
        /// </summary>
        public ControlDeclarationInfo(MarkUp markup)
        {
            InputValidator.ArgumentNullCheck(markup);
            _Control = markup;
        }

        /// <summary>
        /// Both name parts must be non-empty; type and instance entries are left to
        /// GetDeclareAsPropertyText.
        /// </summary>
        public ControlDeclarationInfo(String propertyPrefix, String propertyName, MarkUp markup)
            : this(markup)
        {
            InputValidator.ArgumentNullOrEmptyCheck(propertyPrefix, "propertyPrefix");
            InputValidator.ArgumentNullOrEmptyCheck(propertyName, "propertyName");

            _Replacements = new Dictionary<string, string>(3);
            
            _Replacements[PLACEHOLDER_PROPERTYPREFIX]   = propertyPrefix;
            _Replacements[PLACEHOLDER_PROPERTYNAME]     = propertyName;
            _DeclareAsProperty = true;
        }

        /// <summary>
        /// Requires Replacements to be non-null whenever DeclareAsProperty is true. The type and
        /// instance entries are rewritten from the control on each call, so they follow later
        /// control changes; each placeholder is replaced everywhere it occurs.
        /// </summary>
        public String GetDeclareAsPropertyText()
        {
            String retVal = String.Empty;

            if (_DeclareAsProperty)
            {
                StringBuilder declareAsProperty = new StringBuilder(MarkupResources.ControlAsProperty);

                _Replacements[PLACEHOLDER_TYPENAME] = _Control.FullTypeName;
                _Replacements[PLACEHOLDER_INSTANCENAME] = _Control.DeclarativeIdentity;

                foreach (KeyValuePair<String , String> kvp in _Replacements)
                {
                    declareAsProperty.Replace(kvp.Key , kvp.Value);
                }
                
				retVal = declareAsProperty.ToString();
            
            }

            return retVal;
        }

        /// <summary>
        /// A null target gets a new builder. Each declaration is followed by a newline, even when
        /// its text is empty, so non-property entries still add blank lines.
        /// </summary>
        public static StringBuilder WritePropertyDefinition(StringBuilder target, IEnumerable<ControlDeclarationInfo> declarationList)
        {
            if (target == null)
                target = new StringBuilder();

            if (declarationList != null)
            {
                foreach (ControlDeclarationInfo markupCodeInfo in declarationList)
                {
                    target.Append(markupCodeInfo.GetDeclareAsPropertyText());
                    target.AppendLine();
                }
            }

            return target;
        }

        /// <summary>
        /// Returns null for null input. Controls lacking a type name or an identity are skipped, so
        /// the result can be shorter than the input.
        /// </summary>
        public static List<ClassField> GetFieldDefinitionsFromMarkUp(List<ControlDeclarationInfo> ctrlDeclarationInfoList)
        {
            List<ClassField> retVal;

            if (ctrlDeclarationInfoList == null)
                retVal = null;
            else
            {
                List<MarkUp> markupList = ctrlDeclarationInfoList.ConvertAll<MarkUp>(p => p.Control);
                retVal = new List<ClassField>();

                String typeName,instanceName;

                foreach (MarkUp m in markupList)
                {
                    typeName = m.FullTypeName;
                    instanceName = m.DeclarativeIdentity;

                    if (!String.IsNullOrEmpty(typeName) && !String.IsNullOrEmpty(instanceName))
                    {
                        ClassField clsFld = new ClassField();
                        clsFld.TypeName = typeName;
                        clsFld.Name = instanceName;

                        retVal.Add(clsFld);
                    }
                }
            }

            return retVal;
        }

    }
}
