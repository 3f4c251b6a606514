/*
 * Describes a web task as an Attribute subclass whose inherited Value holds the URL and whose task
 * type is written as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlleNor.Modelling.Generators
{
	public class WebTaskEntry : Attribute
	{
		#region Task Type
		private WebTaskTypes _TaskType;

		[XmlAttribute]
		public WebTaskTypes TaskType
		{
			get
			{
				return this._TaskType;
			}
			set
			{
				this._TaskType = value;
			}
		}
		#endregion
		#region Url
		/// <summary>
		/// Kept out of XML serialization because it only reads and writes the inherited Value.
		/// </summary>
		[XmlIgnore]
		public string Url
		{
			get
			{
				return this.Value;
			}
			set
			{
				this.Value = value;
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// The url is passed to the base constructor, so Url reads it back through Value.
		/// </summary>
		public WebTaskEntry(string name, string description, string url, WebTaskTypes taskType)
			: base(name, url)
		{
			this._TaskType = taskType;
			this.Description = description;
		}
		#endregion
	}
	public enum WebTaskTypes
	{
		Unknown,
		GenerateReferenceConstantsValues,
	}
}
