/*
 * Lists web task kinds: Unknown and generating reference constants values.
 */
namespace AlleNor.Modelling.MetaData
{
    public enum WebTaskTypes
    {
        Unknown,
        GenerateReferenceConstantsValues
    }
}
