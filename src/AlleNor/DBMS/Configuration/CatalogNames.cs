/*
 * Typed collection of CatalogName entries built on NameGroup, with DataContract and XmlInclude
 * attributes so serializers recognise the generic base types it derives from.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Xml.Serialization;

using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration
{
    [DataContract(Name = "CatalogNames", Namespace = "AlleNor.DBMS.Configuration")]
    [Serializable]
    [XmlInclude(typeof(Group<List<CatalogName>, CatalogName>))]
    [XmlInclude(typeof(NameGroup<CatalogName>))]
    public class CatalogNames : NameGroup<CatalogName>
    {
        public CatalogNames() : base() { }
    }
}
