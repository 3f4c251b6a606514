/*
 * Emits a fixed system.serviceModel configuration block for one named service exposed through a
 * webHttpEndpoint. The constructor stores the name, and WriteText substitutes it into the template
 * only when writing.
 */
using System;
using System.IO;
using AlleNor.Modelling.MetaData;

namespace AlleNor.Modelling.MetaData.WCF
{
	/// <summary>
	/// 
	/// </summary>
	public class DirEnabledRestSrvModel : GenericElement
	{
		/// <summary>
		/// The service name and the endpoint contract share one placeholder, and the leading blank
		/// lines separate this block from earlier output.
		/// </summary>
		const string _ServiceModelMarkUp = 

@"

  <system.serviceModel>
    <serviceHostingEnvironment aspNetCompatibilityEnabled=""true""/>
    <services>
      <service name=""/-ServiceName-/"">
        <endpoint contract=""/-ServiceName-/"" kind=""webHttpEndpoint""
           endpointConfiguration=""DirectoryEndpoint"" />
      </service>
    </services>
    <standardEndpoints>
      <webHttpEndpoint>
        <standardEndpoint name="""" helpEnabled=""true"" automaticFormatSelectionEnabled=""true""/>
        <standardEndpoint name=""DirectoryEndpoint""/>
      </webHttpEndpoint>
    </standardEndpoints>
  </system.serviceModel>
";

		string _ServiceName;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="serviceName"></param>
		public DirEnabledRestSrvModel(string serviceName): base("system.serviceModel")
		{
			// The name is checked before it is stored, because WriteText inserts it without
			// further checks.
			InputValidator.ArgumentNullOrEmptyCheck(serviceName, "serviceName");

			this._ServiceName = serviceName;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="output"></param>
		public override void WriteText(TextWriter output)
		{
			// Replace swaps every placeholder, so with serviceName "MyApp.DirService" both the
			// service name and the contract become that value.
			output.Write(_ServiceModelMarkUp.Replace("/-ServiceName-/", _ServiceName));
		}
	}
}
