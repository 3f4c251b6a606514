/*
 * Value-type record that keeps an item of any type T together with the Entity and EntityGroup it
 * belongs to, so all three can be passed or stored as one value. Assigning it copies the three
 * fields. A default instance leaves each field at its default, which is null for reference types.
 */
namespace AlleNor.Modelling.MetaData
{
    #region EntityAndChild class
    struct EntityAndChild<T>
    {
        #region EntityGroup field
        private EntityGroup _Group;
        public EntityGroup Group
        {
            get
            {
                return _Group;
            }

            set
            {
                _Group = value;
            }
        }
        #endregion

        #region ParentEntity field
        private Entity _ParentEntity;
        public Entity ParentEntity
        {
            get
            {
                return _ParentEntity;
            }

            set
            {
                _ParentEntity = value;
            }
        }
        #endregion
        #region Child field
        private T _Child;
        public T Child
        {
            get
            {
                return _Child;
            }

            set
            {
                _Child = value;
            }
        }
        #endregion


        public EntityAndChild(EntityGroup g, Entity e, T t)
        {
            _Group = g;
            _ParentEntity = e;
            _Child = t;
        }
    }
    #endregion
}
