/*
 * Models an asp:Panel server control for generated pages. Each string property reads or writes the
 * markup attribute of the same name. FullTypeName falls back to the Panel type of
 * System.Web.UI.WebControls when the base holds none. The constructor sets the control up as a
 * server-side panel with scroll bars on Auto, a required ID and an optional CSS class.
 */
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public class ASPPanel : ASPWebControl
    {
        /// <summary>
        /// Element name written for the panel; the setter lets a caller rename the tag.
        /// </summary>
        private string _MarkUpElementName = "asp:Panel";
        /// <summary>
        /// 
        /// </summary>
        public override string MarkUpElementName
        {
            get
            {
                return _MarkUpElementName;
            }
            set
            {
                _MarkUpElementName = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override string FullTypeName
        {
            get
            {
                // Filled in lazily: the first read with no stored value stores the Panel type
                // name, and any value already stored is returned unchanged.
                if(base.FullTypeName == null)
                {
                    base.FullTypeName = "System.Web.UI.WebControls.Panel";
                }
                return base.FullTypeName;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string BackImageUrl
        {
            get
            {
                // Values are kept as raw markup strings, for example ScrollBars "Vertical", and
                // are written into the tag as given.
                return GetAttributeValue("BackImageUrl");
            }
            set
            {
                SetAttributeValue("BackImageUrl", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string DefaultButton
        {
            get
            {
                return GetAttributeValue("DefaultButton");
            }
            set
            {
                SetAttributeValue("DefaultButton", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Direction
        {
            get
            {
                return GetAttributeValue("Direction");
            }
            set
            {
                SetAttributeValue("Direction", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string GroupingText
        {
            get
            {
                return GetAttributeValue("GroupingText");
            }
            set
            {
                SetAttributeValue("GroupingText", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string HorizontalAlign
        {
            get
            {
                return GetAttributeValue("HorizontalAlign");
            }
            set
            {
                SetAttributeValue("HorizontalAlign", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string ScrollBars
        {
            get
            {
                return GetAttributeValue("ScrollBars");
            }
            set
            {
                SetAttributeValue("ScrollBars", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string Wrap
        {
            get
            {
                return GetAttributeValue("Wrap");
            }
            set
            {
                SetAttributeValue("Wrap", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="cssClass"></param>
        /// <param name="aspID"></param>
        public ASPPanel(string entityName, string cssClass, string aspID)
            : base(entityName)
        {
            // aspID goes through InputValidator.ArgumentNullOrEmptyCheck before any attribute is
            // set, since every panel is written with this ID.
            InputValidator.ArgumentNullOrEmptyCheck(aspID, "aspID");
            // Every panel starts with ScrollBars "Auto"; callers can change it afterwards through
            // the property.
            this.ScrollBars = "Auto";
            base.runat = "server";
            base.ID = aspID;
            // A null or empty cssClass leaves CssClass as the base set it.
            if (!string.IsNullOrEmpty(cssClass))
            {
                base.CssClass = cssClass;
            }
        }
    }
}
