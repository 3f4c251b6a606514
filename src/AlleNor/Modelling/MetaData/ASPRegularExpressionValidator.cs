/*
 * Models an ASP.NET RegularExpressionValidator markup element for one field, preset for numeric or
 * boolean input. The private constructor sets the ID to "vldRgEx" plus the field name, marks the
 * element server-side, points it at the control to check and adds a "*" text child. The public
 * constructor chains to it and then sets the message, pattern and tooltip for the chosen type. The
 * pattern is stored as an attribute through the base class's attribute accessors.
 */
using System;
using System.Web.UI;

using AlleNor;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.MetaData
{
    public class ASPRegularExpressionValidator : ASPBaseValidator
    {
        private string _MarkUpElementName = "asp:RegularExpressionValidator";
        public enum ValidationTypes
        {
            None,
            IsNumeric,
            IsBoolean
        }

        private ASPRegularExpressionValidator(
            string fieldName,
            string controlToValidate)
            : base(fieldName)
        {
            this.ID = "vldRgEx" + fieldName;
            this.runat = "server";
            this.ControlToValidate = controlToValidate;
            this.Children.Add(new TEXTLiteral("*"));
        }

        public ASPRegularExpressionValidator(string FieldName, string controlToValidate, ValidationTypes validationType)
            :
            this(FieldName, controlToValidate)
        {
            // ValidationTypes.None matches no case, so ErrorMessage, ValidationExpression and
            // ToolTip stay unset for it.
            switch (validationType)
            {
                case ValidationTypes.IsNumeric:
                    this.ErrorMessage = String.Format("{0} accepts only numbers", FieldName);
                    // Requires at least one digit, allows a leading minus and allows a fraction
                    // after a dot or comma that ends in a digit. For example, "-12,5" and "3"
                    // match, while "1." does not.
                    this.ValidationExpression = @"^-?\d*[0-9](|\.\d*[0-9]|,\d*[0-9])?$";
                    this.ToolTip = "accepts numbers only";
                    break;
                case ValidationTypes.IsBoolean:
                    this.ErrorMessage = string.Format("{0} accepts boolean values only", FieldName);
                    // Matches one or more F or T letters, optionally followed by lowercase "alse"
                    // or "rue". So "False", "t" and "FFalse" match, but "FALSE" does not.
                    this.ValidationExpression = "^([Ff]+(alse)?|[Tt]+(rue)?)$";
                    this.ToolTip = "accepts only the following text: true, True, false, False";
                    break;
            }
        }




        /// <summary>
        /// Reports the framework control type regardless of what MarkUpElementName has been set to.
        /// </summary>
        public override string FullTypeName
        {
            get
            {
                return "System.Web.UI.WebControls.RegularExpressionValidator";
            }
        }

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

        public string ValidationExpression
        {
            get
            {
                return GetAttributeValue("ValidationExpression");
            }
            set
            {
                SetAttributeValue("ValidationExpression", value);
            }
        }
    }
}
