namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Represents the header for a column in the details view.  
	/// </summary>
	public class ASPDetailsViewTemplateField : ASPTemplateField
	{
		/// <summary>
		/// The master constructor for the <see cref="ASPDetailsViewTemplateField"/> class.
		/// </summary>
	    public ASPDetailsViewTemplateField(ClassProperty property, RuntimeClass bizClass)
			: base(property.Name)
		{
			HeaderText = property.Name;
			SortExpression = property.Name;
			ASPChildTemplate ct = new ASPChildTemplate("ItemTemplate", InformationDisplayTypes.DetailedView);

			// Primary key columns render as a hyperlink to the class's detail page, whose URL
			// keeps a {0} slot for the key; all other columns render as plain value labels.
			if(property.EncapsulatedField.InPrimaryKey)
			{
				ct.Children.Add(new ASPHyperLink(property, bizClass.Name + ".DetailView.aspx?key={0}"));
			}
			else
			{
				ct.Children.Add(new ASPLabel(property.Name, ASPLabel.LabelUsage.FieldValue, null));
			}
			Children.Add(ct);
		}
	}
}
