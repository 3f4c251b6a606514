// Stands in for System.Messaging's ReceiveCompletedEventArgs and ReceiveCompletedEventHandler: what
// MessageQueue.ReceiveCompleted hands its handlers, whose AsyncResult they pass to EndReceive.
namespace System.Messaging
{
	public class ReceiveCompletedEventArgs : EventArgs
	{
		internal ReceiveCompletedEventArgs(IAsyncResult asyncResult)
		{
			AsyncResult = asyncResult;
		}

		public IAsyncResult AsyncResult { get; }
	}

	public delegate void ReceiveCompletedEventHandler(object sender, ReceiveCompletedEventArgs e);
}
