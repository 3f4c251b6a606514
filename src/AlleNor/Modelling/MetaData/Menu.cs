/*
 * Models an ASP.NET Menu control for markup generation. The constructor fills in defaults, and two
 * overridden properties give the control's type name and element name. Every other property reads
 * or writes a string attribute through the base class's GetAttributeValue and SetAttributeValue,
 * under a key spelled the same as the property. Because all values are plain strings, booleans and
 * numbers are held as text, such as "false".
 */
namespace AlleNor.Modelling.MetaData
{
    public class Menu : ASPDataBoundControl
    {
        /// <summary>
        /// Defaults to the WebForms menu tag; the MarkUpElementName setter can replace it, for
        /// example with a different tag prefix.
        /// </summary>
        private string _MarkUpElementName = "asp:Menu";

        /// <summary>
        /// fieldName is passed only to the base constructor. orientation is stored as given, even
        /// if null or empty, unlike cssClass.
        /// </summary>
        public Menu(string fieldName, string cssClass, string orientation):base(fieldName)
        {
            Orientation = orientation;
            // A null or empty cssClass falls back to "menu". For example, passing "" stores
            // "menu", while passing "nav" stores "nav".
            CssClass = string.IsNullOrEmpty(cssClass) ? "menu" : cssClass;
            // View state and the built-in style block start off, stored as the text "false". A
            // caller can set either one to another value after construction.
            EnableViewState = "false";
            IncludeStyleBlock = "false";
            // Every instance gets the same ID, so two menus built this way share "NavigationMenu"
            // unless a caller changes it.
            ID = "NavigationMenu";
        }

        /// <summary>
        /// Only the getter is overridden; assignments still go to the inherited base setter.
        /// </summary>
        public override string FullTypeName
        {
            get
            {
                // On a read with no stored value, the WebForms Menu type name is written into the
                // base property, so later reads return it. A value assigned earlier is kept and
                // returned unchanged.
                if (base.FullTypeName == null)
                    base.FullTypeName = "System.Web.UI.WebControls.Menu";
                return base.FullTypeName;
            }
        }

        /// <summary>
        /// Held in a field of this class rather than through the attribute methods, so it is not
        /// one of the string attributes.
        /// </summary>
        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }

        
        /// <summary>
        /// The key string, not the property name, is what gets stored. When editing any property
        /// below, keep the getter and setter keys identical, or values written under one key won't
        /// be read back under the other.
        /// </summary>
        public string DisappearAfter
        {
            get { return GetAttributeValue("DisappearAfter"); }
            set { SetAttributeValue("DisappearAfter", value); }
        }
        public string DynamicBottomSeparatorImageUrl
        {
            get { return GetAttributeValue("DynamicBottomSeparatorImageUrl"); }
            set { SetAttributeValue("DynamicBottomSeparatorImageUrl", value); }
        }
        public string DynamicEnableDefaultPopOutImage
        {
            get { return GetAttributeValue("DynamicEnableDefaultPopOutImage"); }
            set { SetAttributeValue("DynamicEnableDefaultPopOutImage", value); }
        }
        /// <summary>
        /// No value is parsed or checked, so "abc" is stored the same as "10". The same holds for
        /// every other offset, level and URL property here.
        /// </summary>
        public string DynamicHorizontalOffset
        {
            get { return GetAttributeValue("DynamicHorizontalOffset"); }
            set { SetAttributeValue("DynamicHorizontalOffset", value); }
        }
        public string DynamicItemFormatString
        {
            get { return GetAttributeValue("DynamicItemFormatString"); }
            set { SetAttributeValue("DynamicItemFormatString", value); }
        }
        public string DynamicPopOutImageTextFormatString
        {
            get { return GetAttributeValue("DynamicPopOutImageTextFormatString"); }
            set { SetAttributeValue("DynamicPopOutImageTextFormatString", value); }
        }
        public string DynamicPopOutImageUrl
        {
            get { return GetAttributeValue("DynamicPopOutImageUrl"); }
            set { SetAttributeValue("DynamicPopOutImageUrl", value); }
        }
        public string DynamicTopSeparatorImageUrl
        {
            get { return GetAttributeValue("DynamicTopSeparatorImageUrl"); }
            set { SetAttributeValue("DynamicTopSeparatorImageUrl", value); }
        }
        public string DynamicVerticalOffset
        {
            get { return GetAttributeValue("DynamicVerticalOffset"); }
            set { SetAttributeValue("DynamicVerticalOffset", value); }
        }
        /// <summary>
        /// The constructor sets this to "false", so reading it right after construction returns
        /// that text.
        /// </summary>
        public string IncludeStyleBlock
        {
            get { return GetAttributeValue("IncludeStyleBlock"); }
            set { SetAttributeValue("IncludeStyleBlock", value); }
        }
        public string ItemWrap
        {
            get { return GetAttributeValue("ItemWrap"); }
            set { SetAttributeValue("ItemWrap", value); }
        }
        public string MaximumDynamicDisplayLevels
        {
            get { return GetAttributeValue("MaximumDynamicDisplayLevels"); }
            set { SetAttributeValue("MaximumDynamicDisplayLevels", value); }
        }
        /// <summary>
        /// Set from the constructor argument, so it holds whatever orientation text was passed,
        /// including null.
        /// </summary>
        public string Orientation
        {
            get { return GetAttributeValue("Orientation"); }
            set { SetAttributeValue("Orientation", value); }
        }
        public string PathSeparator
        {
            get { return GetAttributeValue("PathSeparator"); }
            set { SetAttributeValue("PathSeparator", value); }
        }
        public string RenderingMode
        {
            get { return GetAttributeValue("RenderingMode"); }
            set { SetAttributeValue("RenderingMode", value); }
        }
        public string ScrollDownImageUrl
        {
            get { return GetAttributeValue("ScrollDownImageUrl"); }
            set { SetAttributeValue("ScrollDownImageUrl", value); }
        }
        public string ScrollDownText
        {
            get { return GetAttributeValue("ScrollDownText"); }
            set { SetAttributeValue("ScrollDownText", value); }
        }
        public string ScrollUpImageUrl
        {
            get { return GetAttributeValue("ScrollUpImageUrl"); }
            set { SetAttributeValue("ScrollUpImageUrl", value); }
        }
        public string ScrollUpText
        {
            get { return GetAttributeValue("ScrollUpText"); }
            set { SetAttributeValue("ScrollUpText", value); }
        }
        public string SkipLinkText
        {
            get { return GetAttributeValue("SkipLinkText"); }
            set { SetAttributeValue("SkipLinkText", value); }
        }
        public string StaticBottomSeparatorImageUrl
        {
            get { return GetAttributeValue("StaticBottomSeparatorImageUrl"); }
            set { SetAttributeValue("StaticBottomSeparatorImageUrl", value); }
        }
        public string StaticDisplayLevels
        {
            get { return GetAttributeValue("StaticDisplayLevels"); }
            set { SetAttributeValue("StaticDisplayLevels", value); }
        }
        public string StaticEnableDefaultPopOutImage
        {
            get { return GetAttributeValue("StaticEnableDefaultPopOutImage"); }
            set { SetAttributeValue("StaticEnableDefaultPopOutImage", value); }
        }
        public string StaticItemFormatString
        {
            get { return GetAttributeValue("StaticItemFormatString"); }
            set { SetAttributeValue("StaticItemFormatString", value); }
        }
        public string StaticPopOutImageTextFormatString
        {
            get { return GetAttributeValue("StaticPopOutImageTextFormatString"); }
            set { SetAttributeValue("StaticPopOutImageTextFormatString", value); }
        }
        public string StaticPopOutImageUrl
        {
            get { return GetAttributeValue("StaticPopOutImageUrl"); }
            set { SetAttributeValue("StaticPopOutImageUrl", value); }
        }
        public string StaticSubMenuIndent
        {
            get { return GetAttributeValue("StaticSubMenuIndent"); }
            set { SetAttributeValue("StaticSubMenuIndent", value); }
        }
        public string StaticTopSeparatorImageUrl
        {
            get { return GetAttributeValue("StaticTopSeparatorImageUrl"); }
            set { SetAttributeValue("StaticTopSeparatorImageUrl", value); }
        }
        /// <summary>
        /// Returns whatever GetAttributeValue gives for the key; this class sets no default for it.
        /// </summary>
        public string Target
        {
            get { return GetAttributeValue("Target"); }
            set { SetAttributeValue("Target", value); }
        }
        
    }
}
