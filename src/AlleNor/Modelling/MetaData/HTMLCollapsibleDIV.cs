/*
 * Builds a collapsible block: a button div holding an anchor, followed by a content div whose
 * visibility the anchor toggles on the client. The two shorter constructors pass nulls to the full
 * one. That constructor picks default CSS classes and a default toggleVis call when none are
 * given, and it composes the container's inline style.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public class HTMLCollapsibleDIV : MarkUpPlaceHolder
    {
        private HTMLDiv _Container;
        /// <summary>
        /// 
        /// </summary>
        public HTMLDiv Button
        {
            get { return _Button; }
            set { _Button = value; }
        }

        private HTMLDiv _Button;
        /// <summary>
        /// 
        /// </summary>
        public HTMLDiv Container
        {
            get { return _Container; }
            set { _Container = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="containerID"></param>
        /// <param name="buttonText"></param>
        public HTMLCollapsibleDIV(string controlId, string containerID, string buttonText)
            : this(controlId, containerID, buttonText, false, null)
        { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="containerID"></param>
        /// <param name="buttonText"></param>
        /// <param name="collapsed"></param>
        /// <param name="additionalContainerStyles"></param>
        public HTMLCollapsibleDIV(string controlId, string containerID, string buttonText, bool collapsed, IEnumerable<string> additionalContainerStyles)
            : this(controlId, containerID, buttonText, collapsed, null, null, null, additionalContainerStyles)
        { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="containerID"></param>
        /// <param name="buttonText"></param>
        /// <param name="collapsed"></param>
        /// <param name="buttonClass"></param>
        /// <param name="additionalContainerStyles"></param>
        /// <param name="containerClass"></param>
        /// <param name="buttonClientClick"></param>
        public HTMLCollapsibleDIV(string controlId, string containerID, string buttonText, bool collapsed, string buttonClass, string containerClass, string buttonClientClick, IEnumerable<string> additionalContainerStyles)
            : base(controlId)
        {
            StringBuilder style = new StringBuilder();
            // Collapsed containers start hidden; extra styles are appended as given with no
            // separator, so each must end with its own semicolon, e.g. collapsed with
            // "width:100px;" gives "display:none;width:100px;".
            style.Append(collapsed ? "display:none;" : null);
            if (additionalContainerStyles != null)
            {
                foreach (string s in additionalContainerStyles)
                {
                    style.Append(s);
                }
            }
            _Button = new HTMLDiv();
            _Button.Class = string.IsNullOrEmpty(buttonClass) ? "CollapsibleDIVButton" : buttonClass;
            _Button.AllowingFormatting = false; //important
            string onClientClick;
            if (string.IsNullOrEmpty(buttonClientClick))
            {
                // By default the anchor calls toggleVis with containerID, which is also the
                // container's id below, so the two stay in step; "return false" keeps the anchor
                // from following its href.
                onClientClick = string.Format("toggleVis('{0}');return false;", containerID);
            }
            else
            {
                // A caller-supplied script replaces the default entirely, so it alone decides what
                // the click toggles.
                onClientClick = buttonClientClick;
            }
            // The href "javascript:void(0)" does nothing, so only the click handler acts.
            HTMLAnchor anch = new HTMLAnchor("javascript:void(0)", buttonText,
                onClientClick.ToString(), null, null, null);
            _Button.Children.Add(anch);
            _Container = new HTMLDiv();
            _Container.Class = string.IsNullOrEmpty(containerClass) ? "CollapsibleDIVContent" : containerClass;
            _Container.id = containerID;
            string styleStr = style.ToString();
            // With no collapse and no extra styles, the container gets no style attribute at all.
            if (!string.IsNullOrEmpty(styleStr))
            {
                _Container.style = styleStr;
            }

            // The button is added before the container, so it is written above the content.
            Children.Add(_Button);
            Children.Add(_Container);
        }
    }
}
