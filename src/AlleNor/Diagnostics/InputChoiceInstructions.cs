/*
 * A list of prompts with lookup by Name. Execute answers them in Sequence order on a sorted copy
 * whose entries are the same instruction objects. It links each entry to that copy for parent
 * lookups and returns the copy, and GetValue then reads the stored answers.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Diagnostics
{
	[Serializable]
	public class InputChoiceInstructions : List<InputChoiceInstruction>
	{
		public InputChoiceInstructions(int capacity)
			: base(capacity)
		{
		}

		public InputChoiceInstructions(IEnumerable<InputChoiceInstruction> list)
			: base(list)
		{
		}

		public InputChoiceInstructions()
		{
		}

		public InputChoiceInstruction this[string choiceName] => GetChoice(choiceName);

		/// <summary>
		/// Exact, case-sensitive match on Name; the first match wins, and null means no instruction
		/// has that name.
		/// </summary>
		public InputChoiceInstruction GetChoice(string ChoiceName)
		{
			InputChoiceInstruction result = null;
			foreach (InputChoiceInstruction choice in this)
			{
				if (ChoiceName == choice.Name)
				{
					result = choice;
					break;
				}
			}
			return result;
		}

		public string GetValue(string choiceName)
		{
			if (string.IsNullOrEmpty(choiceName))
			{
				throw new ArgumentException("choiceName");
			}
			string result = null;
			InputChoiceInstruction choice = GetChoice(choiceName);
			if (choice != null)
			{
				result = choice.SelectedChoice;
			}
			return result;
		}

		/// <summary>
		/// When IsRequired is true, an empty answer is treated the same as a missing instruction.
		/// </summary>
		public string GetValue(string choiceName, bool IsRequired)
		{
			string result = GetValue(choiceName);
			if (string.IsNullOrEmpty(result) && IsRequired)
			{
				throw new InvalidOperationException(string.Format("{0} is required but can't be found in the input choices.", choiceName));
			}
			return result;
		}

		public InputChoiceInstructions Execute()
		{
			InputChoiceInstructions icLocal = new InputChoiceInstructions(this);
			// List.Sort is unstable, so instructions with equal Sequence may run in any order. A
			// dependent instruction needs a higher Sequence than its parent.
			icLocal.Sort(delegate (InputChoiceInstruction a, InputChoiceInstruction b)
			{
				return a.Sequence.CompareTo(b.Sequence);
			});
			foreach (InputChoiceInstruction choice in icLocal)
			{
				choice.ParentCollection = icLocal;
				choice.Execute();
			}
			return icLocal;
		}
	}
}
