/*
 * Numbers a given array of strings from zero in array order. It converts between a string and its
 * number by linear search, comparing strings without regard to case.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.TypeMapping
{
    public class StringMappingNodes : List<MappingNode<string>>, IMappingNodes<string>
    {
        /// <summary>
        /// The master constructor for the <see cref="StringMappingNodes"/> class.
        /// </summary>
        public StringMappingNodes(string[] values)
        {
            int refID = 0;
            // Null or empty input throws before any node is added.
            if (values == null || values.Length == 0)
            {
                throw new ArgumentException();
            }

            foreach (string value in values)
            {
                Add(new MappingNode<string>(value, refID));
                refID++;
            }
        }

	    /// <summary>
	    /// Returns null when no node has the reference.
	    /// </summary>
	    public string GetNode(int reference)
		{
			MappingNode<string> navigatedType = null;
			string requedString = null;
			foreach(MappingNode<string> node in this)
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

		public int GetReference(string oNode)
		{
            string lookup = oNode;
			MappingNode<string> navigatedType = null; 
			int referenceID = int.MinValue;
			foreach(MappingNode<string> node in this)
			{
                // Because the comparison ignores case, "NVARCHAR" gives 11 when the list is built
                // from SQLServerDBTypes.Values. The first match wins, and a string that is not
                // present returns int.MinValue.
                if(string.Compare(node.Item, lookup,true) == 0)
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
