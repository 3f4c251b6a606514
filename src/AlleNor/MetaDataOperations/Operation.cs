using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Attribute=AlleNor.Modelling.Attribute;

namespace AlleNor.MetaDataOperations
{
	/// <summary>
	/// One step of a reflective script run by OperationManager: what to do (OperationType), on which
	/// registry entry (TargetStoreKey) or type (TypeInfo), which member (Action), with which
	/// parameters, and where to keep the result (ReturnValueStoreKey). Id, Name and Description
	/// come from Attribute.
	/// </summary>
	[Serializable]
	public class Operation : Attribute
	{
		#region fields
		private OperationType _OperationType;
		private string _Action;
		private string _TypeInfo;
		private string _TargetStoreKey;
		private string _ReturnValueStoreKey;
		private int? _Sequence;
		private List<Param> _Params;
		private List<string> _CategoryHierarchy;
		#endregion

		#region properties
		[XmlAttribute]
		public OperationType OperationType { get { return _OperationType; } set { _OperationType=value; } }

		/// <summary>the member (method, property or field) the operation invokes</summary>
		[XmlAttribute]
		public string Action { get { return _Action; } set { _Action=value; } }

		/// <summary>assembly qualified name of the type a CreateInstance operation creates</summary>
		[XmlAttribute]
		public string TypeInfo { get { return _TypeInfo; } set { _TypeInfo=value; } }

		[XmlAttribute]
		public string TargetStoreKey { get { return _TargetStoreKey; } set { _TargetStoreKey=value; } }

		[XmlAttribute]
		public string ReturnValueStoreKey { get { return _ReturnValueStoreKey; } set { _ReturnValueStoreKey=value; } }

		/// <summary>position in the list once sorted; either every operation has one or none has</summary>
		public int? Sequence { get { return _Sequence; } set { _Sequence=value; } }

		[XmlArray("Params"), XmlArrayItem("Param")]
		public List<Param> Params { get { return _Params; } set { _Params=value; } }

		/// <summary>categories from the most general to the most specific, e.g. System, IO, ...</summary>
		[XmlArray("CategoryHierarchy"), XmlArrayItem("Category")]
		public List<string> CategoryHierarchy { get { return _CategoryHierarchy; } set { _CategoryHierarchy=value; } }
		#endregion

		#region ctor
		/// <summary>
		/// needed for serialization
		/// </summary>
		public Operation()
		{
			_Params=new List<Param>();
			_CategoryHierarchy=new List<string>();
		}

		public Operation(OperationType operationType, string action, params Param[] parameters)
		:this()
		{
			_OperationType=operationType;
			_Action=action;
			if(parameters!=null) {
				_Params.AddRange(parameters);
			}
		}
		#endregion

		/// <summary>
		/// Checks that the operation names what its type needs: a type for CreateInstance, a target
		/// for MoveObject, a target and a member for every other type.
		/// </summary>
		/// <param name="error">why the operation is invalid; null when valid</param>
		public bool Validate(out string error)
		{
			error=null;
			if(_Params==null) {
				error="'Params' can not be null";
			} else {
				switch(_OperationType)
				{
					case OperationType.None:
						error="'OperationType' is not set";
					break;

					case OperationType.CreateInstance:
						if(string.IsNullOrEmpty(_TypeInfo)) {
							error="'TypeInfo' is required to create an instance";
						}
					break;

					case OperationType.MoveObject:
						if(string.IsNullOrEmpty(_TargetStoreKey)) {
							error="'TargetStoreKey' is required to move an object";
						}
					break;

					default:
						if(string.IsNullOrEmpty(_TargetStoreKey) || string.IsNullOrEmpty(_Action)) {
							error=string.Format("'TargetStoreKey' and 'Action' are required for {0}", _OperationType);
						}
					break;
				}
			}
			return error==null;
		}
	}
}
