/*
 * Builds the markup for one service element of a WCF configuration, identified by its name
 * attribute. The constructor checks the contract and service name, adds a Host child for the base
 * address, and sets name and a fixed behaviorConfiguration. It then adds an endpoint child for
 * each supported binding listed in bindingBehaviors, matched without regard to case. A metadata
 * endpoint is appended last whatever the list holds.
 */
using System;
using System.Collections.Generic;

namespace AlleNor.Modelling.MetaData.WCF
{
    public class Service : MarkUp
    {
        private string _MarkUpElementName = "service";
        public override string MarkUpElementName
        {
            get
            {
                return _MarkUpElementName;
            }
            set
            {
                _MarkUpElementName = value;
            }
        }
        public override string IdentityAttributeName
        {
            get { return "name"; }
        }


        public string behaviorConfiguration
        {
            get { return GetAttributeValue("behaviorConfiguration"); }
            set { SetAttributeValue("behaviorConfiguration", value); }
        }

        public string name
        {
            get { return GetAttributeValue("name"); }
            set { SetAttributeValue("name", value); }
        }

        /// <summary>
        /// The Host goes in first, so children appear as host, then the matched endpoints in the
        /// order WS, basic, ASP.NET AJAX and AJAX, then metadata.
        /// </summary>
        public Service(string contract, string serviceName, string baseAddress, decimal version, IList<string> bindingBehaviors)
        {
            InputValidator.ArgumentNullOrEmptyCheck(contract, "contract");
            InputValidator.ArgumentNullOrEmptyCheck(serviceName, "name");
            Addhost(version, baseAddress);
            this.name = serviceName;
            this.behaviorConfiguration = "ServiceBehavior";

            // Both the list entries and the endpoint values are lowercased, so matching ignores
            // case.
            List<string> lowerCaseBehaviors = new List<string>(bindingBehaviors.Count);
            foreach (string s in bindingBehaviors)
            {
                lowerCaseBehaviors.Add(s.ToLower());
            }

            #region Endpoints
            if (lowerCaseBehaviors != null &&
                lowerCaseBehaviors.Count > 0)
            {
                WSEndPoint wseEp = new WSEndPoint(contract);
                if (lowerCaseBehaviors.Contains(wseEp.binding.ToLower()))
                    this.Children.Add(wseEp);

                BasicEndPoint basicEp = new BasicEndPoint(contract);
                if (lowerCaseBehaviors.Contains(basicEp.binding.ToLower()))
                    this.Children.Add(basicEp);

                AspAjaxEndPoint aspAjaxEndPoint = new AspAjaxEndPoint(contract);
                // The two AJAX endpoints match only an entry equal to binding and
                // behaviorConfiguration joined with no separator, so for binding b and
                // configuration c the list must contain "bc"; a bare binding name does not add
                // them.
                if (lowerCaseBehaviors.Contains(aspAjaxEndPoint.binding.ToLower() + aspAjaxEndPoint.behaviorConfiguration.ToLower()))
                    this.Children.Add(aspAjaxEndPoint);

                AjaxEndPoint ajaxEndPoint = new AjaxEndPoint(contract);
                if (lowerCaseBehaviors.Contains(ajaxEndPoint.binding.ToLower() + ajaxEndPoint.behaviorConfiguration.ToLower()))
                    this.Children.Add(ajaxEndPoint);
            }

            //we're going to add this in any case
            this.Children.Add(new MetadataEndPoint());
            #endregion Endpoints
        }

        private void Addhost(decimal version, string baseAddress)
        {
            if (AddHostToService(version))
                this.Children.Add(new Host(new string[] { baseAddress }));
        }

        /// <summary>
        /// Always returns true, so the version never stops a Host from being added.
        /// </summary>
        private static bool AddHostToService(decimal version)
        {
            return true;
        }
    }
}
