using System.Collections;

namespace AlleNor.Collections.Extensions
{
	public static class CollectionExtensions
	{
		/// <summary>Copies the collection's items into a new array of T.</summary>
		public static T[] ConvertToArray<T>(this ICollection source)
		{
			T[] result = new T[source.Count];
			source.CopyTo(result, 0);
			return result;
		}
	}
}
