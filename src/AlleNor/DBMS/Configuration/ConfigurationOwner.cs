using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration
{    
    /// <summary>
    /// Defines the unique enterprise-wide identifyable organizations by a Key.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ConfigurationOwner", Namespace = "AlleNor.DBMS.Configuration")]
    [XmlInclude(typeof(AlleNor.Modelling.Attribute))]
    public class ConfigurationOwner : AlleNor.Modelling.Attribute
    {
        /// <summary>
        /// Default is Guid.Empty until assigned; nothing here requires it to be unique.
        /// </summary>
        Guid _Key;
        int _ConfigurationOwnerId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationOwner"/> class.
        /// </summary>
        public ConfigurationOwner()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationOwner"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="shortName">Name of the short.</param>
        /// <param name="configurationOwnerId">The configuration owner id.</param>
        public ConfigurationOwner(Guid key, string shortName,  int configurationOwnerId)
            : base()
        {
            // Set through virtual properties, so subclass overrides run while the object is being
            // constructed.
            this.Key = key;
            this.ShortName = shortName;
            this.ConfigurationOwnerId = configurationOwnerId;
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        [XmlAttribute]
        [DataMember]
        public virtual Guid Key
        {
            get { return this._Key; }
            set { this._Key = value; }
        }
       
        /// <summary>
        /// Gets or sets the unique acronym.
        /// </summary>
        /// <value>
        /// The short name.
        /// </value>
        [DataMember]
        [XmlAttribute]
        public virtual string ShortName
        {
            // ShortName is the base Name itself, so setting either changes both, and both appear
            // in the XML.
            get { return base.Name; }
            set { base.Name = value; }
        }

        /// <summary>
        /// Gets or sets the id assigned by the database to this entity.
        /// </summary>
        /// <value>
        /// The configuration owner id.
        /// </value>
        [DataMember]
        [XmlAttribute]
        public virtual int ConfigurationOwnerId
        {
            get { return this._ConfigurationOwnerId; }
            set { this._ConfigurationOwnerId = value; }
        }

    }
}
