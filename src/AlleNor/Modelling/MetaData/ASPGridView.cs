/*
 * Models an asp:GridView markup element whose settings are kept as string attributes through
 * GetAttributeValue and SetAttributeValue. The short constructor builds a non-paging grid that
 * auto-generates its columns. The long constructor builds a paging grid: it either binds a list
 * field through a bind expression or, for a specific data source or unbound use, gets explicit
 * read-only template columns from GenerateColumnTemplates. Both constructors append an empty-data
 * template last, and only when text is given.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// This class repesents and asp:GridView element
    /// </summary>
    class ASPGridView : ASPDataBoundControl
    {
        /// <summary>
        /// Fills in the GridView type name on first read when the base value is still null, then
        /// returns the stored base value.
        /// </summary>
        public override string FullTypeName
        {
            get
            {
                if (base.FullTypeName == null)
                {
                    base.FullTypeName = "System.Web.UI.WebControls.GridView";
                }
                return base.FullTypeName;
            }
        }
        /// <summary>
        /// Each of these properties reads and writes the attribute with the same name as the
        /// property, so values are kept as strings exactly as they will appear in the markup.
        /// </summary>
        public string AllowPaging
        {
            get { return GetAttributeValue("AllowPaging"); }
            set { SetAttributeValue("AllowPaging", value); }
        }

        public string BackImageUrl
        {
            get { return GetAttributeValue("BackImageUrl"); }
            set { SetAttributeValue("BackImageUrl", value); }
        }

        public string Caption
        {
            get { return GetAttributeValue("Caption"); }
            set { SetAttributeValue("Caption", value); }
        }

        public string CaptionAlign
        {
            get { return GetAttributeValue("CaptionAlign"); }
            set { SetAttributeValue("CaptionAlign", value); }
        }

        public string CellPadding
        {
            get { return GetAttributeValue("CellPadding"); }
            set { SetAttributeValue("CellPadding", value); }
        }

        public string CellSpacing
        {
            get { return GetAttributeValue("CellSpacing"); }
            set { SetAttributeValue("CellSpacing", value); }
        }

        public string DataKeyNames
        {
            get { return GetAttributeValue("DataKeyNames"); }
            set { SetAttributeValue("DataKeyNames", value); }
        }

        public string DefaultMode
        {
            get { return GetAttributeValue("DefaultMode"); }
            set { SetAttributeValue("DefaultMode", value); }
        }

        public string EmptyDataText
        {
            get { return GetAttributeValue("EmptyDataText"); }
            set { SetAttributeValue("EmptyDataText", value); }
        }

        public string FooterText
        {
            get { return GetAttributeValue("FooterText"); }
            set { SetAttributeValue("FooterText", value); }
        }

        public string GridLines
        {
            get { return GetAttributeValue("GridLines"); }
            set { SetAttributeValue("GridLines", value); }
        }

        public string HeaderText
        {
            get { return GetAttributeValue("HeaderText"); }
            set { SetAttributeValue("HeaderText", value); }
        }

        public string HorizontalAlign
        {
            get { return GetAttributeValue("HorizontalAlign"); }
            set { SetAttributeValue("HorizontalAlign", value); }
        }

        public string PageIndex
        {
            get { return GetAttributeValue("PageIndex"); }
            set { SetAttributeValue("PageIndex", value); }
        }

        public string ShowFooter
        {
            get { return GetAttributeValue("ShowFooter"); }
            set { SetAttributeValue("ShowFooter", value); }
        }

        public string ShowHeader
        {
            get { return GetAttributeValue("ShowHeader"); }
            set { SetAttributeValue("ShowHeader", value); }
        }

        public string PageSize
        {
            get { return GetAttributeValue("PageSize"); }
            set { SetAttributeValue("PageSize", value); }
        }

        public string AllowSorting
        {
            get { return GetAttributeValue("AllowSorting"); }
            set { SetAttributeValue("AllowSorting", value); }
        }

        public string AutoGenerateColumns
        {
            get { return GetAttributeValue("AutoGenerateColumns"); }
            set { SetAttributeValue("AutoGenerateColumns", value); }
        }

        public string OnPageIndexChanging
        {
            get { return GetAttributeValue("OnPageIndexChanging"); }
            set { SetAttributeValue("OnPageIndexChanging", value); }
        }

        /// <summary>
        /// Produces a grid with paging off, one row per page, and columns generated by the GridView
        /// itself; no data source or binding is set here.
        /// </summary>
        public ASPGridView(string id, 
                           string fieldName,
                           string emptyDataText) : 
            base(fieldName)
        {
            this.ClientIDMode = "Static";
            this.ID = id;
            this.runat = "server";
            this.AllowPaging = "false";
            this.PageSize = "1";
            this.Enabled = "true";
            this.AutoGenerateColumns = "true";
            this.ChildSeparator = Environment.NewLine;
            // The empty-data template is only added for non-empty text, so null or "" leaves the
            // grid with no children.
            if (!String.IsNullOrEmpty(emptyDataText))
            {
                this.Children.Add(new ASPEmptyDataTemplate(emptyDataText));
            }
        }

        /// <summary>
        /// Unlike the short constructor, this one leaves AutoGenerateColumns unset unless
        /// GenerateColumnTemplates runs, which sets it to false.
        /// </summary>
        public ASPGridView(string id,
                           Modelling.InformationDisplayTypes displayType,
                           string fieldName,
                           string listFieldName,
                           bool useSpecificObjectDataSource,
                           string specificDataSourceID, 
                           List<ClassField> specificColumns,
                           RuntimeClass bizClass,
                           bool unbound,
                           string emptyDataText,
                           string sortInfoStoreName
                           ) : 
            base(fieldName)
        {
            // DisplayType is set first because GenerateColumnTemplates reads it for the Columns
            // template and every field template.
            this.DisplayType = displayType;
            MarkUp.SetInformationDisplayTypeToContext(displayType);
            this.ClientIDMode = "Static";
            this.ID = id;
            this.runat = "server";
            this.AllowPaging = "true";
            this.PageSize = "3";
            this.Enabled = "true";
            this.ChildSeparator = Environment.NewLine;

            // Either flag selects explicit column templates, with an optional DataSourceID;
            // otherwise the DataSource becomes a simple bind expression on listFieldName and no
            // column templates are added.
            if (useSpecificObjectDataSource || unbound)
            {
                if (!String.IsNullOrEmpty(specificDataSourceID))
                {
                    this.DataSourceID = specificDataSourceID;
                }
                ASPChildTemplate columnTemplates = GenerateColumnTemplates(specificColumns, bizClass, sortInfoStoreName);
                this.Children.Add(columnTemplates);
            }
            else { this.DataSource = ASPBinder.GetSimpleBindExpression(listFieldName); }

            // Added after any Columns template, so the children end up in the order Columns, then
            // EmptyDataTemplate.
            if (!String.IsNullOrEmpty(emptyDataText))
            {
                this.Children.Add(new ASPEmptyDataTemplate(emptyDataText));
            }
        }

        

        /// <summary>
        /// Builds one read-only template field per entry in fields, in list order; a null fields
        /// list throws when the loop starts.
        /// </summary>
        ASPChildTemplate  GenerateColumnTemplates(List<ClassField> fields,
            RuntimeClass bizClass, string sortInfoStoreName)
        {
            // false.ToString() yields "False", so the attribute text is capitalized in the markup.
            AutoGenerateColumns = false.ToString();
            ASPChildTemplate template = new ASPChildTemplate("Columns",DisplayType);
            foreach (ClassField f in fields)
            {
                template.Children.Add(new ASPGridViewReadOnlyTemplateField(DisplayType,f, 
                    bizClass,sortInfoStoreName));
            }
            return template;
        }

       /// <summary>
       /// Derives a default control ID, e.g. "Orders" gives "OrdersView", and null or an empty
       /// string gives "gridView".
       /// </summary>
       static internal string DeriveID(string fieldName)
        {
            if (String.IsNullOrEmpty(fieldName))
            {
                return "gridView";
            }
            else return fieldName + "View";

        }

        /// <summary>
        /// Defaults to the asp:GridView tag but is settable through MarkUpElementName, so the
        /// emitted tag can be changed per instance.
        /// </summary>
        private string _MarkUpElementName = "asp:GridView";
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

       
    }
}
