/*
 * Binds BatchBase to PublishedItem as a concrete batch type with an XML root, so XmlSerializer can
 * read and write publication batches.
 */
namespace AlleNor.IO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("PublicationBatch")]
    [XmlInclude(typeof(BatchBase<PublishedItem>))]
    [XmlInclude(typeof(PublishedItem))]
    public class PublicationBatch : BatchBase<PublishedItem>
    {
        public PublicationBatch()
        {
        }
    }
}
