/*
 * Lists kinds of generated ASP.NET views, with Unknown as zero.
 */
namespace AlleNor.Modelling.MetaData
{
    public enum ASPViewTypes
    {
        Unknown,
        DetailsView,
        FormsView,
        SearchView,
        DeveloperTool,
        BusinessTool,
        EntitySpecificTool
    }
}
