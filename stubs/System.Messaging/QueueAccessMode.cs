// Stands in for System.Messaging.QueueAccessMode: the access a MessageQueue is opened with (the stand-in keeps none).
namespace System.Messaging
{
	public enum QueueAccessMode
	{
		ReceiveAndAdmin
	}
}
