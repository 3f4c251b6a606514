// Stands in for System.Messaging.Message: a message taken from a queue, whose Body the queue's formatter reads.
namespace System.Messaging
{
	public class Message
	{
		readonly byte[] _Bytes;
		readonly XmlMessageFormatter _Formatter;
		internal readonly ulong DeliveryTag;

		internal Message(byte[] bytes, XmlMessageFormatter formatter, ulong deliveryTag)
		{
			_Bytes = bytes;
			_Formatter = formatter;
			DeliveryTag = deliveryTag;
		}

		public object Body
		{
			get { return _Formatter.Read(_Bytes); }
		}
	}
}
