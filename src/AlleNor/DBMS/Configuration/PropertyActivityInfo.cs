/*
 * Extends a configuration property with resolved server, catalog, object and sub-object names, a
 * sequence number and an activity type, all serialized. One constructor copies every field from
 * another activity record. Another starts from a plain Property and leaves the added members at
 * their defaults.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Configuration
{
	[DataContract(Name="PropertyActivityInfo", Namespace="AlleNor.DBMS.Configuration")]
	[XmlInclude(typeof(Property))]
	[Serializable()]
	public class PropertyActivityInfo : Property
	{
		private string _ServerName;
		private string _CatalogName;
		private string _ObjectName;
		private string _SubObjectName;
		private int _SequenceId;
		/// <summary>
		/// Defaults to the ActivityTypes member whose value is zero until assigned.
		/// </summary>
		private ActivityTypes _ActivityType;

		[DataMember, XmlAttribute]
		public ActivityTypes ActivityType
		{
			set { _ActivityType = value; }
			get { return _ActivityType; }
		}
		[DataMember, XmlAttribute]
		public int SequenceId
		{
			set { _SequenceId = value; }
			get { return _SequenceId; }
		}

		[DataMember, XmlAttribute]
		public string ServerName
		{
			set { _ServerName = value; }
			get { return _ServerName; }
		}
		[DataMember, XmlAttribute]
		public string CatalogName
		{
			set { _CatalogName = value; }
			get { return _CatalogName; }
		}
		[DataMember, XmlAttribute]
		public string ObjectName
		{
			set { _ObjectName = value; }
			get { return _ObjectName; }
		}
		[DataMember, XmlAttribute]
		public string SubObjectName
		{
			set { _SubObjectName = value; }
			get { return _SubObjectName; }
		}

		public PropertyActivityInfo() : base() { }

		/// <summary>
		/// The base copy handles the identifiers, text, binary array reference and owner, and this
		/// body then copies the six added members.
		/// </summary>
		public PropertyActivityInfo(PropertyActivityInfo activityInfo) : base(activityInfo as Property)
		{
			this.ServerName = activityInfo.ServerName;
			this.CatalogName = activityInfo.CatalogName;
			this.ObjectName = activityInfo.ObjectName;
			this.SubObjectName = activityInfo.SubObjectName;
			this.SequenceId = activityInfo.SequenceId;
			this.ActivityType = activityInfo.ActivityType;
		}

		/// <summary>
		/// The names stay null, SequenceId stays zero and ActivityType stays at its zero value
		/// here.
		/// </summary>
		public PropertyActivityInfo(Property activityInfo) : base (activityInfo) {}
	}
}
