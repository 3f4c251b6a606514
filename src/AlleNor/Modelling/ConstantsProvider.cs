namespace AlleNor.Modelling
{
	/// <summary>
	/// Names of the dynamic constants that hold the method-name prefixes of generated data
	/// providers; look them up in a DynamicConstantsProvider.
	/// </summary>
	public static class ConstantsProvider
	{
		public const string GET_ENTITY_METHODNAME_TEXT_PREFIX = "GET_ENTITY_METHODNAME_TEXT_PREFIX";
		public const string GETALL_ENTITY_METHODNAME_TEXT_PREFIX = "GETALL_ENTITY_METHODNAME_TEXT_PREFIX";
		public const string GET_RESOLVED_ENTITY_METHODNAME_TEXT_PREFIX = "GET_RESOLVED_ENTITY_METHODNAME_TEXT_PREFIX";
		public const string GET_EXECUTE_SP_TEXT_PREFIX = "GET_EXECUTE_SP_TEXT_PREFIX";
		public const string SEARCH_ENTITY_METHODNAME_TEXT_PREFIX = "SEARCH_ENTITY_METHODNAME_TEXT_PREFIX";
		public const string INSERT_ENTITY_METHODNAME_TEXT_PREFIX = "INSERT_ENTITY_METHODNAME_TEXT_PREFIX";
		public const string UPDATE_ENTITY_METHODNAME_TEXT_PREFIX = "UPDATE_ENTITY_METHODNAME_TEXT_PREFIX";
		public const string DELETE_ENTITY_METHODNAME_TEXT_PREFIX = "DELETE_ENTITY_METHODNAME_TEXT_PREFIX";
		public const string DELETEALL_ENTITY_METHODNAME_TEXT_PREFIX = "DELETEALL_ENTITY_METHODNAME_TEXT_PREFIX";
	}
}
