using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace AlleNor.Modelling.MetaData
{
    // TransformTemplateProcessor is responsible for transforming the input using a xslt file
    // You need to specify the input using the Transform method
    // At the moment you cannot chain the transform; that is not propose a xslt can be executed after another xslt
    internal class TransformTemplateProcessor : TemplateProcessor
    {
        private XslCompiledTransform _Transformer;

        private readonly string _XsltTemplate;

        internal override TemplateTypes TemplateType { get { return TemplateTypes.Transform; } }
        public TransformTemplateProcessor(MarkUp targetMarkUp)
            : base(targetMarkUp)
        {
            // The template and transformer are only set up when valid; Transform checks IsValid
            // again before using them.
            if (IsValid)
            {
                _XsltTemplate = Template.OuterXml;
                _Transformer = new XslCompiledTransform();
            }
        }

        public System.Text.StringBuilder Transform(System.Text.StringBuilder input)
        {
            System.Text.StringBuilder output;
            if (IsValid)
            {
                XmlEncoderDecoder xed = new XmlEncoderDecoder(input);
                input = xed.GetEncodedText();
                output = new System.Text.StringBuilder();
                // The input is encoded first so text that is not well-formed XML can be read by
                // the reader; the result is decoded back with the same encoder.
                using (XmlReader inputReader = new XmlTextReader(new StringReader(input.ToString())) { XmlResolver = null })
                {
                    using (XmlReader xsltReader = new XmlTextReader(new StringReader(_XsltTemplate)) { XmlResolver = null })
                    {
                        using (XmlWriter outputWriter = new XmlTextWriter(new StringWriter(output)))
                        {
                            // The stylesheet is loaded again on every call, so each Transform uses
                            // the template captured at construction.
                            this._Transformer.Load(xsltReader);
                            this._Transformer.Transform(inputReader, outputWriter);
                        }
                    }
                }
                output = xed.Decode(output);
            }
            else
            {
                // When the processor is not valid the input comes back unchanged, with no encoding
                // or transform.
                output = input;
            }
            return output;
        }
    }


}
