/*
 * Fixed names under which the reader-writer stores each input object. Changing a name here changes
 * where that object is looked up.
 */
namespace AlleNor.Modelling.InputManagement
{
	public static class ObjectNames
	{
		//Generic Names
		public const string OBJECT_SELECTION_INFO = "SelectionInfo";
		public const string VIRTUAL_VIEW_INFO = "VirtualViewInfo";

		/// <summary>
		/// Appended to a generator's enum name to name its attribute object, for example
		/// BLL.GenData.
		/// </summary>
		public const string POSTFIX_GENERATORNAME = ".GenData";

		public const string CONFIGURATION = "ConfigurationInfo";
		public const string OPERATIONS_DEFAULT = "DefaultOperationsInfo";
		public const string OPERATIONS_OVERIDE = "DefaultOpsOverideInfo";
		public const string DYNAMIC_CONSTANTS = "DynamicConstantsInfo";
		public const string ASP_TEMPLATE_CONTAINER = "AspTemplatesInfo";
		public const string WCF_TEMPLATE_CONTAINER = "WCFTemplatesInfo";
		public const string SP_TEXTOVERRIDE_CONTAINER = "SPTextOverrideInfo";
		public const string OPERATIONS_BATCHED_DEFAULT = "DefaultBatchedOperationsInfo";
		public const string TABLEGROUPING_INFO = "CustomTableGroupingInfo";
	}
}
