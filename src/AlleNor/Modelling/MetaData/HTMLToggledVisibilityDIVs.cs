/*
 * Builds a pair of divs in which one is shown and the other hidden, plus a button div whose "..."
 * anchor swaps them on the client. The constructor sets the inline display styles, gives each
 * content div an ID from CodeCreator.GetUniqueCodeName, and copies the supplied markup into the
 * two divs. It then wires the anchor's click to the call that GetOnClickFunctionCall builds from
 * those IDs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public class HTMLToggledVisibilityDIVs : MarkUpPlaceHolder
    {
        private HTMLDiv _FirstContainer;
        /// <summary>
        /// 
        /// </summary>
        public HTMLDiv ButtonDiv
        {
            get { return _ButtonDiv; }
            set { _ButtonDiv = value; }
        }

        private HTMLDiv _SecondContainer;
        /// <summary>
        /// 
        /// </summary>
        public HTMLDiv SecondContainer
        {
            get { return _SecondContainer; }
            set { _SecondContainer = value; }
        }

        private HTMLDiv _ButtonDiv;
        /// <summary>
        /// 
        /// </summary>
        public HTMLDiv FirstContainer
        {
            get { return _FirstContainer; }
            set { _FirstContainer = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="isOneVisible"></param>
        /// <param name="showButton"></param>
        /// <param name="inlinebuttonStyle"></param>
        /// <param name="firstDivContent"></param>
        /// <param name="secondDivContent"></param>
        public HTMLToggledVisibilityDIVs(bool isOneVisible, bool showButton, string inlinebuttonStyle,
            IEnumerable<MarkUp> firstDivContent, IEnumerable<MarkUp> secondDivContent)
            : base(null)
        {
            WritingStyle = WritingStyles.XmlAutoIndent;
            CascadeIndentation = true;
            StringBuilder style1 = new StringBuilder(50);
            StringBuilder style2 = new StringBuilder(50);
            StringBuilder buttonStyle = new StringBuilder(70);
            // When isOneVisible is true, the first div is shown and the second hidden; when it is
            // false, the reverse.
            if (isOneVisible)
            {
                style1.Append("display:inline");
                style2.Append("display:none");
            }
            else
            {
                style1.Append("display:none");
                style2.Append("display:inline");
            }
            // When showButton is false, the toggle anchor stays in the markup but is hidden with
            // display:none.
            if (showButton)
            {
                buttonStyle.Append("display:inline");
            }
            else
            {
                buttonStyle.Append("display:none");
            }
            // Each ID is used both as a div id and in the click call, so the same string must
            // reach both places.
            string idOne = CodeCreator.GetUniqueCodeName();
            string idTwo = CodeCreator.GetUniqueCodeName();
            _FirstContainer = new HTMLDiv(idOne, style1.ToString(), null);
            _SecondContainer = new HTMLDiv(idTwo, style2.ToString(), null);
            _ButtonDiv = new HTMLDiv(null, buttonStyle.ToString(), null);
            _FirstContainer.Class = "ToggledVisDIV1st";
            _SecondContainer.Class = "ToggledVisDIV2nd";
            _ButtonDiv.Class = "ToggledVisDIVBtn";
            // Both content sequences must be non-null; an empty one leaves its div empty.
            foreach (MarkUp mp in firstDivContent)
            {
                _FirstContainer.Children.Add(mp);
            }
            foreach (MarkUp mp in secondDivContent)
            {
                _SecondContainer.Children.Add(mp);
            }
            _ButtonDiv.Children.Add(new HTMLAnchor("javascript:void(0)", "...",
                GetOnClickFunctionCall(idOne, idTwo), null, null, null));
            // Written in order: first div, second div, then the button.
            Children.Add(_FirstContainer);
            Children.Add(_SecondContainer);
            Children.Add(_ButtonDiv);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="divOneId"></param>
        /// <param name="divTwoId"></param>
        /// <returns></returns>
        public string GetOnClickFunctionCall(string divOneId, string divTwoId)
        {
            // For IDs "a1" and "b2" this returns "toggleVis3('a1','b2','inline','inline');return
            // false;", passing inline as the display value for both divs; "return false" keeps the
            // anchor from following its href.
            return new StringBuilder(100).Append("toggleVis3('").Append(divOneId).Append("','").Append(divTwoId)
                    .Append("','inline','inline');return false;").ToString();
        }
    }
}
