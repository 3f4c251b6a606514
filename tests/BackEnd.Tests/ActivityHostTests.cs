using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Messaging;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlleNor.XMove.ActivityService;
using AlleNor.XMove.ActivityService.Diagnostics;
using Xunit;

namespace BackEnd.Tests
{
	/// <summary>
	/// The activity broker served by apps/ActivityHost (a child process on a free port of 127.0.0.1) and
	/// clients in AppDomains configured through their configuration file. Needs RabbitMQ (System.Messaging).
	/// </summary>
	public class ActivityHostTests
	{
		const string Config = @"<?xml version='1.0' encoding='utf-8'?>
<configuration>
  <configSections>
    <section name='SysConfig' type='AlleNor.Configuration.ConfigurationSectionHandlers.SysConfigSectionHandler, AlleNor.Modelling'/>
  </configSections>
  <SysConfig><Sections><Section Name='AlleNor.XMove.ActivityService'><SubSections>
    <Section Name='AlleNor.XMove.ActivityService.ClientAdapter'>
      <Info Key='GlobalNotificationUsageOption' Value='MODE'/>
      <SubSections><Section Name='Services'>SERVICE(GlobalNotificationService,Provider,false)</Section></SubSections>
    </Section>
    <Section Name='AlleNor.XMove.ActivityService.Provider'>
      <Info Key='GlobalNotificationUsageOption' Value='MODE'/>
      <SubSections><Section Name='Services'>SERVICE(FaultPersistanceService,FaultDefault,false) SERVICE(DataPersistanceService,DataProviderDefault,false)
        SERVICE(GlobalNotificationService,Server,true) SERVICE(GlobalNotificationServiceHealth,Server,true)</Section></SubSections>
    </Section>
  </SubSections></Section></Sections></SysConfig>
</configuration>";

		const string Service = @"<Info Key='$1'><SerializedObject Type='AlleNor.ObjectFactory+InstantiationInfo, AlleNor.Modelling'>
  <InstantiationInfo TypeName='AlleNor.XMove.ActivityService.$2, AlleNor.Modelling' IsRemote='$3' ConnectionString='URL'>
    <Attributes><Attribute Name='machineName' Value='127.0.0.1'/><Attribute Name='bindTo' Value='127.0.0.1'/></Attributes>
  </InstantiationInfo></SerializedObject></Info>";

		/// <summary>Runs in a configured AppDomain; stands where a ClientAdapter stands when Mono cannot build one.</summary>
		public class Client : MarshalByRefObject
		{
			private readonly ServiceContext _Context = new ServiceContext("ActivityHostTests", Guid.NewGuid());
			private Provider _Provider;
			private string _Queue;

			/// <summary>The adapter's configured provider: a local one whose external service is the hosted server.</summary>
			private static Provider CreateProvider()
			{
				return (Provider)ObjectFactory.CreateObject(ObjectFactory.Outputs.GlobalNotificationService, typeof(ClientAdapter));
			}

			/// <summary>The hosted server's health, as the provider's configuration reaches it over remoting; else the provider's.</summary>
			public long[] Health(bool ofBroker, string activity)
			{
				IHealth health = ofBroker ? (IHealth)ObjectFactory.CreateObject(ObjectFactory.Outputs.GlobalNotificationServiceHealth, typeof(Provider)) : _Provider;
				return new long[] { health.GetUpTime(), health.GetWorkingSet(), health.Enumerate(activity) };
			}

			/// <summary>What the adapter's constructor does: a callback queue, Initialize, then one subscription per activity.</summary>
			public void Listen(params string[] activities)
			{
				_Provider = CreateProvider();
				_Queue = @".\Private$\ActivityHostTests_" + _Context.ServiceID.SessionID;
				MessageQueue.Create(_Queue);
				_Provider.Initialize(new InitialzationInfo(_Queue, _Context));
				foreach (string activity in activities)
					_Provider.SubscribeToActivity(activity, _Context);
			}

			public void Publish(string activity, object[] data)
			{
				CreateProvider().PublishActivity(new ActivityMessage(activity, data), _Context);
			}

			public ActivityMessage Receive()
			{
				using (MessageQueue queue = new MessageQueue(_Queue))
				{
					queue.Formatter = new XmlMessageFormatter(new[] { typeof(ActivityMessage) });
					return (ActivityMessage)queue.Receive(TimeSpan.FromSeconds(20)).Body;
				}
			}

			public long[] AdapterHealth(string activity)
			{
				ClientAdapter.Current.SubscribeToActivity(activity, delegate { });
				ClientAdapter.Current.SubscribeToActivity(activity, delegate { });
				return new long[] { ClientAdapter.Current.GetUpTime(), ClientAdapter.Current.GetWorkingSet(), ClientAdapter.Current.Enumerate(activity) };
			}

			public long[] PublishAndReceive(int count)
			{
				List<long> received = new List<long>();
				using (CountdownEvent done = new CountdownEvent(count))
				using (Subscriber subscriber = new Subscriber())
				{
					subscriber.NotificationEvent += (sender, e) => { lock (received) received.Add((long)e.Message.Data[3]); done.Signal(); };
					subscriber.Subscribe();
					new Publisher().Execute(count);
					done.Wait(TimeSpan.FromSeconds(20));
					Thread.Sleep(300);
				}
				lock (received) return received.OrderBy(n => n).ToArray();
			}

			public void Close()
			{
				if (_Queue != null) MessageQueue.Delete(_Queue);
			}
		}

		sealed class Domain : IDisposable
		{
			private readonly AppDomain _Domain;
			private readonly string _File = Path.GetTempFileName();
			public readonly Client Client;

			public Domain(string mode, int port)
			{
				string text = System.Text.RegularExpressions.Regex.Replace(Config, @"SERVICE\((\w+),(\w+),(\w+)\)", Service);
				File.WriteAllText(_File, text.Replace("MODE", mode).Replace("URL", "tcp://127.0.0.1:" + port + "/ActivityServer"));
				AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = _File };
				_Domain = AppDomain.CreateDomain("client-" + Guid.NewGuid(), null, setup);
				Client = (Client)_Domain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName);
			}

			public void Dispose()
			{
				Client.Close();
				AppDomain.Unload(_Domain);
				File.Delete(_File);
			}
		}

		/// <summary>mono ActivityHost.exe with its shipped configuration, pointed at a free port of this machine.</summary>
		sealed class Host : IDisposable
		{
			private readonly Process _Process;
			public readonly int Port;

			public Host()
			{
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				Port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				// a folder of its own (the server's inbound queue is named after it), the same in every run
				string bin = AppDomain.CurrentDomain.BaseDirectory;
				string dir = Directory.CreateDirectory(Path.Combine(bin, "ActivityHost")).FullName;
				File.Copy(Path.Combine(bin, "ActivityHost.exe"), Path.Combine(dir, "ActivityHost.exe"), true);
				File.Copy(Path.Combine(bin, "AlleNor.Modelling.dll"), Path.Combine(dir, "AlleNor.Modelling.dll"), true);
				string config = File.ReadAllText(Path.Combine(bin, "ActivityHost.exe.config"));
				File.WriteAllText(Path.Combine(dir, "ActivityHost.exe.config"), config.Replace("tcp://127.0.0.1:8085/", "tcp://127.0.0.1:" + Port + "/"));
				_Process = Process.Start(new ProcessStartInfo("mono", "ActivityHost.exe")
				{
					WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
				});
				Assert.Equal("Serving tcp://127.0.0.1:" + Port + "/ActivityServer", _Process.StandardOutput.ReadLine());
			}

			/// <summary>Ends the host's input, which stops it; returns its exit code and the rest of its output.</summary>
			public string Stop()
			{
				_Process.StandardInput.Close();
				if (!_Process.WaitForExit(20000)) { _Process.Kill(); _Process.WaitForExit(); }
				return _Process.ExitCode + " " + _Process.StandardOutput.ReadToEnd();
			}

			public void Dispose()
			{
				if (!_Process.HasExited) Stop();
			}
		}

		[Fact]
		public void HostServesTheBrokerToAConfiguredClientUntilItsInputEnds()
		{
			using (Host host = new Host())
			using (Domain client = new Domain("WhenAvailable", host.Port))
			{
				long[] health = client.Client.Health(true, "Act1");
				Assert.True(health[0] != 0 && health[1] > 0);
				string stopped = host.Stop();
				Assert.StartsWith("0 ", stopped);
				Assert.Contains("Stopped", stopped);
				Assert.ThrowsAny<Exception>(() => client.Client.Health(true, "Act1"));
			}
		}

		[Fact]
		public void PublicationInOneProcessIsRelayedByTheHostToASubscribersCallbackQueue()
		{
			using (Host host = new Host())
			using (Domain subscriber = new Domain("WhenAvailable", host.Port))
			using (Domain publisher = new Domain("WhenAvailable", host.Port))
			{
				// A non-InternalOnly ClientAdapter (so every EventConnector) cannot be built on Mono: its
				// constructor calls RecoverPreviousSessionData, which uses MessageQueue(string, bool, bool,
				// QueueAccessMode), missing from Mono's System.Messaging (MissingMethodException). The clients
				// do here what the adapters do with their configured providers: the subscriber's provider
				// subscribes at the hosted server with a remoted callback, the publisher's forwards to the
				// server, which calls back into the subscriber's process, whose provider writes to the callback
				// queue. From there Mono never raises the queue's ReceiveCompleted, so no adapter would hear it.
				subscriber.Client.Listen("Act1");
				publisher.Client.Publish("Act1", new object[] { 7L, "seven" });
				ActivityMessage received = subscriber.Client.Receive();
				Assert.Equal("Act1", received.ActivityName);
				Assert.Equal(new object[] { 7L, "seven" }, received.Data);
			}
		}

		[Fact]
		public void HealthOfTheHostedBrokerAndOfTheAdapter()
		{
			using (Host host = new Host())
			{
				using (Domain client = new Domain("WhenAvailable", host.Port))
				{
					client.Client.Listen("Health1", "Health2");
					long[] provider = client.Client.Health(false, "Health1");
					long[] broker = client.Client.Health(true, "Health1");
					Assert.True(provider[0] != 0 && provider[1] > 0 && broker[0] != 0 && broker[1] > 0);
					// the provider lists one callback queue for Health1; the server holds its one remoted callback
					Assert.Equal(1, provider[2]);
					Assert.Equal(1, broker[2]);
				}
				using (Domain local = new Domain("InternalOnly", host.Port))
				{
					long[] adapter = local.Client.AdapterHealth("Health1");
					Assert.True(adapter[0] != -1 && adapter[1] > 0);
					Assert.Equal(2, adapter[2]);
				}
			}
		}

		[Fact]
		public void DiagnosticsPublisherIsHeardByTheSubscriber()
		{
			using (Domain domain = new Domain("InternalOnly", 1))
			{
				Assert.Equal(new long[] { 0, 1, 2, 3, 4 }, domain.Client.PublishAndReceive(5));
			}
		}
	}
}
