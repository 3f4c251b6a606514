using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor;
using AlleNor.Modelling;

namespace AlleNor.DBMS.MetaData
{
    /// <summary>
    /// Represents a relationship between two tables in a RDBMS
    /// </summary>
    [Serializable]
    public class DBRelationship : AlleNor.Modelling.Attribute
    {
        string _EntityName;
        string _TableName;
        string _TableSchema;
        TableRelationshipTypes _Type;
        List<ColumnPair> _IncludedColumns;
        ObjectName _OwnerObject;
        RelationshipReasonTypes _Reason;
        string _CoRelationId;

        /// <summary>
        /// Initializes a new instance of the <see cref="DBRelationship"/> class.
        /// </summary>
        public DBRelationship()
        {
            // The list is created here so that GetIncludedColumnNames and IsMatchingName work on a
            // new instance; a capacity of 5 is only an initial size.
            this._IncludedColumns = new List<ColumnPair>(5);
            // Relationships built through this constructor count as custom defined unless a caller
            // or the XML sets Reason otherwise.
            this._Reason = RelationshipReasonTypes.CustomDefined;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DBRelationship"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">identifier token.</param>
        /// <param name="tableName">secondary table name.</param>
        /// <param name="tableSchema">schema name of the secondary table.</param>
        /// <param name="type">cardinality type.</param>
        /// <param name="entityName">entity name.</param>
        /// <param name="ownerObject">The owner object.</param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public DBRelationship(string name, string id, string tableName, string tableSchema, TableRelationshipTypes type, string entityName, ObjectName ownerObject)
            : this(name, id, tableName, tableSchema, type, entityName) 
        {
            // OwnerObject is set after the chained constructor has validated and assigned every
            // other field.
            this._OwnerObject = ownerObject;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DBRelationship"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">identifier.</param>
        /// <param name="tableName">secondary table name.</param>
        /// <param name="tableSchema">schema name of the secondary table.</param>
        /// <param name="type">cardinality type.</param>
        /// <param name="entityName">entity name.</param>
        /// <remarks>
        ///  The OwnerObject property is automatically set later by the relationship repository.
        /// </remarks>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public DBRelationship(string name, string id, string tableName, string tableSchema, TableRelationshipTypes type, string entityName)
            : this()
        {
            // All five strings must be non-empty; the first one that fails throws
            // ArgumentException carrying the parameter name, before any field is assigned.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id");
            }
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("tableName");
            }
            if (string.IsNullOrEmpty(tableSchema))
            {
                throw new ArgumentException("tableSchema");
            }
            if (string.IsNullOrEmpty(entityName))
            {
                throw new ArgumentException("entityName");
            }
            base.Name = name;
            base.Id = id;
            this._TableName = tableName;
            this._TableSchema = tableSchema;
            this._Type = type;
            this._EntityName = entityName;
        }

        /// <summary>
        /// copy constructor supporting a variation in entity name and also respecting that of the source object<see cref="DBRelationship" />
        /// </summary>
        /// <param name="itemToClone">object to replicate</param>
        /// <param name="entityName">new entity name</param>
        public DBRelationship(DBRelationship itemToClone, string entityName)
        {
            // This constructor does not chain to the default one, so IncludedColumns comes only
            // from CopyColumnPairs, and Reason and CoRelationId keep their enum and null defaults
            // rather than the source values.
            InputValidator.ArgumentNullCheck(itemToClone, "itemToClone");
            
            base.Name = itemToClone.Name;
            base.Id = itemToClone.Id;
            this.TableName = itemToClone.TableName;
            this.TableSchema = itemToClone.TableSchema;
            this.Type = itemToClone.Type;

            // A null or empty entityName keeps the source's entity name, so passing null gives a
            // plain copy.
            this.EntityName = string.IsNullOrEmpty(entityName)
                                  ? itemToClone.EntityName
                                  : entityName;

            this.IncludedColumns = ColumnPair.CopyColumnPairs(itemToClone.IncludedColumns);
            // The owner is shared by reference with the source, not copied.
            this.OwnerObject = itemToClone.OwnerObject;
        }

        /// <summary>
        /// Gets the included column names as list.
        /// </summary>
        /// <remarks>
        /// included columns are columns that would participate in the query, to be used by the provider, in this relationship dependency.
        /// For instance, Footer{BaseId, Data}, Person{Id, Name, Age), - for persons associated to a footer, the footers data 
        /// column value must figure in the query as part of a search parameter, so as to arrive at the appropriate Person rows.
        /// A mistake here might be to add the base id (primary key) or the forein key Footer.Id to the query - this would wrongly suggest a join.
        /// </remarks>
        public List<string> GetIncludedColumnNames()
        {
            // Returns ColumnName values, while IsMatchingName compares RelatedColumnName; the two
            // sides of a pair serve different purposes.
            var names = new List<string>(this.IncludedColumns.Count);
            foreach (var pair in this.IncludedColumns)
            {
                names.Add(pair.ColumnName);
            }
            return names;
        }

        /// <summary>
        /// must match the entity name of a CDO in its corresponding .config(s).xml file that provides a data provider definition
        /// </summary>
        /// <value>
        /// The entity name.
        /// </value>
        /// <remarks>
        /// The class/concept that owns the secondary table.
        /// </remarks>
        [XmlAttribute]
        public string EntityName
        {
            get { return _EntityName; }
            set { _EntityName = value; }
        }
        
        /// <summary>
        /// Gets or sets the name of the secondary table.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        [XmlAttribute]
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }

        /// <summary>
        /// Gets or sets the schema name of the secondary table.
        /// </summary>
        /// <value>
        /// The schema of the table.
        /// </value>
        [XmlAttribute]
        public string TableSchema
        {
            get { return _TableSchema; }
            set { _TableSchema = value; }
        }

        /// <summary>
        /// Gets or sets the included columns.
        /// </summary>
        /// <value>The included columns.</value>
        /// <remarks>
        /// included columns are columns that would participate in the query, to be used by the provider, in this relationship dependency.
        /// For instance, Footer{BaseId, Data}, Person{Id, Name, Age), - for persons associated to a footer, the footers data 
        /// column value must figure in the query as part of a search parameter, so as to arrive at the appropriate Person rows.
        /// A mistake here might be to add the base id (primary key) or the forein key Footer.Id to the query - this would wrongly suggest a join.
        /// </remarks>
        [XmlArray]
        [XmlArrayItem("ColumnPair", typeof(ColumnPair))]
        public List<ColumnPair> IncludedColumns
        {
            get { return _IncludedColumns; }
            set { _IncludedColumns = value; }
        }

        /// <summary>
        /// Gets or sets the type of the relationship.
        /// </summary>
        /// <value>The type.</value>
        /// <remarks>
        /// indicates the type relationship that exists between the primary record and the secondary records.
        /// </remarks>
        [XmlAttribute]
        public TableRelationshipTypes Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Gets the quotedtablename and schema.
        /// </summary>
        /// <remarks>
        /// the quoted secondary table name with sql schema name - should make a valid ANSI SQL qualification.
        /// </remarks>
        /// <returns></returns>
        public StringBuilder GetQuotedTableNameAndSchema()
        {
            // Brackets each part, so schema dbo and table Person give [dbo].[Person]. Names that
            // already contain ']' are not escaped.
            return new StringBuilder(50).Append('[').Append(TableSchema).Append(']').Append('.').Append('[').Append(TableName).Append(']');
        }

        /// <summary>
        /// Determines whether a dotted name (schema.table.column[.column...]) matches this relationship.
        /// </summary>
        /// <param name="candidateName">The candidate name.</param>
        /// <returns><c>true</c> if the schema and table match and every listed column is a related column of this relationship.</returns>
        public bool IsMatchingName(string candidateName)
        {
            // Throws on a null candidateName; this field access and the comparisons below also
            // assume the schema and table name have been set.
            string[] parts = candidateName.Split('.');
            int matchCount = 0;

            // At least one column part is needed, so a name with only schema and table, such as
            // "dbo.Person", never matches.
            if (parts.Length > 2
                && _TableSchema.Equals(parts[0], StringComparison.OrdinalIgnoreCase)
                && _TableName.Equals(parts[1], StringComparison.OrdinalIgnoreCase))
            {
                for (int i = 2; i < parts.Length; i++)
                {
                    foreach (var pair in _IncludedColumns)
                    {
                        if (pair.RelatedColumnName.Equals(parts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            matchCount++;
                        }
                    }
                }
            }
            // Counts matches over all pairs, so duplicate related columns can make up for a
            // missing one: for "dbo.T.a.b", two pairs both related to a give a count of 2, which
            // meets the required 2.
            return matchCount != 0 && matchCount >= parts.Length - 2;
        }

        /// <summary>
        /// Gets or sets the name and state of the entity that owns this relationship.
        /// </summary>
        /// <value>
        /// The owner entity.
        /// </value>
        /// <remarks>
        /// Use this property to transfer the name and state of the entity class that
        /// concretely owns this dependency down in the service stack.
        /// </remarks>
        public ObjectName OwnerObject { get { return _OwnerObject; } set { _OwnerObject = value; } }

        /// <summary>
        /// Gets or sets the reason this relationship was modelled.
        /// </summary>
        /// <value>The reason.</value>
        [XmlAttribute("R")]
        public RelationshipReasonTypes Reason { get { return _Reason; } set { _Reason = value; } }

        /// <summary>
        /// Gets or sets the co relation id.
        /// </summary>
        /// <value>The co relation id.</value>
        [XmlAttribute("CoR")]
        public string CoRelationId { get { return _CoRelationId; } set { _CoRelationId = value; } }

    }
}
