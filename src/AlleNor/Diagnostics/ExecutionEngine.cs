/*
 * Runs configured workloads on thread-pool threads and writes one CSV line per workload with its
 * timing, activity count, rate and working set. ExecuteGroup loads an ExecutionEngineInfo from the
 * application configuration, then runs passes until a count or a duration is reached. In each pass
 * every set of input choices is answered: its ActivityType picks an ExecutionInfo and its
 * Iterations value becomes the cycle count. QueueForExecution starts one work item per mode and
 * waits for all of them; each work item times the subclass's InternalExecute and adds the result
 * to shared counters with Interlocked. WriteEndLine reports those counters, then Reset zeroes them
 * for the next set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Text;
using System.Threading;

namespace AlleNor.Diagnostics
{
	public abstract class ExecutionEngine
	{
		/// <summary>
		/// One value per work item. Each value is passed to InternalExecute, and its position in
		/// ExecutionModes becomes that work item's thread ID.
		/// </summary>
		public enum Modes
		{
			Unknown,
			Read,
			Write,
			Delete,
			Execute
		}

		private int _TimeUnitDivisor = 1;

		private int _MemorySizeDivisor = 1;

		/// <summary>
		/// _TotalActivity holds completed activities and _TotalTime holds the summed per-thread
		/// elapsed milliseconds for the current instruction set. Pool threads add to both at once,
		/// and Reset zeroes them.
		/// </summary>
		private int _TotalActivity;

		private int _TotalTime;

		private string _ActivityType;

		private List<ExecutionInfo> _ExecutionSettings;

		private InputChoiceInstructions _InputChoices;

		private TextWriter _OutputWriter;

		private long _InitialWorkingSet;

		private string _TimeUnitText = "msec";

		private string _MemoryUnitText = "B";

		/// <summary>
		/// The cycle count passed to InternalExecute; ExecuteGroup overwrites it with each set's
		/// Iterations value.
		/// </summary>
		private int _ExternalCycle = 10;

		private StringBuilder _MemoryManagementData = new StringBuilder(100);

		private int _ExecutionCount;

		private int _MaxExecutionTime;

		private int _ExecutionDuration;

		private bool _IsTimeBasedExecution;

		private Stopwatch _ExecutionTimer = new Stopwatch();

		public ExecutionEngine()
		{
		}

		public bool IsTimeBasedExecution
		{
			get
			{
				return _IsTimeBasedExecution;
			}
			set
			{
				_IsTimeBasedExecution = value;
			}
		}

		public string MemoryUnitText
		{
			get
			{
				return _MemoryUnitText;
			}
			set
			{
				_MemoryUnitText = value;
			}
		}

		public string TimeUnitText
		{
			get
			{
				return _TimeUnitText;
			}
			set
			{
				_TimeUnitText = value;
			}
		}

		public virtual int TimeUnitDivisor
		{
			get
			{
				return _TimeUnitDivisor;
			}
			set
			{
				_TimeUnitDivisor = value;
			}
		}

		public virtual int MemorySizeDivisor
		{
			get
			{
				return _MemorySizeDivisor;
			}
			set
			{
				_MemorySizeDivisor = value;
			}
		}

		public List<ExecutionInfo> ExecutionSettings
		{
			get
			{
				return _ExecutionSettings;
			}
			set
			{
				_ExecutionSettings = value;
			}
		}

		public string ActivityType
		{
			get
			{
				return _ActivityType;
			}
			set
			{
				_ActivityType = value;
			}
		}

		protected int TotalTime
		{
			get
			{
				return _TotalTime;
			}
			set
			{
				_TotalTime = value;
			}
		}

		protected int TotalActivity
		{
			get
			{
				return _TotalActivity;
			}
			set
			{
				_TotalActivity = value;
			}
		}

		public int ExternalCycle
		{
			get
			{
				return _ExternalCycle;
			}
			set
			{
				_ExternalCycle = value;
			}
		}

		public TextWriter OutputWriter
		{
			get
			{
				return GetWriter();
			}
			set
			{
				_OutputWriter = value;
			}
		}

		public InputChoiceInstructions InputChoices
		{
			get
			{
				return _InputChoices;
			}
			set
			{
				_InputChoices = value;
			}
		}

		public void ExecuteGroup()
		{
			ExecutionEngineInfo eei = GetExecutionConfiguration();
			SetExecutionDuration(eei);
			_ExecutionSettings = eei.ActivitySets;
			_InitialWorkingSet = Environment.WorkingSet;
			if (!string.IsNullOrEmpty(Title))
			{
				OutputWriter.WriteLine(Title);
			}
			if (!string.IsNullOrEmpty(Header))
			{
				OutputWriter.WriteLine(Header);
			}
			int iteration = 0;
			bool iterationsComplete = false;
			_ExecutionTimer.Start();
			while (!iterationsComplete)
			{
				// Instructions that became valid in an earlier pass keep their answers, so later
				// passes run without prompting.
				foreach (InputChoiceInstructions icl in eei.InputChoiceInstructionsList)
				{
					_InputChoices = icl;
					// Execute returns a sorted copy of the list, and GetValue reads from that
					// copy; the instruction objects inside it are the same ones eei holds.
					_InputChoices = _InputChoices.Execute();
					_ActivityType = _InputChoices.GetValue("ActivityType");
					InputValidator.ArgumentNullOrEmptyCheck(_ActivityType, "ActivityType");
					string iterations = _InputChoices.GetValue("Iterations");
					InputValidator.ArgumentNullOrEmptyCheck(iterations, "Iterations");
					// int.Parse throws FormatException when Iterations is not a whole number.
					_ExternalCycle = int.Parse(iterations);
					ExecutionInfo execSetting = GetExecutionSetting(_ActivityType);
					PreExecute();
					WriteStartLine();
					QueueForExecution(execSetting);
					// WriteEndLine must run before Reset, because Reset zeroes the totals that
					// WriteEndLine reports.
					WriteEndLine();
					Reset(iteration);
					PostExecute();
				}
				// The completion test runs only after a full pass. At least one pass therefore
				// always runs, and the time limit never cuts a pass short.
				iterationsComplete = IsComplete(ref iteration);
			}
		}

		protected virtual void WriteEndLine()
		{
			// Time is summed across threads, not wall-clock time. Example: with TimeUnitDivisor
			// 1000 and four threads each taking 500 ms, _TotalTime is 2000 and timeInUnits is 2,
			// so 600 activities give a rate of 300 per unit. The rate is set to zero when
			// timeInUnits is zero, which avoids a division by zero.
			decimal timeInUnits = (decimal)_TotalTime / (decimal)TimeUnitDivisor;
			decimal memoryInUnits = (decimal)Environment.WorkingSet / (decimal)MemorySizeDivisor;
			OutputWriter.WriteLine("{0},{1},{2},{3},{4},{5}", PreExecuteText, timeInUnits, _TotalActivity, _ActivityType, (timeInUnits == 0m) ? 0m : ((decimal)_TotalActivity / timeInUnits), memoryInUnits);
			OutputWriter.Flush();
		}

		protected virtual void WriteStartLine()
		{
		}

		protected virtual void QueueForExecution(WaitCallback wcb, ExecutionInfo executionInfo)
		{
			if (executionInfo == null)
			{
				throw new ArgumentNullException("executionInfo");
			}
			if (wcb == null)
			{
				throw new ArgumentNullException("wcb");
			}
			if (executionInfo.ExecutionModes == null)
			{
				throw new ArgumentException("executionInfo.ExecutionModes");
			}
			if (executionInfo.ExecutionModes.Count == 0)
			{
				throw new ArgumentException("executionInfo.ExecutionModes.Count");
			}
			Modes[] modeSignature = executionInfo.ExecutionModes.ToArray();
			// WaitHandle.WaitAll accepts at most 64 handles, which bounds the number of modes per
			// activity set.
			ManualResetEvent[] mres = new ManualResetEvent[modeSignature.Length];
			for (int i = 0; i < modeSignature.Length; i++)
			{
				mres[i] = new ManualResetEvent(false);
				// The state array layout is [threadID, mode, event, unused]; Execute reads it by
				// index, so the order must stay the same. The thread ID is the mode's index.
				ThreadPool.QueueUserWorkItem(wcb, new object[4] { i, modeSignature[i], mres[i], null });
			}
			// Each work item adds to the counters before it sets its event, so OnEndActivities
			// runs only after every thread's result has been added.
			WaitHandle.WaitAll(mres);
			Array.ForEach(mres, delegate(ManualResetEvent mre)
			{
				mre.Close();
			});
			OnEndActivities(executionInfo.ActivityGroupName, modeSignature);
		}

		protected void QueueForExecution(ExecutionInfo execSetting)
		{
			object target;
			if (!string.IsNullOrEmpty(execSetting.FullTypeName))
			{
				// Type.GetType needs an assembly-qualified name for types outside the calling
				// assembly and mscorlib, and CreateInstance needs a public parameterless
				// constructor.
				target = Activator.CreateInstance(Type.GetType(execSetting.FullTypeName));
			}
			else
			{
				target = this;
			}
			// The named method, Execute by default, must match WaitCallback's void(object)
			// signature. WriteEndLine reads only this engine's totals, whatever object the method
			// runs on.
			WaitCallback wcb = (WaitCallback)Delegate.CreateDelegate(typeof(WaitCallback), target, string.IsNullOrEmpty(execSetting.MethodName) ? "Execute" : execSetting.MethodName);
			QueueForExecution(wcb, execSetting);
		}

		protected virtual void OnEndActivities(string ActivityGroupName, Modes[] modeSignature)
		{
		}

		protected virtual void PreExecute()
		{
		}

		protected virtual void PostExecute()
		{
		}

		protected virtual void Execute(object state)
		{
			object[] parameters = (object[])state;
			Stopwatch elapsedTime = new Stopwatch();
			ManualResetEvent mre = (ManualResetEvent)parameters[2];
			Modes mode = (Modes)parameters[1];
			StreamWriter streamWriter = new StreamWriter(new MemoryStream());
			PreInternalExecute(streamWriter);
			elapsedTime.Start();
			// Only InternalExecute is timed; creating the stream and reading it back stay outside
			// the measured interval.
			int completedCount = InternalExecute(mode, (int)parameters[0], _ExternalCycle, state);
			elapsedTime.Stop();
			PostInternalExecute(elapsedTime, completedCount, mode, streamWriter);
			// Setting the event last means WaitAll returns only after this thread's counters have
			// been added.
			mre.Set();
		}

		protected virtual void PreInternalExecute(StreamWriter stream)
		{
		}

		protected virtual byte[] PostInternalExecute(Stopwatch sw, int CompletedCount, Modes mode, StreamWriter streamWriter)
		{
			IncrementActivityCounters(sw, CompletedCount);
			streamWriter.Flush();
			// Copies out everything the subclass wrote to the in-memory stream during the run,
			// then disposes the writer along with its stream.
			byte[] content = new byte[streamWriter.BaseStream.Length];
			streamWriter.BaseStream.Seek(0L, SeekOrigin.Begin);
			streamWriter.BaseStream.Read(content, 0, (int)streamWriter.BaseStream.Length);
			streamWriter.Dispose();
			return content;
		}

		protected virtual void IncrementActivityCounters(Stopwatch sw, int CompletedCount)
		{
			// Interlocked keeps concurrent additions from losing updates. Elapsed milliseconds are
			// truncated to int before they are added.
			Interlocked.Add(ref _TotalActivity, CompletedCount);
			Interlocked.Add(ref _TotalTime, (int)sw.ElapsedMilliseconds);
		}

		protected abstract int InternalExecute(Modes mode, int threadID, int cycles, object state);

		protected virtual ExecutionEngineInfo GetExecutionConfiguration()
		{
			ExecutionEngineInfo eei;
			try
			{
				AlleNor.Serialization.XML.Data d = AlleNor.Configuration.ConfigurationSectionHandlers.SysConfigSectionHandler.Current.Sections["AlleNor.Diagnostics.ExecutionEngine"]["ExecutionEngineInfo"].SerializedObject;
				eei = (ExecutionEngineInfo)d.Instance;
				// A null instance means deserialization failed, so the raw XML and the last
				// serializer exception go into the error. Every failure, this one included,
				// reaches the caller wrapped in an InvalidOperationException.
				if (eei == null)
				{
					Exception ex = d.LastSerializationException;
					string value = ((d.Value != null) ? d.Value.OuterXml : string.Empty);
					throw new Exception("Invalid ExecutionEngineInfo configuration. the string data is: " + value, ex);
				}
			}
			catch (Exception ex2)
			{
				throw new InvalidOperationException("Error retreiving the ExecutionEngineInfo from the config file", ex2);
			}
			return eei;
		}

		protected virtual string PreExecuteText
		{
			get
			{
				return "";
			}
		}

		protected virtual string PostExecuteText
		{
			get
			{
				return "";
			}
		}

		protected virtual string Title
		{
			get
			{
				return "";
			}
		}

		protected virtual string Header
		{
			get
			{
				StringBuilder sb = new StringBuilder(100);
				// With the default unit texts this yields
				// Time(msec),Iterations,Activity,Activities/msec,WorkingSet(B).
				sb.Append("Time(").Append(TimeUnitText).Append("),Iterations,Activity,Activities/")
					.Append(TimeUnitText)
					.Append(",WorkingSet(")
					.Append(MemoryUnitText)
					.Append(')');
				return sb.ToString();
			}
		}

		private void HandleMemoryPressure(int cycle)
		{
			long memoryUsed = Environment.WorkingSet;
			// Integer ratio of the current working set to the starting one. ExecuteGroup must set
			// _InitialWorkingSet first, or this divides by zero. Example: starting at 20 MB and
			// now at 1100 MB gives 55, which is recorded as 55:3, for pass 3.
			long memoryRatio = memoryUsed / _InitialWorkingSet;
			if (memoryRatio > 50)
			{
				_MemoryManagementData.Append(memoryRatio).Append(':').Append(cycle)
					.Append(',');
			}
			try
			{
				// MemoryFailPoint throws InsufficientMemoryException when 1 MB cannot be assured.
				// The rethrown exception carries every ratio recorded so far.
				new MemoryFailPoint(1).Dispose();
			}
			catch (Exception XC)
			{
				throw new Exception(_MemoryManagementData.ToString(), XC);
			}
		}

		private void Reset(int cycle)
		{
			Interlocked.Exchange(ref _TotalTime, 0);
			Interlocked.Exchange(ref _TotalActivity, 0);
			HandleMemoryPressure(cycle);
		}

		private void SetExecutionDuration(ExecutionEngineInfo eei)
		{
			// A nonzero ExecutionCount takes priority and makes the run count-based, with an
			// optional MaxExecutionTime. Otherwise a nonzero ExecutionDuration makes the run
			// time-based, and both at zero give exactly one pass. Example: count 0 with duration
			// 5000 runs passes until 5000 ms have elapsed.
			if (eei.ExecutionCount == 0)
			{
				if (eei.ExecutionDuration == 0)
				{
					_ExecutionCount = 1;
					_IsTimeBasedExecution = false;
				}
				else
				{
					_ExecutionDuration = eei.ExecutionDuration;
					_IsTimeBasedExecution = true;
				}
			}
			else
			{
				_ExecutionCount = eei.ExecutionCount;
				_MaxExecutionTime = eei.MaxExecutionTime;
				_IsTimeBasedExecution = false;
			}
		}

		private bool IsComplete(ref int currentIteration)
		{
			currentIteration++;
			bool result;
			if (_IsTimeBasedExecution)
			{
				result = DurationElapsed();
			}
			else
			{
				// A MaxExecutionTime of 0 sets no time limit, so only the count ends the passes.
				result = currentIteration >= _ExecutionCount || (_MaxExecutionTime > 0 && HasTimedOut());
			}
			return result;
		}

		private bool HasTimedOut()
		{
			// Both time checks measure in milliseconds from the start of ExecuteGroup's first
			// pass.
			return _ExecutionTimer.ElapsedMilliseconds >= _MaxExecutionTime;
		}

		private bool DurationElapsed()
		{
			return _ExecutionTimer.ElapsedMilliseconds >= _ExecutionDuration;
		}

		private TextWriter GetWriter()
		{
			if (_OutputWriter == null)
			{
				// Falls back to Console.Out when no writer has been assigned, and keeps that
				// writer for later calls.
				_OutputWriter = Console.Out;
			}
			return _OutputWriter;
		}

		private ExecutionInfo GetExecutionSetting(string groupName)
		{
			// Matches ActivityGroupName case-insensitively and returns the first match, or null
			// when none matches.
			return _ExecutionSettings.Find((ExecutionInfo es) => es.ActivityGroupName.Equals(groupName, StringComparison.InvariantCultureIgnoreCase));
		}
	}
}
