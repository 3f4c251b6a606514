namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// The fault detail every operation of IDbObjectsConfig declares.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceRequestFault", Namespace="FenveRel.Configuration.Services")]
    public class ServiceRequestFault {
    }
}
