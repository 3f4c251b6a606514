/*
 * Builds a "host" element and adds a child element built from the given base addresses.
 */
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.MetaData.WCF
{
    public class Host : GenericElement
    {
        public Host(params string[] baseAddresses)
            : base("host")
        {
            Children.Add(new BaseAddresses(baseAddresses));
        }
    }
}
