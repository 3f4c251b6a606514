using System;
using System.Data.SqlClient;

using Microsoft.SqlServer.Management.Smo;

namespace AlleNor.DBMS.SqlServer
{
	/// <summary>
	/// Contacts for SQL Server
	/// </summary>
	public static class DataType
	{
		public const string BINARY = "binary";
		public const string BIGINT = "bigint";
		public const string CHAR = "char";
		public const string DATETIME = "datetime";
		public const string DECIMAL = "decimal";
		public const string FLOAT = "float";
		public const string IMAGE = "image";
		public const string INT = "int";
		public const string MONEY = "money";
		public const string NCHAR = "nchar";
		public const string NTEXT = "ntext";
		public const string NVARCHAR = "nvarchar";
		public const string NUMERIC = "numeric";
		public const string REAL = "real";
		public const string SMALLDATETIME = "smalldatetime";
		public const string SMALLINT = "smallint";
		public const string SMALLMONEY = "smallmoney";
		public const string SQL_VARIANT = "sql_variant";
		public const string TEXT = "text";
		public const string TIMESTAMP = "timestamp";
		public const string TINYINT = "tinyint";
		public const string VARBINARY = "varbinary";
		public const string VARCHAR = "varchar";
		public const string UNIQUEIDENTIFIER = "uniqueidentifier";
		public const string BIT = "bit";
		public const string SYSNAME = "sysname";						/* nvarchar(128) NOT NULL -	see http://msdn2.microsoft.com/en-us/library/ms177603.aspx */
		public const string XML = "xml";
		public const string DATETIME2 = "datetime2";
		public const string DATETIMEOFFSET = "datetimeoffset";
		public const string TIME = "time";
		public const string DATE = "date";
		public const string GEOGRAPHY = "geography";
		public const string GEOMETRY = "geometry";
		public const string HIERARCHYID = "hierarchyid";
		/// <summary>
		/// These values must match SQLServerDBTypes.Values entry for entry, apart from the casing
		/// of "Bigint" there.
		/// </summary>
		public const string TABLEPARAMETER = "tablevaluedparameter";

		/// <summary>
		/// Given a SQL Server db type - return the confirmed name of the type if know or the value passed in
		/// This method does a case insensitive check agains the set of know sql types
		/// </summary>
		/// <param name="typeName">Name of the TYPE within the database</param>
		/// <returns>the name of the type as per the DBTypes member names, aligned to the Tree metadata aspect CL Types if the name matches a name known to exist
		/// within the database, or the same value passed in if the type is unknown.</returns>
		public static string ConfirmDBType(string typeName)
		{
			string knownName;

			// The return value is ignored: a known type comes back in lowercase and an unknown one
			// unchanged. For example, "NVarChar" gives "nvarchar", "Foo" gives "Foo", and null
			// gives null.
			EnsureDBType(typeName, out knownName);

			return knownName;
		}

		/// <summary>
		/// Given a SQL Server db type - return the confirmed name of the type if know or the value passed in
		/// This method does a case insensitive check agains the set of know sql types
		/// </summary>
		/// <param name="typeName">Name of the TYPE within the database</param>
		/// <param name="confirmedName">
		/// Result parameter:
		/// The name of the type as per the DBTypes member names, aligned to the Tree metadata aspect CL Types if the name matches a name known to exist
		/// within the database.
		/// null if the value is unknown</param>
		/// <returns>true if the name was is a known name</returns>
		public static bool EnsureDBType(string typeName, out string confirmedName)
		{
			bool isKnownType = false; // default

			if (typeName != null)
			{
				// ToLower uses the current culture. Under a Turkish culture, "INT" becomes a
				// dotless-i form that matches no case.
				confirmedName = typeName.ToLower();  // live dangerously using the current culture/ locale
				switch(confirmedName)
				{
					case BINARY:
					case BIGINT:
					case CHAR:
					case DATETIME:
					case DECIMAL:
					case FLOAT:
					case IMAGE:
					case INT:
					case MONEY:
					case NCHAR:
					case NTEXT:
					case NVARCHAR:
					case NUMERIC:
					case REAL:
					case SMALLDATETIME:
					case SMALLINT:
					case SMALLMONEY:
					case SQL_VARIANT:
					case TEXT:
					case TIMESTAMP:
					case TINYINT:
					case VARBINARY:
					case VARCHAR:
					case UNIQUEIDENTIFIER:
					case BIT:
					case SYSNAME:
					case XML:
					case DATETIME2:
					case DATETIMEOFFSET:
					case TIME:
					case DATE:
					case GEOGRAPHY:
					case GEOMETRY:
					case HIERARCHYID:
					case TABLEPARAMETER:
						{
							isKnownType = true;
							break;
						}
					default:
						{
							// An unknown name is returned with its original casing, not the
							// lowercased copy.
							confirmedName = typeName;
							break;
						}
				}
			}
			else
			{
				// always the case for a drop down where we decwide to not use a type list
				confirmedName = null;
			}

			return isKnownType;
		}
	}
}
