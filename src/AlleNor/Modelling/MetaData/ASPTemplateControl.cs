/*
 * Describes a server-run element with a caller-chosen tag name, an ID and a view-state setting,
 * whose attributes are filled at construction from a list of PropertyBindInfo. Each entry becomes
 * an attribute named by its Name, holding ASPBinder's bind expression when IsBind is set and an
 * eval expression otherwise.
 */
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    public class ASPTemplateControl : ASPControl
    {

        private string _ElementName;

        public string AppRelativeVirtualPath
        {
            get
            {
                return GetAttributeValue("AppRelativeVirtualPath");
            }
            set
            {
                SetAttributeValue("AppRelativeVirtualPath", value);
            }
        }

        public override string MarkUpElementName
        {
            get
            {
                return this._ElementName;
            }
            set
            {
                this._ElementName = value;
            }
        }

        public ASPTemplateControl(string elementName,string controlID
            , IList<ASPUserControlBridge.PropertyBindInfo> propertiesBindingInfo,bool disableViewState)
        {
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(elementName, "name");
            this._ElementName = elementName;
            this.runat = "server";
            this.ID = controlID;
            // The flag is inverted into the attribute text: disableViewState true writes
            // EnableViewState "false".
            this.EnableViewState = disableViewState ? "false" : "true";


            // A null list adds no binding attributes. An entry whose Name repeats an earlier one
            // passes through SetAttributeValue again.
            if (propertiesBindingInfo != null)
            {

                foreach (ASPUserControlBridge.PropertyBindInfo pbInfo in propertiesBindingInfo)
                {
                    if (pbInfo.IsBind)
                    {
                        this.SetAttributeValue(pbInfo.Name, ASPBinder.GetSimpleBindExpression(pbInfo.Value));
                    }
                    else
                    {
                        this.SetAttributeValue(pbInfo.Name, ASPBinder.GetSimpleEvalExpression(pbInfo.Value, false));
                    }
                }
            }
        }
    }
}
