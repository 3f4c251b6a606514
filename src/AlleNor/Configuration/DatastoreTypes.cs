/*
 * Datastore kinds; ChangeNotification stores the given one but watches the file system either way.
 */
namespace AlleNor.Configuration
{
	public enum DatastoreTypes
	{
		DB_MSSQLServer,
		FS_Win32
	}
}
