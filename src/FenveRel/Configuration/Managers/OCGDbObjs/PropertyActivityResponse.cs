/*
 * Reply message returning one Property in Data, typed as the service-named subclass, followed by
 * the header.
 */
namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// Wrapped in a PropertyActivityResponse element; Order 0 and 1 put Data before Header.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="PropertyActivityResponse", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class PropertyActivityResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.Property Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
    }
}
