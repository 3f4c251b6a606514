namespace AlleNor.XMove.ActivityService
{
	#region Imports
	using System;
	#endregion
	/// <summary>
	/// Default storage and forward if a recovery class isn't used.
	/// </summary>
	public class RecoveryDefault : IRecovery
	{
		#region Methods
		/// <summary>
		/// Read a publication.
		/// </summary>
		/// <param name="UniqueHashcode">The Unique Hash Code</param>
		/// <returns>Return the stored publication</returns>
		public byte[] Read(int UniqueHashcode)
		{
			// Returns an empty array, never null, so callers always get zero bytes; Write discards
			// whatever it receives.
			return new byte[0];
		}
		/// <summary>
		/// Store a publication.
		/// </summary>
		/// <param name="UniqueHashcode">The Unique Hash Code</param>
		/// <param name="ServerTime">The time that the publication arrised at the server.</param>
		public void Write(int UniqueHashcode, DateTime ServerTime, byte[] data)
		{
		}
		#endregion
	}
}
