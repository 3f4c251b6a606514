/*
 * Describes an ASP.NET RangeValidator element for generated markup, built from a class field's
 * type name. GetRangeValidator maps the type name to a validation type and to minimum and maximum
 * strings. It returns a validator only when both bounds exist, so decimal, long, string and
 * unlisted types get none. The Type, MinimumValue and MaximumValue values are stored as markup
 * attributes through the base attribute methods.
 */
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{
    public class ASPRangeValidator : ASPBaseValidator
    {
        #region ValidationTypes enum
        public enum ValidationTypes
        {
            None,
            String,
            Integer,
            Double,
            Date,
            Currency
        }
        #endregion

        /// <summary>
        /// On the first read, fills in the RangeValidator type name when the base value is null;
        /// later reads return the stored value.
        /// </summary>
        public override string FullTypeName
        {
            get
            {
                if (base.FullTypeName == null)
                {
                    base.FullTypeName = "System.Web.UI.WebControls.RangeValidator";
                }
                return base.FullTypeName;
            }
        }

        #region string MarkUpElementName
        private string _MarkUpElementName = "asp:RangeValidator";
        /// <summary>
        /// The default value is "asp:RangeValidator"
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
        #endregion

        #region string Type
        /// <summary>
        /// Gets or sets the type of the value to be validated. One of the ValidationTypes enum.
        /// </summary>
        public string Type
        {
            get
            {
                return GetAttributeValue("Type");
            }

            set
            {
                SetAttributeValue("Type", value);
            }
        }
        #endregion

        #region string MinimumValue
        /// <summary>
        /// Gets or sets the minimum value of the validation range. Its type depends on the 'Type' of ASPRangeValidator
        /// </summary>
        public string MinimumValue
        {
            get
            {
                return GetAttributeValue("MinimumValue");
            }

            set
            {
                SetAttributeValue("MinimumValue", value);
            }
        }
        #endregion

        #region string MaximumValue
        /// <summary>
        /// Gets or sets the maximum value of the validation range. Its type depends on the 'Type' of ASPRangeValidator
        /// </summary>
        public string MaximumValue
        {
            get
            {
                return GetAttributeValue("MaximumValue");
            }

            set
            {
                SetAttributeValue("MaximumValue", value);
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// Used only by the public constructor. It sets the ID, for example "vldRgAge" for field
        /// "Age", runs the control at the server, and adds an asterisk text child as the
        /// validator's displayed content.
        /// </summary>
        private ASPRangeValidator(string fieldName, string controlToValidate)
            : base(fieldName)
        {
            this.ID = "vldRg" + fieldName;
            this.runat = "server";
            this.ControlToValidate = controlToValidate;
            this.Children.Add(new TEXTLiteral("*"));
        }

        /// <summary>
        /// The max argument comes before min here. The ErrorMessage and ToolTip get the same text,
        /// for example "Age accepts only Integer types ranging from '-32768' to '32767'".
        /// </summary>
        public ASPRangeValidator(string FieldName, string controlToValidate, ValidationTypes validationType, string maxValue, string minValue)
            : this(FieldName, controlToValidate)
        {
            this.ErrorMessage = string.Format("{0} accepts only {3} types ranging from '{1}' to '{2}'", FieldName, minValue, maxValue, validationType);
            this.ToolTip = string.Format("{0} accepts only {3} types ranging from '{1}' to '{2}'", FieldName, minValue, maxValue, validationType);
            this.Type = validationType.ToString();
            this.MaximumValue = maxValue;
            this.MinimumValue = minValue;
        }
        #endregion

        #region GetRangeValidator method
        /// <summary>
        /// Returns null unless both bounds are non-empty. GetValidationType never returns None, so
        /// in practice only the bounds decide. The validator is named after the field's property
        /// name.
        /// </summary>
        public static ASPRangeValidator GetRangeValidator(ClassField cf, string controlToValidate)
        {
            ASPRangeValidator aspRangeValidator;

            ValidationTypes vt = GetValidationType(cf.TypeName);

            string minStr;
            string maxStr;
            GetMinMax(cf, out minStr, out maxStr);

            if (vt != ValidationTypes.None && !string.IsNullOrEmpty(minStr) && !string.IsNullOrEmpty(maxStr))
            {
                aspRangeValidator = new ASPRangeValidator(cf.NameAsProperty, controlToValidate, vt, maxStr, minStr);
                aspRangeValidator.MetaDataType = cf.TypeName;
            }
            else
            {
                aspRangeValidator = null;
            }

            return aspRangeValidator;
        }
        #endregion

        #region GetMinMax method
        /// <summary>
        /// Sets both bounds to null for every type that should get no range, including decimal,
        /// long and any unlisted type.
        /// </summary>
        private static void GetMinMax(ClassField cf, out string min, out string max)
        {
            switch (cf.TypeName)
            {
                case "DateTime":
                    // The quoted slashes are literal, so with the invariant culture this gives
                    // "0001/01/01" to "9999/12/31" whatever the current culture is.
                    min = DateTime.MinValue.ToString("yyyy'/'MM'/'dd", CultureInfo.InvariantCulture);
                    max = DateTime.MaxValue.ToString("yyyy'/'MM'/'dd", CultureInfo.InvariantCulture);
                    break;

                case "Decimal":
                case "decimal":
                    min = null;
                    max = null;
                    break;

                case "Double":
                case "double":
                    // Double fields use the Single range, written with "F0" as whole numbers
                    // without decimals.
                    min = Single.MinValue.ToString("F0");
                    max = Single.MaxValue.ToString("F0");
                    break;

                case "Single":
                case "float":
                    min = Single.MinValue.ToString("F0");
                    max = Single.MaxValue.ToString("F0");
                    break;

                case "Int32":
                case "int":
                    min = Int32.MinValue.ToString();
                    max = Int32.MaxValue.ToString();
                    break;

                case "Int64":
                case "long":
                    min = null;
                    max = null;
                    break;

                case "Int16":
                case "short":
                    min = Int16.MinValue.ToString();
                    max = Int16.MaxValue.ToString();
                    break;

                case "Byte":
                case "byte":
                    min = Byte.MinValue.ToString();
                    max = Byte.MaxValue.ToString();
                    break;

                default:
                    min = null;
                    max = null;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Maps .NET and C# type names to validator types. Any name not listed, including "long",
        /// becomes String, which GetMinMax then pairs with null bounds.
        /// </summary>
        public static ValidationTypes GetValidationType(string typeName)
        {
            ValidationTypes vt;

            switch (typeName)
            {
                case "DateTime":
                    vt = ValidationTypes.Date;
                    break;

                case "Decimal":
                case "decimal":
                    vt = ValidationTypes.Currency;
                    break;

                case "Double":
                case "double":
                case "Single":
                case "float":
                    vt = ValidationTypes.Double;
                    break;

                case "Int32":
                case "int":
                case "Int16":
                case "short":
                case "Byte":
                case "byte":
                    vt = ValidationTypes.Integer;
                    break;

                default:
                    vt = ValidationTypes.String;
                    break;
            }

            return vt;
        }
    }
}
