/*
 * Wraps a copy of a data column together with a comparison operator held in two forms, a single
 * character and a text form.
 */
namespace AlleNor.Modelling.MetaData {
    using AlleNor.DBMS.MetaData;
	// ********************************************
	public class FilterColumn : DataColumn{
		// ==================================================
		private string _EqualityText;
		private char _EqualityChar;

		// ==================================================
		// ==================================================
		public char EqualityChar {
			get {
				return _EqualityChar;
			}
			set {
				_EqualityChar = value;
			}
		}
		// --------------------------------------------------
		public string EqualityText {
			get {
				return _EqualityText;
			}
			set {
				_EqualityText = value;
			}
		}
		// ==================================================
		public FilterColumn(char equalityChar, string equalityText, DataColumn col):base(col){
			// Both forms are stored independently; nothing checks that the character and the text
			// agree.
			_EqualityChar = equalityChar;
			_EqualityText = equalityText;
		}
		// ==================================================
	}
	// ********************************************
}
