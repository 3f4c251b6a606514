namespace AlleNor.Threading.Locks
{
	public enum ResourceLockTypes
	{
		/// <summary>Many readers at once, or one writer.</summary>
		SplitReaderWriter
	}
}
