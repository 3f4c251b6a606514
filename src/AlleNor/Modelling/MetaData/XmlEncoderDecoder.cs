/*
 * Lets markup that contains server tags (<% ... %>) and prefixed element names (such as asp:Label)
 * pass through an XML parser and then be restored. The constructor encodes the given StringBuilder
 * in place. It first records each <%...%> segment with an entity-escaped substitute, then records
 * each prefixed tag name with its colon turned into an underscore, and then applies both sets of
 * replacements. The two dictionaries are the only record of what was changed, so Decode must be
 * called on the same instance. Decode swaps each substitute back for its original. GetEncodedText
 * hands over the buffer only once.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// Makes markup text safe for xml processing by encoding server processing tags
    /// and replacing prefixed element names, and restores the original text afterwards.
    /// </summary>
    public class XmlEncoderDecoder
    {
        #region locals
        /// <summary>
        /// Maps each original tag-name fragment to the same text with ':' replaced by '_', for
        /// example "&lt;asp:Label" to "&lt;asp_Label".
        /// </summary>
        private Dictionary<string, string> _PrefixedElementsAndSubs;
        /// <summary>
        /// Keyed by the raw segment, so identical server tags are recorded once and share one
        /// substitute.
        /// </summary>
        private Dictionary<string, string> _EncodedSegmentsAndSubs;
        private StringBuilder _NormalizedText;
        private bool _ContainsServerProcessingTags;
        private XmlElement _ContainerXmlElement;
        #endregion

        #region publics
        public XmlElement ContainerXmlElement
        {
            get
            {
                return _ContainerXmlElement;
            }
            set
            {
                _ContainerXmlElement = value;
            }
        }

        public bool ContainsServerProcessingTags
        {
            get
            {
                return _ContainsServerProcessingTags;
            }
            set
            {
                _ContainsServerProcessingTags = value;
            }
        }
        #endregion

        #region ctor
        public XmlEncoderDecoder( StringBuilder textToNormalize )
        {
            _PrefixedElementsAndSubs = new Dictionary<string, string>( 10 );
            _EncodedSegmentsAndSubs = new Dictionary<string, string>( 10 );
            // Encoding runs here, so both maps are complete before Decode can be used.
            _NormalizedText = Encode( textToNormalize );
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns the encoded text and releases the reference held by this instance.
        /// </summary>
        public StringBuilder GetEncodedText()
        {
            StringBuilder encodedText = _NormalizedText;
            // A second call returns null.
            _NormalizedText = null;
            return encodedText;
        }

        private StringBuilder Encode( StringBuilder val )
        {
            // Server tags are escaped before the prefix scans run, so their '<' and '>' become
            // entities and are not mistaken for element tags.
            EncodeServerProcessingTags( val );
            foreach ( KeyValuePair<string, string> segment in _EncodedSegmentsAndSubs )
            {
                // Replace changes every occurrence of the segment in the text, not only the one
                // where it was found.
                val.Replace( segment.Key, segment.Value );
            }
            PrefixSearchPatternA( val );
            PrefixSearchPatternB( val );
            if ( _PrefixedElementsAndSubs.Count > 0 )
            {
                foreach ( KeyValuePair<string, string> prefixed in _PrefixedElementsAndSubs )
                {
                    val.Replace( prefixed.Key, prefixed.Value );
                }
            }
            return val;
        }

        private void EncodeServerProcessingTags( StringBuilder val )
        {
            int tagStart = -1;
            int tagEnd = -1;
            // The loop stops one character early because each step reads a pair of characters.
            int lastIndex = val.Length - 1;
            for ( int i = 0; i < lastIndex; i++ )
            {
                char current = val[i];
                char next = val[i + 1];
                if ( current == '<' && next == '%' )
                {
                    // A later "<%" before any closer moves the start, so in "<% a <% b %>" the
                    // segment begins at the second opener.
                    tagStart = i;
                }
                if ( current == '%' && next == '>' )
                {
                    tagEnd = i + 1;
                }
                // Example: in "x<%= y %>z" the opener is at 1 and the closer's '>' is at 8, so the
                // recorded segment is 8 characters long, "<%= y %>".
                if ( tagStart != -1 && tagEnd != -1 && tagEnd > tagStart )
                {
                    _ContainsServerProcessingTags = true;
                    string segment = val.ToString( tagStart, tagEnd - tagStart + 1 );
                    _EncodedSegmentsAndSubs[segment] = EncodeServerProcessingTagSegment( segment );
                    tagStart = -1;
                    tagEnd = -1;
                }
            }
        }

        private string EncodeServerProcessingTagSegment( string val )
        {
            StringBuilder encoded = new StringBuilder( val );
            // The ampersand is escaped first so that the entities added by the following
            // replacements are not escaped again; "<%# a & b %>" becomes "&lt;%# a &amp; b %&gt;".
            encoded.Replace( "&", "&amp;" );
            encoded.Replace( "<", "&lt;" );
            encoded.Replace( ">", "&gt;" );
            encoded.Replace( "\"", "&quot;" );
            encoded.Replace( "'", "&apos;" );
            return encoded.ToString();
        }

        /// <summary>
        /// Restores the server processing tags and prefixed element names in the specified text.
        /// </summary>
        public StringBuilder Decode( StringBuilder val )
        {
            // Server tags are restored first and prefixed names second, the reverse of the order
            // in which Encode applied them.
            foreach ( KeyValuePair<string, string> segment in _EncodedSegmentsAndSubs )
            {
                val.Replace( segment.Value, segment.Key );
            }
            foreach ( KeyValuePair<string, string> prefixed in _PrefixedElementsAndSubs )
            {
                val.Replace( prefixed.Value, prefixed.Key );
            }
            return val;
        }

        /// <summary>
        /// Finds prefixed names in start tags, reading forward from '&lt;'.
        /// </summary>
        private void PrefixSearchPatternA( StringBuilder val )
        {
            bool inTag = false;
            bool prefixFound = false;
            int tagStart = -1;
            for ( int i = 0; i < val.Length; i++ )
            {
                char current = val[i];
                if ( inTag )
                {
                    // A start tag's name ends at the first '>' or space. Because the scan then
                    // leaves tag state, colons in attributes further along are ignored until the
                    // next '<'.
                    if ( current == '>' || current == ' ' )
                    {
                        if ( prefixFound )
                        {
                            // The key runs from the '<' up to the terminator, so an end tag
                            // "</asp:Label>" is recorded here as "</asp:Label".
                            string prefixedName = val.ToString( tagStart, i - tagStart );
                            _PrefixedElementsAndSubs[prefixedName] = prefixedName.Replace( ':', '_' );
                        }
                        inTag = false;
                        prefixFound = false;
                        tagStart = -1;
                    }
                    else if ( !prefixFound && current == ':' && !IsXmlPrefix( i, val ) )
                    {
                        prefixFound = true;
                    }
                }
                else if ( current == '<' )
                {
                    inTag = true;
                    tagStart = i;
                }
            }
        }

        /// <summary>
        /// Finds prefixed names in end tags, reading backward from '&gt;'.
        /// </summary>
        private void PrefixSearchPatternB( StringBuilder val )
        {
            bool inTag = false;
            bool prefixFound = false;
            int tagEnd = -1;
            for ( int i = val.Length - 1; i >= 0; i-- )
            {
                char current = val[i];
                if ( inTag )
                {
                    // A quote ends the backward scan with nothing recorded, so a '>' that closes a
                    // tag with quoted attributes adds no entry here.
                    if ( current == '\'' || current == '"' )
                    {
                        inTag = false;
                        prefixFound = false;
                    }
                    else if ( current == '/' || current == ' ' )
                    {
                        if ( prefixFound )
                        {
                            // Example: scanning back from the '>' of "</asp:Label>" finds the
                            // colon and then the '/', and records "/asp:Label>" mapped to
                            // "/asp_Label>".
                            string prefixedName = val.ToString( i, tagEnd - i + 1 );
                            _PrefixedElementsAndSubs[prefixedName] = prefixedName.Replace( ':', '_' );
                        }
                        inTag = false;
                        prefixFound = false;
                    }
                    else if ( !prefixFound && current == ':' && !IsXmlPrefix( i, val ) )
                    {
                        prefixFound = true;
                    }
                }
                else if ( current == '>' )
                {
                    inTag = true;
                    tagEnd = i;
                }
            }
        }

        /// <summary>
        /// Tells whether the colon at the specified index follows an 'xsl' prefix.
        /// </summary>
        private bool IsXmlPrefix( int colonIdx, StringBuilder target )
        {
            bool isXmlPrefix = false;
            // Needs three characters before the colon, so a colon at index 0 to 2 never counts; in
            // "<xsl:template" the colon is at 4 and indexes 1 to 3 spell "xsl".
            int prefixStart = colonIdx - 3;
            if ( prefixStart > -1 && target[prefixStart] == 'x' && target[colonIdx - 2] == 's' && target[colonIdx - 1] == 'l' )
            {
                isXmlPrefix = true;
            }
            return isXmlPrefix;
        }
        #endregion
    }
}
