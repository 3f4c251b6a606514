/*
 * Translates a string between two parallel lists supplied by T1 and T2. A value's index in one
 * list picks the string at the same index in the other. Both lists are built once in the
 * constructor from GetValues on fresh instances. Inside MapType, any failure, including a miss,
 * surfaces as an ApplicationException that wraps the cause.
 */
using System;

namespace AlleNor.Modelling.TypeMapping
{
    public class StringTypesMapper<T1, T2> where T1 : StringArrayConstant, new() where T2 : StringArrayConstant, new()
    {
        IMappingNodes<string> _T1MappingNodes;
        IMappingNodes<string> _T2MappingNodes;

        public StringTypesMapper()
        {
            // If either GetValues result is null or empty, the StringMappingNodes constructor
            // throws, so the mapper cannot be created.
            _T1MappingNodes = new StringMappingNodes(new T1().GetValues());
            _T2MappingNodes = new StringMappingNodes(new T2().GetValues());
        }

        public int GetReference(T2 node)
        {
            // A null node throws here. Called directly, outside MapType, that exception is not
            // wrapped.
            return _T2MappingNodes.GetReference(node.Value);
        }

        public int GetReference(T1 node)
        {
            return _T1MappingNodes.GetReference(node.Value);
        }

        public string MapType(T1 from)
        {
            string to = null;

            try
            {
                int reference = this.GetReference(from);

                // Int32.MinValue is the not-found value from GetReference.
                if (reference == Int32.MinValue)
                {
                    throw new InvalidOperationException("No match found for specified type");
                }

                // A reference past the end of the T2 list yields null rather than an exception.
                // For example, if T1 has 5 values and T2 has 3, mapping T1's fourth value
                // (reference 3) returns null.
                to = _T2MappingNodes.GetNode(reference);
            }
            catch(Exception sysEx)
            {
                throw new ApplicationException(string.Format("Failed to convert {0} to {1}", from, default(T2)), sysEx);
            }

            return to;
        }

        public string MapType(T2 from)
        {
            string to = null;

            try
            {
                int reference = this.GetReference(from);

                if (reference == Int32.MinValue)
                {
                    throw new InvalidOperationException("No match found for specified type");
                }

                to = _T1MappingNodes.GetNode(reference);
            }
            catch (Exception sysEx)
            {
                throw new ApplicationException(string.Format("Failed to convert {0} to {1}", from, default(T1)), sysEx);
            }

            return to;
        }

        /// <summary>
        /// Protected setters let derived classes replace either list after construction, which
        /// changes what every later lookup and mapping uses.
        /// </summary>
        protected IMappingNodes<string> T1MappingNodes { get { return _T1MappingNodes; } set { _T1MappingNodes = value; } }
        protected IMappingNodes<string> T2MappingNodes { get { return _T2MappingNodes; } set { _T2MappingNodes = value; } }
    }
}
