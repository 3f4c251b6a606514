/*
 * Request message with the same four body members as PropertyActivityRequest: PropertyActivityInfo
 * Data, header, owner id and session id, under its own wrapper name.
 */
namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <summary>
    /// Only WrapperName tells this message apart from PropertyActivityRequest on the wire, so each
    /// type has to keep its own name.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemovePropertyActivityRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class RemovePropertyActivityRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
    }
}
