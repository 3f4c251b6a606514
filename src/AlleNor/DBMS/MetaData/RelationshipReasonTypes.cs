namespace AlleNor.DBMS.MetaData
{
	/// <summary>
	/// Why a relationship was modelled; stored as the XML attribute "R" of a DBRelationship.
	/// </summary>
	public enum RelationshipReasonTypes
	{
		Primary,
		Inherited,
		Composite,
		TableInheritance,
		CustomDefined
	}
}
