using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Xml.Serialization;

namespace AlleNor
{
	/// <summary>
	/// Base of the configured object factories: describes where an object lives
	/// (<see cref="InstantiationInfo"/>, read from configuration) and reaches remote ones over
	/// .NET Remoting.
	/// </summary>
	public class ObjectFactory
	{
		private static readonly object _ChannelLock = new object();

		/// <summary>
		/// What to create: a type, and for a remote object the URL it is served at
		/// (e.g. tcp://host:8085/Provider). For a host, the same info names the type to serve and
		/// the URL to serve it at. Attributes are channel properties (e.g. name, timeout).
		/// </summary>
		[Serializable]
		public class InstantiationInfo
		{
			[XmlAttribute]
			public string TypeName { get; set; }

			[XmlAttribute]
			public bool IsRemote { get; set; }

			[XmlAttribute]
			public string ConnectionString { get; set; }

			[XmlArray("Attributes"), XmlArrayItem("Attribute")]
			public Setting[] Attributes { get; set; }
		}

		[Serializable]
		public class Setting
		{
			[XmlAttribute]
			public string Name { get; set; }

			[XmlAttribute]
			public string Value { get; set; }
		}

		/// <summary>
		/// Returns a proxy to the object served at url. The first call registers a TCP channel
		/// (port 0: it listens only for callbacks, with full type filtering so delegates passed to
		/// the remote object can call back); the attributes become the channel's properties.
		/// </summary>
		public static object GetRemoteProxy(Type type, string url, Setting[] attributes)
		{
			InputValidator.ArgumentNullCheck(type, "type");
			InputValidator.ArgumentNullOrEmptyCheck(url, "url");

			lock (_ChannelLock)
			{
				if (ChannelServices.GetChannel(GetChannelName(attributes)) == null)
				{
					ChannelServices.RegisterChannel(CreateChannel(attributes, 0, "tcp"), false);
				}
			}
			return Activator.GetObject(type, url);
		}

		/// <summary>
		/// A TCP channel listening on port (0 picks a free one), named name unless the
		/// attributes name it.
		/// </summary>
		public static TcpChannel CreateChannel(Setting[] attributes, int port, string name)
		{
			IDictionary properties = new Hashtable();
			properties["name"] = name;
			properties["port"] = port;
			if (attributes != null)
			{
				foreach (Setting setting in attributes)
				{
					properties[setting.Name] = setting.Value;
				}
			}
			BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
			serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
			return new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
		}

		private static string GetChannelName(Setting[] attributes)
		{
			string name = "tcp";
			if (attributes != null)
			{
				foreach (Setting setting in attributes)
				{
					if (string.Equals(setting.Name, "name", StringComparison.OrdinalIgnoreCase))
						name = setting.Value;
				}
			}
			return name;
		}
	}
}
