/*
 * XML-serializable description of a table inheritance hierarchy: the owner object, the tables and
 * the relationships in it, and a delete depth. The XML names are abbreviated, so renaming them
 * makes previously written XML load with these members left at their defaults.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

#endregion //Using Directives

namespace AlleNor.DBMS.MetaData
{
	[Serializable]
	public class TableInheritanceHierarchy
	{
		#region Methods

		#region Private Methods

		#endregion //Private Methods

		#endregion //Methods

		#region Properties

		#region Public Properties


		[XmlAttribute("DD")]
		public short DeleteDepth
		{
			get { return _DeleteDepth; }
			set { _DeleteDepth = value; }
		}

		[XmlElement("Own")]
		public ObjectName OwnerObject
		{
			get { return _OwnerObject; }
			set { _OwnerObject = value; }
		}

		[XmlArray("TblH")]
		[XmlArrayItem("Name", typeof(ObjectName))]
		public List<ObjectName> TableHierarchy
		{
			get { return _TableHierarchy; }
			set { _TableHierarchy = value; }
		}

		[XmlArray("RelH")]
		[XmlArrayItem("Rel", typeof(DBRelationship))]
		public List<DBRelationship> RelationHierarchy
		{
			get { return _RelationHierarchy; }
			set { _RelationHierarchy = value; }
		}

		#endregion //Public Properties

		#region Private Properties

		#endregion //Private Properties

		#endregion //Properties

		#region Fields

		/// <summary>
		/// Null until assigned or filled by deserialization.
		/// </summary>
		private List<ObjectName> _TableHierarchy;

		private List<DBRelationship> _RelationHierarchy;
		/// <summary>
		/// Defaults to 1, also when XmlSerializer builds an object from XML that lacks the DD
		/// attribute.
		/// </summary>
		private short _DeleteDepth = 1;
		private ObjectName _OwnerObject;

		#endregion //Fields

		#region Constructors

		public TableInheritanceHierarchy(
			IEnumerable<ObjectName> tableHierarchy,
			IEnumerable<DBRelationship> relationships,
			ObjectName ownerObject)
		{
		}

		public TableInheritanceHierarchy()
		{
		}

		#endregion //Constructors
	}
}
