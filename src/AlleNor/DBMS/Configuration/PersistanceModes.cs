#region Using Directives

using System.Xml.Serialization;
using AlleNor.Collections;
using AlleNor.Modelling;

#endregion //Using Directives

namespace AlleNor.DBMS.Configuration
{
	/// <summary>
	/// Specifies the type of MetaData store; used by the MetaCacheServer
	/// </summary>
	public enum PersistanceModes
	{
		/// <summary>
		/// Unknown is 0, so an unset mode reads as Unknown.
		/// </summary>
		Unknown,
		CachedServer,
		ServerOnly,
		LocalOnly
	}
}
