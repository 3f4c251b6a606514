/*
 * Marks a position within a range; None is the zero default.
 */
namespace AlleNor.Modelling.MetaData
{
    public enum RangeRoles
    {
        None,
        Start,
        Middle,
        End
    }
}
