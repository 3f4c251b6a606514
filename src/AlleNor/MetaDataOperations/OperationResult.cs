using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.MetaDataOperations
{
	/// <summary>
	/// The outcome of one executed Operation: its status, when it started and ended, the exception
	/// that failed it (not serialized) and messages.
	/// </summary>
	[Serializable]
	public class OperationResult
	{
		public enum StatusType
		{
			Success,
			/// <summary>the operation ran and failed</summary>
			Failed,
			/// <summary>the operation was not run: it failed Operation.Validate</summary>
			FailedArgCheck
		}

		#region fields
		private StatusType _Status;
		private DateTime _Start;
		private DateTime _End;
		private Operation _Operation;
		[NonSerialized]
		private Exception _Exception;
		private List<string> _Messages;
		#endregion

		#region properties
		[XmlAttribute]
		public StatusType Status { get { return _Status; } set { _Status=value; } }

		[XmlAttribute]
		public DateTime Start { get { return _Start; } set { _Start=value; } }

		[XmlAttribute]
		public DateTime End { get { return _End; } set { _End=value; } }

		public Operation Operation { get { return _Operation; } set { _Operation=value; } }

		[XmlIgnore]
		public Exception Exception { get { return _Exception; } set { _Exception=value; } }

		[XmlArray("Messages"), XmlArrayItem("Message")]
		public List<string> Messages { get { return _Messages; } set { _Messages=value; } }
		#endregion

		#region ctor
		/// <summary>
		/// needed for serialization
		/// </summary>
		public OperationResult()
		{
		}

		public OperationResult(StatusType status, DateTime start, DateTime end, Operation operation, Exception exception)
		:this(status, start, end, operation, exception, null)
		{
		}

		public OperationResult(StatusType status, DateTime start, DateTime end, Operation operation, Exception exception, string message)
		{
			_Status=status;
			_Start=start;
			_End=end;
			_Operation=operation;
			_Exception=exception;
			_Messages=new List<string>();
			if(message!=null) {
				_Messages.Add(message);
			}
		}
		#endregion
	}
}
