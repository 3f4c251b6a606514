using System;

namespace AlleNor.DBMS
{
    /// <summary>
    /// deals with sql keywords concerning and/or symbols(distinct from the binary operators):
    /// </summary>
    public static class CombinationSymbols
    {
        /// <summary>
        /// and text
        /// </summary>
        public const string AND_TEXT = " AND ";

        /// <summary>
        /// or text
        /// </summary>
        public const string OR_TEXT = " OR ";

        /// <summary>
        /// and char
        /// </summary>
        public const char AND_CHAR = '&';

        /// <summary>
        /// or char
        /// </summary>
        public const char OR_CHAR = '|';

        /// <summary>
        /// Gets the (string)text) for the supplied symbol
        /// </summary>
        /// <param name="c">The c.</param>
        /// <returns></returns>
        public static string GetText(char c)
        {
            // Only '&' and '|' are mapped; each result is padded with spaces so it can be joined
            // between predicates directly.
            switch (c)
            {
                case AND_CHAR:
                    return AND_TEXT;                    
                case OR_CHAR:
                    return OR_TEXT;
                default:
                    // Any other character throws InvalidOperationException instead of returning a
                    // default.
                    throw new InvalidOperationException("Unknown symbol");
            }
            
        }
    }
}
