using System.Xml.Serialization;
using System.Runtime.Serialization;
using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration
{
    /// <summary>
    /// Represents a group of SubObjectName types
    /// </summary>
    [XmlInclude(typeof(Group<System.Collections.Generic.List<SubObjectName>, SubObjectName>))]
    [DataContract(Name = "SubObjectNames", Namespace = "AlleNor.DBMS.Configuration")]
    [XmlInclude(typeof(NameGroup<SubObjectName>))]
    public class SubObjectNames : NameGroup<SubObjectName>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubObjectNames"/> class.
        /// </summary>
        public SubObjectNames()
        {
        }
    }
}
