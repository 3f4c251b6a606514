using System;

using AlleNor.Collections;
using AlleNor.Modelling;
using AlleNor.Modelling.TypeMapping;
using AlleNor.DBMS.MetaData;

namespace AlleNor.DBMS.Oracle
{
	#region Enumerands

	/// <summary>
	/// Values are fixed at 0, 1 and 2; changing them changes any stored or cast number.
	/// </summary>
	public enum OracleParameterDirection
	{
		IN = 0,
		OUT = 1,
		IN_OUT = 2
	}

	/// <summary>
	/// None is 0 and later members follow in declaration order, so inserting one shifts the rest.
	/// </summary>
	public enum DependencyType
	{
		None = 0,
		References,
		ReferencedBy
	}

	/// <summary>
	/// None is 0, and C, P, R and U take 1 to 4 in this order, so reordering changes their numbers.
	/// </summary>
	public enum ConstraintType
	{
		None = 0,
		C,
		P,
		R,
		U
	}

	/// <summary>
	/// Object types of schema objects in Oracle Database.
	/// </summary>
	public static class OracleObjectTypes
	{
		/// <summary>
		/// No object type.
		/// </summary>
		public const string NONE = "NONE";
		/// <summary>
		/// Short for Function.
		/// </summary>
		public const string FUNCTION = "FUNCTION";
		/// <summary>
		/// Short for Indextype.
		/// </summary>
		public const string INDEXTYPE = "INDEXTYPE";
		/// <summary>
		/// Short for Library.
		/// </summary>
		public const string LIBRARY = "LIBRARY";
		/// <summary>
		/// Not an existing object.
		/// </summary>
		public const string NON_EXISTENT = "NON-EXISTENT";
		/// <summary>
		/// Short for Operator.
		/// </summary>
		public const string OPERATOR = "OPERATOR";
		/// <summary>
		/// Short for Package.
		/// </summary>
		public const string PACKAGE = "PACKAGE";
		/// <summary>
		/// Short for Procedure.
		/// </summary>
		public const string PROCEDURE = "PROCEDURE";
		/// <summary>
		/// Short for Sequence.
		/// </summary>
		public const string SEQUENCE = "SEQUENCE";
		/// <summary>
		/// Short for Synonym.
		/// </summary>
		public const string SYNONYM = "SYNONYM";
		/// <summary>
		/// Short for Table.
		/// </summary>
		public const string TABLE = "TABLE";
		/// <summary>
		/// Short for Type.
		/// </summary>
		public const string TYPE = "TYPE";
		/// <summary>
		/// Short for View.
		/// </summary>
		public const string VIEW = "VIEW";
	}

	#endregion
}
