using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using AlleNor.Modelling;

namespace AlleNor.DBMS.Configuration
{
	/// <summary>
	/// Serializable schema object name that also carries a membership id, so it can be a member of
	/// a NameGroup.
	/// </summary>
	[Serializable]
	[XmlInclude( typeof( MembershipAttribute ) )]
	public class ObjectName : MembershipAttribute
	{
		public ObjectName()
		{
		}


		/// <summary>
		/// The id is stored as the membership id; name and description go to the base attribute.
		/// </summary>
		public ObjectName( int objectNameId, string name, string description )
		{
			this.MembershipId = objectNameId;
			base.Name = name;
			base.Description = description;
		}
	}


	[XmlInclude( typeof( Group<List<MembershipAttribute>, MembershipAttribute> ) )]
	[DataContract( Name = "NameGroup", Namespace = "AlleNor.DBMS.Configuration" )]
	[XmlRoot( ElementName = "NameGroup" )]
	[XmlInclude( typeof( Modelling.Attribute ) )]
	public class NameGroup<T> : Group<List<T>, T>
		where T : MembershipAttribute, new()
	{
		public NameGroup()
		{
			this.Items = new List<T>();
		}


		public NameGroup( string groupName, IEnumerable<T> list )
			: base( groupName, list )
		{
		}


		public NameGroup( string groupName )
			: base( groupName )
		{
		}


		public NameGroup( string groupName, int capacity )
			: base( groupName, capacity )
		{
		}


		public virtual T this[ string name ]
		{
			//case insensitive compare for names
			get
			{
				// A null or empty name never matches, even if an item has an empty name.
				if( string.IsNullOrEmpty( name ) )
					return default( T );
				else
					return this.Items.FirstOrDefault( p => name.Equals( p.Name, StringComparison.OrdinalIgnoreCase ) );
			}
		}


		public bool Remove( T item )
		{
			return this.Items.Remove( item );
		}



		public virtual T GetById( int membershipId )
		{
			return this.Items.FirstOrDefault( p => p.MembershipId == membershipId );
		}


		public T GetFromCollection( T item )
		{
			// Returns the item itself when it is in the list; otherwise the member sharing its
			// membership id, or null when none does.
			T innerItem;
			if( this.Contains( item ) )
			{
				innerItem = item;
			}
			else
			{
				innerItem = this.GetById( item.MembershipId );
			}

			return innerItem;
		}


		/// <summary>
		/// Returns the item with the specified name; if there is none, adds a new item with a new membership id
		/// </summary>
		/// <param name="name">name of the item</param>
		public T GetFirstOrNew( string name )
		{
			// Lookup is case-insensitive, so "Orders" returns an existing "orders" item rather
			// than adding a second one.
			var item = this[ name ];
			if( item == null )
			{
				item = new T();
				item.Name = name;
				// Ids are max plus one, so with ids 1, 4 and 7 the new item gets 8; gaps left by
				// removals are never reused.
				item.MembershipId = this.GetNewMembershipId();

				this.Items.Add( item );
			}
			return item;
		}


		/// <summary>
		/// Retrieves the membership id of the item with the specified name, adding the item if it does not exist
		/// </summary>
		/// <returns>
		/// returns 0 if the name is null or empty
		/// </returns>
		public int GetMembershipId( string name )
		{
			int id;
			// 0 is reserved for "no name"; GetNewMembershipId never returns it unless existing ids
			// are negative.
			if( string.IsNullOrEmpty( name ) )
			{
				id = 0;
			}
			else
			{
				var p = this.GetFirstOrNew( name );
				id = p.MembershipId;
			}

			return id;
		}


		public bool AssignNewMembershipId( T item )
		{
			bool flag = false;

			// Only items already in this group are renumbered; false means the item was left
			// unchanged.
			if( this.Items.Contains( item ) )
			{
				var newItemId = this.GetNewMembershipId();
				// Clamps to 1 in case all existing ids are negative or zero, keeping assigned ids
				// positive.
				if( newItemId < 1 )
					newItemId = 1;

				item.MembershipId = newItemId;
				flag = true;
			}

			return flag;
		}


		private int GetNewMembershipId()
		{
			// An empty group starts numbering at 1.
			if( this.Items.Count == 0 )
				return 1;

			var m = this.Items.Max( p => p.MembershipId );
			return ( m + 1 );
		}
	}
}
