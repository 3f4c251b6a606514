/*
 * Numbers a non-empty string array from zero by position and looks up in either direction by
 * linear scan. A miss returns null from GetNode and Int32.MinValue from GetReference. Reference
 * lookups are exact, but string lookups ignore case. Because of this, two arrays of equal length
 * line up index for index in StringTypesMapper.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.TypeMapping
{
    public class StringMappingNodes : List<MappingNode<string>>, IMappingNodes<string>
    {
        public StringMappingNodes(string[] values)
        {
            int index = 0;

            // A null or empty array is rejected with an ArgumentException that has no message.
            // Duplicate and null entries are accepted.
            if(values == null || values.Length == 0)
            {
                throw new ArgumentException();
            }

            foreach(string value in values)
            {
                Add(new MappingNode<string>(value, index));
                index++;
            }
        }

        #region IMappingNodes<string> Members

        public string GetNode(int reference)
        {
            MappingNode<string> oNode = null;            
            string value = null;

            foreach (MappingNode<string> node in this)
            {
                if (node.Reference == reference)
                {
                    oNode = node;
                    break;
                }
            }

            if (oNode != null)
            {
                value = oNode.Item;
            }

            return value;
        }

        public int GetReference(string oNode)
        {            
            string val = oNode;
            
            MappingNode<string> oMappingNode = null;
            int reference = Int32.MinValue;

            foreach (MappingNode<string> node in this)
            {                
                // The comparison ignores case and uses the current culture. Two nulls compare
                // equal. With ["Int", "int"], GetReference("INT") returns 0, so the second entry
                // can never be reached by value.
                if(string.Compare(node.Item,val,true) == 0)
                {
                    oMappingNode = node;
                    break;
                }
            }

            if(oMappingNode != null)
            {
                reference = oMappingNode.Reference;
            }

            return reference;
        }

        #endregion
    }
}
