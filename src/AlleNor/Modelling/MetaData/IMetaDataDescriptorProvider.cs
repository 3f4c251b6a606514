/*
 * Supplies metadata descriptors: a general list, plus one descriptor of type T.
 */
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData
{
    public interface IMetaDataDescriptorProvider<T> where T:MetaDataDescriptor
    {
        IList<MetaDataDescriptor> GetDescriptors();
        T GetDescriptor();
    }
}
