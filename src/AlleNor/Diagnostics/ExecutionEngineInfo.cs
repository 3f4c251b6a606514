/*
 * Holds the engine configuration deserialized from XML. Its attributes decide how many passes
 * ExecuteGroup runs or for how long. ActivitySet elements describe the workloads, which are looked
 * up by ActivityGroupName. InputChoiceInstructions elements are the prompt sets answered in each
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlleNor.Diagnostics
{
	[XmlRoot]
	[Serializable]
	public class ExecutionEngineInfo
	{
		private List<InputChoiceInstructions> _InputChoiceInstructionsList;

		private List<ExecutionInfo> _ActivitySets;

		/// <summary>
		/// Each of these counts is 0 when its attribute is absent; SetExecutionDuration decides
		/// what each combination of zeros means.
		/// </summary>
		private int _ExecutionCount;

		private int _MaxExecutionTime;

		private int _ExecutionDuration;

		[XmlAttribute]
		public int ExecutionDuration
		{
			get
			{
				return _ExecutionDuration;
			}
			set
			{
				_ExecutionDuration = value;
			}
		}

		[XmlAttribute]
		public int MaxExecutionTime
		{
			get
			{
				return _MaxExecutionTime;
			}
			set
			{
				_MaxExecutionTime = value;
			}
		}

		[XmlAttribute]
		public int ExecutionCount
		{
			get
			{
				return _ExecutionCount;
			}
			set
			{
				_ExecutionCount = value;
			}
		}

		[XmlArrayItem("ActivitySet")]
		[XmlArray("ActivitySets")]
		public List<ExecutionInfo> ActivitySets
		{
			get
			{
				return _ActivitySets;
			}
			set
			{
				_ActivitySets = value;
			}
		}

		[XmlArrayItem("InputChoiceInstructions")]
		[XmlArray("InputChoiceInstructionsList")]
		public List<InputChoiceInstructions> InputChoiceInstructionsList
		{
			get
			{
				return _InputChoiceInstructionsList;
			}
			set
			{
				_InputChoiceInstructionsList = value;
			}
		}
	}
}
