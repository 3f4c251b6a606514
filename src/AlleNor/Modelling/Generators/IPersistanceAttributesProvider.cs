using System.Collections.Generic;

namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// the persitance layer is concerned with preserving attributes to a medium. the 
    /// source of the syntax is concerned with turning data patterns into a recognised format.
    /// The source generator is likely to have an enumerable collection of IPersistanceAttributes.
    /// </summary>
    public interface IPersistanceAttributesProvider <T>
    {
        List<IPersistanceAttribute> GetPersistanceAttributes();
        /// <summary>
        /// T has no constraint, so GetSource may return a value type, or null when T is a reference
        /// type.
        /// </summary>
        T GetSource();




        string ProviderName
        { get; }

        string ProviderDescription
        { get; }
    }
}
