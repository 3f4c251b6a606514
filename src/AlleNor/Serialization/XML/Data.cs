using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace AlleNor.Serialization.XML
{
	/// <summary>
	/// An object of any XML-serializable type kept as XML: the Type attribute names its type and
	/// the single child element is its serialized form. Instance deserializes it when first read;
	/// a failure leaves Instance null and is kept in LastSerializationException.
	/// </summary>
	[Serializable]
	public class Data : IXmlSerializable
	{
		private object _Instance;
		private string _TypeName;
		private XmlNode _Value;
		[NonSerialized]
		private Exception _LastSerializationException;

		public Data() { }
		public Data(object instance)
		{
			Instance = instance;
		}

		public object Instance
		{
			get
			{
				if (_Instance == null && _Value != null)
				{
					try
					{
						_Instance = XmlSerializer.Deserialize(_Value.OuterXml, Type.GetType(_TypeName, true));
						_LastSerializationException = null;
					}
					catch (Exception ex)
					{
						_LastSerializationException = ex;
					}
				}
				return _Instance;
			}
			set
			{
				_Instance = value;
				_Value = null;
				_TypeName = (value == null) ? null : value.GetType().AssemblyQualifiedName;
			}
		}

		/// <summary>The serialized form: the element read from XML, or null for an instance set in code.</summary>
		public XmlNode Value
		{
			get { return _Value; }
		}

		public Exception LastSerializationException
		{
			get { return _LastSerializationException; }
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			_Instance = null;
			_TypeName = reader.GetAttribute("Type");
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement();
			reader.MoveToContent();
			if (reader.NodeType == XmlNodeType.Element)
				_Value = new XmlDocument().ReadNode(reader);
			reader.MoveToContent();
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			object instance = Instance;
			if (instance == null)
				return;
			writer.WriteAttributeString("Type", _TypeName);
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add(string.Empty, string.Empty);
			new System.Xml.Serialization.XmlSerializer(instance.GetType()).Serialize(writer, instance, ns);
		}
	}
}
