/*
 * Creates service objects whose types are named in configuration, choosing which part of the
 * activity-service section to read from the client type's name. The constructor stores the
 * client-adapter, provider or server subsection that matches that name. Each Outputs member name
 * then keys an entry under that subsection's Services subsection, and the entry's serialized
 * object is the instantiation info. Create loads the named type and either asks the base factory
 * for a remote proxy or builds a local instance; IsConfigured runs the same lookup but reports any
 * failure as false.
 */
namespace AlleNor.XMove.ActivityService
{
	using System;
	using System.Reflection;
	using AlleNor.Configuration;
	using static AlleNor.Configuration.Sections;
	using AlleNor.Configuration.ConfigurationSectionHandlers;


	public class ObjectFactory:AlleNor.ObjectFactory
	{

		public enum Outputs
		{
			GlobalNotificationService, 
			GlobalNotificationServiceHealth, 
			GlobalNotificationServiceStandBy,
			DataPersistanceService,
			FaultPersistanceService,
			SessionRecoveryService
		};


		Section _ActiveServiceSection;		
		
		/// <summary>
		/// Uses only the type's short Name; for example, a class named Server selects the server
		/// subsection.
		/// </summary>
		public ObjectFactory(System.Type clienttype):this(clienttype.Name)
		{}

		public ObjectFactory(string clienttypename)
		{
			Initialize(clienttypename);
		}

		private void Initialize(string sectionname)
		{
			ServiceClassifications  sc = DeriveClassification(sectionname);
			Configuration config = new Configuration();
			// There is no default case: any other classification leaves _ActiveServiceSection
			// null, which GetinstanceInfo later reports as no recognized section.
			switch(sc)
			{
				case ServiceClassifications.ClientAdapter:
					_ActiveServiceSection= config.Client;
					break;
				case ServiceClassifications.Provider:
					_ActiveServiceSection= config.Provider;
					break;
				case ServiceClassifications.Server:
					_ActiveServiceSection= config.Server;
					break;
			}
		}

		private ServiceClassifications DeriveClassification(string sectionname)
		{
			if((sectionname == null) || (sectionname == String.Empty) )
			{
				throw new System.ArgumentException("sectionname");
			}

			string[] subsections = sectionname.Split('.');
			if(subsections.Length<1)
			{
				throw new System.ArgumentException("sectionname");
			}
			// Takes the last dot-separated segment and parses it ignoring case, so
			// "X.Y.clientadapter" gives ClientAdapter; a segment that names no member makes
			// Enum.Parse throw ArgumentException.
			ServiceClassifications rt = (ServiceClassifications) System.Enum.Parse(typeof(ServiceClassifications),subsections[subsections.Length-1],true);
			return rt;
		}

		private  AlleNor.ObjectFactory.InstantiationInfo GetinstanceInfo(Outputs  outputType)
		{
			// Enum.GetName returns null for values outside Outputs, such as a value cast from 99.
			string typename = System.Enum.GetName(typeof(Outputs),outputType);
			if(String.IsNullOrEmpty(typename))
			{
				throw new System.InvalidOperationException("Enum of type ObjectFactory.Outputs is invalid");
			}
			
			AlleNor.ObjectFactory.InstantiationInfo _info = null;
			
			try
			{
				// The lookup goes from the active subsection to its Services subsection, then to
				// the entry named after the Outputs member, whose deserialized object must be an
				// InstantiationInfo.
				_info=(AlleNor.ObjectFactory.InstantiationInfo) _ActiveServiceSection.SubSections["Services"][typename].SerializedObject.Instance;
			}
			catch(System.Exception ex)
			{
				// Finds the first missing level to explain the failure; if every level is present,
				// for example when the object is not an InstantiationInfo, the message stays
				// empty.
				string errmessage = String.Empty;
				if(_ActiveServiceSection == null)
				{
					errmessage="No configuration Section was recognized for this type";
				}
				else if(_ActiveServiceSection.SubSections == null)
				{
					errmessage = "The SubSections element is missing";
				}
				else if(_ActiveServiceSection.SubSections["Services"] == null)
				{
					errmessage= "The Services SubSection is missing";
				}
				else if(_ActiveServiceSection.SubSections["Services"][typename] == null)
				{
					errmessage = "Couldn't derive specified service from config. Service name: "+ typename;
				}
				else if(_ActiveServiceSection.SubSections["Services"][typename].SerializedObject == null)
				{
					errmessage = "Error deriving the InstantiationInfo for this object";
				}
				throw new System.ApplicationException(errmessage,ex);
			}

			return _info;
		}

		public bool IsConfigured(Outputs outputType)
		{
			bool rt=false;
			// Any exception from the lookup counts as not configured.
			try
			{
				AlleNor.ObjectFactory.InstantiationInfo inf = GetinstanceInfo(outputType);
				if(inf != null)
				{
					rt =true;
				}
			}
			catch{}
			return rt;
		}
        
		public  object Create(Outputs outputType) 
		{
			//get the information from the config file.			
			AlleNor.ObjectFactory.InstantiationInfo inf = GetinstanceInfo(outputType);
			if(inf == null) 
			{
				throw new System.InvalidOperationException("Couldn't derive required information from configuration");
			}

			//attempt to instantiate the object with regards to any remotability
			object retObject = null;
			// Throws if the type name can't be resolved, because throwOnError is true.
			Type atype = Type.GetType(inf.TypeName,true);
			if(inf.IsRemote)
			{
				retObject=GetRemoteProxy(atype,inf.ConnectionString, inf.Attributes);
			}
			else
			{
				// A local object needs a public parameterless constructor.
				retObject = atype.Assembly.CreateInstance(atype.FullName);
			}

			return retObject;
		}
		
		public static object CreateObject(Outputs servicetype, Type clienttype)
		{
			AlleNor.XMove.ActivityService.ObjectFactory factory = new ObjectFactory(clienttype);
			object rt = factory.Create(servicetype);
			return rt;
		}
	}
}
