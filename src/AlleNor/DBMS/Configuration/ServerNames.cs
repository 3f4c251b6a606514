/*
 * Typed NameGroup of ServerName entries, with XmlInclude hints for the generic Group and NameGroup
 * base types used in XML serialization.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;

using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration
{
    [DataContract(Name = "ServerNames", Namespace = "AlleNor.DBMS.Configuration")]
    [XmlInclude(typeof(Group<List<ServerName>, ServerName>))]
    [XmlInclude(typeof(NameGroup<ServerName>))]
    public class ServerNames : NameGroup<ServerName>
    {
        public ServerNames() : base() { }
    }
}
