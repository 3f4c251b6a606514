namespace AlleNor.Modelling
{
	/// <summary>
	/// A string value taken from a fixed list of names that a subclass offers through GetValues.
	/// </summary>
	public abstract class StringArrayConstant
	{
		private string _Value;

		protected StringArrayConstant()
		{
		}

		protected StringArrayConstant(string value)
		{
			_Value = value;
		}

		public string Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		public abstract string[] GetValues();

		public override string ToString()
		{
			return _Value;
		}
	}
}
