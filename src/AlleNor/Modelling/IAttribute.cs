namespace AlleNor.Modelling
{
	/// <summary>
	/// Something that can be named like an Attribute.
	/// </summary>
	public interface IAttribute
	{
		string Name { get; set; }
	}
}
