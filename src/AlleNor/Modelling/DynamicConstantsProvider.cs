using System.Collections.Generic;

using AlleNor.Collections;

namespace AlleNor.Modelling
{
	/// <summary>
	/// The environment-dependent constants of a run (name prefixes, length limits, file name
	/// formats), read from the data-exchange folder as a group of name/value attributes.
	/// </summary>
	public class DynamicConstantsProvider
	{
		private readonly Dictionary<string, string> _Constants = new Dictionary<string, string>();

		public DynamicConstantsProvider(NamedGroup<Attribute> constants)
		{
			InputValidator.ArgumentNullCheck(constants, "constants");
			if (constants.Items != null)
			{
				foreach (Attribute constant in constants.Items)
					_Constants[constant.Name] = constant.Value;
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException naming the constant when it is not defined.
		/// </summary>
		public string this[string name]
		{
			get
			{
				string value;
				if (!_Constants.TryGetValue(name, out value))
					throw new KeyNotFoundException(string.Format("The dynamic constant '{0}' is not defined.", name));
				return value;
			}
		}
	}
}
