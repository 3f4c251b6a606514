/*
 * Maps between nodes of type T and integer references, in both directions.
 */
namespace AlleNor.Modelling.TypeMapping
{
    public interface IMappingNodes<T>
    {
        T GetNode(int reference);
        int GetReference(T node);
    }
}
