namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// The header every request carries and every response hands back.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceMessageHeader", Namespace="FenveRel.Configuration.Services")]
    public class ServiceMessageHeader {
    }
}
