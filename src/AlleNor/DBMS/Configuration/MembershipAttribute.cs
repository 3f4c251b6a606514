/*
 * Adds an integer membership identifier to the modelling attribute and serializes it for data
 * contracts, binary and XML as an attribute. The copy constructor copies the base state, then the
 * identifier.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration
{
	[DataContract(Name = "MembershipAttribute"), Serializable()]
	[XmlInclude(typeof(AlleNor.Modelling.Attribute))]
	[XmlRoot("MembershipAttribute")]
	public class MembershipAttribute : AlleNor.Modelling.Attribute
	{
		[DataMember, XmlAttribute]
		public int MembershipId
		{
		    set;
		    get;
		}

		/// <summary>
		/// The atr argument must not be null, since its MembershipId is read after the base copy.
		/// </summary>
		public MembershipAttribute(MembershipAttribute atr)
			: base(atr as AlleNor.Modelling.Attribute)
		{
			MembershipId = atr.MembershipId;
		}

		public MembershipAttribute() : base() { }
	}
}
