namespace AlleNor
{
	/// <summary>
	/// Argument checks under the names some parts use; the checks are InputValidator's.
	/// </summary>
	public static class ExceptionGateway
	{
		public static void CheckIsNull(object argument, string argumentName)
		{
			InputValidator.ArgumentNullCheck(argument, argumentName);
		}

		public static void CheckIsNullOrEmpty(string argument)
		{
			InputValidator.ArgumentNullOrEmptyCheck(argument);
		}

		public static void CheckIsNullOrEmpty(string argument, string argumentName)
		{
			InputValidator.ArgumentNullOrEmptyCheck(argument, argumentName);
		}
	}
}
