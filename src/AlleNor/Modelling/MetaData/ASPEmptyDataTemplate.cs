namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// The EmptyDataTemplate of a data control, showing the given text when there is no data.
	/// </summary>
	public class ASPEmptyDataTemplate : ASPChildTemplate
	{
		public ASPEmptyDataTemplate(string emptyDataText)
			: base("EmptyDataTemplate", InformationDisplayTypes.XML)
		{
			Children.Add(new TEXTLiteral(emptyDataText));
		}
	}
}
