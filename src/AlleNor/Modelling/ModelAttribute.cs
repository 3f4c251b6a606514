namespace AlleNor.Modelling
{
	/// <summary>
	/// Makes the entries of EntityModel.Attributes: a project setting named after its
	/// WellKnownAttributes member.
	/// </summary>
	public static class ModelAttribute
	{
		public static Attribute Create(WellKnownAttributes knownAttribute, string value)
		{
			return new Attribute(knownAttribute, value);
		}
	}
}
