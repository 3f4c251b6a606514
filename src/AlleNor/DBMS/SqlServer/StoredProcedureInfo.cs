using System.Xml.Serialization;
using System.Collections.Generic;
using AlleNor.Modelling;
using System;

namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// Represents meta-data for a stored procedure
	/// </summary>
	[Serializable()]
	public class StoredProcedureInfo : ObjectInfo
	{
		/// <summary>
		/// Starts at 1, so a procedure is taken to return a single result set unless it is set
		/// otherwise.
		/// </summary>
		private int _ResultSetCount = 1;
		private CommandExecutionTypes _ExecutionType;
		private DBStatementClassifications _StatementClassification;
		private bool _UsesSystemReturnType;
		private string _SystemReturnTypeFullName;
		private bool _IsPagedQuery;
		private ObjectName _Container;
		private string _FunctionName;
		private List<ObjectName> _ResultSetTypes;

		/// <summary>
		/// Gets or sets the result set types.
		/// </summary>
		[XmlArray("RsObj")]
		[XmlArrayItem("ObjName")]
		public List<ObjectName> ResultSetTypes
		{
			get { return _ResultSetTypes; }
			set { _ResultSetTypes = value; }
		}

		/// <summary>
		/// Gets the number of distinct result sets supported by the stored procedure
		/// </summary>
		[XmlAttribute("RSC")]
		public int ResultSetCount
		{
			get { return _ResultSetCount; }
			set { _ResultSetCount = value; }
		}


		/// <summary>
		/// Gets or sets the name of the function which provides the logic for this stored procedure
		/// </summary>
		[XmlAttribute("FN")]
		public string FunctionName
		{
			get { return _FunctionName; }
			set { _FunctionName = value; }
		}

		/// <summary>
		/// It has no Xml attribute, so the serializer writes it as a child element.
		/// </summary>
		public ObjectName Container
		{
			get { return _Container; }
			set { _Container = value; }
		}

		/// <summary>
		/// Gets or sets whether or not the associated procedures support paged executions.
		/// </summary>
		[XmlAttribute("IsPg")]
		public bool IsPagedQuery
		{
			get { return _IsPagedQuery; }
			set { _IsPagedQuery = value; }
		}

		/// <summary>
		/// If <seealso cref="UsesSystemReturnType"/> is true, this value represents the fully qualified reference to the <seealso cref="ObjectInfo"/> provided by the client code to reference as the return type
		/// </summary>
		[XmlAttribute("SysT")]
		public string SystemReturnTypeFullName
		{
			get { return _SystemReturnTypeFullName; }
			set { _SystemReturnTypeFullName = value; }
		}

		/// <summary>
		/// Gets or sets whether or not the associated procedures declared return types are being overridden with system provided reference(s) to ObjectInfo meta-data.
		/// </summary>
		[XmlAttribute("USysT")]
		public bool UsesSystemReturnType
		{
			get { return _UsesSystemReturnType; }
			set { _UsesSystemReturnType = value; }
		}

		/// <summary>
		/// Gets or sets the classification of this procedures functionality
		/// </summary>
		[XmlAttribute("SClfy")]
		public DBStatementClassifications StatementClassification
		{
			get { return _StatementClassification; }
			set { _StatementClassification = value; }
		}

		/// <summary>
		/// Gets or sets the type of execution performed as a result of executing this procedure with the correct parameters
		/// </summary>
		[XmlAttribute("ExeT")]
		public CommandExecutionTypes ExecutionType
		{
			get { return _ExecutionType; }
			set { _ExecutionType = value; }
		}

		/// <summary>
		/// Creates a new instance of the StoredProcedure
		/// </summary>
		public StoredProcedureInfo() { }

		/// <summary>
		/// Creates a new instance of the AlleNor.DBMS.SqlServer.StoredProcedureInfo class
		/// </summary>
		public StoredProcedureInfo(ObjectInfo spInfo)
		{
			// Collections are assigned by reference, so both objects share the same dependent and
			// required object lists.
			this.DependentObjects = spInfo.DependentObjects;
			this.IsReadOnly = spInfo.IsReadOnly;
			this.Name = spInfo.Name;
			this.RemovedRelationshipsFromVirtualizedTable = spInfo.RemovedRelationshipsFromVirtualizedTable;
			this.ReplaceVirtualizedTable = spInfo.ReplaceVirtualizedTable;
			this.RequiredObjects = spInfo.RequiredObjects;
			this.VirtualizedTable = spInfo.VirtualizedTable;
			this.VirtualizeForeignKeys = spInfo.VirtualizeForeignKeys;
			this.VirtualizePrimaryKey = spInfo.VirtualizePrimaryKey;
		}
	}
}
