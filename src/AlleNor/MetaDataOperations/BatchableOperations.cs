using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.MetaDataOperations
{
	/// <summary>
	/// A list of operations handed out in slices: each call of GetNextBatch takes the operations
	/// after the last slice up to the point the next OperationsBatchInfo of Batches names (the
	/// operation with that Id or Name, or Count operations); once Batches is used up, the rest in
	/// one slice.
	/// </summary>
	[Serializable]
	public class BatchableOperations
	{
		#region fields
		private List<Operation> _AllOperations;
		private List<OperationsBatchInfo> _Batches;
		private int _NextOperationIndex;
		private int _NextBatchIndex;
		#endregion

		#region properties
		[XmlArray("Operations"), XmlArrayItem("Operation")]
		public List<Operation> AllOperations { get { return _AllOperations; } set { _AllOperations=value; } }

		[XmlArray("Batches"), XmlArrayItem("Batch")]
		public List<OperationsBatchInfo> Batches { get { return _Batches; } set { _Batches=value; } }

		/// <summary>
		/// true once every operation has been handed out
		/// </summary>
		[XmlIgnore]
		public bool IsConcluded
		{
			get { return _AllOperations==null || _NextOperationIndex>=_AllOperations.Count; }
		}
		#endregion

		#region ctor
		public BatchableOperations()
		{
			_AllOperations=new List<Operation>();
			_Batches=new List<OperationsBatchInfo>();
		}
		#endregion

		/// <summary>
		/// Hands out the next slice and the info that delimited it; false (and nulls) when concluded.
		/// </summary>
		public bool GetNextBatch(out List<Operation> batch, out OperationsBatchInfo batchInfo)
		{
			batch=null;
			batchInfo=null;
			if(IsConcluded) {
				return false;
			}

			if(_Batches!=null && _NextBatchIndex<_Batches.Count) {
				batchInfo=_Batches[_NextBatchIndex++];
			} else {
				batchInfo=new OperationsBatchInfo() { DelimitationType=OperationsBatchInfo.DelimitationTypes.ToEnd };
			}

			batch=new List<Operation>();
			while(_NextOperationIndex<_AllOperations.Count) {
				var op=_AllOperations[_NextOperationIndex++];
				batch.Add(op);
				if(IsLastOfBatch(op, batch.Count, batchInfo)) {
					break;
				}
			}
			return batch.Count>0;
		}

		private static bool IsLastOfBatch(Operation op, int countInBatch, OperationsBatchInfo batchInfo)
		{
			switch(batchInfo.DelimitationType)
			{
				case OperationsBatchInfo.DelimitationTypes.ById:
					return string.Equals(op.Id, batchInfo.LastOperationIdentifier, StringComparison.Ordinal);
				case OperationsBatchInfo.DelimitationTypes.ByName:
					return string.Equals(op.Name, batchInfo.LastOperationIdentifier, StringComparison.Ordinal);
				case OperationsBatchInfo.DelimitationTypes.ByCount:
					return countInBatch>=batchInfo.Count;
				default:
					return false;
			}
		}
	}
}
