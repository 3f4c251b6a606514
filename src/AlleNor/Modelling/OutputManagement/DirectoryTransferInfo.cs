using System.Xml.Serialization;

namespace AlleNor.Modelling.OutputManagement
{
    /// <summary>
    /// Represents a file or folder transfer.
    /// </summary>
    public class DirectoryTransferInfo
    {
        private string _Source;
        private string _Destination;

        /// <summary>
        /// Gets or sets the source path.
        /// </summary>
        /// <value>The source path.</value>
        [XmlAttribute]
        public string Source
        {
            get
            {
                return this._Source;
            }
            set
            {
                this._Source = value;
            }
        }

        /// <summary>
        /// Gets or sets the destination path.
        /// </summary>
        /// <value>The destination path.</value>
        [XmlAttribute]
        public string Destination
        {
            get
            {
                return this._Destination;
            }
            set
            {
                this._Destination = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryTransferInfo"/> class.
        /// </summary>
        public DirectoryTransferInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryTransferInfo"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        public DirectoryTransferInfo(string source, string destination)
        {
            // Both paths must be non-empty when set through this constructor. The parameterless
            // constructor and the setters do not check them, so that XML deserialization can fill
            // the properties.
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(source);
            AlleNor.InputValidator.ArgumentNullOrEmptyCheck(destination);

            this._Source = source;
            this._Destination = destination;
        }
    }
}
