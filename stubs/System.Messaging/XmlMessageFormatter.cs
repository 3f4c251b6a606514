// Stands in for System.Messaging.XmlMessageFormatter: a body travels as the XML that XmlSerializer writes for
// its type, and is read back as the first target type whose serializer knows its root element.
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace System.Messaging
{
	public class XmlMessageFormatter
	{
		readonly XmlSerializer[] _Readers;

		public XmlMessageFormatter(Type[] targetTypes)
		{
			_Readers = targetTypes.Select(type => new XmlSerializer(type)).ToArray();
		}

		internal byte[] Write(object obj)
		{
			MemoryStream stream = new MemoryStream();
			new XmlSerializer(obj.GetType()).Serialize(stream, obj);
			return stream.ToArray();
		}

		internal object Read(byte[] body)
		{
			if (_Readers.Length == 0)
				throw new InvalidOperationException("The formatter has no target types to read the message body as.");
			foreach (XmlSerializer serializer in _Readers)
				using (XmlReader reader = XmlReader.Create(new MemoryStream(body)))
					if (serializer.CanDeserialize(reader))
						return serializer.Deserialize(reader);
			throw new InvalidOperationException("None of the formatter's target types reads the message body.");
		}
	}
}
