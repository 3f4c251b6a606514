/*
 * A serializable group of Property items looked up by the numeric ids of the server, catalog,
 * object and sub-object that own each property. One indexer finds a single property by those ids
 * and a name; the other returns every property under a set of ids, where -1 widens the match.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using AlleNor.Collections;
using AlleNor.Modelling;

#endregion //Using Directives

namespace AlleNor.DBMS.Configuration
{
	[XmlInclude(typeof(Group<List<Property>, Property>))]
	[XmlInclude(typeof(Modelling.Attribute))]
	[XmlInclude(typeof(NameGroup<Property>))]
	[DataContract(Name = "Properties", Namespace = "AlleNor.DBMS.Configuration")]
	public class Properties : NameGroup<Property>
	{
		#region Properties

		#region Public Properties


		/// <summary>
		/// Gets a Property by its Name and ownership ids
		/// </summary>
		/// <param name="serverNameId"></param>
		/// <param name="catalogNameId"></param>
		/// <param name="objectNameId"></param>
		/// <param name="subObjectNameId"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public Property this[int serverNameId, int catalogNameId, int objectNameId, int subObjectNameId, string propertyName]
		{
			get
			{
				InputValidator.ArgumentNullOrEmptyCheck(propertyName, "propertyName");

				// All four ids must match exactly and the name is compared ignoring case, so
				// "Color" finds "COLOR"; the first match in list order wins, and null comes back
				// when none matches.
				return this.Items.FirstOrDefault(p =>
				                                 p.ServerNameId == serverNameId &&
				                                 p.CatalogNameId == catalogNameId &&
				                                 p.ObjectNameId == objectNameId &&
				                                 p.SubObjectNameId == subObjectNameId &&
				                                 propertyName.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
			}
		}

		/// <summary>
		/// Gets Properties by its ownership ids
		/// </summary>
		/// <param name="serverNameId"></param>
		/// <param name="catalogNameId"></param>
		/// <param name="objectNameId"></param>
		/// <param name="subObjectNameId"></param>
		/// <returns></returns>
		public List<Property> this[int serverNameId, int catalogNameId, int objectNameId, int subObjectNameId]
		{
			get
			{
				return Items.FindAll(p =>
				                     {
				                     	// A server, catalog or object id of -1 skips that test,
				                     	// but a sub-object id of -1 keeps only properties whose
				                     	// SubObjectNameId is 0 (or -1 itself). E.g. (3, -1, 7, -1)
				                     	// returns the properties of object 7 on server 3, in any
				                     	// catalog, that have no sub-object.
				                     	if (serverNameId == -1 || p.ServerNameId == serverNameId)
				                     		if (catalogNameId == -1 || p.CatalogNameId == catalogNameId)
				                     			if (objectNameId == -1 || p.ObjectNameId == objectNameId)
				                     				if ((subObjectNameId == -1 && p.SubObjectNameId == 0) ||
				                     				    p.SubObjectNameId == subObjectNameId)
				                     					return true;

				                     	return false;
				                     });
			}
		}

		#endregion //Public Properties

		#endregion //Properties

		#region Constructors

		public Properties()
		{
		}

		#endregion //Constructors
	}
}
