using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace AlleNor.XMove.ActivityService.Hosting
{
    /// <summary>
    /// Serves one type over .NET Remoting: OnStart opens a TCP channel on the port of the info's
    /// URL (ConnectionString, e.g. tcp://localhost:8085/Provider) and publishes a single instance
    /// of TypeName at the URL's path; OnStop closes the channel.
    /// </summary>
    public abstract class BaseRemotingHost
    {
        private TcpChannel _Channel;

        /// <summary>Returns the URL the object is served at.</summary>
        protected string OnStart(AlleNor.ObjectFactory.InstantiationInfo info)
        {
            InputValidator.ArgumentNullCheck(info, "info");
            InputValidator.ArgumentNullOrEmptyCheck(info.ConnectionString, "info.ConnectionString");

            Uri url = new Uri(info.ConnectionString);
            Type serviceType = Type.GetType(info.TypeName, true);
            _Channel = AlleNor.ObjectFactory.CreateChannel(info.Attributes, url.Port, "tcp_host_" + url.Port);
            ChannelServices.RegisterChannel(_Channel, false);
            RemotingConfiguration.RegisterWellKnownServiceType(serviceType, url.AbsolutePath.TrimStart('/'), WellKnownObjectMode.Singleton);
            return info.ConnectionString;
        }

        protected void OnStop()
        {
            if (_Channel != null)
            {
                ChannelServices.UnregisterChannel(_Channel);
                _Channel = null;
            }
        }
    }
}
