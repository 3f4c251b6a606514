/*
 * Describes one workload: the group name that ExecuteGroup matches against ActivityType, an
 * optional type and method to run, and the list of modes. That list decides how many work items
 * run and in which mode each one runs. When no modes are configured, the getter supplies Count
 * default Execute modes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AlleNor.Diagnostics
{
	[Serializable]
	public class ExecutionInfo
	{
		private string _ActivityGroupName;

		private string _MethodName;

		private List<ExecutionEngine.Modes> _ExecutionModes;

		[NonSerialized]
		private int _DefaultModeCount;

		private string _FullTypeName;

		private int _Count;

		private Stream _OutputStream;

		[XmlIgnore]
		public Stream OutputStream
		{
			get
			{
				return _OutputStream;
			}
			set
			{
				_OutputStream = value;
			}
		}

		public int Count
		{
			get
			{
				return _Count;
			}
			set
			{
				_Count = value;
			}
		}

		public string FullTypeName
		{
			get
			{
				return _FullTypeName;
			}
			set
			{
				_FullTypeName = value;
			}
		}

		[XmlArray]
		[XmlArrayItem("ExecutionMode")]
		public List<ExecutionEngine.Modes> ExecutionModes
		{
			// An empty or missing mode list becomes Count entries of Execute. With Count at 0 the
			// result is empty and the engine rejects it. Modes appended to that default list (the
			// serializer fills the list the getter returned) replace the defaults.
			get
			{
				if (_ExecutionModes == null || _ExecutionModes.Count == 0)
				{
					_ExecutionModes = GetDefaultModeCollection();
					_DefaultModeCount = _ExecutionModes.Count;
				}
				else if (_DefaultModeCount > 0 && _ExecutionModes.Count > _DefaultModeCount)
				{
					// Example: Count 2 gives [Execute, Execute]. The serializer appends Read and
					// Write to make four entries, and the next get drops the first two, leaving
					// [Read, Write].
					_ExecutionModes.RemoveRange(0, _DefaultModeCount);
					_DefaultModeCount = 0;
				}
				return _ExecutionModes;
			}
			set
			{
				_ExecutionModes = value;
				_DefaultModeCount = 0;
			}
		}

		[XmlAttribute]
		public string MethodName
		{
			get
			{
				return _MethodName;
			}
			set
			{
				_MethodName = value;
			}
		}

		[XmlAttribute]
		public string ActivityGroupName
		{
			get
			{
				return _ActivityGroupName;
			}
			set
			{
				_ActivityGroupName = value;
			}
		}

		public ExecutionInfo()
		{
		}

		public ExecutionInfo(string groupName, string methodName, IEnumerable<ExecutionEngine.Modes> modes)
		{
			_ActivityGroupName = groupName;
			_MethodName = methodName;
			// The List constructor copies modes, so later changes to the argument don't reach this
			// object; a null modes argument throws ArgumentNullException.
			_ExecutionModes = new List<ExecutionEngine.Modes>(modes);
		}

		private List<ExecutionEngine.Modes> GetDefaultModeCollection()
		{
			List<ExecutionEngine.Modes> result = new List<ExecutionEngine.Modes>(_Count);
			for (int i = 0; i < _Count; i++)
			{
				result.Add(ExecutionEngine.Modes.Execute);
			}
			return result;
		}
	}
}
