/*
 * Builds a list of nodes for the enum type T, numbering its values from zero in the order
 * Enum.GetValues returns them. It looks up in either direction by linear scan, and the first match
 * wins. GetNode returns default(T) when no reference matches, and GetReference returns
 * Int32.MinValue when no item matches.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.TypeMapping
{
    public class MappingNodes<T> : List<MappingNode<T>>, IMappingNodes<T>
    {
        public MappingNodes()
        {
            int reference = 0;
            T[] values = null;

            // Enum.GetValues throws if T is not an enum. Values come back sorted by their unsigned
            // numeric value, so for enum { A = 5, B = 1 }, B gets reference 0 and A gets 1. A
            // reference is a position, not the enum's numeric value.
            values = (T[])Enum.GetValues(typeof(T));

            foreach (T value in values)
            {
                Add(new MappingNode<T>(value, reference));
                reference++;
            }
        }

        #region IMappingNodes<T> Members

        public T GetNode(int reference)
        {
            MappingNode<T> oMappingNode = null;
            T oNode = default(T);

            foreach(MappingNode<T> node in this)
            {
                if (node.Reference == reference)
                {
                    oMappingNode = node;
                    break;
                }
            }

            if(oMappingNode != null)
            {
                oNode = oMappingNode.Item;
            }

            return oNode;
        }

        public int GetReference(T oNnode)
        {
            T obj = oNnode;

            MappingNode<T> oMappingNode = null;
            int reference = Int32.MinValue;

            foreach (MappingNode<T> node in this)
            {
                // Items are enum values here, never null, so Equals is safe to call. When two enum
                // names share one value, the earlier node is returned.
                if (node.Item.Equals(obj))
                {
                    oMappingNode = node;
                    break;
                }
            }

            if (oMappingNode != null)
            {
                reference = oMappingNode.Reference;
            }

            return reference;
        }

        #endregion
    }
}
