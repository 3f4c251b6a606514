/*
 * Pairs an item with an integer reference. Both stay settable after construction, so the numbering
 * a list assigns can later be changed.
 */
namespace AlleNor.Modelling.TypeMapping
{    
    public class MappingNode<T>
    {
        public int Reference { get { return _Reference; } set { _Reference = value; } }
        public T Item { get { return _Item; } set { _Item = value; } }

        public MappingNode(T item, int reference)
        {
            this._Item = item;
            this._Reference = reference;
        }

        int _Reference;
        T _Item;
    }
}
