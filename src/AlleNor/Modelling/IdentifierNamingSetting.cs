namespace AlleNor.Modelling
{
	/// <summary>
	/// How generated identifiers are capitalized, by kind of identifier.
	/// </summary>
	public class IdentifierNamingSetting
	{
		public IdentifierCapitalizationStyles ParameterStyle { get; set; }
		public IdentifierCapitalizationStyles PublicMemberStyle { get; set; }

		/// <summary>
		/// The .NET class library design guidelines: camel-cased parameters, Pascal-cased public
		/// members and types.
		/// </summary>
		public static IdentifierNamingSetting GetStandardMicrosoftClassLibrarySetting()
		{
			IdentifierNamingSetting setting = new IdentifierNamingSetting();
			setting.ParameterStyle = IdentifierCapitalizationStyles.Camel;
			setting.PublicMemberStyle = IdentifierCapitalizationStyles.Pascal;
			return setting;
		}
	}
}
