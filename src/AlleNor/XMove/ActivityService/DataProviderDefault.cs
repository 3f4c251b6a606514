/*
 * IDataProvider that stores nothing: Read returns an empty array and Write returns Guid.Empty.
 */
namespace AlleNor.XMove.ActivityService
{
	using System;
    
	public class DataProviderDefault:IDataProvider
	{

		#region IDataProvider Members

		public byte[] Read(Guid Key)
		{
			byte[] rt = new byte[0];
			return rt;
		}

		public Guid Write(Guid Key, DateTime ServerTime, byte[] data)
		{
			return Guid.Empty;
		}

		#endregion
	}
}
