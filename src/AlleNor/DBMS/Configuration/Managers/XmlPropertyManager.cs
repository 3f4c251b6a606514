using System;
using System.Collections.Generic;
using System.Linq;
using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration.Managers
{
    /// <summary>
    /// Keeps the four name registries and the property table in memory. Changes reach disk only
    /// through Flush, and Load reads each collection back from files in StoreLocation.
    /// </summary>
    public class XmlPropertyManager : IPropertyManagerClient, IPropertyManager
    {
        int _OwnerId;
        Properties _Properties;
        ServerNames _ServerNames;
        CatalogNames _CatalogNames;
        ObjectNames _ObjectNames;
        SubObjectNames _SubObjectNames;
        bool _HasPendingChanges;
        IO.ObjectReaderWriter _ReaderWriter;
        string _StoreLocation;
        bool _hasFailedToLoadAny;

        /// <summary>
        /// Gets or sets the configuration name; not used by this manager.
        /// </summary>
        public string ConfigurationName
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Gets or sets the location where configurations reside.
        /// </summary>
        /// <value>
        /// The store location.
        /// </value>
        public string StoreLocation
        {
            get { return this._StoreLocation; }
            set { this._StoreLocation = value; }
        }

        /// <summary>
        /// Gets an indicator if there were any pending changes that had not been saved.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has pending changes; otherwise, <c>false</c>.
        /// </value>
        public virtual bool HasPendingChanges
        {
            get { return this._HasPendingChanges; }
        }

        /// <summary>
        /// Gets or sets the owner id.
        /// </summary>
        /// <value>
        /// The owner id.
        /// </value>
        public int OwnerId
        {
            get { return _OwnerId; }
            set { _OwnerId = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has failed to load anything.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has failed to load any; otherwise, <c>false</c>.
        /// </value>
        public bool HasFailedToLoadAny
        {
            get { return this._hasFailedToLoadAny; }
        }
        #region Load-Generate Methods

        /// <summary>
        /// This constructor leaves every collection null, so GetProperty and SaveProperty throw
        /// until StoreLocation is set and Initialize is called.
        /// </summary>
        public XmlPropertyManager()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlPropertyManager"/> class.
        /// </summary>
        /// <param name="folderLocation">The folder location.</param>
        public XmlPropertyManager(string folderLocation)
        {
            InputValidator.ArgumentNullOrEmptyCheck(folderLocation, "folderLocation");

            this._StoreLocation = folderLocation;
            // Initialize is called after the location is set, because the reader/writer it creates
            // is bound to that location.
            this.Initialize();
        }

        /// <summary>
        /// initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Calling this again discards every in-memory collection and any unflushed change.
            this._Properties = new Properties();
            this._ServerNames = new ServerNames();
            this._CatalogNames = new CatalogNames();
            this._ObjectNames = new ObjectNames();
            this._SubObjectNames = new SubObjectNames();            
            this._ReaderWriter = new IO.ObjectReaderWriter(this._StoreLocation);

            // The file names are fixed here; Load reads each collection by this name, and Flush
            // writes each one under it.
            this._CatalogNames.Name = ObjectCollectionNames.GetFileName("CatalogNames");
            this._ObjectNames.Name = ObjectCollectionNames.GetFileName("ObjectNames");
            this._Properties.Name = ObjectCollectionNames.GetFileName("Properties");
            this._ServerNames.Name = ObjectCollectionNames.GetFileName("ServerNames");
            this._SubObjectNames.Name = ObjectCollectionNames.GetFileName("SubObjectNames");
        }

        #endregion

        #region Save Methods
        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid { get; set; }

        /// <summary>
        /// Saves the specified activity set.
        /// </summary>
        /// <param name="activities">The activities.</param>
        /// <returns></returns>
        public bool Save(IList<PropertyActivityInfo> activities)
        {
            bool saved = false;
            
            if (activities == null)
            {
                return saved;
            }
            // Activities are applied in SequenceId order, so a later activity on the same property
            // overwrites an earlier one.
            activities.OrderBy(p => p.SequenceId)
                .ToList()
                .ForEach(p => 
                    { 
                        this.SaveProperty(p.ServerName, p.CatalogName, p.ObjectName, p.SubObjectName, p.Name, p.Description, p.TextValue, p.BinaryValue); 
                    });

            // Returns true even for an empty list. An exception from SaveProperty reaches the
            // caller with earlier activities already applied.
            saved = true;

            return saved;
        }

        /// <summary>
        /// Saves any pending changes and system state.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <returns></returns>
        public bool Flush(out List<Exception> errors)
        {
            bool saved = false;

            // Collections are written in a fixed order, and the first failure stops the rest, so
            // files already written stay on disk.
            try
            {
                if (this._CatalogNames != null)
                {
                    this._ReaderWriter.Write(this._CatalogNames);
                }
                if (this._ObjectNames != null)
                {
                    this._ReaderWriter.Write(this._ObjectNames);
                }
                if (this._ServerNames != null)
                {
                    this._ReaderWriter.Write(this._ServerNames);
                }
                if (this._SubObjectNames != null)
                {
                    this._ReaderWriter.Write(this._SubObjectNames);
                }
                if (this._Properties != null)
                {
                    this._ReaderWriter.Write(this._Properties);
                }
                saved = true;
                // errors is null on success and holds one exception on failure.
                errors = null;
            }
            catch (Exception exc)
            {
                errors = new List<Exception>(1);
                errors.Add(exc);
            }
            // The pending flag is cleared even when a write failed, so HasPendingChanges cannot
            // show an unsaved failure.
            this._HasPendingChanges = false;

            return saved;
        }
        #endregion
        

        #region Load Methods

        /// <summary>
        /// Loads everything.
        /// </summary>
        public void Load()
        {
            // A collection that cannot be read keeps its current in-memory contents and sets the
            // failure flag. That flag is never cleared, even by a later successful load.
            if (this._CatalogNames != null)
            {
                var lct = this._ReaderWriter.ReadNamedObject<CatalogNames>(_CatalogNames.Name);
                if(lct != null)
                {
                    this._CatalogNames = lct;
                }else
                {
                    this._hasFailedToLoadAny = true;
                }                
            }
            if (this._ObjectNames != null)
            {
                var lct = this._ReaderWriter.ReadNamedObject<ObjectNames>(_ObjectNames.Name);
                if (lct != null)
                {
                    this._ObjectNames = lct;
                }
                else
                {
                    this._hasFailedToLoadAny = true;
                }
            }
            if (this._ServerNames != null)
            {
                var lct = this._ReaderWriter.ReadNamedObject<ServerNames>(_ServerNames.Name);
                if (lct != null)
                {
                    this._ServerNames = lct;
                }
                else
                {
                    this._hasFailedToLoadAny = true;
                }
            }
            if (this._SubObjectNames != null)
            {
                var lct = this._ReaderWriter.ReadNamedObject<SubObjectNames>(_SubObjectNames.Name);
                if (lct != null)
                {
                    this._SubObjectNames = lct;
                }
                else
                {
                    this._hasFailedToLoadAny = true;
                }
            }
            if (this._Properties != null)
            {
                var lct = this._ReaderWriter.ReadNamedObject<Properties>(_Properties.Name);
                if (lct != null)
                {
                    this._Properties = lct;
                }
                else
                {
                    this._hasFailedToLoadAny = true;
                }
            }
        }

        /// <summary>
        /// Loads the specified collection name.
        /// </summary>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="data">The data.</param>
        public void Load(string collectionName, string data)
        {
            InputValidator.ArgumentNullOrEmptyCheck(collectionName, "collectionName");

            // Null or empty data leaves the collection as it is, and an unknown collectionName is
            // ignored without error.
            if (!string.IsNullOrEmpty(data))
            {
                switch (collectionName)
                {
                    case "CatalogNames":
                        _CatalogNames = (CatalogNames)AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(CatalogNames));
                        break;
                    case "ObjectNames":
                        _ObjectNames = (ObjectNames)AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(ObjectNames));
                        break;
                    case "Properties":
                        _Properties = (Properties)AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(Properties));
                        break;
                    case "ServerNames":
                         _ServerNames = (ServerNames)AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(ServerNames));
                        break;
                    case "SubObjectNames":
                         _SubObjectNames = (SubObjectNames)AlleNor.Serialization.XmlSerializer.Deserialize(data, typeof(SubObjectNames));
                        break;
               }
           }
        }
        #endregion

        #region Property-Value CRUD Methods
        /// <summary>
        /// Gets a property value without user info
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="subObjectName">Name of the sub object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public Property GetProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName)
        {
            // Each name is resolved through its own registry; the server, catalog and object
            // getters pass null for the levels they do not use.
            int serverid = this._ServerNames.GetMembershipId(serverName);
            int catalogid = this._CatalogNames.GetMembershipId(catalogName);
            int objectid = this._ObjectNames.GetMembershipId(objectName);
            int subobjectid = this._SubObjectNames.GetMembershipId(subObjectName);

            var prop = this._Properties[serverid, catalogid, objectid, subobjectid, propertyName];
            return prop;
        }

        /// <summary>
        /// Gets the Property by the membership id.
        /// </summary>
        /// <remarks>
        /// Useful in maintenance applications where you can load all of the property info into
        /// a grid and allow the user to select and item, is one of the reasons membership ids are provided.
        /// </remarks>
        /// <param name="membershipId">The membership id.</param>
        /// <returns></returns>
        public Property GetProperty(int membershipId)
        {
            return this._Properties.GetById(membershipId);
        }

        /// <summary>
        /// Gets a server property value
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public Property GetServerProperty(string serverName, string propertyName)
        {
            return this.GetProperty(serverName, null, null, null, propertyName);
        }

        /// <summary>
        /// Gets the catalog property.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public Property GetCatalogProperty(string serverName, string catalogName, string propertyName)
        {
            return this.GetProperty(serverName, catalogName, null, null, propertyName);
        }

        /// <summary>
        /// Gets the object property.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public Property GetObjectProperty(string serverName, string catalogName, string objectName, string propertyName)
        {
            return this.GetProperty(serverName, catalogName, objectName, null, propertyName);
        }

        /// <summary>
        /// Saves a property.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="textValue">The text value.</param>
        /// <param name="binaryValue">The binary value.</param>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        /// <remarks>
        /// looks the property up by its membership id and adds a new property with that id
        /// if none exists yet.
        /// </remarks>
        public Property SaveProperty(int id, string textValue, byte[] binaryValue, string description)
        {           
            // Inserts a property that has only the given id, with no server, catalog or object
            // ids, when none exists yet.
            Property property = this._Properties.GetById(id);

            if (property == null)
            {
                property = new Property();
                property.MembershipId = id;
                this._Properties.Items.Add(property);
            }

            property.Set(textValue, binaryValue, description);
            this._HasPendingChanges = true;
            return property;
        }

        /// <summary>
        /// Saves a property.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="subObjectName">Name of the sub object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyDescription">The property description.</param>
        /// <param name="propertyTextValue">The property text value.</param>
        /// <param name="propertyBinaryValue">The property binary value.</param>
        /// <returns></returns>
        public Property SaveProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName, string propertyDescription, string propertyTextValue, byte[] propertyBinaryValue)
        {
            //get membership ids for the specified property names
            int serverid = this._ServerNames.GetMembershipId(serverName);
            int catalogid = this._CatalogNames.GetMembershipId(catalogName);
            int objectid = this._ObjectNames.GetMembershipId(objectName);
            int subobjectid = this._SubObjectNames.GetMembershipId(subObjectName);

            //attempt to find the property if it exists to be updated
            var prop = this._Properties[serverid, catalogid, objectid, subobjectid, propertyName];
            
            //if found, update, else insert a new one
            if (prop == null)
            {
                // -1 is passed as the initial id, and AssignNewMembershipId runs only after the
                // item has been added to the collection.
                prop = new Property(-1, propertyName, propertyDescription, serverid, catalogid,  objectid,  subobjectid, 
                    propertyTextValue, propertyBinaryValue, this.OwnerId);

                this._Properties.Items.Add(prop);
                this._Properties.AssignNewMembershipId(prop);
            }
            else
            {
                prop.Set(propertyTextValue, propertyBinaryValue, propertyDescription);
            }
            // Marks pending changes for both insert and update; nothing is written until Flush.
            this._HasPendingChanges = true;

            return prop;
        }

        /// <summary>
        /// saves a server property.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyDescription">The property description.</param>
        /// <param name="propertyTextValue">The property text value.</param>
        /// <param name="propertyBinaryValue">The property binary value.</param>
        /// <returns></returns>
        public Property SaveServerProperty(string serverName, string propertyName, string propertyDescription, string propertyTextValue, byte[] propertyBinaryValue)
        {
            return this.SaveProperty(serverName, null, null, null, propertyName, propertyDescription, propertyTextValue, propertyBinaryValue);
        }

        /// <summary>
        /// saves a catalog property.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyDescription">The property description.</param>
        /// <param name="propertyTextValue">The property text value.</param>
        /// <param name="propertyBinaryValue">The property binary value.</param>
        /// <returns></returns>
        public Property SaveCatalogProperty(string serverName, string catalogName, string propertyName, string propertyDescription, string propertyTextValue, byte[] propertyBinaryValue)
        {
            return this.SaveProperty(serverName, catalogName, null, null, propertyName, propertyDescription, propertyTextValue, propertyBinaryValue);
        }

        /// <summary>
        /// saves an object property.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyDescription">The property description.</param>
        /// <param name="propertyTextValue">The property text value.</param>
        /// <param name="propertyBinaryValue">The property binary value.</param>
        /// <returns></returns>
        public Property SaveObjectProperty(string serverName, string catalogName, string objectName, string propertyName, string propertyDescription, string propertyTextValue, byte[] propertyBinaryValue)
        {
            return this.SaveProperty(serverName, catalogName, objectName, null, propertyName, propertyDescription, propertyTextValue, propertyBinaryValue);
        }

        /// <summary>
        /// removes a property by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public Property RemoveProperty(int id)
        {
            var p = this.GetProperty(id);
            if (p != null)
            {
                this._Properties.Remove(p);
                this._HasPendingChanges = true;
            }
            return p;
        }

        /// <summary>
        /// Removes a property by values.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="subObjectName">Name of the sub object.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public Property RemoveProperty(string serverName, string catalogName, string objectName, string subObjectName, string propertyName)
        {
            var p = this.GetProperty(serverName, catalogName, objectName, subObjectName, propertyName);
            if (p != null)
            {
                this._Properties.Remove(p);
                this._HasPendingChanges = true;
            }
            return p;
        }

        /// <summary>
        /// Gets properties applied to an object on a particular server.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="catalogName">Name of the catalog.</param>
        /// <param name="objectName">Name of the object.</param>
        /// <param name="subObjectName">Name of the sub object.</param>
        /// <returns></returns>
        public List<Property> GetProperties(string serverName, string catalogName, string objectName, string subObjectName)
        {
            // A null or empty name becomes -1 here instead of being looked up, unlike GetProperty,
            // which always passes the name to the registry.
            int serverid = string.IsNullOrEmpty(serverName) ? -1 : this._ServerNames.GetMembershipId(serverName);
            int catalogid = string.IsNullOrEmpty(catalogName) ? -1 : this._CatalogNames.GetMembershipId(catalogName);
            int objectid = string.IsNullOrEmpty(objectName) ? -1 : this._ObjectNames.GetMembershipId(objectName);
            int subobjectid = string.IsNullOrEmpty(subObjectName) ? -1 : this._SubObjectNames.GetMembershipId(subObjectName);

            var pcol = this._Properties[serverid, catalogid, objectid, subobjectid];
            return pcol;
        }

        /// <summary>
        /// Removes a series of properties by id.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <remarks>
        /// since manager clients will typically/most often be interested in end results
        /// they can hold a collection of changed membership ids and make a single request to
        /// the manager.
        /// </remarks>
        public void RemoveProperties(int[] ids)
        {
            // Ids with no matching property are skipped without error.
            if (ids != null && ids.Length > 0)
            {
                foreach (var id in ids)
                {
                    this.RemoveProperty(id);
                }
            }
        }
        #endregion
    }
}
