/*
 * Non-generic NameGroup of ObjectName with a fixed data-contract name and namespace; the
 * XmlInclude attributes register its generic base types with XmlSerializer.
 */
#region Using Directives

using System.Runtime.Serialization;
using System.Xml.Serialization;

#endregion //Using Directives

namespace AlleNor.DBMS.Configuration
{
	[XmlInclude(typeof(Modelling.Group<System.Collections.Generic.List<ObjectName>, ObjectName>))]
	[XmlInclude(typeof(NameGroup<ObjectName>))]
	[DataContract(Name = "ObjectNames", Namespace = "AlleNor.DBMS.Configuration")]
	public class ObjectNames : NameGroup<ObjectName>
	{
	}
}
