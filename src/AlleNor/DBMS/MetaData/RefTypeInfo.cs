#region Using Directives

using System.Collections.Generic;
using System.Xml.Serialization;
using AlleNor.Modelling;

#endregion //Using Directives

namespace AlleNor.DBMS.MetaData
{
	/// <summary>
	/// Describes the getter methods a reference type exposes for an entity. The entity name is kept
	/// in the inherited Name.
	/// </summary>
	public class RefTypeInfo : Attribute
	{
		#region Methods

		#region Private Methods

		#endregion //Private Methods

		#endregion //Methods

		#region Properties

		#region Public Properties

		/// <summary>
		/// The name of the type that represents a CLR type for the getName method
		/// </summary>
		[XmlAttribute]
		public string NameTypeName
		{
			get { return _NameTypeName; }
			set { _NameTypeName = value; }
		}

		/// <summary>
		/// The name of the database entity (table or view) that the RefType class represents
		/// </summary>
		[XmlIgnore]
		public string EntityName
		{
			// EntityName is only an alias of Name, hence XmlIgnore: the value lives in Name.
			get { return Name; }
			set { Name = value; }
		}

		/// <summary>
		/// The name of a method that returns System.String type, that retrieves a value "representing" an ID
		/// </summary>
		[XmlAttribute]
		public string GetNameMethodName
		{
			get { return _GetNameMethodName; }
			set { _GetNameMethodName = value; }
		}

		/// <summary>
		/// The name of the type that represents a CLR type for the getID method.
		/// </summary>
		[XmlAttribute]
		public string IDTypeName
		{
			get { return _IDTypeName; }
			set { _IDTypeName = value; }
		}

		/// <summary>
		/// The name of a method that returns System.String type, that retrieves a value "representing" an ID
		/// </summary>
		[XmlAttribute]
		public string GetIDMethodName
		{
			get { return _GetIDMethodName; }
			set { _GetIDMethodName = value; }
		}

		#endregion //Public Properties
		#region Private Properties

		#endregion //Private Properties

		#endregion //Properties

		#region Fields

		private string _IDTypeName;
		private string _GetNameMethodName;
		private string _GetIDMethodName;
		private string _NameTypeName;

		#endregion //Fields

		#region Constructors

		public RefTypeInfo()
		{
		}

		public RefTypeInfo(string EntityName, string getNameMethodName, string idTypeName, string getIDMethodName, string nameTypeName)
			: base(EntityName, string.Empty)
		{
			// The inherited value is always an empty string for instances made by this
			// constructor.
			_GetNameMethodName = getNameMethodName;
			_IDTypeName = idTypeName;
			_GetIDMethodName = getIDMethodName;
			_NameTypeName = nameTypeName;
		}

		/// <summary>
		/// Copy constructor. It reads the ID method name from the field, which holds the same value
		/// as the property.
		/// </summary>
		public RefTypeInfo(RefTypeInfo rtInfo) : this(
			rtInfo.EntityName, 
			rtInfo.GetNameMethodName, 
			rtInfo.IDTypeName, 
			rtInfo._GetIDMethodName, 
			rtInfo.NameTypeName)
		{
		}

		#endregion //Constructors

		#region Operations
		/// <summary>
		/// Returns the first entry whose EntityName equals tableName exactly (case-sensitive).
		/// Returns null when either argument is null or nothing matches.
		/// </summary>
		public static RefTypeInfo Find(string tableName, List<RefTypeInfo> refTypeInfos)
		{
			if (refTypeInfos == null || tableName == null)
				return null;

			return refTypeInfos.Find(v => v.EntityName == tableName);
		}

		#endregion //Operations
	}
}
