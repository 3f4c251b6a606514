using AlleNor.Modelling;
using System;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Configuration
{
    /// <summary>
    /// Name class specialized to represent Database Catalog (aka Database Name ) 
    /// </summary>   
    [Serializable]
    [XmlInclude(typeof(MembershipAttribute))]
    public class CatalogName : MembershipAttribute
    {
        public CatalogName()
        {
        }

        /// <summary>
        /// The id is stored as the inherited MembershipId.
        /// </summary>
        public CatalogName(int id, string name, string description)
        {
            base.MembershipId = id;
            base.Name = name;
            base.Description = description;
        }
    }
}
