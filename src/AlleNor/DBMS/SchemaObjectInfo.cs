using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using AlleNor.Modelling;
using AlleNor.DBMS.Configuration;

namespace AlleNor.DBMS
{
	/// <summary>
	/// Represents a schema object
	/// </summary>
	[Serializable]
	public class SchemaObjectInfo : IObjectInfo, IComparable, IComparable<IObjectInfo>, IComparer<IObjectInfo>, IEqualityComparer<IObjectInfo>, Modelling.IAttribute
	{
		private bool _IsReadOnly;
		private ObjectName _VirtualizedObject;
		private List<ObjectName> _RequiredObjects;
		private ObjectName _Name;
		private bool _ReplaceVirtualizedTable;
		private List<ObjectName> _DependentObjects;
		private string _InstanceId;
		private bool _VirtualizePrimaryKey;
		private bool _VirtualizeForeignKeys;
		private bool _RemovedRelationshipsFromVirtualizedTable;
		private string _Id;
		private string _Description;
		private string _Value;
		private string _Definition;


		[XmlIgnore]
		public ObjectName VirtualizedObject
		{
			get { return _VirtualizedObject; }
			set { _VirtualizedObject = value; }
		}


		[XmlElement( ElementName = "Def" )]
		public string Definition
		{
			get { return this._Definition; }
			set { this._Definition = value; }
		}


		/// <summary>
		/// Explicit IAttribute name maps to and from the ObjectName text through Name, so once ToString
		/// has run it throws as Name does; an unparsable string throws instead of leaving the old name.
		/// </summary>
		[XmlIgnore]
		string Modelling.IAttribute.Name
		{
			get
			{
				if( this._Name == null )
					return null;

				return this._Name.ToString();
			}
			set
			{
				ObjectName name;
				if( ObjectName.TryParse( value, out name ) )
				{
					this.Name = name;
					return;
				}

				//else throw
				throw new InvalidOperationException( string.Format( "specified string {0} can't be parsed into an ObjectName", value ) );
			}
		}


		[XmlAttribute( AttributeName = "Val" )]
		public string Value
		{
			get { return this._Value; }
			set { this._Value = value; }
		}


		[XmlAttribute( AttributeName = "Desc" )]
		public string Description
		{
			get { return this._Description; }
			set { this._Description = value; }
		}


		[XmlAttribute( AttributeName = "Id" )]
		public string Id
		{
			get { return this._Id; }
			set { this._Id = value; }
		}


		[XmlArray( ElementName = "DepObj" )]
		[XmlArrayItem( ElementName = "Obj" )]
		public List<ObjectName> DependentObjects
		{
			get { return this._DependentObjects; }
			set { this._DependentObjects = value; }
		}


		/// <summary>
		/// The name can only change before ToString has run, because ToString caches an id built
		/// from it.
		/// </summary>
		[XmlElement(ElementName = "ObjName")]
		public ObjectName Name
		{
			get { return this._Name; }
			set
			{
				if( this._InstanceId == null )
				{
					this._Name = value;
				}
				else
				{
					throw new InvalidOperationException( "This instance is currently immutable. Create a new instance" );
				}
			}
		}


		/// <summary>
		/// Gets or sets the list of required objects
		/// </summary>
		[XmlArray( ElementName = "ReqObj" )]
		[XmlArrayItem( ElementName = "Obj" )]
		public List<ObjectName> RequiredObjects
		{
			get { return this._RequiredObjects; }
			set { this._RequiredObjects = value; }
		}




		/// <summary>
		/// gets whether the XML content of this object is read-only
		/// </summary>
		[XmlAttribute( AttributeName = "IRO" )]
		public bool IsReadOnly
		{
			get { return this._IsReadOnly; }
			set { this._IsReadOnly = value; }
		}



		/// <summary>
		/// Initializes a new instance of the SchemaObjectInfo class
		/// </summary>
		public SchemaObjectInfo()
		{
		}



		public SchemaObjectInfo( ObjectName name )
		{
			this._Name = name;
		}


		/// <summary>
		/// Finds and returns the last SchemaObjectInfo in the specified list that matches the name and schema
		/// </summary>
		public static SchemaObjectInfo Find( List<SchemaObjectInfo> items, string name, string schema )
		{
			// A null list yields null, as does a list with no match.
			if( items == null )
			{
				return null;
			}

			SchemaObjectInfo result = null;
			foreach( var item in items )
			{
				var objName = item.Name;
				// Name and schema must match exactly, case included, unlike Equals and IsSameName
				// which ignore case; an item without a Name throws here.
				if( objName.SchemaObject.Equals( name, StringComparison.Ordinal )
					&& objName.Schema.Equals( schema, StringComparison.Ordinal )
				)
				{
					// Keeps scanning, so when several items match, the last one wins.
					result = item;
				}
			}
			return result;
		}



		/// <summary>
		/// Throws when no name is set; the first call fixes the string, and from then on setting
		/// Name throws.
		/// </summary>
		public override string ToString()
		{
			//if the instance is not fully defined yet, throw some exception
			InputValidator.InvalidOperationIfNullCheck( this._Name, "Invalid instance." );

			//set once
			if( this._InstanceId == null )
			{
				// For example, a name whose text is "dbo.Orders" gives "ObjectInfo: dbo.Orders".
				this._InstanceId = "ObjectInfo: " + this._Name.ToString();
			}

			return this._InstanceId;
		}



		#region IComparable Members

		public int CompareTo( object obj )
		{
			// Ordering uses culture-sensitive string comparison of ToString, while Equals ignores
			// case ordinally, so the two can disagree.
			return this.ToString().CompareTo( obj.ToString() );
		}

		#endregion


		#region IComparable<IObjectInfo> Members

		public int CompareTo( IObjectInfo other )
		{
			return this.ToString().CompareTo( other.ToString() );
		}

		#endregion


		#region IComparer<IObjectInfo> Members

		public int Compare( IObjectInfo x, IObjectInfo y )
		{
			return x.CompareTo( y );
		}

		#endregion


		#region IEqualityComparer<IObjectInfo> Members

		public int GetHashCode( IObjectInfo obj )
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode( obj.ToString() );
		}

		#endregion


		/// <summary>
		/// Hash comes from the cached ToString text, so it stays stable once computed; like
		/// Equals, it ignores case.
		/// </summary>
		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode( this.ToString() );
		}


		#region IEqualityComparer<IObjectInfo> Members

		public bool Equals( IObjectInfo x, IObjectInfo y )
		{
			if( object.ReferenceEquals( x, y ) )
			{
				return true;
			}

			return SchemaObjectInfo.IsSameName( x.ToString(), y.ToString() );
		}

		#endregion



		/// <summary>
		/// Any object whose ToString matches ignoring case is equal, including objects of other
		/// types.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( obj == null )
			{
				return false;
			}

			return SchemaObjectInfo.IsSameName( this.ToString(), obj.ToString() );
		}



		/// <summary>
		/// Check if the strings are equal in a case-insensitive environment
		/// </summary>
		public static bool IsSameName( string x, string y )
		{
			// x must not be null or this throws.
			return x.Equals( y, StringComparison.OrdinalIgnoreCase );
		}
	}
}
