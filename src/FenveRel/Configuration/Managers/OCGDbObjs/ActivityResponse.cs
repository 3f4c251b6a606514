/*
 * Reply message whose body holds a boolean in Data followed by the service header.
 */
namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// IsWrapped puts both members inside one ActivityResponse element; Order fixes Data first and
    /// Header second.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="ActivityResponse", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class ActivityResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public bool Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
    }
}
