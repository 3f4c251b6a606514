/*
 * Lists input control layouts, brief or standard, each with a mobile form.
 */
namespace AlleNor.Modelling.MetaData
{
    public enum InputControlTypes
    {
        Unknown,
        Brief,
        Standard,
        Mobile_Brief,
        Mobile_Standard
    }
}
