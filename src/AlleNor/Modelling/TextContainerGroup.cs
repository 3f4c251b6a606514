using System;
using System.Collections.Generic;

namespace AlleNor.Modelling
{
	/// <summary>
	/// The text overrides of a model (the SPTextOverrideInfo document), looked up by name.
	/// </summary>
	[Serializable]
	public class TextContainerGroup : Group<TextContainer>
	{
		/// <summary>
		/// A later container with the same name replaces an earlier one.
		/// </summary>
		public Dictionary<string, TextContainer> GetAsDictionary()
		{
			Dictionary<string, TextContainer> containers = new Dictionary<string, TextContainer>();
			if (Items != null)
			{
				foreach (TextContainer container in Items)
					containers[container.Name] = container;
			}
			return containers;
		}
	}
}
