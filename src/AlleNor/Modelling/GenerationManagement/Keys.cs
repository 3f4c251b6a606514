/*
 * Holds the string keys under which generation settings, template info and text overrides are
 * looked up, plus the prefixes and marker those names are made from. The setting values are opaque
 * codes matched by exact string, so each must stay unique, since two constants sharing a value
 * would collide. As const fields they are inlined into every calling assembly.
 */
namespace AlleNor.Modelling.GenerationManagement
{
	public static class Keys
	{
		//settings keys
		public const string KEEP_PREPROCESSING_INASCX = "CA_0_UI_32";
		public const string ADD_UI_FACADE_LAYER = "UF_0_GEN_32";
		public const string FIRE_ONOPERATIONEXECUTED_EVENTS = "OO_0_GEN_32";
		public const string ADD_ONOPERATIONEXECUTED_DEFINITION = "OO_1_GEN_32";
		public const string DBOBJECT_SELECTION_MODIFIER = "SM_O_DB_32";
		public const string DBOBJECT_VIRTUAL_VIEWS = "VV_O_DB_32";
		public const string SCHEMA_ALIAS = "AL_0_DB_32";
		public const string CLASS_CUSTOM_ATTRIBUTE = "CA_0_GEN_32";
		public const string METHOD_CUSTOM_ATTRIBUTE = "CM_0_GEN_32";
		public const string MEMBER_CUSTOM_ATTRIBUTE = "CM_1_GEN_32";
		public const string SERVICEMAPPER_CLASS_CUSTOM_ATTRIBUTE = "CA_1_GEN_32";
		public const string SERVICEMAPPER_METHOD_CUSTOM_ATTRIBUTE = "MA_2_GEN_32";
		public const string MESSAGINGCLASS_CLASS_CUSTOM_ATTRIBUTE = "CA_2_GEN_32";
		public const string MESSAGINGCLASS_MEMBER_CUSTOM_ATTRIBUTE = "PA_3_GEN_32";
		public const string PAGINGCLASS_CLASS_CUSTOM_ATTRIBUTE = "CA_3_GEN_32";
		public const string PAGINGCLASS_MEMBER_CUSTOM_ATTRIBUTE = "PA_4_GEN_32";
		
		public const string USE_STRUCTURED_INTERCEPTS = "SI_0_GEN_32";
		public const string ADD_LOGGING_TO_INTERCEPTS = "IL_0_GEN_32";
		public const string ADD_VALIDATION_TO_INTERCEPTS = "IV_0_GEN_32";
		public const string ENTITY_BASE_CLASS = "BC_0_GEN_32";
		public const string ENTITY_INTERFACES_CLASS = "IC_0_GEN_32";
		public const string ENTITY_STRUCTURE_TYPE = "ES_0_GEN_32";
		public const string DATAPROVIDER_USE_DBPARAMETER_TYPES = "PT_0_DP_GEN_32";
		public const string DATAPROVIDER_BASE_CLASS = "BC_0_DP_GEN_32";
		public const string PAGING_OUTPUT_OPTIONS = "PO_0_GEN_32";

		//context markers (substitutable names of generated files)
		public const string CONTEXT_MARKER = "_Ctx";

		//well-known prefixes
		public const string PREFIX_ASP = "Asp";
		public const string PREFIX_WCF = "WCF";
		public const string PREFIX_SP = "SP";

		public const string OBJECTNAME_TEMPLATES = "TemplatesInfo";
		/// <summary>
		/// Each prefixed object name is the prefix written out in front of OBJECTNAME_TEMPLATES,
		/// e.g. Asp + TemplatesInfo gives AspTemplatesInfo and WCF gives WCFTemplatesInfo.
		/// </summary>
		public const string OBJECTNAME_ASPTEMPLATES = "AspTemplatesInfo";
		public const string OBJECTNAME_WCFTEMPLATES = "WCFTemplatesInfo";
		/// <summary>
		/// Context keys are literal strings equal to the object name plus CONTEXT_MARKER, e.g.
		/// AspTemplatesInfo + _Ctx gives AspTemplatesInfo_Ctx; nothing computes them, so renaming
		/// either part means editing every dependent constant by hand.
		/// </summary>
		public const string CONTEXTKEY_ASPTEMPLATES = "AspTemplatesInfo_Ctx";
		public const string CONTEXTKEY_WCFTEMPLATES = "WCFTemplatesInfo_Ctx";

		public const string OBJECTNAME_OVERRIDES = "TextOverrideInfo";
		/// <summary>
		/// Built the same literal way: SP + TextOverrideInfo, whose context form below adds _Ctx.
		/// </summary>
		public const string OBJECTNAME_STOREDPROCEDURES_OVERRIDES = "SPTextOverrideInfo";
		public const string CONTEXTKEY_STOREDPROCEDURES_OVERRIDES = "SPTextOverrideInfo_Ctx";
	}
}
