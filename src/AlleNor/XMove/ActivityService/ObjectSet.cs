namespace AlleNor.XMove.ActivityService
{
	/// <summary>
	/// Base for types that hand out their contents as an object array.
	/// </summary>
	public abstract class ObjectSet
	{
		public abstract object[] GetObjects();
	}
}
