/*
 * Describes an ASP.NET validator as a label-like markup element whose settings are all kept as
 * named markup attributes. Each property reads and writes its attribute directly through
 * GetAttributeValue and SetAttributeValue. The constructor builds on the ASPLabel field-value
 * setup and then adjusts the attributes to suit a validator.
 */
using System.Linq;

namespace AlleNor.Modelling.MetaData
{
    public abstract class ASPBaseValidator : ASPLabel
    {
        public string ControlToValidate
        {
            get
            {
                return this.GetAttributeValue("ControlToValidate");
            }
            set
            {
                this.SetAttributeValue("ControlToValidate", value);
            }
        }
        /// <summary>
        /// Determine whether the message is dynamic or no
        /// Default is dynamic
        /// </summary>
        public string Display
        {
            get
            {
                return this.GetAttributeValue("Display");
            }
            set
            {
                this.SetAttributeValue("Display", value);
            }
        }
        /// <summary>
        /// Values stay plain strings with no parsing, so flags such as this one and SetFocusOnError
        /// are written out exactly as given.
        /// </summary>
        public string EnableClientScript
        {
            get
            {
                return this.GetAttributeValue("EnableClientScript");
            }
            set
            {
                this.SetAttributeValue("EnableClientScript", value);
            }
        }
        public string ErrorMessage
        {
            get
            {
                return this.GetAttributeValue("ErrorMessage");
            }
            set
            {
                this.SetAttributeValue("ErrorMessage", value);
            }
        }
        public string SetFocusOnError
        {
            get
            {
                return this.GetAttributeValue("SetFocusOnError");
            }
            set
            {
                this.SetAttributeValue("SetFocusOnError", value);
            }
        }

        public string ValidationGroup
        {
            get
            {
                return this.GetAttributeValue("ValidationGroup");
            }
            set
            {
                this.SetAttributeValue("ValidationGroup", value);
            }
        }
        /// <summary>
        /// With FieldValue usage and no display text, ASPLabel gives the ID "lblValueOf" plus the
        /// field name (for example, "Price" becomes "lblValueOfPrice") and applies the
        /// LabelValidatorValueOf CSS class.
        /// </summary>
        public ASPBaseValidator(string fieldName)
            : base(fieldName, ASPLabel.LabelUsage.FieldValue, "LabelValidatorValueOf")
        {
            Display = "Dynamic";
            // This must run after the base constructor, because that constructor has already set
            // Text to the field's eval expression.
            MarkUpAttribute.RemoveAttribute<MarkUpAttribute>("Text", InlineAttributes);// removes the text attribute from the control inline attributes
        }
    }

}
