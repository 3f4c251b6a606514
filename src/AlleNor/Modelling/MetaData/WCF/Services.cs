/*
 * Markup for a WCF services element holding one Service child per ServiceInfo, in enumeration
 * order; a null sequence is rejected before any child is added.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData.WCF
{
    public class Services : GenericElement
    {
        public Services(IEnumerable<ServiceInfo> services)
            : base("services")
        {
            InputValidator.ArgumentNullCheck(services, "services");

            foreach (ServiceInfo sInfo in services)
            {
                this.Children.Add(new Service(sInfo.ServiceContract, sInfo.ServiceName, sInfo.ServiceBaseAddress, sInfo.Version, sInfo.BindingBehaviors));
            }

        }
    }
}
