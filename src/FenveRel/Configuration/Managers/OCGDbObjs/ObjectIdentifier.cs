namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// Names the stored object that GetObject returns, e.g. "CatalogNames".
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="ObjectIdentifier", Namespace="FenveRel.Configuration.Services")]
    public class ObjectIdentifier {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; set; }
    }
}
