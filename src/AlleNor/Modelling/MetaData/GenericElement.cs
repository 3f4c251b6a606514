using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    /// <summary>
    ///  GenericElement element is used to represent <span id="markupAttName">element</span> in
    ///  app/web.config files. This element can have an arbitriar number of child elements (as described by
    /// IChildElementContainer) and an arbitriar number of attributes
    /// </summary>
    public class GenericElement : MarkUp
    {
        private string _ElementName;
        /// <summary>
        /// Gets or sets the markup element name.
        /// </summary>
        /// <value>The markup element name.</value>
        public override string MarkUpElementName
        {
            get
            {
                return _ElementName;
            }
            set
            {
                _ElementName = value;
            }
        }

        /// <summary>
        /// Gets the name of the markup attribute used to 'identify' the current element.
        /// </summary>
        /// <value>The elementId attribute name.</value>
        public override string IdentityAttributeName
        {
            // A null identity attribute means this element has no identifying attribute.
            get { return null; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericElement"/> class.
        /// </summary>
        /// <param name="elementName">Name of the element.</param>
        public GenericElement(string elementName)
        {
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(elementName, "elementName");

            _ElementName = elementName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericElement"/> class.
        /// </summary>
        /// <param name="elementName">Name of the element.</param>
        /// <param name="attributes">The attributes.</param>
        public GenericElement(string elementName, params KeyValuePair<string, string>[] attributes)
            : this(elementName)
        {
            // A null or empty params array leaves the element with no attributes. Keys are set in
            // order, so with a repeated key the last value written stays, as far as
            // SetAttributeValue overwrites.
            if (attributes != null)
            {
                if (attributes.Length > 0)
                {
                    foreach (KeyValuePair<string, string> kvp in attributes)
                    {
                        this.SetAttributeValue(kvp.Key, kvp.Value);
                    }
                }
            }
        }
    }
}
