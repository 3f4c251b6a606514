/*
 * Sorts a list of entities into named groups and answers lookups against them. The constructor
 * derives a group name for each entity through GetValidGroupName, which passes an empty name
 * instead when IgnoreGroups is set. It then adds the entity to the matching EntityGroup in a
 * NamedGroups collection, creating the group the first time that name appears. GetEntityGroup,
 * GetParentGroup, GetGroup and the namespace helpers all read that collection. Changing
 * IgnoreGroups after construction changes the names used for lookups but does not regroup the
 * entities.
 */
using System.Collections.Generic;

using AlleNor.Collections;
using AlleNor.Data;

namespace AlleNor.Modelling.MetaData
{
	public class EntityGroups
	{
		#region locals
		private NamedGroups<Entity> _EntityGroups;
		private List<EntityGroup> _Groups;
		private bool _IgnoreGroups;
		private List<Entity> _AllEntities;
		#endregion

		#region publics
		public bool IgnoreGroups
		{
			get
			{
				return _IgnoreGroups;
			}
			set
			{
				_IgnoreGroups = value;
			}
		}

		public List<EntityGroup> Groups
		{
			get
			{
				return _Groups;
			}
		}
		#endregion

		#region ctor
		public EntityGroups( List<Entity> allEntities, string rootNamespace, bool ignoreGroups )
		{
			_IgnoreGroups = ignoreGroups;
			// Kept so that GetParentGroup can find an entity by its name.
			_AllEntities = allEntities;
			// allows to move on if no dictionary entries are found
			if ( allEntities != null )
			{
				_Groups = CreateEntityGroups( allEntities, rootNamespace );
			}
			else
			{
				// With a null list only Groups is set, and it is empty; the NamedGroups collection
				// is never created.
				_Groups = new List<EntityGroup>( 0 );
			}
		}
		#endregion

		#region methods
		public EntityGroup GetEntityGroup( Entity entity )
		{
			// Derives the name the same way grouping did, so an entity resolves to the group it
			// was added to as long as IgnoreGroups is unchanged.
			return ( EntityGroup ) _EntityGroups.GetGroup( GetValidGroupName( entity ) );
		}

		private List<EntityGroup> CreateEntityGroups( List<Entity> allEntities, string rootNamespace )
		{
			_EntityGroups = new NamedGroups<Entity>();
			foreach ( Entity entity in allEntities )
			{
				string groupName = GetValidGroupName( entity );
				// The cast holds because this loop is the only place that adds groups, and it only
				// adds EntityGroup instances.
				EntityGroup entityGroup = ( EntityGroup ) _EntityGroups.GetGroup( groupName );
				if ( entityGroup == null )
				{
					entityGroup = new EntityGroup( groupName, rootNamespace );
					_EntityGroups.Add( entityGroup );
				}
				// Entities with the same derived name share one group and keep their list order
				// inside it.
				entityGroup.Items.Add( entity );
			}
			List<EntityGroup> returnValue = _EntityGroups.Items.ConvertAll<EntityGroup>(
				delegate( NamedGroup<Entity> p )
				{
					return ( EntityGroup ) p;
				} );
			return returnValue;
		}

		private string GetValidGroupName( Entity e )
		{
			return EntityGroup.GetValidGroupName( _IgnoreGroups ? "" : e.GroupName );
		}

		private string GetValidGroupName( string groupName )
		{
			return EntityGroup.GetValidGroupName( _IgnoreGroups ? "" : groupName );
		}

		internal EntityGroup GetParentGroup( string entityName )
		{
			EntityGroup parentGroup = null;
			// A null or empty name returns null without searching.
			if ( !string.IsNullOrEmpty( entityName ) )
			{
				Entity e = EntityModel.FindEntity( _AllEntities, entityName );
				if ( e != null )
				{
					parentGroup = GetEntityGroup( e );
				}
			}
			return parentGroup;
		}

		internal EntityGroup GetGroup( string groupName )
		{
			EntityGroup returnValue = null;
			if ( !string.IsNullOrEmpty( groupName ) )
			{
				// Unlike GetEntityGroup, the name is used as given and is not passed through
				// GetValidGroupName, so IgnoreGroups has no effect here.
				returnValue = ( EntityGroup ) _EntityGroups.GetGroup( groupName );
			}
			return returnValue;
		}

		internal string GetNamespaceAndFullTypeName( string itemTypeName, out string entityFullItemTypeName )
		{
			EntityGroup x;
			return GetNamespaceAndFullTypeName(itemTypeName, out entityFullItemTypeName, out x);
		}

		internal string GetNamespaceAndFullTypeName( string itemTypeName, out string entityFullItemTypeName, out EntityGroup itemTypeEGroup )
		{
			itemTypeEGroup = GetParentGroup(itemTypeName);

			// Example: for "Order" in a group whose namespace is "Shop.Sales", this returns
			// "Shop.Sales" and sets the full name to "Shop.Sales.Order"; an unknown type returns
			// null and leaves the full name as "Order".
			string returnValue = itemTypeEGroup == null ? null : itemTypeEGroup.Namespace;
			entityFullItemTypeName = returnValue == null ? itemTypeName : string.Format( "{0}.{1}", returnValue, itemTypeName );
			return returnValue;
		}

		public bool CreateNewNamespaceForItem( string itemTypeName, string newNamespaceRoot, out string newNamespace )
		{
			bool returnValue;
			string entityFullItemTypeName;
			EntityGroup itemTypeGroup;
			string currentNamespace = GetNamespaceAndFullTypeName( itemTypeName, out entityFullItemTypeName, out itemTypeGroup );
			// Returns true only when the item has a group. When it has none, currentNamespace is
			// null as well, so newNamespace comes back null.
			if ( itemTypeGroup != null )
			{
				newNamespace = EntityGroup.CreateNamespaceFromGroup( newNamespaceRoot, itemTypeGroup.Name );
				returnValue = true;
			}
			else
			{
				returnValue = false;
				newNamespace = currentNamespace;
			}
			return returnValue;
		}

		#endregion
	}
}
