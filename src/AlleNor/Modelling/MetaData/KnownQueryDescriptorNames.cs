/*
 * Holds fixed names for known query descriptors: paged get-all, plus parent-child and custom query
 * naming.
 */
namespace AlleNor.Modelling.MetaData
{
    public static class KnownQueryDescriptorNames
    {
        public const string PAGED_GET_ALL = "PagedGetAll";
        public const string NAMING_PARENTCHILD = "ParentChildNaming";
        public const string NAMING_CUSTOMQUERY = "CustomQueryNaming";
    }
}
