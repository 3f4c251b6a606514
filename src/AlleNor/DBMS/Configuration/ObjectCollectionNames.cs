/*
 * Fixed names of the stored metadata collections and the file each is kept under; GetFileName
 * appends a dot and the suffix, so "ServerNames" gives "ServerNames.OxyXpm".
 */
namespace AlleNor.DBMS.Configuration
{
	public static class ObjectCollectionNames
	{
		public const string CATALOG = "CatalogNames";
		public const string OBJECT = "ObjectNames";
		public const string PROPERTY = "Properties";
		public const string SERVER = "ServerNames";
		public const string SUBOBJECT = "SubObjectNames";

		private const string SUFFIX_FILENAME = "OxyXpm";

		public static string GetFileName(string objectName)
		{
			return objectName + '.' + SUFFIX_FILENAME;
		}
	}
}
