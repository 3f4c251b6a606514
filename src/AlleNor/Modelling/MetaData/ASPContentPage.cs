/*
 * Generates a content page that fills a master page with a body built from one entity. The
 * detailed constructor builds an ASPContentControl for the entity and view types and copies that
 * control's activity messages into the page. Only when the control is valid does it attach the
 * control and set the MasterPageFile, Title and MaintainScrollPositionOnPostback attributes;
 * otherwise the page keeps just a leading newline and logs a warning. IsValid mirrors the
 * control's validity and can be changed afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public class ASPContentPage : ASPPage
    {
        private ASPContentControl _ContentControl;
        /// <summary>
        /// Starts true, so pages made with the short constructor count as valid.
        /// </summary>
        private bool _IsValid = true;
        /// <summary>
        /// 
        /// </summary>
        public string MasterPageFile
        {
            get
            {
                return GetAttributeValue("MasterPageFile");
            }
            set
            {
                SetAttributeValue("MasterPageFile", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string MaintainScrollPositionOnPostback
        {
            get
            {
                return GetAttributeValue("MaintainScrollPositionOnPostback");
            }
            set
            {
                SetAttributeValue("MaintainScrollPositionOnPostback", value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _IsValid;
            }
            set
            {
                _IsValid = value;
            }
        }
        public ASPContentPage(string debugValue, bool assignCodeToCodeFile)
            :base(debugValue, assignCodeToCodeFile)
        {}


        /// <summary>
        /// 
        /// </summary>
        /// <param name="masterPage"></param>
        /// <param name="entity"></param>
        /// <param name="viewTypes"></param>
        /// <param name="em"></param>
        /// <param name="isPagingEnabled"></param>
        /// <param name="contentType"></param>
        /// <param name="addfloatingDivScript"></param>
        /// <param name="codeLocation"></param>
        public ASPContentPage(string masterPage, Entity entity, ASPViewTypes viewTypes, EntityModel em, 
            bool isPagingEnabled, string contentType, bool addfloatingDivScript, string codeLocation, string debugValue, bool assignCodeToCodeFile)
            :base(debugValue, assignCodeToCodeFile)
        {
            // Messages are grouped under the entity name, and the control's messages are merged in
            // below so callers see one list.
            ActivityMessages = new ActivityMessages<string>(entity.Name);
            Children.Add(new TEXTNewLine());
            _ContentControl = new ASPContentControl(entity, viewTypes, em, isPagingEnabled, addfloatingDivScript, codeLocation);
            ActivityMessages.AddRange(_ContentControl.ActivityMessages);
            _IsValid = _ContentControl.IsValid;
            if (_IsValid)
            {
                Children.Add(_ContentControl);
                MasterPageFile = masterPage;
                // For entity "Customer" and contentType "Edit" the title is "Customer Edit".
                Title = new StringBuilder(50).Append(entity.Name).Append(' ').Append(contentType).ToString();
                MaintainScrollPositionOnPostback = "True";
            }
            else
            {
                // The page still exists but has no master page, title or body, so IsValid is the
                // only sign that it should not be written as a real page.
                ActivityMessages.AddWarning("Page body not generated", "ASPContentControl is invalid");
            }
        }
    }
}
