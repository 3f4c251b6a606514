namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// The layer of the generated application a generator or a piece of generated code belongs
	/// to; it chooses, among others, the logging statement written into intercept methods.
	/// </summary>
	public enum ApplicationLayers
	{
		Unknown = 0,
		Data,
		DataLayer,
		DataClass,
		DataManager,
		DataForm,
		DataBusinessLogic,
		DataCentricDataClass,
		Business,
		BusinessClass,
		BusinessManager,
		BusinessForm,
		BusinessService,
		DataCentricBusinessClass,
		DataCentricBusinessController,
		Controller,
		Service,
		ContractForm,
		WCFLayer,
		Caching,
		GeneratedObjects,
		PresentationUI,
		WebUI,
		AspNetUI_InputHandling,
		Publishing
	}
}
