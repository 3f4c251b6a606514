using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration
{
    /// <summary>
    /// Represents all the types of Relation Database Management Systems supported by this library.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RDMSType : AlleNor.Modelling.Attribute
    {
        #region Private Fields

        /// <summary>
        /// Stored only in this field; the name and description live in the base attribute.
        /// </summary>
        int _RDMSTypeId;
        #endregion        

        /// <summary>
        /// Initializes a new instance of the <see cref="RDMSType"/> class.
        /// </summary>
        public RDMSType()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RDMSType"/> class.
        /// </summary>
        /// <param name="rDMSTypeId">The RDMS type id.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        public RDMSType(int rDMSTypeId, string name, string description)
            : base()
        {
            // Assigned through the virtual property, so a subclass override runs during
            // construction.
            this.RDMSTypeId = rDMSTypeId;
            this.Name = name;
            this.Description = description;
        }

        /// <summary>
        /// Gets or sets the RDMS type id.
        /// </summary>
        /// <value>
        /// The RDMS type id.
        /// </value>
        [XmlAttribute]
        [DataMember]
        public virtual int RDMSTypeId
        {
            get { return this._RDMSTypeId; }
            set { this._RDMSTypeId = value; }
        }
    }
}
