/*
 * Named membership entry for a server that adds an integer TypeId. The id is written as an XML
 * attribute and as a data-contract member, beside what MembershipAttribute already carries.
 */
using AlleNor.Modelling;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Configuration
{
    /// <summary>
    /// Name class specialized to represent server names 
    /// </summary> 
    [Serializable]
    [XmlInclude(typeof(MembershipAttribute))]
    [DataContract]
    public class ServerName : MembershipAttribute
    {
        private int _TypeId;

        [DataMember]
        [XmlAttribute]
        public virtual int TypeId
        {
            get { return _TypeId; }
            set { _TypeId = value; }
        }

        public ServerName()
        {
        }

        /// <summary>
        /// serverNameId is stored as the inherited MembershipId, so it is the same identifier
        /// CatalogName uses for its own id.
        /// </summary>
        public ServerName(int serverNameId, string name, string description, int typeId)
        {
            base.MembershipId = serverNameId;
            base.Name = name;
            base.Description = description;
            this.TypeId = typeId;
        }
    }
}
