#region Using Directives

using System.Xml.Serialization;
using AlleNor.Collections;
using AlleNor.DBMS.Configuration;
using AlleNor.DBMS.MetaData;
using AlleNor.MetaDataOperations;

#endregion //Using Directives

namespace AlleNor.DBMS
{
	/// <summary>
	/// Specifies the direction of a dependency between objects
	/// </summary>
	public enum DependencyTypes
	{
		/// <summary>
		/// None is fixed at 0, so an unset field reads as None.
		/// </summary>
		None = 0,
		Parent,
		Child,
		All,
		Required,
		Dependents,
		Both
	}
}
