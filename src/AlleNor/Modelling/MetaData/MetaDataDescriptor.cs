/*
 * Abstract markup element holding three comment groups (user, instance, type) and writing them in
 * two ways. WriteText rebuilds the children from the groups in that order, each sentence trimmed
 * and ended with a period. WriteContent writes the raw strings each followed by a join string.
 * WriteMode and Indentation each recompute the child separator: a space in single-line mode, or
 * newline, indentation and the subclass's LineStart in multi-line mode. Exclude suppresses
 * WriteText and ContainsText, but WriteContent writes regardless.
 */
namespace AlleNor.Modelling.MetaData {
    using System;
    using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Xml.Serialization;

	// ********************************************
	public abstract class MetaDataDescriptor : MarkUp {
		// ==================================================
		public enum WriteModes : int {
			SingleLine,
			MultiLine
		}
		// --------------------------------------------------
		private readonly IList<string> _TypeComment;
		private readonly IList<string> _UserComment;
		private readonly IList<string> _InstanceComment;
		// --------------------------------------------------
		private WriteModes _WriteMode = WriteModes.SingleLine;
		private string _Indentation;
		private bool _Exclude;
		/// <summary>
		/// When set, WriteAdditionalDescriptor drops a join string's first character if the comment
		/// already ends with it.
		/// </summary>
		private bool _UseSmartJoin;

		// ==================================================
		public abstract string LineStart {
			get;
		}
		// --------------------------------------------------
		public abstract string LineEnd {
			get;
		}
		// --------------------------------------------------
		[XmlIgnore]
		internal bool UseSmartJoin {
			get { return _UseSmartJoin;}
			set { _UseSmartJoin = value; }
		}

		// --------------------------------------------------
		public string Indentation {
			get {
				return _Indentation;
			}
			set {
				_Indentation = value;
				SetChildSeperator();
			}
		}
		// --------------------------------------------------
		public WriteModes WriteMode {
			get {
				return _WriteMode;
			}
			set {
				_WriteMode = value;
				SetChildSeperator();
			}
		}
		// --------------------------------------------------
		public IList<string> InstanceComment {
			get {
				return _InstanceComment;
			}
		}
		// --------------------------------------------------
		public IList<string> UserComment {
			get {
				return _UserComment;
			}
		}
		// --------------------------------------------------
		public IList<string> TypeComment {
			get {
				return _TypeComment;
			}
		}
		// --------------------------------------------------
		public bool Exclude {
			set { 
				_Exclude = value;
			}
			get { 
				return _Exclude;
			}
		}
		// ==================================================
		public MetaDataDescriptor() {
			// These fixed arrays have nonzero counts but null entries, and this constructor never
			// calls SetChildSeperator, so the separator stays at the base default until WriteMode
			// or Indentation is set.
			IsTemplateable = false;

			_TypeComment = new string[1];
			_InstanceComment = new string[3];
			_UserComment = new string[1];
		}
		// --------------------------------------------------
		public MetaDataDescriptor(string userComment, IEnumerable<string> typeComment, IEnumerable<string> instanceComment) {
			IsTemplateable = false;

			// Empty or null user text gives an empty group, so nothing is written for it.
			if (string.IsNullOrEmpty(userComment)) {
				_UserComment = new string[0];
			} else {
				if (userComment.Contains(Environment.NewLine)) {
					// Text is split on Environment.NewLine and blank pieces are dropped, so
					// "First", two newlines, "Second" becomes two entries.
					_UserComment = userComment.Split(new string[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
				} else {
					_UserComment = new string[]{userComment};
				}
			}

			if (typeComment != null) {
				// The incoming sequences are copied into new lists, so later changes to the
				// caller's collections do not reach this descriptor.
				_TypeComment = new List<string>(typeComment);
			} else {
				_TypeComment = new List<string>(0);
			}

			if (instanceComment != null) {
				_InstanceComment = new List<string>(instanceComment);
			} else {
				_InstanceComment = new List<string>(0);
			}

			SetChildSeperator();
		}
		// --------------------------------------------------
		protected virtual void SetChildSeperatorForMultiline() {
			// With Indentation "    " and LineStart "/// " the separator becomes a newline, "
			// ", then "/// ", so each child starts its own prefixed comment line.
			StringBuilder descriptor = new StringBuilder(20);

			descriptor.AppendLine();
			descriptor.Append(_Indentation);
			descriptor.Append(LineStart);
			base.ChildSeparator = descriptor.ToString();
		}
		// --------------------------------------------------
		protected virtual void SetChildSeperatorForSingleLine() {
			base.ChildSeparator = " ";
		}
		// --------------------------------------------------
		protected void SetChildSeperator() {
			// Any mode other than the two listed leaves the separator unchanged.
			switch (_WriteMode) {
				case WriteModes.SingleLine:
					SetChildSeperatorForSingleLine();
				break;
				case WriteModes.MultiLine:
					SetChildSeperatorForMultiline();
				break;
			}
		}
		// --------------------------------------------------
		public override void WriteText(TextWriter output) {
			if (!_Exclude) {
				// Children are rebuilt on every call, so repeated writes do not pile up duplicate
				// sentences.
				base.Children.Clear();

				if (_UserComment.Count > 0) {
					AddCommentTextAsChild(_UserComment);
				}

				if (_InstanceComment.Count > 0) {
					AddCommentTextAsChild(_InstanceComment);
				}

				if (_TypeComment.Count > 0) {
					AddCommentTextAsChild(_TypeComment);
				}

				base.WriteText(output);
			}
		}
		// --------------------------------------------------
		private bool ContainsMultiDots(string data) {
			// We are looking for two or more seperated by space or beginning of word, SO not just any two.
			bool result = false;

			// Examines at most the last three characters, scanning from the end; whitespace keeps
			// the dot count and any other character resets it. "end. ." returns true, while "a.b."
			// returns false, and an empty string returns false.
			int maxLength = 2;
			int dots = 0;

			for (int i = data.Length -1; i >= 0; i--) {
				char c = data[i];
				if (c == '.') {
					dots++;
				} else {
					if (!char.IsWhiteSpace(c)) {
						dots = 0;
					}
				}
				
				if (dots > 1) {
					result = true;
					break;
				}

				if (maxLength == 0) {
					break;
				}
				maxLength--;
			}

			return result;
		}
		// --------------------------------------------------
		private void AddCommentTextAsChild(IList<string> commentGroup) {
			// Callers invoke this only for non-empty groups, so index 0 exists; null or empty
			// entries are skipped.
			string currentSentence = commentGroup[0];

			if (!string.IsNullOrEmpty(currentSentence)) {
				base.Children.Add(new TEXTLiteral(this.FormatAndStructure(currentSentence)));
			}

			for (int i = 1; i < commentGroup.Count; i++) {
				currentSentence = commentGroup[i];

				if (!string.IsNullOrEmpty(currentSentence)) {
					base.Children.Add(new TEXTLiteral(this.FormatAndStructure(currentSentence)));
				}
			}
		}
		// --------------------------------------------------
		private string FormatAndStructure(string currentSentence) {
			string result = currentSentence;

			switch(this._WriteMode) {
				case WriteModes.SingleLine:
				case WriteModes.MultiLine:
					// Dots and spaces are trimmed from both ends and one period is added, so "
					// Gets the value.. " becomes "Gets the value.".
					result = currentSentence.Trim(new char[]{'.', ' '});
					result = result + ".";
				break;
			}

			return result;
		}
		// --------------------------------------------------
		protected override void WriteStartTagBegin(TextWriter output) {
			// Indentation and LineStart precede the tag, so the start tag appears on a prefixed
			// comment line.
			output.Write(this.Indentation);
			output.Write(LineStart);
			output.Write("<");
			output.Write(MarkUpElementName);
		}
		// --------------------------------------------------
		protected override void WriteStartTagEnd(TextWriter output) {
			base.WriteStartTagEnd (output);
			
			// In multi-line mode the separator follows the start tag, putting the first sentence
			// on its own prefixed line.
			if (_WriteMode == WriteModes.MultiLine) {
				output.Write(base.ChildSeparator);
			}
		}
		// --------------------------------------------------
		public virtual void WriteContent(TextWriter output, string joinString) {
			// Raw strings are written without the period formatting used by WriteText, each
			// followed by the join string.
			if (_UserComment != null && _UserComment.Count > 0) {
				foreach (string s in _UserComment) {
					this.WriteAdditionalDescriptor(output, joinString, s);
				}
			}

			if (_InstanceComment != null && _InstanceComment.Count > 0) {
				foreach (string s in _InstanceComment) {
					this.WriteAdditionalDescriptor(output, joinString, s);
				}
			}

			if (_TypeComment != null && _TypeComment.Count > 0) {
				foreach (string s in _TypeComment) {
					this.WriteAdditionalDescriptor(output, joinString, s);
				}
			}
		}
		// --------------------------------------------------
		private void WriteAdditionalDescriptor(TextWriter output, string joinString, string comment) {
			output.Write(comment);

			bool isSmartJoin =  this.VerifySmartJoinUsage(joinString, comment);

			if (isSmartJoin) {
				// Smart join drops the join string's first character; comment "Gets the id." with
				// join ". " writes the comment and then " ".
				output.Write(joinString.ToCharArray(), 1, joinString.Length-1);
			} else {
				output.Write(joinString);
			}
		}

		private bool VerifySmartJoinUsage(string joinString, string comment) {
			bool result = this._UseSmartJoin;

			if (result) {
				result = false;

				// A null or empty comment or join string turns smart joining off for that entry.
				if (!string.IsNullOrEmpty(comment) && !string.IsNullOrEmpty(joinString)) {
					if (comment[comment.Length-1] == joinString[0]) {
						result = true;
					}
				}
			}

			return result;
		}
		// --------------------------------------------------
		public virtual bool ContainsText() {
			// The parameterless constructor's arrays make this return true even though their
			// entries are null.
			if (!Exclude) {
				if (_UserComment != null && _UserComment.Count > 0) {
					return true;
				}

				if (_InstanceComment != null && _InstanceComment.Count > 0) {
					return true;
				}

				if (_TypeComment != null && _TypeComment.Count > 0) {
					return true;
				}
			}

			return false;
		}
		// ==================================================
	}
	// ********************************************
}
