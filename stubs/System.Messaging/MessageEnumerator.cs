// Stands in for System.Messaging.MessageEnumerator: a forward cursor over a queue's messages, as the activity service's session
// recovery walks it (MoveNext, RemoveCurrent).
namespace System.Messaging
{
	public class MessageEnumerator
	{
		readonly MessageQueue _Queue;
		Message _Current;

		internal MessageEnumerator(MessageQueue queue)
		{
			_Queue = queue;
		}

		/// <summary>Moves to the next message; one passed over without RemoveCurrent stays in the queue.</summary>
		public bool MoveNext()
		{
			_Current = _Queue.Take(false);
			return _Current != null;
		}

		public Message RemoveCurrent()
		{
			_Queue.Remove(_Current);
			return _Current;
		}
	}
}
