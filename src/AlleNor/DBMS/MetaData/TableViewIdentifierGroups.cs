/*
 * Named groups of TableViewIdentifier items, with XmlInclude so XmlSerializer knows that item
 * type; it adds only constructors.
 */
#region Using Directives

using System.Xml.Serialization;
using AlleNor.Collections;
using AlleNor.Modelling.MetaData;

#endregion //Using Directives

namespace AlleNor.DBMS.MetaData
{
	[XmlInclude(typeof(TableViewIdentifier))]
	public class TableViewIdentifierGroups : NamedGroups<TableViewIdentifier>
	{
		#region Methods

		#region Private Methods

		#endregion //Private Methods

		#endregion //Methods

		#region Properties

		#region Public Properties

		#endregion //Public Properties

		#region Private Properties

		#endregion //Private Properties

		#endregion //Properties

		#region Fields

		#endregion //Fields

		#region Constructors

		/// <summary>
		/// Passes capacity straight to the NamedGroups constructor.
		/// </summary>
		public TableViewIdentifierGroups(int capacity)
			: base(capacity)
		{
		}

		public TableViewIdentifierGroups()
		{
		}

		#endregion //Constructors
	}
}
