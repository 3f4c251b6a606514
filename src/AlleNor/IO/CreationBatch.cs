using System;
using System.Xml.Serialization;

namespace AlleNor.IO
{
    /// <summary>
    /// Represents a code creation batch.
    /// </summary>
    [XmlRoot("CreationBatch")]
    [XmlInclude(typeof(CreationActivity))]
    [XmlInclude(typeof(BatchBase<CreationActivity>))]
    [Serializable]
    public class CreationBatch : BatchBase<CreationActivity>
    {
    }
}
