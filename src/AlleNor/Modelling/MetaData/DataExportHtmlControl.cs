/*
 * Builds the markup for an entity's export panel. An outer div holds a collapsible "Export"
 * section. Its container gets an action-type block, one labelled checkbox per field, and a submit
 * block taken from either the server or the client markup template. Templates are filled by plain
 * text replacement of the entity qualifier, user control id and page number control name. The
 * client variant also adds a static-ID hidden field named after the page number control.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.MetaData
{
    public class DataExportHtmlControl : MarkUpPlaceHolder
    {
        public DataExportHtmlControl(string entityName, List<ClassField> fields, string userControlId, bool useAspButton, string sourceControlId)
            : base()
        {
            // Example: sourceControlId "grid" gives "gridCurPage", used in the templates and as
            // the hidden field's id.
            string pageNrCtrlName = sourceControlId + "CurPage";
            // Example for entityName "Order": qualifier "OrderExport", root div
            // "OrderExportRootDiv", tab div "OrderExportControlDiv", fields div
            // "OrderExportActiveFields", action div "OrderExportActionType".
            string rootDivName = string.Format("{0}RootDiv", GetEntityExportQualifer(entityName));
            string cssButtonClass = "CollapsibleDIVButtonSmaller";
            string cssMainClass = "CollapsibleDIVSimple";
            string tabControlDivName = string.Format("{0}ExportControlDiv", entityName);
            string[] tabStyles = new string[] { "text-align: left" };
            // The toggle script receives both the tab container id and the root div id, and
            // returns false from the click handler.
            string onJsToggleClickFormat = string.Format("toggleVisRightButttons('{0}','{1}');return false;", tabControlDivName, rootDivName);

            HTMLCollapsibleDIV collapsible = new HTMLCollapsibleDIV(tabControlDivName, tabControlDivName, "Export", true, cssButtonClass, cssMainClass, onJsToggleClickFormat, tabStyles);

            HTMLDiv tabsDiv = collapsible.Container;
            HTMLDiv accordionActionTypeDiv = new HTMLDiv(string.Format("{0}ExportActionType", entityName), null, null);
            accordionActionTypeDiv.Children.Add(GetContentFromTemplate(userControlId, entityName, MarkupResources.ExportControlActionTypesMarkUp, pageNrCtrlName));
            tabsDiv.Children.Add(accordionActionTypeDiv);

            HTMLDiv accordionFieldsDiv = new HTMLDiv(string.Format("{0}ActiveFields", GetEntityExportQualifer(entityName)), null, null);
            accordionFieldsDiv.Children.Add(CreateActiveFieldsContent(entityName, fields));
            tabsDiv.Children.Add(accordionFieldsDiv);

            if (useAspButton)
                tabsDiv.Children.Add(GetContentFromTemplate(userControlId, entityName, MarkupResources.ExportControlServerSubmitMarkup, pageNrCtrlName));
            else
            {
                tabsDiv.Children.Add(GetContentFromTemplate(userControlId, entityName, MarkupResources.ExportControlClientSubmitMarkup, pageNrCtrlName));
                ASPHiddenField hid = new ASPHiddenField(pageNrCtrlName);
                // A static client ID keeps the rendered id equal to pageNrCtrlName, the same value
                // put into the client submit template.
                hid.ClientIDMode = "Static";
                tabsDiv.Children.Add(hid);
            }

            HTMLDiv div = new HTMLDiv(rootDivName, null, "ExportSection");
            div.Children.Add(collapsible);

            this.Children.Add(div);

        }

        private MarkUp CreateActiveFieldsContent(string entityName, List<ClassField> fields)
        {
            MarkUpPlaceHolder mkActiveFields = new MarkUpPlaceHolder();

            // A null or empty field list yields an empty placeholder.
            if (fields != null && fields.Count > 0)
            {
                string fName, friendlyName;
                foreach (ClassField field in fields)
                {
                    fName = field.Name;
                    // The label falls back to the field name when no friendly name is set; the
                    // checkbox id is always the field name.
                    friendlyName = string.IsNullOrEmpty(field.FriendlyName) ? fName : field.FriendlyName;
                    mkActiveFields.Children.Add(new HTMLLabelledCheckbox(fName, friendlyName));
                    mkActiveFields.Children.Add(new TEXTNewLine());
                }
            }

            return mkActiveFields;
        }

        private MarkUp GetContentFromTemplate(string userControlId, string entityName, string contentTemplate, string pageNrCtrlName)
        {
            string qualifier = GetEntityExportQualifer(entityName);
            // Placeholders absent from a template are left untouched, and the result is emitted
            // verbatim as a literal.
            string content = contentTemplate.Replace("[EntityQualifier]", qualifier)
                .Replace("[UserControlId]", userControlId)
                .Replace("[PageNrCtrl]", pageNrCtrlName);
            return new TEXTLiteral(content);
        }

        private static string GetEntityExportQualifer(string entityName)
        {
            string qualifier = string.Format("{0}Export", entityName);
            return qualifier;
        }
    }
}
