/*
 * Describes a configuration property located by server, catalog, object and sub-object name
 * identifiers and by an owner. It carries a text value, a binary value or both. The text lives in
 * the inherited Value member, so TextValue and Value always agree.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Configuration
{
	[DataContract(), Serializable()]
	[XmlInclude(typeof(MembershipAttribute))]
	public class Property : MembershipAttribute
	{
		[DataMember, XmlAttribute]
		public virtual int ServerNameId { set; get; }
		[DataMember, XmlAttribute]
		public virtual int CatalogNameId { set; get; }
		[DataMember, XmlAttribute]
		public virtual int ObjectNameId { set; get; }
		[DataMember, XmlAttribute]
		public virtual int SubObjectNameId { set; get; }
		[DataMember, XmlAttribute]
		public virtual string TextValue { set { Value = value; } get { return Value; } }
		[DataMember]
		public virtual byte[] BinaryValue { set; get; }
		[DataMember, XmlAttribute]
		public virtual int OwnerId { set; get; }

		public Property() { }

		/// <summary>
		/// BinaryValue is copied by reference, so the copy and the source share one array and
		/// changes to its bytes show in both.
		/// </summary>
		public Property(Property prop)
			: base (prop as MembershipAttribute)
		{
			ServerNameId = prop.ServerNameId;
			CatalogNameId = prop.CatalogNameId;
			ObjectNameId = prop.ObjectNameId;
			SubObjectNameId = prop.SubObjectNameId;
			TextValue = prop.TextValue;
			BinaryValue = prop.BinaryValue;
			OwnerId = prop.OwnerId;
		}

		/// <summary>
		/// This calls the parameterless base constructor, and configurationPropertyId is stored as
		/// MembershipId.
		/// </summary>
		public Property(int configurationPropertyId, string name, string description,
			int serverNameId, int catalogNameId, int objectNameId, int subObjectNameId, string textValue, byte[] binaryValue, int ownerId)
		{
			MembershipId = configurationPropertyId;
			Name = name;
			Description = description;
			ServerNameId = serverNameId;
			CatalogNameId = catalogNameId;
			ObjectNameId = objectNameId;
			SubObjectNameId = subObjectNameId;
			TextValue = textValue;
			BinaryValue = binaryValue;
			OwnerId = ownerId;
		}

		/// <summary>
		/// Set replaces only the payload and the description, leaving every identifier and the
		/// owner unchanged.
		/// </summary>
		public void Set(string textValue, byte[] binaryValue, string description)
		{
			TextValue = textValue;
			BinaryValue = binaryValue;
			Description = description;
		}
	}
}
