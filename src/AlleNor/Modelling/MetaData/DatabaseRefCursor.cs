using System;
using AlleNor.DBMS.MetaData;
using System.Collections.Generic;
using AlleNor.Modelling.Generators;
using AlleNor.DBMS;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Encapsulates database features pertaining to cursors, including:
	/// 1) A parameter of the cursor datatype, at the end of parameters in a stored procedure defintion.
	/// 2) A user-defined type called T_CURSOR that wraps datatypes such as RefCursor that would return results from stored procedures.
	/// </summary>
	public static class DatabaseRefCursor
	{
		/// <summary>
		/// The name of the type of the DbParameter that is represented as a cursor.
		/// </summary>
		private const string NAME_CURSOR_TYPE = "T_CURSOR";

		/// <summary>
		/// Adds a parameter of the row-set resulting cursor type to the database ref parameter collection in a TableStatement metadata object.
		/// Note that only one such parameter is allowed if at all in the output statement of a query. Specify null to generate the default cursor parameter name.
		/// </summary>
		/// <param name="parameterName">The parameter name. If specified, it must be the actual name of the cursor column in the select statement.</param>
		/// <param name="ts">The table statement that receives the parameter.</param>
		/// <param name="parameterPrefix">The parameter name prefix.</param>
		public static void AddRowsetOutCursorParameter(string parameterName, TableStatement ts, string parameterPrefix)
		{
			string parameterType = GetCursorCommonTypeName();
			string cursorName = GetDefaultCursorName();
			string cursorColumn;

			if (string.IsNullOrEmpty(parameterName))
			{
				parameterName = GetDefaultCursorParameterName(parameterPrefix);
				cursorColumn = cursorName;
			}
			else
			{
				// A caller-supplied name is stripped of its prefix to find the select column, so
				// it must match the cursor column exactly.
				cursorColumn = DBParameter.ConvertToColumnName(parameterName, parameterPrefix);
			}

			// Size -1 marks the cursor parameter as having no fixed length; schema and table come
			// from the statement's primary table, which must not be null.
			var parameter = new DBParameter(cursorName, parameterType, -1, parameterName, true, false, false,
				false, false, cursorColumn, false, null, false,
				SimpleSearchabilityTypes.AlwaysSearchable, ts.PrimaryTable.Schema,
				ts.PrimaryTable.Name, (DBUserDefinedType)null, null, null, "", false);

				// Flagged as a database-only reference so it is kept apart from the ordinary
				// parameters.
				parameter.IsDbRef = true;

				// The list is created lazily with room for one, since at most one row-set cursor
				// is expected per statement.
				if (ts.DbOnlyReferenceParameters == null)
				{
					ts.DbOnlyReferenceParameters = new List<DBParameter>(1);
				}
				ts.DbOnlyReferenceParameters.Add(parameter);
		}

		/// <summary>
		/// Utility function that returns the default parameter name for the cursor parameter.
		/// </summary>
		/// <param name="parameterPrefix">The parameter name prefix.</param>
		public static string GetDefaultCursorParameterName(string parameterPrefix)
		{
			return DBParameter.ConvertColumnNameToParameterName(GetDefaultCursorName(), parameterPrefix);
		}

		/// <summary>
		/// Gets the default cursor name.
		/// </summary>
		public static string GetDefaultCursorName()
		{
			return CommonDbTypes.RefCursor.ToString();
		}

		/// <summary>
		/// Returns the name of the cursor type.
		/// </summary>
		public static string UserDefinedCursorTypeName()
		{
			return NAME_CURSOR_TYPE;
		}

		/// <summary>
		/// Returns the name of the cursor common type.
		/// </summary>
		public static string GetCursorCommonTypeName()
		{
			return CommonDbTypes.RefCursor.ToString();
		}

		/// <summary>
		/// Modifies the select statement to execute in a Cursor context.
		/// </summary>
		/// <param name="statement">The select statement.</param>
		/// <param name="cursorName">The cursor to open.</param>
		internal static StringBuilder FormatSelectStatementForCursor(StringBuilder statement, string cursorName)
		{
			// Only the first "SELECT " in the text is rewritten, so subqueries are left alone, and
			// only the upper-case form with a trailing space matches.
			int index = statement.ToString().IndexOf("SELECT ", StringComparison.Ordinal);
			if (index < 0)
			{
				return statement;
			}
			return statement.Replace("SELECT ", String.Format("OPEN {0} FOR SELECT ", cursorName), index, "SELECT ".Length);
		}
	}
}
