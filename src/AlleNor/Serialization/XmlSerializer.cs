using System;
using System.IO;
using System.Text;
using System.Xml;

namespace AlleNor.Serialization
{
	/// <summary>
	/// XML serialization through System.Xml.Serialization: an instance for one type (with extra
	/// known types) and static helpers for strings and files.
	/// </summary>
	public class XmlSerializer
	{
		private readonly System.Xml.Serialization.XmlSerializer _Serializer;

		public XmlSerializer(Type type, Type[] extraTypes)
		{
			_Serializer = new System.Xml.Serialization.XmlSerializer(type, extraTypes);
		}

		/// <summary>Returns the XML text of the input, declared as utf-16.</summary>
		public string Serialize(object input)
		{
			using (StringWriter writer = new StringWriter())
			{
				_Serializer.Serialize(writer, input);
				return writer.ToString();
			}
		}

		public static object Deserialize(string data, Type type)
		{
			using (StringReader reader = new StringReader(data))
			{
				return new System.Xml.Serialization.XmlSerializer(type).Deserialize(reader);
			}
		}

		/// <summary>Returns the XML text of the input, declared as utf-8.</summary>
		public static string SerializeToUTF8(object input)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Serialize(input, stream);
				return new UTF8Encoding(false).GetString(stream.ToArray());
			}
		}

		public static object DeserializeFile(string fileName, Type type)
		{
			return Deserialize(File.ReadAllText(fileName), type);
		}

		/// <summary>Reads the file as a stream, letting its XML declaration give the encoding.</summary>
		public static object DeserializeFile2(string fileName, Type type)
		{
			using (FileStream stream = File.OpenRead(fileName))
			{
				return new System.Xml.Serialization.XmlSerializer(type).Deserialize(stream);
			}
		}

		/// <summary>Writes the input as utf-8 XML, replacing the file.</summary>
		public static void SerializeToFile2(object input, string fileName)
		{
			using (FileStream stream = File.Create(fileName))
			{
				Serialize(input, stream);
			}
		}

		private static void Serialize(object input, Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				new System.Xml.Serialization.XmlSerializer(input.GetType()).Serialize(writer, input);
			}
		}
	}
}
