/*
 * Finds and prepares the XML template that applies to one MarkUp element, and keeps a static
 * template document and caches that every instance shares. InitializeContext parses template text
 * taken from the GenerationManager context and stores the document back into the context. Reset
 * then rebuilds the caches and the per-element summary that HasTemplates reads. A derived
 * processor supplies TemplateType, and its constructor looks for a template first under the parent
 * MarkUp's template and otherwise in the whole document, trying XPath queries from most to least
 * specific. A template found in the document has its inner text encoded, parsed into an element
 * and cached under the query that found it, and its Container attributes are copied onto the
 * processor's settings.
 */
using System;
using System.Xml;
using System.Web;
using System.Text;
using AlleNor;
using System.Collections.Generic;
using System.Reflection;
using AlleNor.Diagnostics;
using AlleNor.Modelling.GenerationManagement;
namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Base for the processors of each template classification. The constructor looks up the
    /// template at once, so IsValid and Template are already set when a derived constructor body
    /// runs. Because the lookup calls the abstract TemplateType from the base constructor, a
    /// derived override must return its value without relying on fields that the derived
    /// constructor sets.
    /// </summary>
    abstract class TemplateProcessor: IDisposable
    {
        //the following key MUST be the same value as the one used in  FenveRelCore - updating will break the system
        internal const string PLACEHOLDER_GEN_MARKUP = "<FenveRelCodeMarkUp />";
        /// <summary>
        /// Summary for one target element name, built by SetupMarkUpTemplateEntries from every
        /// Container that targets that name. Each flag records whether at least one Container of
        /// that classification exists, so several Containers can set several flags on one entry.
        /// </summary>
        internal class MarkUpTemplateEntry
        {
            string _MarkUpElementName;
            bool _HasWrap = false;
            bool _HasMerge = false;
            bool _HasTransforms = false;
            bool _HasDataItem = false;

            #region--------------------------------------------properties--------------------------------------------
            public bool HasDataItem
            {
                get { return _HasDataItem; }
                set { _HasDataItem = value; }
            }
            public bool HasTransforms
            {
                get { return _HasTransforms; }
                set { _HasTransforms = value; }
            }
            public bool HasMerge
            {
                get { return _HasMerge; }
                set { _HasMerge = value; }
            }
            public bool HasWrap
            {
                get { return _HasWrap; }
                set { _HasWrap = value; }
            }
            public string MarkUpElementName
            {
                get { return _MarkUpElementName; }
                set { _MarkUpElementName = value; }
            }
            #endregion

            #region--------------------------------------------constructors--------------------------------------------
            public MarkUpTemplateEntry(string markupElementName)
            {
                _MarkUpElementName = markupElementName;
            }
            #endregion

            #region--------------------------------------------methods--------------------------------------------
            /// <summary>
            /// Builds "namespace.type" from a Container's NewElementName and NamespaceName
            /// attributes, dropping any prefix before the first colon. For example, "asp:Label"
            /// with "My.Ns" gives colon index 3, which moves to 4, so the result is "My.Ns.Label".
            /// A name with no colon is used whole, and a name that ends in its only colon keeps
            /// that colon, because the index is not advanced past the end. The result is null when
            /// the element is null or either attribute is empty.
            /// </summary>
            internal static string GetNewElementFullTypeName(XmlElement xn)
            {
                string fqn = null; ;
                if (xn != null)
                {
                    string typeName = xn.GetAttribute("NewElementName");
                    string nspace = xn.GetAttribute("NamespaceName");
                    if (!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(nspace))
                    {
                        int i = typeName.IndexOf(':');
                        if (i < 0)
                        {
                            // Without a colon, IndexOf returns -1, and Substring needs 0 to keep
                            // the whole name.
                            i = 0;
                        }
                        else if (i + 1 < typeName.Length)
                        {
                            i++;
                        }
                        typeName = typeName.Substring(i);
                        fqn = string.Format("{0}.{1}", nspace, typeName); ;
                    }
                }
                return fqn;
            }
            #endregion
        }

        /// <summary>
        /// Registration details for a control that a template introduces, read from the same
        /// Container attributes that describe the template.
        /// </summary>
        public class RegistrationInfo
        {
            string _TagName;
            string _TagPrefix;
            string _AssemblyName;
            string _SrcPath;
            string _NamespaceName;
            bool _IsValid = false;

            #region---------------------------------------------properties----------------------------------------------
            public bool IsValid
            {
                get{return _IsValid;}
            }
            public string NamespaceName
            {
                get { return _NamespaceName; }
                set { _NamespaceName = value; }
            }
            
            public string SrcPath
            {
                get { return _SrcPath; }
                set { _SrcPath = value; }
            }
            
            public string AssemblyName
            {
                get { return _AssemblyName; }
                set { _AssemblyName = value; }
            }
            
            public string TagPrefix
            {
                get { return _TagPrefix; }
                set { _TagPrefix = value; }
            }
            
            public string TagName
            {
                get { return _TagName; }
                set { _TagName = value; }
            }
            #endregion

            #region----------------------------------------------methods-----------------------------------------------
            /// <summary>
            /// Copies the five registration attributes and marks the result valid, but returns null
            /// when NamespaceName or TagPrefix is empty. Because GetAttribute returns an empty
            /// string for a missing attribute, "absent" and "blank" are treated alike.
            /// </summary>
            internal static TemplateProcessor.RegistrationInfo CreateRegistrationInfo(XmlElement xNode)
            {
                RegistrationInfo ri = new RegistrationInfo();
                ri._TagName = xNode.GetAttribute("TagName");
                ri._TagPrefix = xNode.GetAttribute("TagPrefix");
                ri._AssemblyName = xNode.GetAttribute("AssemblyName");
                ri._SrcPath = xNode.GetAttribute("SrcPath");
                ri._NamespaceName = xNode.GetAttribute("NamespaceName");
                ri._IsValid = true;
                if (string.IsNullOrEmpty(ri._NamespaceName) || string.IsNullOrEmpty(ri._TagPrefix))
                {
                    ri = null;
                }
                return ri;
            }

            /// <summary>
            /// Fills a new ASPRegister only with the settings that are non-empty. Empty settings
            /// are never assigned, so they keep whatever ASPRegister starts with.
            /// </summary>
            internal ASPRegister GetRegistrationMarkup()
            {
                ASPRegister register = new ASPRegister();
                if (!string.IsNullOrEmpty(this.SrcPath))
                {
                    register.Src = this.SrcPath;
                }
                if (!string.IsNullOrEmpty(this.TagName))
                {
                    register.TagName = this.TagName;
                }
                if (!string.IsNullOrEmpty(this.TagPrefix))
                {
                    register.TagPrefix = this.TagPrefix;
                }
                if (!string.IsNullOrEmpty(this.AssemblyName))
                {
                    register.Assembly = this.AssemblyName;
                }
                if (!string.IsNullOrEmpty(this.NamespaceName))
                {
                    register.Namespace = this.NamespaceName;
                }
                return register;
            }
            #endregion
        }
        #region--------------------------------------------fields---------------------------------------------
        private string _TargetFieldType;
        InformationDisplayTypes _DisplayType;
        InformationDisplayTypes _ContainerDisplayType;
        
        ModeToFieldTypes _ModeToFieldType;
        bool _RetainOriginalAttributes = false;
        RegistrationInfo _RegistrationSettings;
        /// <summary>
        /// Static: this is one switch for every processor. Reset turns it on when a template
        /// document is present, and InitializeContext turns it off when parsing fails.
        /// </summary>
        static bool _Enabled = false;
        bool _Disposed = false;
        /// <summary>
        /// The element whose template is being resolved. The constructor requires it to be
        /// non-null, and Dispose clears it.
        /// </summary>
        MarkUp _TargetMarkUp;
        MarkUp _Parent;
        XmlElement _Template;
        string _NewElementName;
        /// <summary>
        /// Set only by the constructor, or later through the protected internal setter. It is false
        /// when no template was found.
        /// </summary>
        bool _IsValid = false;
        /// <summary>
        /// Key under which the parsed template XmlDocument is stored in the GenerationManager
        /// context. InitializeContext writes it, and Reset reads it back.
        /// </summary>
        public const string CONTEXTKEY_TEMPLATE_DOCUMENT = "1CEF66FB3B6E423b97C31F15FA80C1AF";
        /// <summary>
        /// Created once from the shared loader document, with the value "y", and exposed through
        /// MarkerAttribute.
        /// </summary>
        static XmlAttribute _MarkerAttribute;
        public const string NAME_MARKER_ATTRIBUTE = @"BA001DE0D972410fB5D5941346969127";
        /// <summary>
        /// Set only when the template comes from the document path. It stays null for templates
        /// found under a parent template, and for Containers whose inner text is blank.
        /// </summary>
        XmlEncoderDecoder _EncoderDecoder = null;
        /// <summary>
        /// Parsed template elements keyed by the full XPath query that found them. A null value
        /// records a query already known to miss. Each query embeds the Classification, so
        /// processors of different TemplateTypes never share keys.
        /// </summary>
        static Dictionary<String, XmlElement> _LoadedTemplates;
        /// <summary>
        /// Holds the encoder that produced each cached template, under the same query key.
        /// GetTemplateFromDocument writes both dictionaries together, so every non-null entry in
        /// _LoadedTemplates has a matching encoder here.
        /// </summary>
        static Dictionary<String, XmlEncoderDecoder> _EncoderDecoders;
        #endregion
        /// <summary>
        /// Per-element summary built by SetupMarkUpTemplateEntries. HasTemplates needs it to have
        /// been built first.
        /// </summary>
        static Dictionary<string, MarkUpTemplateEntry> _MarkUpTemplateEntries;
        static XmlElement _EmptyElement;
        /// <summary>
        /// One XmlDocument shared by every instance. Each document-path template is parsed into it
        /// and then the document is emptied, so loads through it must not overlap.
        /// </summary>
        static XmlDocument _NodeLoader;
        static XmlDocument _AllTemplates;
        /// <summary>
        /// Looks up the template right away. A processor whose lookup finds nothing is left with
        /// IsValid false and a null Template rather than throwing.
        /// </summary>
        public TemplateProcessor(MarkUp targetMarkUp)
        {
            InputValidator.ArgumentNullCheck(targetMarkUp, "targetMarkUp");
            this._TargetMarkUp = targetMarkUp;
            // Captured before GetTemplate runs, so Parent reflects the MarkUp's parent at
            // construction even if that parent changes later.
            this._Parent = this._TargetMarkUp.Parent;
            this._Template = this.GetTemplate();
            if (this._Template == null)
            {
                _IsValid = false;
                return; //nothing to work off
            }
            this._IsValid = true;
        }


        /// <summary>
        /// Creates the caches and the shared loader document that the marker attribute and the
        /// empty element are made from. Any failure is rethrown as a TypeInitializationException,
        /// after which the type cannot be used.
        /// </summary>
        static TemplateProcessor()
        {
            try
            {
                _LoadedTemplates = new Dictionary<string, XmlElement>();
                _EncoderDecoders = new Dictionary<String, XmlEncoderDecoder>();
                _NodeLoader = new XmlDocument();
                _MarkerAttribute = _NodeLoader.CreateAttribute(NAME_MARKER_ATTRIBUTE);
                _MarkerAttribute.Value = "y";
                _EmptyElement = _NodeLoader.CreateElement("Empty");
            }
            catch(Exception ex)
            {
                throw new TypeInitializationException("AlleNor.Modelling.MetaData.TemplateProcessor", ex);
            }
        }
        /// <summary>
        /// Matched by name against a Container's Classification attribute. Unknown exists as a
        /// default, but SetupMarkUpTemplateEntries throws if a Container actually names it.
        /// </summary>
        public enum TemplateTypes
        {
            Unknown,
            Merge,
            Wrap,
            Transform,
            DataItem
        }
        public enum ModeToFieldTypes
        {
            Unknown,FieldToMode, ModeToField
        }

        #region-------------------------------------------properties---------------------------------------------
        /// <summary>
        /// Inserted as text into every Container query, so the enum member name must equal the
        /// Classification attribute value.
        /// </summary>
        internal abstract TemplateTypes TemplateType
        {
            get;
        }
        public string NewTypeFullName
        {
            get;
            set;
        }
        public static bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }
        /// <summary>
        /// Null unless the template was loaded from the template document by this instance or taken
        /// from the cache.
        /// </summary>
        protected XmlEncoderDecoder EncoderDecoder
        {
            get { return _EncoderDecoder; }
        }
        public string TargetFieldType
        {
            get { return _TargetFieldType; }
            set { _TargetFieldType = value; }
        }
        internal RegistrationInfo RegistrationSettings
        {
            get { return _RegistrationSettings; }
            set { _RegistrationSettings = value; }
        }
        
        public bool RetainOriginalAttributes
        {
            get { return _RetainOriginalAttributes; }
            set { _RetainOriginalAttributes = value; }
        }
        internal ModeToFieldTypes ModeToFieldType
        {
            get { return _ModeToFieldType; }
            set { _ModeToFieldType = value; }
        }
        public InformationDisplayTypes ContainerDisplayType
        {
            get { return _ContainerDisplayType; }
            set { _ContainerDisplayType = value; }
        }
        public InformationDisplayTypes DisplayType
        {
            get { return _DisplayType; }
            set { _DisplayType = value; }
        }
        /// <summary>
        /// Static, so assigning it replaces the marker for all processors.
        /// </summary>
        public static XmlAttribute MarkerAttribute
        {
            get {return TemplateProcessor._MarkerAttribute;}
            set {TemplateProcessor._MarkerAttribute = value;}
        }
        public string NewElementName
        {
            get { return _NewElementName; }
            set { _NewElementName = value; }
        }
        public bool IsValid
        {
            get { return _IsValid; }
            protected internal set { _IsValid = value; }
        }
        public MarkUp TargetMarkUp
        {
            get { return _TargetMarkUp; }
            set { _TargetMarkUp = value; }
        }
        public MarkUp Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }
        public XmlElement Template
        {
            get { return _Template; }
            set { _Template = value; }
        }
        /// <summary>
        /// An instance property over a static field: setting it on any processor changes the
        /// document that every processor searches.
        /// </summary>
        public XmlDocument AllTemplates
        {
            get { return TemplateProcessor._AllTemplates; }
            set { TemplateProcessor._AllTemplates = value; }
        }
        #endregion
        #region------------------------------------------xpath---------------------------------------
        /// <summary>
        /// Resolves the template in a fixed order. If the parent MarkUp has a template of the same
        /// TemplateType, only that parent template is searched, first for a child element matching
        /// this element's identity attribute and then for any child with this element's name.
        /// Otherwise the whole template document is searched, and only if one is loaded. Templates
        /// found under a parent do not go through AssignAttributesFromXml, so DisplayType and the
        /// other settings keep their defaults.
        /// </summary>
        XmlElement GetTemplate()
        {
            XmlElement template = null;
            String markupElementName = this._TargetMarkUp.MarkUpElementName;
            String instanceIdentifier = this._TargetMarkUp.InstanceIdentifier;
            MarkUp parentMarkUp = this._TargetMarkUp.Parent;
            if (parentMarkUp != null)
            {
                XmlElement parentTemplateRoot = parentMarkUp.GetTemplate(TemplateType);
                if (parentTemplateRoot != null)
                {
                    String idConstraint = this._TargetMarkUp.IdentityAttributeName;

                    String queryWithId = CreateParentRootXPath(markupElementName, instanceIdentifier, idConstraint);
                    // Passing null for both id arguments yields just "./Name", the fallback used
                    // when no child matches the identity value.
                    String queryNoId = CreateParentRootXPath(markupElementName, null, null);
                    String activePath;
                    template = this.GetTemplate(
                        parentTemplateRoot,
                        out activePath,
                        queryWithId,
                        queryNoId
                        );
                }
                else if (_AllTemplates != null)
                {
                    template = this.GetTemplateFromDocument();
                }
            }
            else if (_AllTemplates != null)
            {
                template = this.GetTemplateFromDocument();
            }

            // The parent's need for extra custom processing is passed down to this MarkUp. The
            // flag is only ever set to true here, never cleared.
            if (parentMarkUp != null && parentMarkUp.RequiresAdditionalCustomProcessing)
            {
                _TargetMarkUp.RequiresAdditionalCustomProcessing = true;
            }
            return template;
        }

        private StringBuilder IncludeXPathExclusion(string attributeToExclude, StringBuilder target)
        {
            return target.Append("(not(@").Append(attributeToExclude).Append(") or (string-length(@").Append(attributeToExclude).Append(")<1))");
        }
        private string CreateXPathGetByElementName(string elementName)
        {
            string query;
            if (!string.IsNullOrEmpty(elementName))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("./Container[@Classification='")
                    .Append(TemplateType)
                    .Append("' and @TargetElementName='")
                    .Append(elementName)
                    .Append("'")
                    .Append(" and @DisplayType='Unknown'");
                sb.Append(" and ");
                IncludeXPathExclusion("TargetFieldType", sb).Append(" and ");
                IncludeXPathExclusion("TargetElementId", sb).Append("]");
                query = sb.ToString();
            }
            else
            {
                query = null;
            }
            return query;
        }

        /// <summary>
        /// Most specific document query: it matches on element name and TargetElementId only, so
        /// DisplayType and TargetFieldType are not checked. It returns null when the element has no
        /// instance identifier.
        /// </summary>
        private string CreateXPathGetByElementId(string elementName, string elementId)
        {
            string query;
            if (!string.IsNullOrEmpty(elementId))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("./Container[@Classification='")
                    .Append(TemplateType)
                    .Append("' and @TargetElementName='")
                    .Append(elementName)
                    .Append("'")
                    .Append(" and @TargetElementId='")
                    .Append(elementId)
                    .Append("']");
                query = sb.ToString();
            }
            else
            {
                query = null;
            }
            return query;
        }

        /// <summary>
        /// Matches a Container for a given DisplayType that has neither a field type nor an element
        /// id. It returns null if either input is empty.
        /// </summary>
        private string CreateXPathGetByDisplayTypeAndElementName(string elementName, string displayType)
        {
            StringBuilder sb = new StringBuilder();
            string query;
            if (!string.IsNullOrEmpty(displayType) && !string.IsNullOrEmpty(elementName))
            {
                sb.Append("./Container[@Classification='")
                    .Append(TemplateType)
                    .Append("' and @TargetElementName='")
                    .Append(elementName)
                    .Append("'")
                    .Append(" and @DisplayType='")
                    .Append(displayType)
                    .Append("'")
                    .Append(" and ");
                IncludeXPathExclusion("TargetFieldType", sb).Append(" and ");
                IncludeXPathExclusion("TargetElementId", sb).Append("]");
                query = sb.ToString();
            }
            else
            {
                query = null;
            }
            return query;
        }

        /// <summary>
        /// Matches a Container for a given field type whose DisplayType is "Unknown" and that has
        /// no element id. It returns null if either input is empty.
        /// </summary>
        private string CreateXPathGetByTypeAndElementName(string elementName, string type)
        {
            string query;
            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(elementName))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("./Container[@Classification='")
                    .Append(TemplateType)
                    .Append("' and @TargetElementName='")
                    .Append(elementName)
                    .Append("'")
                    .Append(" and @TargetFieldType='")
                    .Append(type)
                    .Append("'")
                    .Append(" and @DisplayType='Unknown'")
                    .Append(" and ");
                IncludeXPathExclusion("TargetElementId", sb).Append("]");
                query = sb.ToString();
            }
            else
            {
                query = null;
            }
            return query;
        }

        /// <summary>
        /// Matches a Container on element name, field type and DisplayType together, excluding
        /// Containers that carry an element id. The null result depends only on the type and the
        /// display type being non-empty.
        /// </summary>
        private string CreateXPathGetByTypeAndElementNameAndDisplayType(string elementName, string type, string displayType)
        {
            string query;
            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(displayType))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("./Container[@Classification='")
                    .Append(TemplateType)
                    .Append("'")
                    .Append(" and @TargetElementName='")
                    .Append(elementName)
                    .Append("'")
                    .Append(" and @TargetFieldType='")
                    .Append(type)
                    .Append("'")
                    .Append(" and @DisplayType='")
                    .Append(displayType)
                    .Append("'");
                sb.Append(" and ");
                IncludeXPathExclusion("TargetElementId", sb).Append("]");
                query = sb.ToString();
            }
            else
            {
                query = null;
            }
            return query;
        }
        #endregion

        /// <summary>
        /// Runs the queries in order against the parent template and stops at the first element
        /// found, returning that query through activePath. Empty queries are skipped, and the
        /// result is null with a null activePath when every query misses.
        /// </summary>
        private XmlElement GetTemplate(XmlElement parentRoot, out string activePath, params string[] searchQueries)
        {
            XmlElement foundTemplate = null;
            activePath = null;
            for (int i = 0; i < searchQueries.Length; i++)
            {
                string query = searchQueries[i];
                if (!string.IsNullOrEmpty(query))
                {
                    foundTemplate = ExecuteXPathQuery(query, parentRoot);
                }
                if (foundTemplate != null)
                {
                    activePath = query;
                    break;
                }
            }
            return foundTemplate;
        }

        /// <summary>
        /// Same search as the parent-template version, but aimed at the document root, and each
        /// query that finds nothing is cached as a known miss so later lookups skip it.
        /// </summary>
        private XmlElement GetTemplateFromDocument(XmlElement parentRoot, out string activePath, params string[] searchQueries)
        {
            XmlElement foundTemplate = null;
            activePath = null;
            for (int i = 0; i < searchQueries.Length; i++)
            {
                string query = searchQueries[i];
                if (!string.IsNullOrEmpty(query))
                {
                    foundTemplate = ExecuteXPathQuery(query, parentRoot);
                    if (foundTemplate != null)
                    {
                        activePath = query;
                        break;
                    }
                    else
                    {
                        // Misses before a hit in the same loop are recorded (the same query may
                        // come twice); queries after the hit are never tried.
                        TemplateProcessor._LoadedTemplates[query] = null;
                    }
                }
            }
            return foundTemplate;
        }

        /// <summary>
        /// Returns the first node the query selects, cast to XmlElement, or null for an empty query
        /// or no match. Every query built here selects elements, so the cast holds for them.
        /// </summary>
        private XmlElement ExecuteXPathQuery(string query, XmlElement rootNode)
        {
            XmlElement retVal;
            if (!string.IsNullOrEmpty(query))
            {
                retVal = (XmlElement)rootNode.SelectSingleNode(query);
            }
            else
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// Builds five queries in order from most to least specific: element id, then field type
        /// with display type, field type alone, display type alone, and the plain element name. On
        /// a cache hit it reuses the cached element and its encoder. On a miss it searches the
        /// document, copies the Container's attributes, and, if the Container's inner text is not
        /// blank, encodes that text, parses it into an element and caches both under the query that
        /// matched.
        /// </summary>
        XmlElement GetTemplateFromDocument()
        {
            XmlElement template = null;
            String markupElementName = this._TargetMarkUp.MarkUpElementName;
            String instanceIdentifier = this._TargetMarkUp.InstanceIdentifier;
            // The MarkUp's DisplayType is turned into its enum name so it can be compared with the
            // DisplayType attribute text. A Container written with any other spelling will not
            // match.
            string queryForTypeAndDisplayType = CreateXPathGetByTypeAndElementNameAndDisplayType(markupElementName, _TargetMarkUp.MetaDataType, _TargetMarkUp.DisplayType.ToString());
            string queryForType = CreateXPathGetByTypeAndElementName(markupElementName, _TargetMarkUp.MetaDataType);
            string queryForDisplayType = CreateXPathGetByDisplayTypeAndElementName(markupElementName, _TargetMarkUp.DisplayType.ToString());
            string queryWithId = CreateXPathGetByElementId(markupElementName, instanceIdentifier);
            string queryNoId = CreateXPathGetByElementName(markupElementName);
            XmlElement cacheHit;
            String queryUsed;
            string[] queryies = new string[] { queryWithId, queryForTypeAndDisplayType, queryForType, queryForDisplayType, queryNoId };
            // GetLoadedTemplate sets to null each query that is cached as a miss. The array passed
            // on to the document search then only holds queries that have not been tried or that
            // hit.
            if (GetLoadedTemplate(
                                    out cacheHit,
                                    out queryUsed,
                                    ref queryies
                                 ))
            {
                if (cacheHit != null)
                {
                    template = cacheHit;
                    // Found under the same key that produced cacheHit. The two dictionaries are
                    // written together, so a non-null cached template always has an entry here.
                    this._EncoderDecoder = TemplateProcessor._EncoderDecoders[queryUsed];
                    if (this._EncoderDecoder != null)
                    {
                        this._TargetMarkUp.RequiresAdditionalCustomProcessing = this._EncoderDecoder.ContainsServerProcessingTags;
                        // Settings are reapplied from the original Container kept on the encoder,
                        // so a cache hit configures the processor just as the first load did.
                        this.AssignAttributesFromXml(this._EncoderDecoder.ContainerXmlElement);
                    }
                }
            }
            else
            {
                // Reached when no cached hit exists. This includes queries that were never tried,
                // so a template can be found here for a query that the cache has not seen yet.
                XmlElement foundTemplate = GetTemplateFromDocument(_AllTemplates.DocumentElement, out queryUsed, queryies);
                if (foundTemplate != null)
                {
                    this.AssignAttributesFromXml(foundTemplate);
                    String templateInnerText = foundTemplate.InnerText;
                    // A Container found with blank inner text still supplies its attributes, but
                    // the result stays null and nothing is cached under queryUsed. The next
                    // processor for the same element therefore searches the document again.
                    if (!string.IsNullOrEmpty(templateInnerText) && !ContainsOnlyWhiteSpace(templateInnerText))
                    {
                        this._EncoderDecoder = new XmlEncoderDecoder(new StringBuilder(templateInnerText));
                        this._TargetMarkUp.RequiresAdditionalCustomProcessing = this._EncoderDecoder.ContainsServerProcessingTags;
                        // The inner text is replaced by its encoded form before parsing, because
                        // the shared loader must accept it as XML.
                        templateInnerText = _EncoderDecoder.GetEncodedText().ToString();
                        _NodeLoader.PreserveWhitespace = true;
                        // The Container is kept on the encoder so that cache hits can reapply its
                        // attributes.
                        _EncoderDecoder.ContainerXmlElement = foundTemplate;
                        try
                        {
                            _NodeLoader.LoadXml(templateInnerText);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        // The element reference is taken before RemoveAll empties the loader. The
                        // cached element stays usable while the shared document is cleared for the
                        // next template.
                        template = _NodeLoader.DocumentElement;
                        _NodeLoader.RemoveAll(); //make room for the other templates for better performance
                        // Stored under the query that matched, which is why the cache-hit branch
                        // can look up the encoder by queryUsed.
                        TemplateProcessor._EncoderDecoders[queryUsed] = this._EncoderDecoder;
                        TemplateProcessor._LoadedTemplates[queryUsed] = template;
                    }
                }
            }
            return template;
        }
        /// <summary>
        /// Records each non-null query as a known miss. Dictionary.Add throws if a query is already
        /// present.
        /// </summary>
        private void AddNullTemplates(string[] queries)
        {
            foreach (string item in queries)
            {
                if (item != null)
                {
                    TemplateProcessor._LoadedTemplates.Add(item, null);
                }
            }
        }
        /// <summary>
        /// Returns true only when some query maps to a non-null cached template, giving that
        /// template and its query. Queries cached as misses are set to null in the caller's array,
        /// and queries absent from the cache are left alone. With all entries missing or cached as
        /// misses it returns false, and template is null.
        /// </summary>
        private bool GetLoadedTemplate(out XmlElement template, out string activePath, ref string[] queries)
        {
            bool cacheChecked = false;
            template = null;
            activePath = null;
            for (int i = 0; i < queries.Length; i++)
            {
                string query = queries[i];
                if (!string.IsNullOrEmpty(query) && TemplateProcessor._LoadedTemplates.ContainsKey(query))
                {
                    template = TemplateProcessor._LoadedTemplates[query];
                    if (template != null)
                    {
                        activePath = query;
                        cacheChecked = true;
                        break;
                    }
                    else
                    {
                        queries[i] = null;
                    }
                }
            }
            return cacheChecked;
        }

        /// <summary>
        /// Copies a Container's settings onto this processor. TargetFieldType, NewElementName,
        /// RetainOriginalAttributes and RegistrationSettings are always overwritten, and
        /// RegistrationSettings becomes null when its required attributes are empty. The three enum
        /// settings change only when their attribute is present, and Enum.Parse throws for a name
        /// that is not a member.
        /// </summary>
        private void AssignAttributesFromXml(XmlElement xNode)
        {
            if (xNode == null)
            {
                return;
            }
            this._TargetFieldType = xNode.GetAttribute("TargetFieldType");
            this._NewElementName = xNode.GetAttribute("NewElementName");
            if (!string.IsNullOrEmpty(_NewElementName))
            {
                // Computed only when NewElementName is set. Otherwise NewTypeFullName keeps its
                // earlier value.
                NewTypeFullName = MarkUpTemplateEntry.GetNewElementFullTypeName(xNode);
            }
            string displayTypeString = xNode.GetAttribute("DisplayType");
            if (!string.IsNullOrEmpty(displayTypeString))
            {
                this._DisplayType = (InformationDisplayTypes)Enum.Parse(typeof(InformationDisplayTypes), displayTypeString);
            }
            string containerDisplayTypeString = xNode.GetAttribute("ContainerDisplayType");
            if (!string.IsNullOrEmpty(containerDisplayTypeString))
            {
                this._ContainerDisplayType = (InformationDisplayTypes)Enum.Parse(typeof(InformationDisplayTypes), containerDisplayTypeString);
            }

            string conversionType = xNode.GetAttribute("ModeToFieldType");
            if (!string.IsNullOrEmpty(conversionType))
            {
                this._ModeToFieldType = (ModeToFieldTypes)Enum.Parse(typeof(ModeToFieldTypes), conversionType);
            }
            //default is true, false only set explicitly
            bool retain;
            // A missing or unparseable value falls back to true. Only a value that parses as
            // false, such as "False", turns retention off.
            if (bool.TryParse(xNode.GetAttribute("RetainOriginalAttributes"), out retain))
            {
                this._RetainOriginalAttributes = retain;
            }
            else
            {
                this._RetainOriginalAttributes = true;
            }

            this._RegistrationSettings = RegistrationInfo.CreateRegistrationInfo(xNode);
        }
        /// <summary>
        /// Returns true for an empty string as well, since the loop never runs. It stops at the
        /// first non-whitespace character.
        /// </summary>
        bool ContainsOnlyWhiteSpace(string data)
        {
            bool ok = true;
            foreach (char c in data)
            {
                ok = char.IsWhiteSpace(c);
                if (!ok)
                {
                    break;
                }
            }
            return ok;
        }
        string CreateParentRootXPath(string elementName, string idValue, string idAttributeName)
        {
            StringBuilder xPath = new StringBuilder();
            if (!string.IsNullOrEmpty(elementName))
            {
                xPath.Append("./")
                    .Append(elementName);

                if (!string.IsNullOrEmpty(idValue) && !string.IsNullOrEmpty(idAttributeName))
                {
                    xPath.Append("[@")
                        .Append(idAttributeName)
                        .Append("='")
                        .Append(idValue)
                        .Append("']");
                }
            }
            return xPath.ToString();
        }
        #region----------------------------------------static methods and cache---------------------------------
        /// <summary>
        /// Clears the query cache in place, or recreates it after Reset has set it to null.
        /// </summary>
        static void ResetTemplateCache()
        {
            if (_LoadedTemplates != null)
            {
                _LoadedTemplates.Clear();
            }
            else
            {
                _LoadedTemplates = new Dictionary<string, XmlElement>();
            }
        }
        static void ResetEncoderDecoderCache()
        {
            if (_EncoderDecoders != null)
            {
                _EncoderDecoders.Clear();
            }
            else
            {
                _EncoderDecoders = new Dictionary<string, XmlEncoderDecoder>();
            }
        }
        /// <summary>
        /// Scans every Container in the document, at any depth, unlike the lookup queries, which
        /// only look at direct children. It records which classifications exist for each target
        /// element and returns element name to full new type name for Merge Containers. Containers
        /// without a name or a classification are ignored, and so are classifications that fail to
        /// parse. A Classification of "Unknown", or a number outside the enum, parses but reaches
        /// the default case and throws. When several Merge Containers target one element, the last
        /// one with a full type name wins.
        /// </summary>
        static Dictionary<string, string> SetupMarkUpTemplateEntries()
        {
            XmlNodeList containers = _AllTemplates.DocumentElement.GetElementsByTagName("Container");
            //findout what type of meta information we have available - is it wrap, merge or both?
            _MarkUpTemplateEntries = new Dictionary<string, MarkUpTemplateEntry>();
            // Element name to "namespace.type" for merges, filled only when both NewElementName
            // and NamespaceName are present.
            Dictionary<string, string> mergeableElements = new Dictionary<string, string>(5);
            foreach (XmlElement container in containers)
            {
                string markupElementName = container.GetAttribute("TargetElementName");
                string templateTypeString = container.GetAttribute("Classification");
                if (!string.IsNullOrEmpty(markupElementName) && !string.IsNullOrEmpty(templateTypeString))
                {
                    bool parsedEnum = false;
                    TemplateTypes type;
                    try
                    {
                        type = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), templateTypeString);
                        parsedEnum = true;
                    }
                    catch
                    {
                        type = TemplateTypes.Unknown;
                    }
                    if (parsedEnum)
                    {
                        MarkUpTemplateEntry entry;
                        if (_MarkUpTemplateEntries.ContainsKey(markupElementName))
                        {
                            entry = _MarkUpTemplateEntries[markupElementName];
                        }
                        else
                        {
                            entry = new MarkUpTemplateEntry(markupElementName);
                            _MarkUpTemplateEntries[markupElementName] = entry;
                        }
                        switch (type)
                        {
                            case TemplateTypes.Merge:
                                entry.HasMerge = true;
                                string newType = MarkUpTemplateEntry.GetNewElementFullTypeName(container);
                                if (!string.IsNullOrEmpty(newType))
                                {
                                    mergeableElements[markupElementName] = newType;
                                }
                                break;
                            case TemplateTypes.Wrap:
                                entry.HasWrap = true;
                                break;
                            case TemplateTypes.Transform:
                                entry.HasTransforms = true;
                                break;
                            case TemplateTypes.DataItem:
                                entry.HasDataItem = true;
                                break;
                            default:
                                throw new InvalidOperationException(string.Format("The TemplateType: {0} is not handled", type));
                        }
                    }
                }
            }
            return mergeableElements;
        }
        /// <summary>
        /// Reports whether the element has a template of the given classification, and through
        /// hasAnyTemplate whether it has a template of any classification. The summary must already
        /// be built by Reset. An unknown classification for a listed element gives false with
        /// hasAnyTemplate true.
        /// </summary>
        public static bool HasTemplates(string markUpElementName, TemplateTypes templateType, out bool hasAnyTemplate)
        {
            bool retVal = false;
            if (_MarkUpTemplateEntries.ContainsKey(markUpElementName))
            {
                hasAnyTemplate = true;
                MarkUpTemplateEntry entry = _MarkUpTemplateEntries[markUpElementName];
                switch (templateType)
                {
                    case TemplateTypes.Merge:
                        retVal = entry.HasMerge;
                        break;
                    case TemplateTypes.Wrap:
                        retVal = entry.HasWrap;
                        break;
                    case TemplateTypes.Transform:
                        retVal = entry.HasTransforms;
                        break;
                    case TemplateTypes.DataItem:
                        retVal = entry.HasDataItem;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                hasAnyTemplate = false;
            }
            return retVal;
        }
        #endregion
        
        #region------------------------------------runtime setup and prep--------------------------------------------
        /// <summary>
        /// Reads the template document from the context. When it is present, it enables processing,
        /// clears both caches and rebuilds the element summary, returning the merge map. When it is
        /// absent, it disables processing, drops both caches and returns null, leaving the previous
        /// element summary in place.
        /// </summary>
        static Dictionary<string, string> Reset()
        {
            _AllTemplates = (XmlDocument)GenerationManager.ActiveManager.GetContextValue(CONTEXTKEY_TEMPLATE_DOCUMENT);
            Dictionary<string, string> mergeableElements = null;
            if (_AllTemplates != null)
            {
                _Enabled = true;
                ResetEncoderDecoderCache();
                ResetTemplateCache();
                mergeableElements = SetupMarkUpTemplateEntries();
            }
            else
            {
                _Enabled = false;
                _EncoderDecoders = null;
                _LoadedTemplates = null;
            }
            return mergeableElements;
        }
        #endregion
        
        #region--------------------------------------------registration--------------------------------------
        /// <summary>
        /// Registers the control only when the Container supplied a usable NamespaceName and
        /// TagPrefix. CreateRegistrationInfo returns null otherwise, so IsValid is false only for
        /// instances created some other way.
        /// </summary>
        public void RegisterControls()
        {
            if (RegistrationSettings != null && RegistrationSettings.IsValid)
            {
                ExternalControlContainer.RegisterControlToActiveContainer(RegistrationSettings);
            }
        }
        #endregion

        /// <summary>
        /// Entry point for a generation run. It parses the template text under docKey and stores
        /// the document under CONTEXTKEY_TEMPLATE_DOCUMENT before calling Reset, because Reset
        /// reads the document from that key. A parse failure is reported through activityMessages
        /// when one is given, disables processing and returns null. Empty text returns null and
        /// leaves Enabled and the caches as they were.
        /// </summary>
        public static Dictionary<string, string> InitializeContext(String docKey, ActivityMessages<string> activityMessages)
        {
            string xmlDocumentAsText = (string)GenerationManager.ActiveManager.GetContextValue(docKey);
            Dictionary<string, string> mergeableElements = null;
            if (!string.IsNullOrEmpty(xmlDocumentAsText))
            {
                XmlDocument tempDocument;
                try
                {
                    tempDocument = new XmlDocument();
                    tempDocument.LoadXml(xmlDocumentAsText);
                }
                catch(Exception ex)
                {
                    tempDocument = null;
                    if (activityMessages != null)
                    {
                        activityMessages.AddError("Could not create an Xml document based on template information",ex.Message);
                    }
                }

                if (tempDocument != null)
                {
                    ((Dictionary<string, object>)GenerationManager.ActiveManager.Context)[TemplateProcessor.CONTEXTKEY_TEMPLATE_DOCUMENT] = tempDocument;
                    mergeableElements = TemplateProcessor.Reset();
                }
                else
                {
                    _Enabled = false;
                }
            }
            return mergeableElements;
        }
        #region-----------------dispose-----------------
        /// <summary>
        /// Drops the references to the MarkUp objects and the template only on an explicit dispose.
        /// It runs once, since later calls see _Disposed already set.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    this._TargetMarkUp = null;
                    this._Parent = null;
                    this._Template = null;
                }
                this._Disposed = true;
            }
        }
        /// <summary>
        /// Standard dispose. After this the finalizer no longer runs.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Runs only if Dispose was never called, and then just marks the processor disposed
        /// without touching other objects.
        /// </summary>
        ~TemplateProcessor()
        {
            this.Dispose(false);
        }
        #endregion
    }
}
