/*
 * Builds a ServiceHost directive whose Service, Factory, CodeBehind, Language and Debug values are
 * held as directive attributes. All of them are filled in by the single constructor.
 */
namespace AlleNor.Modelling.MetaData
{
	public class ServiceHostDirective : GenericDirective
	{
		public string Language
		{
			get { return GetAttributeValue("Language"); }
			set { SetAttributeValue("Language", value); }
		}

		public string Debug
		{
			get { return GetAttributeValue("Debug"); }
			set { SetAttributeValue("Debug", value); }
		}

		public string Service
		{
			get { return GetAttributeValue("Service"); }
			set { SetAttributeValue("Service", value);}
		}

		public string Factory
		{
			get { return GetAttributeValue("Factory"); }
			set { SetAttributeValue("Factory", value);}
		}

		public string CodeBehind
		{
			get { return GetAttributeValue("CodeBehind"); }
			set { SetAttributeValue("CodeBehind", value); }
		}

		#region Constructors

		public ServiceHostDirective(string fullServiceClassName, string fullFactoryName, string classFileName,
			bool useAppCodeFolder)
			: base("ServiceHost")
		{
			// Only the service class name and file name must be non-empty; the factory name is not
			// checked and may be null.
			InputValidator.ArgumentNullOrEmptyCheck(fullServiceClassName, "fullServiceName");
			InputValidator.ArgumentNullOrEmptyCheck(classFileName, "classFileName");
			Service = fullServiceClassName;
			Factory = fullFactoryName;
			// For example, "Svc.cs" becomes "~/App_Code/Svc.cs" when useAppCodeFolder is true,
			// otherwise "~/Svc.cs".
			CodeBehind = (useAppCodeFolder ? "~/App_Code/" : "~/") + classFileName;
			// These two values are fixed regardless of the constructor arguments.
			Language = "C#";
			Debug = "true";
		}

		#endregion
	}
}
