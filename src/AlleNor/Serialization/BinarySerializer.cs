/*
 * Turns an object graph into a byte array and back through BinaryFormatter, each call with its own
 * formatter and in-memory stream; Deserialize reads bytes that Serialize produced.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace AlleNor.Serialization
{
	/// <summary>
	/// Binary serialization of [Serializable] object graphs through BinaryFormatter.
	/// </summary>
	public static class BinarySerializer
	{
		public static byte[] Serialize(object input)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, input);
				// ToArray returns only the bytes written, not the stream's spare capacity.
				return stream.ToArray();
			}
		}

		public static object Deserialize(byte[] data)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				return new BinaryFormatter().Deserialize(stream);
			}
		}
	}
}
