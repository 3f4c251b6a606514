/*
 * Builds a fixed label-and-checkbox HTML fragment as a single text child, using the field name for
 * the ids, the name and the value.
 */
namespace AlleNor.Modelling.MetaData {
    using System;
    
    using AlleNor;

	// ********************************************
	public class HTMLLabelledCheckbox : MarkUpPlaceHolder {
		// ==================================================
		private const string _HTMLFormat = @"<label for=""{0}Chk"">{1}:</label> <input id=""{0}Chk"" name=""{0}Chk"" type=""checkbox"" value=""{0}"" />";
		// ==================================================
		// ==================================================
		public HTMLLabelledCheckbox(string fieldName, string friendlyName) {
			InputValidator.ArgumentNullOrEmptyCheck(fieldName, "fieldName");

			if (String.IsNullOrEmpty(friendlyName)) {
				// A missing friendly name falls back to the field name, so field "Active" gives
				// label "Active:" and an input with id "ActiveChk" and value "Active".
				friendlyName = fieldName;
			}

			base.Children.Add(new TEXTLiteral(String.Format(_HTMLFormat, fieldName, friendlyName)));
		}
	}
	// ********************************************
}
