/*
 * One console prompt whose answer is checked against a list of valid choices and stored in
 * SelectedChoice. Execute normalizes the valid choices and checks whether a parent prompt's answer
 * activates this one. It then loops, printing the statement and reading a line, until
 * ValidateChoice accepts the answer. The parent is found by ChoiceID within ParentCollection,
 * which InputChoiceInstructions.Execute sets before calling Execute. IsSelectionValid ends the
 * loop and stays set afterwards, so a later Execute call does not prompt again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace AlleNor.Diagnostics
{
	public class InputChoiceInstruction
	{
		private string _Name;

		private int _Sequence;

		private string _ChoiceStatement;

		private string _InvalidChoiceMessage;

		private int _ChoiceID;

		private string _SelectedChoice;

		/// <summary>
		/// Once true it stays true. Because it is an XML attribute, a configuration can preset it
		/// together with SelectedChoice to skip the prompt.
		/// </summary>
		private bool _IsSelectionValid;

		private int _ParentChoiceID;

		private string _ActivatingParentChoice;

		private bool _IgnoreCase;

		private List<string> _ValidChoices;

		private bool _UseFirstCharacterAsChoice;

		private bool _AllowNullChoice;

		private bool _HasParentDependency;

		private InputChoiceInstructions _ParentCollection;

		[XmlIgnore]
		public InputChoiceInstructions ParentCollection
		{
			get
			{
				return _ParentCollection;
			}
			set
			{
				_ParentCollection = value;
			}
		}

		[XmlAttribute]
		public bool HasParentDependency
		{
			get
			{
				return _HasParentDependency;
			}
			set
			{
				_HasParentDependency = value;
			}
		}

		[XmlAttribute]
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		[XmlElement]
		public string InvalidChoiceMessage
		{
			get
			{
				return _InvalidChoiceMessage;
			}
			set
			{
				_InvalidChoiceMessage = value;
			}
		}

		[XmlAttribute]
		public bool AllowNullChoice
		{
			get
			{
				return _AllowNullChoice;
			}
			set
			{
				_AllowNullChoice = value;
			}
		}

		[XmlAttribute]
		public bool UseFirstCharacterAsChoice
		{
			get
			{
				return _UseFirstCharacterAsChoice;
			}
			set
			{
				_UseFirstCharacterAsChoice = value;
			}
		}

		[XmlElement]
		public List<string> ValidChoices
		{
			get
			{
				return _ValidChoices;
			}
			set
			{
				_ValidChoices = value;
			}
		}

		[XmlAttribute]
		public bool IgnoreCase
		{
			get
			{
				return _IgnoreCase;
			}
			set
			{
				_IgnoreCase = value;
			}
		}

		[XmlAttribute]
		public string ActivatingParentChoice
		{
			get
			{
				return _ActivatingParentChoice;
			}
			set
			{
				_ActivatingParentChoice = value;
			}
		}

		[XmlAttribute]
		public int ParentChoiceID
		{
			get
			{
				return _ParentChoiceID;
			}
			set
			{
				_ParentChoiceID = value;
			}
		}

		[XmlAttribute]
		public bool IsSelectionValid
		{
			get
			{
				return _IsSelectionValid;
			}
			set
			{
				_IsSelectionValid = value;
			}
		}

		[XmlAttribute]
		public string SelectedChoice
		{
			get
			{
				return _SelectedChoice;
			}
			set
			{
				_SelectedChoice = value;
			}
		}

		[XmlAttribute]
		public int ChoiceID
		{
			get
			{
				return _ChoiceID;
			}
			set
			{
				_ChoiceID = value;
			}
		}

		[XmlElement]
		public string ChoiceStatement
		{
			get
			{
				return _ChoiceStatement;
			}
			set
			{
				_ChoiceStatement = value;
			}
		}

		[XmlAttribute]
		public int Sequence
		{
			get
			{
				return _Sequence;
			}
			set
			{
				_Sequence = value;
			}
		}

		internal void Execute()
		{
			Initialize();
			bool parentActivated = false;
			if (_HasParentDependency)
			{
				if (DidParentTrigger())
				{
					parentActivated = true;
				}
			}
			else
			{
				parentActivated = true;
			}
			// Without activation the prompt is skipped, and SelectedChoice keeps its prior value,
			// which is null unless configured.
			if (parentActivated)
			{
				// The first round prints an empty line where an error message would go; after a
				// rejected answer it prints InvalidChoiceMessage instead.
				string InvalidChoice = String.Empty;
				while (!_IsSelectionValid)
				{
					WriteToDisplay(InvalidChoice);
					WriteToDisplay(_ChoiceStatement);
					WriteBreak();
					GetInput();
					if (!ValidateChoice())
					{
						InvalidChoice = _InvalidChoiceMessage;
					}
				}
			}
		}

		private bool DidParentTrigger()
		{
			bool result = false;
			InputChoiceInstruction parentNode = GetParent();
			if (parentNode != null)
			{
				// Ordinal comparison with the parent's stored answer. That answer is uppercased
				// when the parent ignores case, so ActivatingParentChoice must be written in that
				// form. The parent is answered before this instruction only when it sorts earlier
				// by Sequence.
				if (_ActivatingParentChoice == parentNode._SelectedChoice)
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first instruction in the collection with a matching ChoiceID, or null. When
		/// there is no collection or no match, DidParentTrigger returns false.
		/// </summary>
		private InputChoiceInstruction GetParent()
		{
			InputChoiceInstruction result = null;
			if (_ParentCollection != null)
			{
				foreach (InputChoiceInstruction choice in _ParentCollection)
				{
					if (choice._ChoiceID == _ParentChoiceID)
					{
						result = choice;
						break;
					}
				}
			}
			return result;
		}

		private void Initialize()
		{
			// Trims and uppercases the valid choices with the invariant culture, so they compare
			// with input that GetInput normalizes the same way. Running this again on later calls
			// leaves the list unchanged.
			if (_IgnoreCase)
			{
				List<string> ValidChoicesLocal = new List<string>(_ValidChoices.Count);
				foreach (string choice in _ValidChoices)
				{
					ValidChoicesLocal.Add(choice.Trim().ToUpper(CultureInfo.InvariantCulture));
				}
				_ValidChoices = ValidChoicesLocal;
			}
		}

		protected virtual bool ValidateChoice()
		{
			// A null answer is accepted when allowed, but the method still runs the checks below;
			// the result stays true either way.
			if (_AllowNullChoice && _SelectedChoice == null)
			{
				_IsSelectionValid = true;
			}
			if (_UseFirstCharacterAsChoice)
			{
				// Only first characters are compared, and SelectedChoice keeps what was typed.
				// Example: a valid choice of Yes and an input of y with IgnoreCase become YES and
				// Y, which match on Y.
				foreach (string navChoice in _ValidChoices)
				{
					if (!string.IsNullOrEmpty(navChoice) && !string.IsNullOrEmpty(_SelectedChoice) && navChoice[0] == _SelectedChoice[0])
					{
						_IsSelectionValid = true;
						break;
					}
				}
				return _IsSelectionValid;
			}
			// Otherwise the answer must equal a valid choice exactly, by ordinal and
			// case-sensitive comparison after any normalization.
			foreach (string choice in _ValidChoices)
			{
				if (choice == _SelectedChoice)
				{
					_IsSelectionValid = true;
					break;
				}
			}
			return _IsSelectionValid;
		}

		/// <summary>
		/// Input and output go through virtual methods, so a subclass can redirect them away from
		/// the console.
		/// </summary>
		protected virtual string GetInput()
		{
			_SelectedChoice = Console.ReadLine();
			// Trimming happens before uppercasing, so " yes " becomes YES, the same form that
			// Initialize gives the valid choices.
			_SelectedChoice = _SelectedChoice.Trim();
			if (_IgnoreCase)
			{
				_SelectedChoice = _SelectedChoice.ToUpper(CultureInfo.InvariantCulture);
			}
			return _SelectedChoice;
		}

		protected virtual void WriteBreak()
		{
			Console.WriteLine();
		}

		protected virtual void WriteToDisplay(string msg)
		{
			Console.WriteLine(msg);
		}
	}
}
