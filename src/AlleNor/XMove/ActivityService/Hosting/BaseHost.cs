/*
 * Looks up an ObjectFactory.InstantiationInfo under the given key in the Hosting config
 * subsection, passes it to the remoting base's OnStart, and returns that call's result.
 */
using System;

namespace AlleNor.XMove.ActivityService.Hosting
{
    public abstract class BaseHost : BaseRemotingHost
    {
        
        protected string OnStart(string[] args, string AlternateConfigKey)
        {
            string ConfigurationLocation = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            AlleNor.ObjectFactory.InstantiationInfo info = null;
            try
            {
                Configuration config = new Configuration();
                object iobject = config.Provider.SubSections["Hosting"][AlternateConfigKey].SerializedObject.Instance;
                info = (AlleNor.ObjectFactory.InstantiationInfo)iobject;
            }
            catch (Exception ex)
            {
                // Config failures and registration failures are wrapped separately, so the message
                // shows which stage failed; a config object of the wrong type also ends up here.
                throw new ApplicationException("Config registration error", ex);
            }
            try
            {
                AlternateConfigKey = base.OnStart(info);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Channel registration error OR Remoting error while registering service", ex);
            }
            return AlternateConfigKey;
        
        }
    }
}
