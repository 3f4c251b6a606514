using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace AlleNor.Modelling
{

    /// <summary>
    /// A generic that defines an abstract class that represents a Group of Attributes. This class provides conveniences for
    /// facilitating XML serialization providing a list variable for this purpose, as well as a derrivable class to ensure
    /// that a group has a name.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Group<T> : Attribute
    {

        /// <summary>
        /// Null after the parameterless constructor, which XmlSerializer uses. Callers must allow
        /// for that.
        /// </summary>
        private List<T> _Items;

        /// <summary>
        /// Alias of the inherited Name, written as an XML attribute.
        /// </summary>
        [XmlAttribute]
        public string GroupName
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }
        [XmlArray]
        public List<T> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
            }
        }
        public Group()
        {
        }
        public Group(string groupName) : this(groupName, -1)
        {
        }
        /// <summary>
        /// groupName must be non-empty. A capacity below 1, including the -1 passed by the
        /// one-argument constructor, uses the default list size.
        /// </summary>
        public Group(string groupName, int capacity) : base()
        {
            ExceptionGateway.CheckIsNullOrEmpty(groupName, "groupName");

            base.Name = groupName;

            if (capacity < 1)
            {
                this._Items = new List<T>();
            }
            else
            {
                this._Items = new List<T>(capacity);
            }
        }

    }
}
