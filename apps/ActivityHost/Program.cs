using System;
using System.Threading;
using AlleNor.XMove.ActivityService.Hosting;
using Mono.Unix;
using Mono.Unix.Native;

namespace ActivityHost
{
	/// <summary>
	/// ActivityHost.exe: serves the activity broker that the "Hosting" entry "ActivityServer" of its
	/// app.config names, until Enter, the end of standard input or SIGTERM; then closes the channel.
	/// </summary>
	internal class ActivityHost : BaseHost
	{
		private static void Main(string[] args)
		{
			ActivityHost host = new ActivityHost();
			Console.WriteLine("Serving " + host.OnStart(args, "ActivityServer"));
			ManualResetEvent stop = new ManualResetEvent(false);
			new Thread(() => { Console.In.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
			new Thread(() => { UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM) }); stop.Set(); }) { IsBackground = true }.Start();
			stop.WaitOne();
			host.OnStop();
			Console.WriteLine("Stopped");
			// Mono's shutdown after Main now and then waits forever on a thread that the RabbitMQ client behind the
			// served broker's queues has left (seen in about one run of a hundred), so the process ends here.
			Stdlib._Exit(0);
		}
	}
}
