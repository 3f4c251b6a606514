/*
 * Holds the settings that delimit a batch of operations, namely a delimitation kind, a
 * last-operation identifier and a count, as a serializable Attribute whose three values are
 * written as XML attributes.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using AlleNor.Modelling;
using Attribute=AlleNor.Modelling.Attribute;

namespace AlleNor.MetaDataOperations
{
	[Serializable]
	public class OperationsBatchInfo : Attribute
	{
		public enum DelimitationTypes
		{
			/// <summary>
			/// Unknown is the value that the parameterless constructor leaves in place, and so does
			/// deserialization when this attribute is absent.
			/// </summary>
			Unknown=0,
			ById,
			ByName,
			ByCount,
			ToEnd
		}
		
		#region fields
		private DelimitationTypes _DelimitationType;
		private string _LastOperationIdentifier;
		private int _Count;
		#endregion

		#region properties
		[XmlAttribute]
		public int Count { get { return _Count; } set { _Count=value; } }

		[XmlAttribute]
		public string LastOperationIdentifier { get { return _LastOperationIdentifier; } set { _LastOperationIdentifier=value; } }

		[XmlAttribute]
		public DelimitationTypes DelimitationType { get { return _DelimitationType; } set { _DelimitationType=value; } }
		#endregion

		#region ctor
		/// <summary>
		/// needed for serialization
		/// </summary>
		public OperationsBatchInfo()
		{
		}

		public OperationsBatchInfo(DelimitationTypes delimitationType, string lastOperationIdentifier, int operationsCount)
		{
			// Requires at least one delimiter: a non-empty identifier or a count of 1 or more.
			// Example: (ByCount, null, 5) is accepted, while (ById, "", 0) throws. The
			// delimitation type is not checked against which value was given.
			if(string.IsNullOrEmpty(lastOperationIdentifier) && operationsCount<1) {
				throw new ArgumentException("either 'lastOperationIdentifier' is not null or empty, or 'operationsCount' is greater than zero");
			}

			_DelimitationType=delimitationType;
			_LastOperationIdentifier=lastOperationIdentifier;
			_Count=operationsCount;
		}

		/// <summary>
		/// The chained constructor runs first with count 0, so a null or empty name is already
		/// rejected there with ArgumentException, before the check in this body.
		/// </summary>
		public OperationsBatchInfo(string lastOperationIdentifier)
		:this(DelimitationTypes.ByName, lastOperationIdentifier, 0)
		{
			InputValidator.ArgumentNullOrEmptyCheck(lastOperationIdentifier, "lastOperationIdentifier");
		}
		#endregion
	}
}
