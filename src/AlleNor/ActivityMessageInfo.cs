using System;
using System.Xml.Serialization;

namespace AlleNor
{
	/// <summary>
	/// One entry of <see cref="ActivityMessages{T}"/>, written as an element with attributes.
	/// </summary>
	[Serializable]
	public class ActivityMessageInfo
	{
		[XmlAttribute]
		public ActivityMessageTypes Type { get; set; }

		[XmlAttribute]
		public string Text { get; set; }

		[XmlAttribute]
		public int Code { get; set; }

		[XmlAttribute]
		public string Reason { get; set; }

		[XmlAttribute]
		public string Source { get; set; }
	}
}
