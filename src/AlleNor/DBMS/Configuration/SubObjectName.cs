/*
 * Represents a sub-object name as a membership attribute whose MembershipId holds the sub-object
 * identifier, alongside the inherited name and description.
 */
using System;
using System.Xml.Serialization;

namespace AlleNor.DBMS.Configuration
{
	[Serializable()]
	[XmlInclude(typeof(MembershipAttribute))]
	public class SubObjectName
		: MembershipAttribute
	{
		public SubObjectName() : base() { }

		public SubObjectName(int subObjectNameId, string name, string description)
		{
			MembershipId = subObjectNameId;
			Name = name;
			Description = description;
		}
	}
}
