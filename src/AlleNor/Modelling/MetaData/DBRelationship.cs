/*
 * Describes a relationship from an entity to a table, identified by schema and table name and a
 * relationship type, plus the column pairs it covers. It is serializable to XML through its
 * attributes. Besides the validating constructor, it offers the pairs' column names, a bracketed
 * "[schema].[table]" name, and a test of whether a dotted name refers to this table and its
 * related columns.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;

namespace AlleNor.Modelling.MetaData
{

    [Serializable]
    public class DBRelationship : Attribute
    {

        private string _EntityName;
        private string _TableName;
        private TableRelationshipTypes _Type;
        private List<ColumnPair> _IncludedColumns;
        private string _TableSchema;

        [XmlAttribute]
        public string EntityName
        {
            get { return _EntityName; }
            set
            {
                _EntityName = value;
            }
        }
        [XmlAttribute]
        public string TableName
        {
            get { return _TableName; }
            set
            {
                _TableName = value;
            }
        }
        [XmlAttribute]
        public string TableSchema
        {
            get { return _TableSchema; }
            set
            {
                _TableSchema = value;
            }
        }
        [XmlArray]
        [XmlArrayItem("ColumnPair", typeof(ColumnPair))]
        public List<ColumnPair> IncludedColumns
        {
            get { return _IncludedColumns; }
            set
            {
                _IncludedColumns = value;
            }
        }
        [XmlAttribute]
        public TableRelationshipTypes Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
            }
        }
        /// <summary>
        /// The parameterless constructor still creates an empty IncludedColumns list, so the other
        /// members can enumerate it without a null check.
        /// </summary>
        public DBRelationship()
        {
            _IncludedColumns = new List<ColumnPair>(5);
        }

        /// <summary>
        /// Every string argument must be non-empty; a null or empty one raises an ArgumentException
        /// carrying its name. Name and Id go to the base members.
        /// </summary>
        public DBRelationship(
            string name,
            string id,
            string tableName,
            string tableSchema,
            TableRelationshipTypes type,
            string entityName) : this()
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name");
            }
            if (String.IsNullOrEmpty(id))
            {
                throw new ArgumentException("id");
            }
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException("tableName");
            }

            if (String.IsNullOrEmpty(tableSchema))
            {
                throw new ArgumentException("tableSchema");
            }

            if (String.IsNullOrEmpty(entityName))
            {
                throw new ArgumentException("entityName");
            }

            this.Name = name;
            this.Id = id;
            this._TableName = tableName;
            this._TableSchema = tableSchema;
            this._Type = type;
            this._EntityName = entityName;

        }
        /// <summary>
        /// Gets a list of the column names related to this relationship.
        /// </summary>
        /// <returns></returns>
        public List<string> GetIncludedColumnNames()
        {
            List<string> columnNames = new List<string>(this.IncludedColumns.Count);
            foreach (ColumnPair pair in this.IncludedColumns)
            {
                columnNames.Add(pair.ColumnName);
            }

            return columnNames;
        }
        /// <summary>
        /// Combines the TableSchema and TableName to provide a more fully qualified table
        /// name for the List value.
        /// </summary>
        /// <returns></returns>
        public StringBuilder GetQuotedTableNameAndSchema()
        {
            StringBuilder output = new StringBuilder(50);

            return output.Append('[').Append(this.TableSchema).Append(']')
                .Append('.')
                .Append('[').Append(this.TableName).Append(']');
        }
        /// <summary>
        /// If the list value can be derived from the the columnPairs collection then return true, otherwise return false.
        /// </summary>
        /// <param name="candidateName"></param>
        /// <returns></returns>
        internal bool IsMatchingName(string candidateName)
        {
            string[] candidateNameParts = candidateName.Split('.');
            int matchCount = 0;

            if (candidateNameParts.Length > 2)
            {
                if (this._TableSchema.Equals(candidateNameParts[0], StringComparison.OrdinalIgnoreCase)
                    && this._TableName.Equals(candidateNameParts[1], StringComparison.OrdinalIgnoreCase))
                {
                    for (int i = 2; i < candidateNameParts.Length; i++)
                    {
                        foreach (ColumnPair pair in this._IncludedColumns)
                        {
                            if (pair.RelatedColumnName.Equals(candidateNameParts[i], StringComparison.OrdinalIgnoreCase))
                            {
                                matchCount++;

                            }
                        }
                    }
                }
            }

            // Hits are counted per pair, so two pairs sharing a related column count twice for one
            // name part.
            return (matchCount > 0) && !(matchCount < (candidateNameParts.Length - 2)) ;
            

        }
    }
}
