/*
 * Tests the activity broker across process and AppDomain boundaries. Host starts ActivityHost.exe
 * under mono on a free loopback port and waits until it announces its URL. Each Domain writes a
 * configuration file from the Config template, creates an AppDomain that reads it, and builds a
 * Client there, which every test drives through remoting. Nested usings create the Host first, so
 * its port is known, and dispose it last, after the client domains have released their adapters.
 * Tests without a Host use port 1, and only the Host-less InternalOnly tests create a Server
 * themselves, inside their own domain.
 */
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
		/// <summary>
		/// The tokens MODE, RECOVERABLE and URL, and every SERVICE(key,type,remote) marker, are
		/// filled in by Domain's constructor; Recovery and Faults below are named here so that the
		/// adapter and provider instantiate them.
		/// </summary>
		const string Config = @"<?xml version='1.0' encoding='utf-8'?>
<configuration>
  <configSections>
    <section name='SysConfig' type='AlleNor.Configuration.ConfigurationSectionHandlers.SysConfigSectionHandler, AlleNor.Modelling'/>
  </configSections>
  <SysConfig><Sections><Section Name='AlleNor.XMove.ActivityService'><SubSections>
    <Section Name='AlleNor.XMove.ActivityService.ClientAdapter'>
      <Info Key='GlobalNotificationUsageOption' Value='MODE'/><Info Key='IsRecoverableService' Value='RECOVERABLE'/>
      <SubSections><Section Name='Services'>SERVICE(GlobalNotificationService,Provider,false)
        <Info Key='SessionRecoveryService'><SerializedObject Type='AlleNor.ObjectFactory+InstantiationInfo, AlleNor.Modelling'>
          <InstantiationInfo TypeName='BackEnd.Tests.ActivityHostTests+Recovery, BackEnd.Tests'/></SerializedObject></Info></Section></SubSections>
    </Section>
    <Section Name='AlleNor.XMove.ActivityService.Provider'>
      <Info Key='GlobalNotificationUsageOption' Value='MODE'/>
      <SubSections><Section Name='Services'>SERVICE(DataPersistanceService,DataProviderDefault,false)
        <Info Key='FaultPersistanceService'><SerializedObject Type='AlleNor.ObjectFactory+InstantiationInfo, AlleNor.Modelling'>
          <InstantiationInfo TypeName='BackEnd.Tests.ActivityHostTests+Faults, BackEnd.Tests'/></SerializedObject></Info>
        SERVICE(GlobalNotificationService,Server,true) SERVICE(GlobalNotificationServiceHealth,Server,true)</Section></SubSections>
    </Section>
  </SubSections></Section></Sections></SysConfig>
</configuration>";

		/// <summary>
		/// $1, $2 and $3 are the groups of a SERVICE marker:
		/// SERVICE(GlobalNotificationService,Server,true) gives Key='GlobalNotificationService',
		/// TypeName='AlleNor.XMove.ActivityService.Server' and IsRemote='true'. Its URL token is
		/// replaced afterwards along with the others.
		/// </summary>
		const string Service = @"<Info Key='$1'><SerializedObject Type='AlleNor.ObjectFactory+InstantiationInfo, AlleNor.Modelling'>
  <InstantiationInfo TypeName='AlleNor.XMove.ActivityService.$2, AlleNor.Modelling' IsRemote='$3' ConnectionString='URL'>
    <Attributes><Attribute Name='machineName' Value='127.0.0.1'/><Attribute Name='bindTo' Value='127.0.0.1'/></Attributes>
  </InstantiationInfo></SerializedObject></Info>";

		/// <summary>
		/// Clients pass these by name (ToString), so the strings Heard returns begin with them.
		/// </summary>
		public enum Events { Started, Progress, Finished }

		sealed class Payload : ObjectSet
		{
			private readonly object[] _Data;
			public Payload(object[] data) { _Data = data; }
			public override object[] GetObjects() { return _Data; }
		}

		/// <summary>The session store of a recoverable adapter: it names the queue the test left as the previous session's.</summary>
		public class Recovery : IRecovery
		{
			/// <summary>
			/// The hash code is ignored: whatever Recover stored under PreviousQueue is returned,
			/// so Recover must store it before the adapter first reads its session.
			/// </summary>
			public byte[] Read(int UniqueHashcode) { return AlleNor.Serialization.BinarySerializer.Serialize(AppDomain.CurrentDomain.GetData("PreviousQueue")); }
			public void Write(int UniqueHashcode, DateTime ServerTime, byte[] data) { }
		}

		/// <summary>The providers' fault sink: the faults published in this AppDomain.</summary>
		public class Faults : IFault
		{
			/// <summary>
			/// Static and so per AppDomain; writers lock the list itself, and ServerFaults polls
			/// its Count.
			/// </summary>
			public static readonly List<string> Published = new List<string>();
			/// <summary>
			/// Only the overload without data or exception is recorded.
			/// </summary>
			public void Publish(FaultTypes faulttype, string[] Message, object data, Exception ex) { }
			public void Publish(FaultTypes faulttype, string[] Message) { lock (Published) Published.Add(faulttype + " " + string.Join(" ", Message)); }
		}

		/// <summary>Runs in a configured AppDomain: a process of the bus, using it through EventConnector and ClientAdapter.Current.</summary>
		public class Client : MarshalByRefObject
		{
			private readonly List<string> _Heard = new List<string>();
			/// <summary>
			/// Set wherever ClientAdapter.Current may have been created, so that Close disposes an
			/// adapter only then; Health and ServerFaults leave it false.
			/// </summary>
			private bool _UsesAdapter;

			private ClientAdapter Adapter
			{
				get { _UsesAdapter = true; return ClientAdapter.Current; }
			}

			/// <summary>The hosted server's health, as the provider's configuration reaches it over remoting.</summary>
			public long[] Health(string activity)
			{
				// Resolved through the Provider section's GlobalNotificationServiceHealth entry,
				// which points at the URL the Domain wrote.
				IHealth health = (IHealth)ObjectFactory.CreateObject(ObjectFactory.Outputs.GlobalNotificationServiceHealth, typeof(Provider));
				return new long[] { health.GetUpTime(), health.GetWorkingSet(), health.Enumerate(activity) };
			}

			private void Hear(string name, object[] data)
			{
				// Hear("Started", { 1L, "one" }) records "Started 1 one".
				lock (_Heard) _Heard.Add(name + " " + string.Join(" ", data));
			}

			public void Subscribe(params Events[] events)
			{
				_UsesAdapter = true;
				// The flag is set before the connector runs, since it reaches the bus through
				// ClientAdapter.Current.
				new EventConnector<Events>().SubscribeToEvents(Hear, events);
			}

			/// <summary>Subscribes a second handler beside Hear, then removes it.</summary>
			public void SubscribeTwiceAndRemoveOne(Events e)
			{
				ActivityOccuredDelegate other = delegate { };
				Adapter.SubscribeToActivity(e.ToString(), Hear);
				Adapter.SubscribeToActivity(e.ToString(), other);
				Adapter.RemoveSubscription(e.ToString(), other);
			}

			/// <summary>Removes the last handler of the event, then subscribes Hear again.</summary>
			public void RemoveAndSubscribeAgain(Events e)
			{
				Adapter.RemoveSubscription(e.ToString(), Hear);
				Adapter.SubscribeToActivity(e.ToString(), Hear);
			}

			public void Publish(Events e, params object[] data)
			{
				_UsesAdapter = true;
				new EventConnector<Events>().PublishEvent(e, new Payload(data));
			}

			/// <summary>What the subscriptions heard, once there are count or 20 s went by, and a little later.</summary>
			public string[] Heard(int count)
			{
				// Waits at most 200 × 100 ms = 20 s, then 500 ms more so that unexpected extra
				// events show up; sorting makes arrival order irrelevant.
				for (int i = 0; i < 200 && _Heard.Count < count; i++) Thread.Sleep(100);
				Thread.Sleep(500);
				lock (_Heard) return _Heard.OrderBy(h => h).ToArray();
			}

			/// <summary>Whether the adapter raised Online within 20 s; then its up time, working set and count for the activity.</summary>
			public long[] Online(string activity)
			{
				using (ManualResetEventSlim online = new ManualResetEventSlim())
				{
					// The Online handler is attached before subscribing, so an Online raised
					// during SubscribeToActivity is still caught.
					Adapter.Online += delegate { online.Set(); };
					Adapter.SubscribeToActivity(activity, delegate { });
					// Returns 1 or 0 for whether Online was raised, then up time, working set and
					// the activity's count.
					return new long[] { online.Wait(20000) ? 1 : 0, Adapter.GetUpTime(), Adapter.GetWorkingSet(), Adapter.Enumerate(activity) };
				}
			}

			public int Recover(string previousQueue)
			{
				// Must come before Adapter is touched, because Recovery.Read returns this value.
				AppDomain.CurrentDomain.SetData("PreviousQueue", previousQueue);
				return Adapter.RecoveredMessageCount;
			}

			public long[] PublishAndReceive(int count)
			{
				List<long> received = new List<long>();
				using (CountdownEvent done = new CountdownEvent(count))
				using (Subscriber subscriber = new Subscriber())
				{
					_UsesAdapter = true;
					// The fourth item of each notification's data is taken as its number; for
					// count 5 the test expects 0 through 4.
					subscriber.NotificationEvent += (sender, e) => { lock (received) received.Add((long)e.Message.Data[3]); done.Signal(); };
					subscriber.Subscribe();
					// a client that ends leaves the adapter to the others in the domain
					new Publisher().Dispose();
					// Publishes count notifications, which the subscriber counts down.
					new Publisher().Execute(count);
					// Capped at 20 s, then 300 ms for late arrivals before the subscriber is
					// disposed.
					done.Wait(TimeSpan.FromSeconds(20));
					Thread.Sleep(300);
				}
				lock (received) return received.OrderBy(n => n).ToArray();
			}

			/// <summary>Sends the broker in this AppDomain a body that is no activity; returns the faults it published.</summary>
			public string ServerFaults()
			{
				using (new Server())
				{
					using (MessageQueue queue = new MessageQueue(Constants.QUEUENAME_NOTIFICATIONSERVER_INBOUND + "_" + AppDomain.CurrentDomain.SetupInformation.ApplicationBase.GetHashCode()))
						queue.Send("no activity");
					// Polls up to 20 s for the first fault.
					for (int i = 0; i < 200 && Faults.Published.Count == 0; i++) Thread.Sleep(100);
					lock (Faults.Published) return string.Join("\n", Faults.Published);
				}
			}

			/// <summary>Disposing the adapter deletes its callback queue.</summary>
			public void Close()
			{
				// Guarded so that closing a domain that never used the adapter does not create
				// one.
				if (_UsesAdapter) ClientAdapter.Current.Dispose();
			}
		}

		sealed class Domain : IDisposable
		{
			private readonly AppDomain _Domain;
			/// <summary>
			/// A temporary file for the domain's configuration, deleted in Dispose.
			/// </summary>
			private readonly string _File = Path.GetTempFileName();
			public readonly Client Client;

			public Domain(string mode, int port, bool recoverable = false)
			{
				// SERVICE markers are expanded first, so the URL tokens they bring in are replaced
				// on the next line.
				string text = System.Text.RegularExpressions.Regex.Replace(Config, @"SERVICE\((\w+),(\w+),(\w+)\)", Service);
				// bool.ToString gives "True" or "False"; the URL ends in /ActivityServer, the path
				// Host expects the server to announce.
				File.WriteAllText(_File, text.Replace("MODE", mode).Replace("RECOVERABLE", recoverable.ToString()).Replace("URL", "tcp://127.0.0.1:" + port + "/ActivityServer"));
				AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = _File };
				// The Guid keeps domain names distinct; the shared base directory lets the domain
				// load this test assembly.
				_Domain = AppDomain.CreateDomain("client-" + Guid.NewGuid(), null, setup);
				// Client is a MarshalByRefObject, so every call on it runs inside the new domain.
				Client = (Client)_Domain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName);
			}

			public void Dispose()
			{
				// Runs before Unload, since the proxy cannot be called once the domain is gone.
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
				// Port 0 lets the system choose a free port; the listener is stopped so the host
				// can bind it.
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				Port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				// a folder of its own (the server's inbound queue is named after it), the same in every run
				string bin = AppDomain.CurrentDomain.BaseDirectory;
				string dir = Directory.CreateDirectory(Path.Combine(bin, "ActivityHost")).FullName;
				File.Copy(Path.Combine(bin, "ActivityHost.exe"), Path.Combine(dir, "ActivityHost.exe"), true);
				foreach (string dll in Directory.GetFiles(bin, "*.dll"))
					File.Copy(dll, Path.Combine(dir, Path.GetFileName(dll)), true);
				string config = File.ReadAllText(Path.Combine(bin, "ActivityHost.exe.config"));
				// Points the shipped configuration's port 8085 address at the chosen port.
				File.WriteAllText(Path.Combine(dir, "ActivityHost.exe.config"), config.Replace("tcp://127.0.0.1:8085/", "tcp://127.0.0.1:" + Port + "/"));
				// Input is redirected so Stop can end it; output is read for the readiness line
				// and by Stop.
				_Process = Process.Start(new ProcessStartInfo("mono", "ActivityHost.exe")
				{
					WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
				});
				// Blocks until the host prints its first line, so no client connects before the
				// host serves.
				Assert.Equal("Serving tcp://127.0.0.1:" + Port + "/ActivityServer", _Process.StandardOutput.ReadLine());
			}

			/// <summary>Ends the host's input, which stops it; returns its exit code and the rest of its output.</summary>
			public string Stop()
			{
				_Process.StandardInput.Close();
				// Allows 20 s for a clean exit, then kills the process.
				if (!_Process.WaitForExit(20000)) { _Process.Kill(); _Process.WaitForExit(); }
				// For example "0 …Stopped…"; the first test checks both parts.
				return _Process.ExitCode + " " + _Process.StandardOutput.ReadToEnd();
			}

			public void Dispose()
			{
				// Skipped when a test has already stopped the host.
				if (!_Process.HasExited) Stop();
			}
		}

		[Fact]
		public void HostServesTheBrokerToAConfiguredClientUntilItsInputEnds()
		{
			using (Host host = new Host())
			using (Domain client = new Domain("WhenAvailable", host.Port))
			{
				long[] health = client.Client.Health("Act1");
				Assert.True(health[0] != 0 && health[1] > 0);
				string stopped = host.Stop();
				Assert.StartsWith("0 ", stopped);
				Assert.Contains("Stopped", stopped);
				// With the host stopped, the remote health call must fail.
				Assert.ThrowsAny<Exception>(() => client.Client.Health("Act1"));
			}
		}

		[Fact]
		public void EventsPublishedInOneProcessAreHeardBySubscribersInAnotherThroughTheHost()
		{
			using (Host host = new Host())
			using (Domain subscriber = new Domain("WhenAvailable", host.Port))
			using (Domain publisher = new Domain("WhenAvailable", host.Port))
			{
				subscriber.Client.Subscribe(Events.Started, Events.Finished);
				publisher.Client.Publish(Events.Started, 1L, "one");
				publisher.Client.Publish(Events.Progress, 2L, "two");
				publisher.Client.Publish(Events.Finished, 3L, "three");
				// Progress has no subscriber, so only two events arrive; sorting puts Finished
				// before Started.
				Assert.Equal(new[] { "Finished 3 three", "Started 1 one" }, subscriber.Client.Heard(2));
			}
		}

		[Fact]
		public void ASubscriberThatDropsOneHandlerOrAllAndSubscribesAgainStillHearsThroughTheHost()
		{
			using (Host host = new Host())
			using (Domain subscriber = new Domain("WhenAvailable", host.Port))
			using (Domain publisher = new Domain("WhenAvailable", host.Port))
			{
				subscriber.Client.SubscribeTwiceAndRemoveOne(Events.Started);
				publisher.Client.Publish(Events.Started, 1L, "one");
				// A single entry shows the removed second handler left Hear in place.
				Assert.Equal(new[] { "Started 1 one" }, subscriber.Client.Heard(1));
				subscriber.Client.RemoveAndSubscribeAgain(Events.Started);
				publisher.Client.Publish(Events.Started, 2L, "two");
				// Heard returns everything heard since subscribing, so the first event is listed
				// again.
				Assert.Equal(new[] { "Started 1 one", "Started 2 two" }, subscriber.Client.Heard(2));
			}
		}

		[Fact]
		public void TheBrokerReportsAMessageItCannotRead()
		{
			// No host runs; port 1 only fills the URL.
			using (Domain domain = new Domain("InternalOnly", 1))
			{
				Assert.Contains("Error Error Location: AlleNor.XMove.ActivityService.Server._InboundQueue_ReceiveCompleted", domain.Client.ServerFaults());
			}
		}

		[Fact]
		public void AdapterGoesOnlineAndReportsItsProvidersHealth()
		{
			using (Host host = new Host())
			using (Domain client = new Domain("WhenAvailable", host.Port))
			{
				long[] online = client.Client.Online("Health1");
				Assert.Equal(1, online[0]);
				Assert.True(online[1] > 0 && online[2] > 0);
				// the adapter's callback queue, listed for Health1 at its provider
				Assert.Equal(1, online[3]);
			}
		}

		[Fact]
		public void RecoverableSessionMovesThePreviousSessionsMessagesIntoItsQueue()
		{
			// The Guid gives each run a queue of its own.
			string previous = @".\Private$\ClientAdapter_InBound_Publication_" + Guid.NewGuid();
			// Create declares a durable queue; disposing closes only the channel, so both messages
			// stay.
			using (MessageQueue queue = MessageQueue.Create(previous))
			{
				queue.Send(new ActivityMessage("Started", new object[] { 1L }));
				queue.Send(new ActivityMessage("Finished", new object[] { 2L }));
			}
			using (Domain client = new Domain("WhenAvailable", 1, true))
			{
				// Both messages of the previous session are expected to be recovered.
				Assert.Equal(2, client.Client.Recover(previous));
			}
			using (MessageQueue queue = new MessageQueue(previous))
				Assert.False(queue.GetMessageEnumerator2().MoveNext());
			MessageQueue.Delete(previous);
		}

		[Fact]
		public void DiagnosticsPublisherIsHeardByTheSubscriber()
		{
			using (Domain domain = new Domain("InternalOnly", 1))
			{
				// Five notifications are received, numbered 0 to 4 once sorted.
				Assert.Equal(new long[] { 0, 1, 2, 3, 4 }, domain.Client.PublishAndReceive(5));
			}
		}
	}
}
