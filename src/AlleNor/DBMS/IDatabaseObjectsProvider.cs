#region Using Directives

using System.Collections.Generic;
using AlleNor.Collections;
using AlleNor.DBMS.MetaData;
using AlleNor.Modelling;

#endregion //Using Directives

namespace AlleNor.DBMS
{
	/// <summary>
	/// Provider-specific syntax and connection facts for a DBMS. VirtualViews is set-only, so the
	/// views cannot be read back through this interface.
	/// </summary>
	public interface IDatabaseObjectsProvider
	{
		#region Properties

		/// <summary>
		/// Gets/Sets the opening quote character for a delimited identifier; for example '[' character SQL Server.
		/// </summary>
		char IdentifierQuoteOpen { get; set; }

		/// <summary>
		/// Gets/Sets the closing quote character for a delimited identifier; for example ']' character SQL Server.
		/// </summary>
		char IdentifierQuoteClose { get; set; }

		/// <summary>
		/// Gets/Sets the parameter prefix used by the db provider to identify parameters in a DbStatement; SQL Server = '@', Oracle = ':'
		/// </summary>
		string DbStatementParameterPrefix { get; set; }

		/// <summary>
		/// Gets/sets Views that are considered 'virtual' views; issued by DB admins; accomplished via Views defined on the environment.ContentProvider.VirtualOwnerSchema (e.g. "VIRTUAL")
		/// </summary>
		NamedGroup<DataView<DataColumn>> VirtualViews { set; }

		SelectionGroup ObjectSelectionModifier { get; set; }

		/// <summary>
		/// The name of the currently active database
		/// </summary>
		string ActiveDBName { get; }

		/// <summary>
		/// The server name that we are currently connected to
		/// </summary>
		string ActiveServerName { get; }

		bool DbmsSupportsMultipleStatementsPerCall { get; }
		string DBMSProviderFactoryName { get; }

		List<DataCentricOperationTypes> GetStatementTypesThatRequireCursor();

		#endregion //Properties
	}
}
