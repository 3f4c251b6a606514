using System.Text;


namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// the persitance layer is concerned with preserving attributes to a medium. the 
    /// source of the syntax is concerned with turning data patterns into a recognised format.
    /// The source generator is likely to have an enumerable collection of IPersistanceAttributes.
    /// </summary>
    public interface IPersistanceAttribute
    {
        /// <summary>
        /// Only a getter, but a StringBuilder is mutable, so callers can append to or clear the
        /// content in place.
        /// </summary>
        System.Text.StringBuilder Data { get; }
        System.Text.StringBuilder PersistanceName { get; }
        void WriteData(string destinationFullName);

        /// <summary>
        /// calling this data could be considered a "workspacename"
        /// </summary>
        string ContainerName { get; }
    }
}
