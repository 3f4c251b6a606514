/*
 * Describes one column pairing in a relationship between two tables. The inherited Attribute Name
 * holds the local column name and Value holds the related column name. Field and RelatedField are
 * kept as separate strings. Helpers copy lists of pairs and return bracket-quoted column names for
 * SQL text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using AlleNor.Modelling;

namespace AlleNor.DBMS.MetaData
{
    [Serializable]
    public class ColumnPair : AlleNor.Modelling.Attribute
    {
        private string _Field;
        private string _RelatedField;

        [XmlAttribute]
        public string RelatedField
        {
            get { return _RelatedField; }
            set { _RelatedField = value; }
        }

        [XmlAttribute]
        public string Field
        {
            get { return _Field; }
            set { _Field = value; }
        }

        /// <summary>
        /// ColumnName and RelatedColumnName are views over the base Name and Value, so setting
        /// either one changes the inherited property too.
        /// </summary>
        [XmlAttribute]
        public string ColumnName
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        [XmlAttribute]
        public string RelatedColumnName
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        public ColumnPair() {}
        public ColumnPair(string columnName, string relatedColumnName, string field, string relatedField) : base(columnName, relatedColumnName)
        {
            _Field = field;
            _RelatedField = relatedField;
        }

        /// <summary>
        /// Copy constructor that copies all four strings into a new instance, so the new pair
        /// shares no object with the source pair.
        /// </summary>
        public ColumnPair(ColumnPair cp) : this(cp.ColumnName, cp.RelatedColumnName, cp.Field, cp.RelatedField) {}

        /// <summary>
        /// Builds a new list of new ColumnPair objects, so changing the copy leaves the source
        /// pairs untouched; columnPairs must not be null.
        /// </summary>
        internal static List<ColumnPair> CopyColumnPairs(List<ColumnPair> columnPairs)
        {
            List<ColumnPair> retVal = new List<ColumnPair>(columnPairs.Count);
            for (int i = 0; i < columnPairs.Count; i++)
            {
                retVal.Add(new ColumnPair(columnPairs[i]));
            }

            return retVal;
        }

        /// <summary>
        /// Wraps the name in square brackets, so "OrderId" becomes "[OrderId]"; 25 is only the
        /// starting capacity and the builder grows for longer names.
        /// </summary>
        public StringBuilder GetQuotedRelatedColumnName()
        {
            return new StringBuilder(25).Append('[').Append(this.RelatedColumnName).Append(']');
        }

        public StringBuilder GetQuotedColumnName()
        {
            return new StringBuilder(25).Append('[').Append(this.ColumnName).Append(']');
        }
    }
}
