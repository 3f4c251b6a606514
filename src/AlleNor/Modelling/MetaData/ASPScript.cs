/*
 * Models a markup script element whose src, runat, type and language attributes are read and
 * written through the base attribute accessors. Its body is the first child, a text literal. The
 * constructor turns formatting off and adds that child only when content is non-empty, so Content
 * starts as null for empty input.
 */
namespace AlleNor.Modelling.MetaData {
    using AlleNor;

	// ********************************************
	public class ASPScript : MarkUp {
		// ==================================================
		private string _MarkUpElementName = "script";

		// ==================================================
		public override string MarkUpElementName {
			get {
				// Defaults to "script" but the setter lets callers rename the element.
				return _MarkUpElementName;
			}
			set {
				_MarkUpElementName = value;
			}
		}
		// --------------------------------------------------
		public override string IdentityAttributeName {
			// Script elements carry no identity attribute.
			get { return null;}
		}
		// --------------------------------------------------
		public string src {
			get{
				return GetAttributeValue("src");
			}
			set{
				SetAttributeValue("src", value);
			}
		}
		// --------------------------------------------------
		public string runat {
			get{
				return GetAttributeValue("runat");
			}
			set{
				SetAttributeValue("runat", value);
			}
		}
		// --------------------------------------------------
		public string type {
			get{
				return GetAttributeValue("type");
			}
			set{
				SetAttributeValue("type", value);
			}
		}
		// --------------------------------------------------
		public string language {
			get{
				return GetAttributeValue("language");
			}
			set{
				SetAttributeValue("language", value);
			}
		}
		// --------------------------------------------------
		public TEXTLiteral Content {
			get{
				// Only the first child counts as content; a non-TEXTLiteral first child makes this
				// cast throw InvalidCastException.
				if (this.Children.Count > 0) {
					return (TEXTLiteral)this.Children[0];
				}
				return null;
			}
			set{
				// Assigning content discards every existing child, so the element holds exactly
				// this one value, even when it is null.
				this.Children.Clear();
				this.Children.Add(value);
			}
		}
		// ==================================================
		public ASPScript(string content) {
			// Formatting is disabled, presumably so script text is written without layout changes.
			AllowingFormatting = false;

			if (!string.IsNullOrEmpty(content)) {
				this.Children.Add(new TEXTLiteral(content));
			}
		}
		// ==================================================
	}
	// ********************************************
}
