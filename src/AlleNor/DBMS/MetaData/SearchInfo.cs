/*
 * A search definition: a search algorithm plus the list of column names it filters on, stored as
 * an XML attribute and a ColumnName array.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using AlleNor.Modelling;

namespace AlleNor.DBMS.MetaData
{
    public class SearchInfo : AlleNor.Modelling.Attribute
    {
        private SearchAlgorithms _SearchAlgorithm;
        private List<string> _SearchFilters;

        /// <summary>
        /// A list of column names.
        /// </summary>

        [XmlArray]
        [XmlArrayItem("ColumnName", typeof(string))]
        public List<string> SearchFilters
        {
            get { return this._SearchFilters; }
            set { this._SearchFilters = value; }
        }

        [XmlAttribute]
        public SearchAlgorithms SearchAlgorithm
        {
            get { return this._SearchAlgorithm; }
            set { this._SearchAlgorithm = value; }
        }

        public SearchInfo()
        {
        }

        /// <summary>
        /// Copies searchFilters into a new list, so later changes to the source do not reach this
        /// object; a null sequence leaves SearchFilters null rather than empty.
        /// </summary>
        public SearchInfo(SearchAlgorithms searchAlgorithm, IEnumerable<string> searchFilters)
        {
            if (searchFilters != null)
                this._SearchFilters = new List<string>(searchFilters);

            this._SearchAlgorithm = searchAlgorithm;
        }
    }
}
