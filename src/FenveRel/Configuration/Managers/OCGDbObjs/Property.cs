namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// The service's property under the name the generated client gives it: AlleNor.DBMS.Configuration's Property itself.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="Property", Namespace="FenveRel.Configuration.Services")]
    public class Property : AlleNor.DBMS.Configuration.Property {
        
        public Property() {
        }
        
        public Property(AlleNor.DBMS.Configuration.Property prop) : 
                base(prop) {
        }
    }
}
