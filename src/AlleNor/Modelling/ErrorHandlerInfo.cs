namespace AlleNor.Modelling
{
	/// <summary>
	/// What CodeCreator.WrapWithTryCatch writes: the body, the catch block and how the caught
	/// exception is named and passed on. By default the catch declares "exception" and rethrows.
	/// </summary>
	public class ErrorHandlerInfo
	{
		public ErrorHandlerInfo()
		{
			InitialSpacing = "        ";
			UseException = true;
			RethrowException = true;
		}

		public string InitialSpacing { get; set; }
		public string BodyText { get; set; }
		public string ErrorHandlingText { get; set; }
		public string ExceptionName { get; set; }
		public bool UseException { get; set; }
		public bool RethrowException { get; set; }
	}
}
