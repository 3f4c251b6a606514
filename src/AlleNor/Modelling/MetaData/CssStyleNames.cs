/*
 * Holds a CSS class name constant for informational styling.
 */
namespace AlleNor.Modelling.MetaData
{
    public static class CssStyleNames
    {
        public const string INFORMATIONAL = "Informational";

    }
}
