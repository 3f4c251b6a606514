/*
 * Checks that EventConnector delivers a published event in the same process: the handler
 * subscribed to Finished gets the enum value's name as text and the objects that the published
 * ObjectSet returns.
 */
using System.Threading;
using AlleNor.XMove.ActivityService;
using Xunit;

namespace BackEnd.Tests
{
	public class ActivityBusTests
	{
		public enum BusEvents { Started, Finished }

		class Payload : ObjectSet
		{
			public override object[] GetObjects() { return new object[] { "done", 42 }; }
		}

		[Fact]
		public void PublishedEventReachesSubscriberInProcess()
		{
			var received = new ManualResetEventSlim();
			string activity = null;
			object[] data = null;
			var connector = new EventConnector<BusEvents>();
			connector.SubscribeToEvent(BusEvents.Finished, (name, objects) => { activity = name; data = objects; received.Set(); });

			connector.PublishEvent(BusEvents.Finished, new Payload());

			// The wait limits delivery to ten seconds, and the captured name and data are read
			// only after the handler signals.
			Assert.True(received.Wait(10000));
			Assert.Equal("Finished", activity);
			Assert.Equal(new object[] { "done", 42 }, data);
		}
	}
}
