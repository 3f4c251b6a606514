/*
 * Models an asp:QueryStringParameter element whose properties all read and write markup
 * attributes, so an attribute exists only once its property is set. The constructor always sets
 * Name and Type, but sets DefaultValue, Direction and QueryStringField only when they are
 * non-empty. Type passes through GetCompatibleTypeCode, which maps "Guid" to "Object".
 */
namespace AlleNor.Modelling.MetaData
{
    public class ASPObjectDataSourceQueryStringParameter : MarkUp
    {
        string _MarkUpElementName = "asp:QueryStringParameter";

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

        public override string IdentityAttributeName
        {
            // Null, because this element has no identity attribute.
            get { return null; }
        }

        public string QueryStringField
        {
            get { return GetAttributeValue("QueryStringField"); }
            set { SetAttributeValue("QueryStringField", value); }
        }

        public string Name
        {
            get { return GetAttributeValue("Name"); }
            set { SetAttributeValue("Name", value); }
        }

        public string Type
        {
            get { return GetAttributeValue("Type"); }
            // Stores the mapped type code, so assigning "Guid" makes the getter return "Object".
            set { SetAttributeValue("Type", GetCompatibleTypeCode(value)); }
        }

        public string DefaultValue
        {
            get { return GetAttributeValue("DefaultValue"); }
            set { SetAttributeValue("DefaultValue", value); }
        }

        public string Direction
        {
            get { return GetAttributeValue("Direction"); }
            set { SetAttributeValue("Direction", value); }
        }

        public ASPObjectDataSourceQueryStringParameter(string name, string type, string defaultValue, string direction, string queryStringField)
        {
            Name = name;
            Type = type;
            // Null or empty optional values leave the attribute unset rather than writing an empty
            // one.
            if (!string.IsNullOrEmpty(defaultValue))
            {
                DefaultValue = defaultValue;
            }
            if (!string.IsNullOrEmpty(direction))
            {
                Direction = direction;
            }
            if (!string.IsNullOrEmpty(queryStringField))
            {
                QueryStringField = queryStringField;
            }
        }

        // Until Full clr types are a part of the meta-mapping - we will use a few simple work arounds to maximize integration
        public static string GetCompatibleTypeCode(string typeName)
        {
            // Only "Guid" is rewritten; every other name, null included, is returned unchanged.
            switch (typeName)
            {
                case "Guid":
                    return "Object";
                default:
                    return typeName;
            }
        }
    }
}
