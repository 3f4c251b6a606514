/*
 * Names a table relationship's cardinality; Unknown is the zero default value.
 */
namespace AlleNor.Modelling.MetaData
{
    public enum TableRelationshipTypes
    {
        Unknown,
        Many,
        One,
        Zero
    }
}
