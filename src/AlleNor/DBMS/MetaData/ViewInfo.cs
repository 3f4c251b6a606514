/*
 * Describes a database view as a SchemaObjectInfo with extra XML-serialized settings about the
 * table it is generated off of: which table, and flags for replacing it, virtualizing its primary
 * and foreign keys, and whether relationships were removed from it. The flags stay false, and the
 * table null, until set.
 */
#region Using Directives

using System;
using System.Xml;
using System.Xml.Serialization;
using AlleNor.Collections;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;
using AlleNor.MetaDataOperations;

#endregion //Using Directives

namespace AlleNor.DBMS.MetaData
{
	[Serializable]
	public class ViewInfo : SchemaObjectInfo
	{
		#region Methods

		#region Private Methods

		#endregion //Private Methods

		#endregion //Methods

		#region Properties

		#region Public Properties

		/// <summary>
		/// The XML attribute and element names are abbreviated; changing them makes previously
		/// written XML load with these properties at their defaults.
		/// </summary>
		[XmlAttribute("RRFVedT")]
		public bool RemovedRelationshipsFromVirtualizedTable
		{
			get { return _RemovedRelationshipsFromVirtualizedTable; }
			set { _RemovedRelationshipsFromVirtualizedTable = value; }
		}

		[XmlAttribute("VPK")]
		public bool VirtualizePrimaryKey
		{
			get { return _VirtualizePrimaryKey; }
			set { _VirtualizePrimaryKey = value; }
		}

		[XmlAttribute("VFK")]
		public bool VirtualizeForeignKeys
		{
			get { return _VirtualizeForeignKeys; }
			set { _VirtualizeForeignKeys = value; }
		}

		[XmlAttribute("RVedT")]
		public bool ReplaceVirtualizedTable
		{
			get { return _ReplaceVirtualizedTable; }
			set { _ReplaceVirtualizedTable = value; }
		}

		/// <summary>
		/// Gets / Sets (Virtualized) The Table that this View is generated off of
		/// </summary>
		[XmlElement("VedT")]
		public ObjectName VirtualizedTable
		{
			get { return _VirtualizedTable; }
			set { _VirtualizedTable = value; }
		}

		#endregion //Public Properties

		#region Private Properties

		#endregion //Private Properties

		#endregion //Properties

		#region Fields

		private ObjectName _VirtualizedTable;
		private bool _ReplaceVirtualizedTable;
		private bool _VirtualizePrimaryKey;
		private bool _VirtualizeForeignKeys;
		private bool _RemovedRelationshipsFromVirtualizedTable;

		#endregion //Fields

		#region Constructors

		public ViewInfo()
		{
		}

		public ViewInfo(ObjectName name)
			: base(name)
		{
		}

		/// <summary>
		/// Copies the shared SchemaObjectInfo members and maps VirtualizedObject onto
		/// VirtualizedTable; the four flags stay false.
		/// </summary>
		public ViewInfo(SchemaObjectInfo spInfo)
		{
			this.DependentObjects = spInfo.DependentObjects;
			this.IsReadOnly = spInfo.IsReadOnly;
			this.Name = spInfo.Name;
			this.RequiredObjects = spInfo.RequiredObjects;
			this.VirtualizedTable = spInfo.VirtualizedObject;
		}

		#endregion //Constructors
	}
}
