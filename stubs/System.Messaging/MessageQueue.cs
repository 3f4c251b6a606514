// Stands in for System.Messaging.MessageQueue, the MSMQ client's queue: a queue of the RabbitMQ broker on
// this machine (localhost) instead. A path such as ".\Private$\Name" names the queue "private$\name" (the
// machine part dropped, the case too, as MSMQ paths ignore it). Only the members that the activity service calls.
using System.Threading;
using System.Threading.Tasks;
using RabbitMQ.Client;
using RabbitMQ.Client.Exceptions;

namespace System.Messaging
{
	public class MessageQueue : IDisposable
	{
		static readonly object BrokerLock = new object();
		static IConnection _Broker;
		static bool _Ended;

		readonly string _Name;
		readonly object _Lock = new object();
		IModel _Channel;
		bool _Closed;

		public MessageQueue(string path)
		{
			_Name = QueueName(path);
			Formatter = new XmlMessageFormatter(new Type[0]);
		}

		/// <summary>Sharing, caching and access mode are not kept: a broker's queue is open to every client.</summary>
		public MessageQueue(string path, bool sharedModeDenyReceive, bool enableCache, QueueAccessMode accessMode)
			: this(path)
		{
		}

		/// <summary>Writes the bodies sent and reads those received; by default it has no target types.</summary>
		public XmlMessageFormatter Formatter { get; set; }

		/// <summary>Raised on a thread-pool thread when the receive that BeginReceive started has a message.</summary>
		public event ReceiveCompletedEventHandler ReceiveCompleted;

		static MessageQueue()
		{
			AppDomain.CurrentDomain.DomainUnload += EndBroker;
			AppDomain.CurrentDomain.ProcessExit += delegate { _Ended = true; };
		}

		/// <summary>Closes the connection while the AppDomain is unloaded, before its threads are stopped; none is opened after,
		/// nor once the process ends (its connection drops with it).</summary>
		static void EndBroker(object sender, EventArgs e)
		{
			lock (BrokerLock)
			{
				_Ended = true;
				_Broker?.Abort();
			}
		}

		/// <summary>One connection per AppDomain, opened again once lost; its threads are background threads.</summary>
		static IConnection Broker
		{
			get
			{
				lock (BrokerLock)
				{
					if (_Ended) throw new InvalidOperationException("The AppDomain or process is ending: the broker is no longer reached.");
					if (_Broker == null || !_Broker.IsOpen)
						_Broker = new ConnectionFactory { HostName = "localhost" }.CreateConnection();
					return _Broker;
				}
			}
		}

		static string QueueName(string path)
		{
			return path.Substring(path.IndexOf('\\') + 1).ToLowerInvariant();
		}

		static T OnChannel<T>(string path, Func<IModel, string, T> work)
		{
			using (IModel channel = Broker.CreateModel())
				return work(channel, QueueName(path));
		}

		/// <summary>False too once the AppDomain or process ends (for the finalizers that ask then).</summary>
		public static bool Exists(string path)
		{
			if (_Ended) return false;
			try { return OnChannel(path, (channel, name) => channel.QueueDeclarePassive(name)) != null; }
			catch (OperationInterruptedException) { return false; }
		}

		/// <summary>A durable queue, kept until deleted.</summary>
		public static MessageQueue Create(string path)
		{
			OnChannel(path, (channel, name) => channel.QueueDeclare(name, true, false, false, null));
			return new MessageQueue(path);
		}

		public static void Delete(string path)
		{
			OnChannel(path, (channel, name) => channel.QueueDelete(name));
		}

		public void Send(object obj)
		{
			byte[] body = Formatter.Write(obj);
			lock (_Lock) Channel.BasicPublish("", _Name, null, body);
		}

		/// <summary>Waits on a thread of its own for the next message and takes it off the queue; then raises ReceiveCompleted.</summary>
		public IAsyncResult BeginReceive()
		{
			Task<Message> receive = Task.Factory.StartNew(() =>
			{
				Message message;
				while ((message = Take(true)) == null)
					Thread.Sleep(50);
				return message;
			}, TaskCreationOptions.LongRunning);
			receive.ContinueWith(done => ReceiveCompleted?.Invoke(this, new ReceiveCompletedEventArgs(done)), TaskContinuationOptions.OnlyOnRanToCompletion);
			return receive;
		}

		public Message EndReceive(IAsyncResult asyncResult)
		{
			return ((Task<Message>)asyncResult).GetAwaiter().GetResult();
		}

		public MessageEnumerator GetMessageEnumerator2()
		{
			return new MessageEnumerator(this);
		}

		/// <summary>Closes the channel and ends a receive still waiting (ReceiveCompleted is not raised for it).</summary>
		public void Close()
		{
			lock (_Lock)
			{
				_Closed = true;
				_Channel?.Dispose();
				_Channel = null;
			}
		}

		public void Dispose()
		{
			Close();
		}

		IModel Channel
		{
			get
			{
				if (_Closed) throw new ObjectDisposedException(_Name);
				if (_Channel == null || _Channel.IsClosed) _Channel = Broker.CreateModel();
				return _Channel;
			}
		}

		/// <summary>The next message, or null when the queue is empty; unless removed, it is kept for this channel until Remove or Close.</summary>
		internal Message Take(bool remove)
		{
			lock (_Lock)
			{
				BasicGetResult got = Channel.BasicGet(_Name, remove);
				return got == null ? null : new Message(got.Body.ToArray(), Formatter, got.DeliveryTag);
			}
		}

		internal void Remove(Message message)
		{
			lock (_Lock) Channel.BasicAck(message.DeliveryTag, false);
		}
	}
}
