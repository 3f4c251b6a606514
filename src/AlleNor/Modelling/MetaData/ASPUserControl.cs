namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// A user control file (.ascx): the Control directive, the markup written before the content
	/// (PostStartTagList) and the content.
	/// </summary>
	public class ASPUserControl : ExternalControlContainer
	{
		/// <summary>
		/// fullTypeName names the control's class (ClassName).
		/// </summary>
		public ASPUserControl(string fullTypeName, bool assignCodeToCodeFile)
			: base("Control", assignCodeToCodeFile)
		{
			SetAttributeValue("Language", "C#");
			SetAttributeValue("ClassName", fullTypeName);
			FullTypeName = fullTypeName;
		}

		public string Inherits
		{
			get { return GetAttributeValue("Inherits"); }
			set { SetAttributeValue("Inherits", value); }
		}
	}
}
