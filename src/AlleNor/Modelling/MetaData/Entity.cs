using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor.Modelling.GenerationManagement;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Describes a business entity
    /// </summary>
    [Serializable]
    public class Entity : Attribute
    {
        /// <summary>
        /// A wrapper for the Table
        /// </summary>      
        private List<TableView> _Tables;

        /// <summary>
        /// A wrapper for the stored procedures
        /// </summary>      
        private List<StoredProcedure> _StoredProcedures;

        /// <summary>
        /// A wrapper for the C# classes based on a given entity
        /// </summary>      
        private List<RuntimeClass> _Classes;

        /// <summary>
        /// The group name to which the business entity has been assigned
        /// </summary>      
        private string _GroupName;        

        /// <summary>
        /// Gets or sets the short name ususally used to identify a table
        /// </summary>             
        private string _ShortName;

         /// <summary>
         /// Gets or sets the short name ususally used to identify a table
         /// </summary>
        [XmlAttribute("SName")]
        public string ShortName
        {
            get
            {
                return this._ShortName;
            }
            set
            {
                this._ShortName = value;
            }
        }

        /// <summary>
        /// Identifies the group name to which a business entity has been assigned
        /// </summary>      
        [XmlAttribute("GN")]
        public string GroupName
        {
            get
            {
                return this._GroupName;
            }
            set
            {
                this._GroupName = value;
            }
        }

        /// <summary>
        /// A collection of baby tables
        /// </summary>      
        [XmlArray("Tables"), XmlArrayItem("Table", typeof(TableView))]        
        public List<TableView> Tables
        {
            get
            {
                return this._Tables;
            }
            set
            {
                this._Tables = value;
            }
        }

        /// <summary>
        /// A collection of baby stored procedures
        /// </summary>      
        [XmlArray("StoredProcedures")]
        [XmlArrayItem("StoredProcedure", typeof(StoredProcedure))]
        public List<StoredProcedure> StoredProcedures
        {
            get
            {
                return this._StoredProcedures;
            }
            set
            {
                this._StoredProcedures = value;
            }
        }


        /// <summary>
        /// A collection of classes compiled for this entity
        /// </summary>
        [XmlArray("Classes")]
        [XmlArrayItem("Class", typeof(RuntimeClass))]
        public List<RuntimeClass> Classes
        {
            get
            {
                return this._Classes;
            }
            set
            {
                this._Classes = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the entity class.
        /// </summary>
        public Entity()
        {
            this._Tables = new List<TableView>(3);
            this._StoredProcedures = new List<StoredProcedure>(5);
            this._Classes = new List<RuntimeClass>(3);
        }

        public Entity(string name) : this()
        {
            // Name is inherited from the base class, not from any member declared here.
            this.Name = name;            
        }

        /// <summary>
        /// Gets a table by table name
        /// </summary>
        /// <param name="tableName">The simple name of the table  e.g. Personnel.CompanyPartner</param>
        /// <param name="schemaName">The database schema instance name e.g. "dbo"</param>
        public TableView GetTable(string tableName, string schemaName)
        {

            TableView hit = null;

            // Both the name and the schema must match exactly, so the same table name under
            // another schema is a different table.
            System.Predicate<TableView> match = delegate(TableView t)
            {
                return t.Name == tableName && t.Schema == schemaName; ;
            };

            // List.Find returns null when no table matches, and it returns only the first table
            // when duplicates exist.
            hit = this._Tables.Find(match);
            return hit;
        }

        public RuntimeClass GetClass(string className, string classNamespace, ClassTypes classType) 
        {
            RuntimeClass rt = null;
            foreach (RuntimeClass item in this.Classes)
            {
                // The match is ordinal and case-sensitive on both the name and the namespace, and
                // only the first matching class is returned. Null is returned when nothing
                // matches.
                if (item.Type == classType && item.Name.Equals(className, StringComparison.Ordinal) && item.Namespace.Equals(classNamespace, StringComparison.Ordinal))
                {
                    rt = item;
                    break;
                }
            }

            return rt;
        }

    }
}
