using System;

namespace AlleNor
{
	/// <summary>
	/// Throws the exceptions shared by every part.
	/// </summary>
	public static class Exceptions
	{
		public static void ThrowInvalidOps(string message)
		{
			throw new InvalidOperationException(message);
		}

		/// <summary>Throws with the detail appended to the message: "message: detail".</summary>
		public static void ThrowInvalidOps(string message, string detail)
		{
			throw new InvalidOperationException(string.Format("{0}: {1}", message, detail));
		}
	}
}
