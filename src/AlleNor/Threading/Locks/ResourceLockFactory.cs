namespace AlleNor.Threading.Locks
{
	public static class ResourceLockFactory
	{
		/// <summary>A new lock of the given kind (SplitReaderWriter is the only one).</summary>
		public static ResourceLock GetLock(ResourceLockTypes lockType)
		{
			return new ResourceLock();
		}
	}
}
