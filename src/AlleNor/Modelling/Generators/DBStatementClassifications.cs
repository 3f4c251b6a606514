/*
 * Labels a database statement by kind; Unknown is the zero default.
 */
namespace AlleNor.Modelling.Generators
{
    public enum DBStatementClassifications
    {
        Unknown,
        Query,
        Update,
        Delete,
        Insert,
        DDL
    }
}
