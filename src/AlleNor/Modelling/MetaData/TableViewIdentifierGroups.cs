using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Represents a container for a grouping of Collection items that are to be considered
    /// in a single container or group. This class also provides an XmlAttribute properties so that the
    /// container can be serilized when encapsulated by another class that contains a Groups property.
    /// </summary>
    [XmlInclude(typeof(TableViewIdentifier))]
    public class TableViewIdentifierGroups : Groups<TableViewIdentifier>
    {
        public TableViewIdentifierGroups(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. XmlInclude registers the item
        /// type for serialization.
        /// </summary>
        public TableViewIdentifierGroups()
        {
        }
    }
}
