/*
 * Builds ASP.NET data-binding expressions as text for generated markup: a two-way Bind expression,
 * or a one-way Eval expression with an optional format string that can be wrapped in a call to
 * AlleNor.UI.ApplicationManager.HtmlEncode. Each result is wrapped in single quotes, so it can
 * serve as an attribute value while the field name and format string sit inside double quotes.
 */
using System.Linq;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    /// 
    /// </summary>
    public static class ASPBinder
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string GetSimpleBindExpression(string fieldName)
        {
            // For fieldName "Name" this returns '<%# Bind("Name") %>'.
            return new StringBuilder(30).Append("'<%# Bind(\"").Append(fieldName).Append("\") %>'").ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="FormatString"></param>
        /// <param name="htmlEncode"></param>
        /// <returns></returns>
        public static string GetSimpleEvalExpression(string fieldName, string FormatString, bool htmlEncode)
        {
            StringBuilder content = new StringBuilder(30);
            content.Append("'<%# ");
            if (htmlEncode)
            {
                IncludeHTMLEncoderStart(content);
            }
            content.Append("Eval(\"").Append(fieldName).Append("\"");
            // A null or empty format string leaves Eval with one argument; for "Price", "{0:C}"
            // and htmlEncode true the result is '<%# AlleNor.UI.ApplicationManager.HtmlEncode(
            // Eval("Price", "{0:C}") ) %>'.
            if (!string.IsNullOrEmpty(FormatString))
            {
                content.Append(", \"").Append(FormatString).Append("\"");
            }
            content.Append(")");
            // Closes the encoder call opened above, keyed by the same flag, so the two helpers
            // always come as a pair around the Eval call.
            if (htmlEncode)
            {
                IncludeHTMLEncoderEnd(content);
            }
            content.Append(" %>'");
            return content.ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="htmlEncode"></param>
        /// <returns></returns>
        public static string GetSimpleEvalExpression(string fieldName, bool htmlEncode)
        {
            return GetSimpleEvalExpression(fieldName, null, htmlEncode);
        }

        private static void IncludeHTMLEncoderStart(StringBuilder content)
        {
            content.Append("AlleNor.UI.ApplicationManager.HtmlEncode( ");
        }

        private static void IncludeHTMLEncoderEnd(StringBuilder content)
        {
            content.Append(" )");
        }
    }
}
