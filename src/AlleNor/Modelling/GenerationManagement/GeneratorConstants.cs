/*
 * Holds shared default names, a class postfix and file extensions as compile-time string
 * constants. Being const, each value is copied into every assembly that reads it, so a change
 * takes effect there only after those assemblies are rebuilt.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public static class GeneratorConstants
	{
		//default filenames for the VSPs
		public const string NAME_DEFAULT_VSP_XMLFILE = "VirtualStoredProcedures.xml";

		//default resource name in Entity Model for the VSPs
		public const string NAME_DEFAULT_VSP_RESOURCE = "Generated.VirtualStoredProcedures";

		/// <summary>
		/// Fully qualified type name held as plain text, so renaming that class does not update it.
		/// </summary>
		public const string NAME_CACHEMANAGER_CLASS = "AlleNor.Data.Caching.CacheManager";
		public const string NAME_DEFAULT_BUSINESSSERVICE = "BusinessService";
		public const string NAME_DEFAULT_PAGINGINFO = "PagingInfo";
		public const string NAME_DEFAULT_DATAPROVIDER = "DataProvider";
		public const string NAME_DEFAULT_CONNECTIONSTRING = "_ConnectionString";


		public const string FILE_EXTENSION_CSHARP = ".cs";
		public const string TEXT_GENERATED_CLASS_POSTFIX = ".CodeGen";

		public const string FILE_EXTENSION_WCF_REQUESTHANDLER = ".svc";

		public const string NAME_DEFAULT_DBFUNCTIONS = "DbFunctions";
	}
}
