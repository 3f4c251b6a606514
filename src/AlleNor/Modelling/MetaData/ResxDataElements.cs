using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Encapsulates a summary of data contained in the Resx files.
	/// </summary>
	/// <remarks>
	/// This class was initially designed to be useful for obtaining a complete summary of all the entries in the Resx file.
	/// For this purpose a Resx-based DataReader object (RDR) was designed, and processed. However it 
	/// was realized that it would limit model level control of persistance and snapshot update etc.
	/// Functionally however, the starting point for printing out the entries in the Resx file is this class--since
	/// the RDR has been slated for deprecation.
	/// </remarks>
	[Serializable]
	public class ResxDataElements
	{
		private List<ResxDataElement> _Items;
		private List<string> _Names;

		/// <summary>
		/// Gets/sets the list of ResxDataElement objects in the current ResxDataElements.
		/// </summary>
		[XmlArray("items")]
		[XmlArrayItem("data", typeof(ResxDataElement))]
		public List<ResxDataElement> Items
		{
			get
			{
				return this._Items;
			}
			set
			{
				this._Items = value;
			}
		}

		/// <summary>
		/// Convenience method for adding a ResxDataElement to the Items list. Note that the helper list
		/// of Names is also updated accordingly.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="data"></param>
		public void Add(string name, ResxDataElement data)
		{
			// Items and Names are appended together so their indexes stay paired; adding straight
			// to Items breaks that pairing.
			this._Items.Add(data);
			this._Names.Add(name);
		}

		/// <summary>
		/// Adds all the ResxDataElements contained in the given values argument to the current ResxDataElements instance.
		/// </summary>
		/// <param name="values"></param>
		public void AddRange(IEnumerable<KeyValuePair<string, ResxDataElement>> values)
		{
			if(values != null)
			{
				foreach(KeyValuePair<string, ResxDataElement> kvp in values)
				{
					this.Add(kvp.Key, kvp.Value);
				}
			}
		}
		
		/// <summary>
		/// Initializes a new ResxDataElements instance. For serialization purpose.
		/// </summary>
		public ResxDataElements()
		{
			this._Items = new List<ResxDataElement>();
			this._Names = new List<string>();
		}

		private XmlDocument GetResxDataElementsAsXml()
		{
			string content = "";
			XmlDocument xml = new XmlDocument();
			MemoryStream stream = new MemoryStream();
			XmlSerializer serializer = new XmlSerializer(typeof(ResxDataElements));
			XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
			// The serializer writes straight to the stream, so the XmlTextWriter wrapping the same
			// stream adds nothing to the output.
			serializer.Serialize(stream, this);
			stream = (MemoryStream)writer.BaseStream;

			System.Text.UTF8Encoding utf = new System.Text.UTF8Encoding();
			// The bytes may begin with a UTF-8 byte order mark, which the decoded text then
			// carries into LoadXml.
			content = utf.GetString(stream.ToArray());
			xml.LoadXml(content);
			return xml;
		}

		/// <summary>
		/// Obtains a string representation of current ResxDataElements extracted from the XmlDocument into which
		/// this object has been serialized to.
		/// </summary>
		/// <returns></returns>
		public string GetDataElementsAsString()
		{
			XmlDocument xml = GetResxDataElementsAsXml();
			// Returns the content inside the "items" element; a missing element would make
			// selectedNode null.
			XmlNode selectedNode = xml.SelectSingleNode("//items");
			return selectedNode.InnerXml;
		}
	}
}
