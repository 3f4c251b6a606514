/*
 * Builds a baseAddresses element with one add child per given address, each holding it in a
 * baseAddress attribute; a null or empty list leaves it childless.
 */
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData.WCF
{
    public class BaseAddresses : GenericElement
    {
        public BaseAddresses(IList<string> baseAddresses)
            : base("baseAddresses")
        {
            if (baseAddresses != null && baseAddresses.Count > 0)
            {
                foreach (string item in baseAddresses)
                {
                    Children.Add(new GenericElement("add", new KeyValuePair<string, string>("baseAddress", item)));
                }
            }
        }
    }
}
