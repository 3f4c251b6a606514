using System;

using Serialization = System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// A MarkUp Attribute whose value algorithm checks for server tags and if one
    /// is found, the attribute quoting is changed from double to single to accommodate
    /// the server tag.
    /// </summary>
    /// <example>
    /// <&lt;div&gt;><&lt;img src="&lt;%= Context.Request.ApplicationPath %&gt;"/></&lt;/div&gt;>
    /// </example>
    public class SafeMarkUpAttribute : MarkUpAttribute
    {
        /// <summary>
        /// Calls the constructor in MarkUpAttribute and checks the value for the presence of a server tag to
        /// modify the quoting outputStyle to single from double ( which is natural to MarkUpAttributes ).
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Value"></param>
        public SafeMarkUpAttribute( string Name, string Value )
            : base( Name, Value )
        {
            // Single quotes are used only when the attribute is quoted and the value looks like a
            // server tag, so a server tag's double quotes do not end the attribute early.
            if ( UseQuotes )
            {
                if ( ContainsServerProcessing( Value ) )
                {
                    QuoteSymbol = "'";
                }
            }
        }

        /// <summary>
        /// Counts the characters '#', '"' and '%' in any combination ( the server processing doesn't count if
        /// less than three of these characters are encountered ).
        /// </summary>
        private bool ContainsServerProcessing( string value )
        {
            bool foundServerProcessingTag = false;
            int foundTagCount = 0;
            if ( !( string.IsNullOrEmpty( value ) ) )
            {
                foreach ( char c in value )
                {
                    if ( c == '#' )
                    {
                        foundTagCount++;
                    }
                    else if ( c == '"' )
                    {
                        foundTagCount++;
                    }
                    else if ( c == '%' )
                    {
                        foundTagCount++;
                    }
                    // Stops at the third hit; null or empty values always give false.
                    if ( foundTagCount > 2 )
                    {
                        foundServerProcessingTag = true;
                        break;
                    }
                }
            }
            return foundServerProcessingTag;
        }
    }
}
