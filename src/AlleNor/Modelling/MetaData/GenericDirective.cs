/*
 * Base for directive markup. It overrides MarkUp's tag-writing hooks so an element renders inside
 * "<%@ " and " %>" with no end tag, and it has no identity attribute. The directive name, required
 * to be non-empty at construction, serves as the element name and can be replaced through
 * MarkUpElementName.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace AlleNor.Modelling.MetaData
{
    public abstract class GenericDirective : MarkUp
    {
        private String _DirectiveName;

        public GenericDirective(String directiveName)
        {
            InputValidator.ArgumentNullOrEmptyCheck(directiveName, "directiveName");
            _DirectiveName = directiveName;
        }


        /// <summary>
        /// Together with WriteStartTagEnd, this frames a Register directive as "&lt;%@ Register "
        /// followed later by " %&gt;".
        /// </summary>
        protected override void WriteStartTagBegin(TextWriter output)
        {
            output.Write("<%@ ");
            output.Write(MarkUpElementName);
            output.Write(" ");
        }

        protected override void WriteStartTagEnd(TextWriter output)
        {
            output.Write(" %>");
        }

        /// <summary>
        /// Left empty because a directive is written as a single tag with nothing to close.
        /// </summary>
        protected override void WriteEndTag(TextWriter output)
        {
        }

        public override string IdentityAttributeName
        {
            get
            {
                return null;
            }
        }


        public override string MarkUpElementName
        {
            get
            {
                return this._DirectiveName;
            }
            set
            {
                this._DirectiveName = value;
            }
        }

        /// <summary>
        /// Renders the directive through WriteText into a new builder. Disposing the StringWriter
        /// leaves the returned StringBuilder usable.
        /// </summary>
        public StringBuilder ToStringBuilder()
        {
            StringBuilder sb = new StringBuilder();

            using (StringWriter writer = new StringWriter(sb))
            {
                this.WriteText(writer);
            }

            return sb;
        }
    }
}
