/*
 * Contract for a two-way lookup between items and integer references.
 */
namespace AlleNor.Modelling.TypeMapping
{
    public interface IMappingNodes<T>
    {
        T GetNode(int reference);
        int GetReference(T node);
    }    
}
