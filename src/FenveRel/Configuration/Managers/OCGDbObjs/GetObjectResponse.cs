/*
 * Reply message returning the fetched object as a string in Data, followed by the service header.
 */
namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// IsWrapped keeps both members in one GetObjectResponse element; Order puts Data first.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetObjectResponse", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class GetObjectResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public string Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
    }
}
