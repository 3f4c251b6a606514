namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// The service's activity record under the name the generated client gives it: AlleNor.DBMS.Configuration's
    /// PropertyActivityInfo itself.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="PropertyActivityInfo", Namespace="FenveRel.Configuration.Services")]
    public class PropertyActivityInfo : AlleNor.DBMS.Configuration.PropertyActivityInfo {
        
        public PropertyActivityInfo() {
        }
        
        public PropertyActivityInfo(AlleNor.DBMS.Configuration.PropertyActivityInfo activityInfo) : 
                base(activityInfo) {
        }
    }
}
