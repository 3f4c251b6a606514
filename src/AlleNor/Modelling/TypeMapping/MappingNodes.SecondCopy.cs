/*
 * Numbers every member of the enum type T from zero, in the order Enum.GetValues returns them. It
 * converts between a member and its number in either direction by linear search.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.TypeMapping
{
	public class MappingNodes<T> : List<MappingNode<T>>, IMappingNodes<T>
	{
		/// <summary>
		/// The master constructor for the <see cref="MappingNodes{T}"/> class.
		/// </summary>
		public MappingNodes()
		{
			int refID = 0;
            T[] values = null;
            // Enum.GetValues throws when T is not an enum type, so only enum types can be used
            // here.
            values = (T[])Enum.GetValues(typeof(T));

            foreach (T value in values)
			{
				Add(new MappingNode<T>(value, refID));
				refID++;
			}
		}

		/// <summary>
		/// An unknown reference yields default(T). For an enum that is the zero value, which can
		/// also be a real member.
		/// </summary>
		public T GetNode(int reference)
		{
			MappingNode<T> navigatedType = null;
			T requedString = default(T);
			foreach(MappingNode<T> node in this)
			{
				if(node.Reference == reference)
				{
					navigatedType = node;
					break;
				}
			}
			if (navigatedType != null)
			{
                requedString = navigatedType.Item;
			}
			return requedString;
		}

		/// <summary>
		/// Returns int.MinValue when no member equals the argument.
		/// </summary>
		public int GetReference(T oNnode)
		{
			T lookup = oNnode;
			MappingNode<T> navigatedType = null; 
			int referenceID = int.MinValue;
			foreach(MappingNode<T> node in this)
			{
                if (node.Item.Equals(lookup))
				{
					navigatedType = node;
					break;
				}
			}
			if(navigatedType != null)
			{
				referenceID = navigatedType.Reference;
			}
			return referenceID;
		}
	}
}
