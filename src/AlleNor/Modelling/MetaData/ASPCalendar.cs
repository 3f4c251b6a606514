/*
 * Models the markup of an ASP.NET Calendar input control for a DateTime field. The constructor
 * fills in the ID, runat and CSS attributes. Unless binding is turned off, it also adds
 * data-binding expressions from ASPBinder, which are stored as the control's SelectedDate and
 * VisibleDate attributes.
 */
using System;


namespace AlleNor.Modelling.MetaData
{
    public class ASPCalendar : ASPInputWebControl
    {
        private string _MarkUpElementName = "asp:Calendar";

        public override string FullTypeName
        {
            get
            {
                // The full type name is filled in lazily on first read, so a value already set on
                // the base is kept rather than overwritten.
                if (base.FullTypeName == null)
                {
                    base.FullTypeName = "System.Web.UI.WebControls.Calendar";
                }
                return base.FullTypeName;
            }
        }

        public override string MarkUpElementName
        {
            get { return _MarkUpElementName; }
            set { _MarkUpElementName = value; }
        }

        public override string DefaultValueStatment
        {
            get { return "DateTime.MinValue"; }
        }

        public override string UserValuePropertyStatment
        {
            get { return "SelectedDate"; }
        }

        public string SelectedDate
        {
            get { return GetAttributeValue("SelectedDate"); }
            set { SetAttributeValue("SelectedDate", value); }
        }

        public string VisibleDate
        {
            get { return GetAttributeValue("VisibleDate"); }
            set { SetAttributeValue("VisibleDate", value); }
        }

        public ASPCalendar(string fieldName, bool forInsert)
            :this(fieldName, forInsert, false, null)
        {
        }

        public ASPCalendar(string fieldName, bool forInsert, bool noBind, string cssClassName) : base(fieldName)
        {
            // The ID is the field name plus "Calendar"; for example, field OrderDate gives
            // OrderDateCalendar.
            ID = fieldName + "Calendar";
            runat = "server";

            MetaDataType = "DateTime";

            if (cssClassName != null)
            {
                CssClass = cssClassName;
            }

            if (!noBind)
            {
                SelectedDate = ASPBinder.GetSimpleBindExpression(fieldName);
                
                // Insert forms bind only SelectedDate. VisibleDate gets its one-way eval
                // expression only when the control is not for insert.
                if (!forInsert)
                {
                    VisibleDate = ASPBinder.GetSimpleEvalExpression(fieldName, false);
                }
            }
        }
    }
}
