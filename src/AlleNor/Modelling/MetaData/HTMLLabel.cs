/*
 * Pairs a class field with its input web control, and models an HTML label element whose for
 * attribute names the field it labels.
 */
using AlleNor.DBMS.MetaData;
namespace AlleNor.Modelling.MetaData
{
    public class FieldAndControl
    {
        public ClassField Field;
        public ASPInputWebControl Control;
        public FieldAndControl(ClassField field, ASPInputWebControl control)
        {
            Field = field;
            Control = control;
        }
    }

    /// <summary>
    /// The element name defaults to "Label" and can be replaced through the overridden property.
    /// </summary>
    public class HTMLLabel: HTMLElement
    {
        private string _MarkUpElementName = "Label";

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

        /// <summary>
        /// Reads and writes the "for" markup attribute through the base element's attribute
        /// accessors instead of a backing field.
        /// </summary>
        public string For
        {
            get
            {
                return GetAttributeValue("for");
            }
            set
            {
                SetAttributeValue("for", value);
            }
        }

        public HTMLLabel(string fieldName)
        {
            For = fieldName;
        }

        /// <summary>
        /// Id, style and class go to the base element constructor; only the for attribute is set
        /// here.
        /// </summary>
        public HTMLLabel(string fieldName, string Id, string style, string Class)
            : base(Id, style, Class)
        {
            For = fieldName;
        }
    }
}
