namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// 
	/// </summary>
	public class ASPPageSettings : MarkUp
	{

		/// <summary>
		/// 
		/// </summary>
		public override string IdentityAttributeName
		{
			get { return null; }
		}

		/// <summary>
		/// This property must be overriden by the inherited classes because each asp server control has different MarkUpElementName
		/// </summary>
		public override string MarkUpElementName
		{
			get
			{
				return _MarkUpElementName;
			}
			set
			{
				_MarkUpElementName = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public ASPPageSettings()
		{
			// Defaults give first, previous, next and last links above and below the data.
			this.Mode = "NextPreviousFirstLast";
			this.Position = "TopAndBottom";
		}

		string _MarkUpElementName = "PagerSettings";

		/// <summary>
		/// 
		/// </summary>
		public string Mode
		{
			set
			{
				SetAttributeValue("Mode", value);
			}
			get
			{
				return GetAttributeValue("Mode");
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public string Position
		{
			set
			{
				SetAttributeValue("Position", value);
			}
			get
			{
				return GetAttributeValue("Position");
			}
		}
	}
}
