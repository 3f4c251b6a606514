#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using AlleNor.DBMS.MetaData;
using AlleNor.MetaDataOperations;
#endregion //Using Directives

namespace AlleNor.DBMS
{
	public abstract class DbQueryResultResolverBase
	{
		public abstract List<DataView<DataColumn>> ResolveResultSetSchema(StoredProcedureInfo sp, out CommandExecutionTypes preferredExecutionType);

		/// <summary>
		/// True when any phrase occurs in queryText, ignoring case. A match is cancelled only when
		/// an exception phrase starts at the same index as that phrase's first occurrence.
		/// queryText must not be null.
		/// </summary>
		public virtual bool ContainsPhrase(string queryText, string[] phrases, params string[] exceptions)
		{
			var result = false;
			var line = queryText;

			foreach (var phrase in phrases)
			{
				var startIndex = line.IndexOf(phrase, StringComparison.OrdinalIgnoreCase);
				if (startIndex != -1)
				{
					result = true;
					foreach (var exception in exceptions)
						if (line.IndexOf(exception, StringComparison.OrdinalIgnoreCase) == startIndex)
						{
							result = false;
							break;
						}

					if (result)
					{
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Phrases that mark destructive statements. "drop table #" is listed as an exception, so
		/// dropping a temporary table is not flagged.
		/// </summary>
		public virtual string[] GetDisAllowedPhrases(out string[] exceptionalPhrases)
		{ //See: MS documentation http://msdn.microsoft.com/en-us/library/ms175463.aspx
			var disallowedPhrases = new[]
			                        	{
			                        		"drop table", 
			                        		"drop view", 
			                        		"drop proc", 
			                        		"drop procedure", 
			                        		"drop function",
			                        		"drop type",
			                        		"drop user",
			                        		"drop index",
			                        		"add constraint",
			                        	};

			exceptionalPhrases = new[] {"drop table #"};

			return disallowedPhrases;
		}

		/// <summary>
		/// Creates an instances of the QueryResultResolver that the consumer can use to resolve the ResultSet
		/// </summary>
		/// <param name="providerFactoryNameOrType">Can be one of the constants defined on the ProviderFactory interface DB_PROVIDER_FACTORY_NAME
		/// if the consuming client can make a static reference to one of the supported database providers OR the ProviderFactoryType property if the 
		/// client wants late binding to the appropriate provider factory</param>
		/// <param name="connectionString">Connection string to a MS Sql Server database</param>
		/// <returns></returns>
		public static DbQueryResultResolverBase Create(string providerFactoryNameOrType, string connectionString)
		{	
			InputValidator.ArgumentNullOrEmptyCheck(providerFactoryNameOrType, "providerFactoryNameOrType");
			InputValidator.ArgumentNullOrEmptyCheck(connectionString, "connectionString");

			object queryResultResolver = null;
			Type t = null;
			try
			{
				// Exact, case-sensitive match on the provider name. Anything else is treated as an
				// assembly-qualified type name.
				switch (providerFactoryNameOrType)
				{
					case "System.Data.SqlClient":
						t = Type.GetType("AlleNor.DBMS.SqlServer.DBQueryResultResolver, AlleNor.Modelling");
						break;

					case "Oracle.DataAccess.Client":
						t = Type.GetType("AlleNor.DBMS.Oracle.DBQueryResultResolver, AlleNor.Modelling");
						break;
					default:
						t = Type.GetType(providerFactoryNameOrType);
						break;
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Couldn't create a type from '{0}'", providerFactoryNameOrType), ex);
			}

			// Type.GetType returns null for an unknown name; in that case null is returned instead
			// of throwing.
			if (t != null)
			{
				try
				{
					queryResultResolver = InvocationUtil.CreateInstance(t, connectionString);
				}
				catch (Exception ex)
				{
					throw new Exception(string.Format("Couldn't create an instance from '{0}'", t), ex);
				}
			}

			// Throws InvalidCastException if the created type does not derive from
			// DbQueryResultResolverBase.
			return (DbQueryResultResolverBase)queryResultResolver;
		}
	}
}
