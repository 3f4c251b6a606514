/*
 * Holds the metadata of a generated stored procedure or function: parameters, query type,
 * relationship and primary table, execution type, return types, definition text and query
 * identifiers. XmlSerializer attributes map most properties to short XML names, so changing those
 * names changes the serialized format. Instances are built from explicit arguments through a
 * constructor chain, or copied from an existing instance with an optional new name. The private
 * parameterless constructor starts with an empty input list and Select as the query type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor.DBMS;
using AlleNor.DBMS.MetaData;

namespace AlleNor.Modelling.MetaData
{
	[Serializable]
	public class StoredProcedure : Attribute
	{
		#region Generate Properties

		private List<DBParameter> _DbOnlyReferenceParameters;
		private List<DBParameter> _InputParameters;
		private DataCentricOperationTypes _QueryType;
		private string _RelationshipName;
		private string _PrimaryTableFullName;
		private TertiaryEntityRelationshipResolutionInfo _RelationshipResolutionInfo;
		private bool _IsPrimaryTableCached;
		private List<char> _InputParameterCombiners;
		private string _FunctionName;
		private CommandExecutionTypes _ExecutionType;
		private DBStatementClassifications _StatementClassification;
		private bool _UsesSystemReturnType;
		private string _SystemReturnTypeFullName;
		private List<ObjectName> _ReturnedEntityNames;
		private string _RootQueryId;
		private string _Definition;
		private ProcedureStorageTypes _ProcedureStorageType;
		private string _ParentRootQueryId;
		private string _CellAliasName;

		[XmlAttribute("CAName")]
		public string CellAliasName
		{
			get { return _CellAliasName; }
			set { _CellAliasName = value; }
		}

		[XmlAttribute("PRQId")]
		public string ParentRootQueryId
		{
			get { return _ParentRootQueryId; }
			set { _ParentRootQueryId = value; }
		}

		[XmlAttribute]
		public ProcedureStorageTypes ProcedureStorageType
		{
			get { return _ProcedureStorageType; }
			set { _ProcedureStorageType = value; }
		}

		[XmlElement("Def")]
		public string Definition
		{
			get { return _Definition; }
			set { _Definition = value; }
		}

		[XmlAttribute("RQId")]
		public string RootQueryId
		{
			get { return _RootQueryId; }
			set { _RootQueryId = value; }
		}

		[XmlArray("RENames")]
		[XmlArrayItem("Name")]
		public List<ObjectName> ReturnedEntityNames
		{
			get { return _ReturnedEntityNames; }
			set { _ReturnedEntityNames = value; }
		}

		[XmlAttribute("SysT")]
		public string SystemReturnTypeFullName
		{
			get { return _SystemReturnTypeFullName; }
			set { _SystemReturnTypeFullName = value; }
		}

		[XmlAttribute("USysT")]
		public bool UsesSystemReturnType
		{
			get { return _UsesSystemReturnType; }
			set { _UsesSystemReturnType = value; }
		}

		[XmlAttribute("SClfy")]
		public DBStatementClassifications StatementClassification
		{
			get { return _StatementClassification; }
			set { _StatementClassification = value; }
		}

		[XmlAttribute("ExeT")]
		public CommandExecutionTypes ExecutionType
		{
			get { return _ExecutionType; }
			set { _ExecutionType = value; }
		}

		[XmlAttribute("FN")]
		public string FunctionName
		{
			get { return _FunctionName; }
			set { _FunctionName = value; }
		}

		/// <summary>
		/// No XML mapping attribute here, so XmlSerializer writes this list as a child element
		/// named after the property.
		/// </summary>
		public List<char> InputParameterCombiners
		{
			get { return _InputParameterCombiners; }
			set { _InputParameterCombiners = value; }
		}

		[XmlAttribute]
		public bool IsPrimaryTableCached
		{
			get { return _IsPrimaryTableCached; }
			set { _IsPrimaryTableCached = value; }
		}

		/// <summary>
		/// Like InputParameterCombiners, this has no mapping attribute and is serialized as a child
		/// element under its property name.
		/// </summary>
		public TertiaryEntityRelationshipResolutionInfo RelationshipResolutionInfo
		{
			get { return _RelationshipResolutionInfo; }
			set { _RelationshipResolutionInfo = value; }
		}

		[XmlAttribute]
		public string PrimaryTableFullName
		{
			get { return _PrimaryTableFullName; }
			set { _PrimaryTableFullName = value; }
		}

		[XmlAttribute]
		public string RelationshipName
		{
			get { return _RelationshipName; }
			set { _RelationshipName = value; }
		}

		[XmlAttribute]
		public DataCentricOperationTypes QueryType
		{
			get { return _QueryType; }
			set { _QueryType = value; }
		}

		/// <summary>
		/// Each parameter is written as an InputParameter element inside an InputParameters array
		/// element.
		/// </summary>
		[XmlArray]
		[XmlArrayItem("InputParameter", typeof(DBParameter))]
		public List<DBParameter> InputParameters
		{
			get { return _InputParameters; }
			set { _InputParameters = value; }
		}

		[XmlArray]
		[XmlArrayItem("DbOnlyReferenceParameter", typeof(DBParameter))]
		public List<DBParameter> DbOnlyReferenceParameters
		{
			get { return _DbOnlyReferenceParameters; }
			set { _DbOnlyReferenceParameters = value; }
		}

		#endregion

		#region Contructors

		/// <summary>
		/// Both parameter lists are copied through DBParameter.CopyDbParameters. The combiner and
		/// returned-name lists are assigned by reference, so later changes to those lists show in
		/// both the copy and sp.
		/// </summary>
		public StoredProcedure(StoredProcedure sp, string name)
			: base(sp)
		{
			_DbOnlyReferenceParameters = DBParameter.CopyDbParameters(sp._DbOnlyReferenceParameters);
			_InputParameters = DBParameter.CopyDbParameters(sp._InputParameters);
			_QueryType = sp._QueryType;
			_RelationshipName = sp._RelationshipName;
			_PrimaryTableFullName = sp._PrimaryTableFullName;
			_RelationshipResolutionInfo = sp._RelationshipResolutionInfo;
			_IsPrimaryTableCached = sp._IsPrimaryTableCached;
			_InputParameterCombiners = sp._InputParameterCombiners;
			_FunctionName = sp._FunctionName;
			_ExecutionType = sp._ExecutionType;
			_StatementClassification = sp._StatementClassification;
			_UsesSystemReturnType = sp._UsesSystemReturnType;
			_SystemReturnTypeFullName = sp._SystemReturnTypeFullName;
			_ReturnedEntityNames = sp._ReturnedEntityNames;
			_RootQueryId = sp._RootQueryId;
			_Definition = sp._Definition;
			_ProcedureStorageType = sp._ProcedureStorageType;
			_ParentRootQueryId = sp._ParentRootQueryId;
			// A null or empty name leaves whatever Name the base copy constructor set.
			if(!string.IsNullOrEmpty(name))
			{
				base.Name = name;
			}
		}

		private StoredProcedure()
		{
			// Starting with an empty list rather than null lets code iterate InputParameters
			// without a null check.
			_InputParameters = new List<DBParameter>(0);
			_QueryType = DataCentricOperationTypes.Select;
		}

		/// <summary>
		/// The null passed on to the base is its second argument; only the name is forwarded.
		/// </summary>
		private StoredProcedure(string name, List<DBParameter> inputParameters,
			DataCentricOperationTypes queryType, CommandExecutionTypes cmdExecutionType)
			: base(name, null)
		{
			// A null input list is replaced with an empty one. A non-null list is stored as given,
			// so the caller and this object share it.
			if(inputParameters == null)
			{
				inputParameters = new List<DBParameter>(0);
			}
			_InputParameters = inputParameters;
			_QueryType = queryType;
			_ExecutionType = cmdExecutionType;
		}

		/// <summary>
		/// Chains to the private constructor for name, parameters, query type and execution type,
		/// then sets the relationship fields. All other fields keep their defaults: null, false or
		/// the zero enum value.
		/// </summary>
		public StoredProcedure(string name, List<DBParameter> inputParameters,
			DataCentricOperationTypes queryType, string relationshipName,
			string primaryTableFullName, bool isPrimaryTableCached, CommandExecutionTypes cmdExecutionType)
			: this(name, inputParameters, queryType, cmdExecutionType)
		{
			_RelationshipName = relationshipName;
			_PrimaryTableFullName = primaryTableFullName;
			_IsPrimaryTableCached = isPrimaryTableCached;
		}

		#endregion
	}
}
