namespace FenveRel.Configuration.Managers.OCGDbObjs {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetObjectPropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public partial class GetObjectPropertyRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        /// <remarks/>
        public GetObjectPropertyRequest() {
        }
        
        /// <remarks/>
        public GetObjectPropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SavePropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public partial class SavePropertyRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        /// <remarks/>
        public SavePropertyRequest() {
        }
        
        /// <remarks/>
        public SavePropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }
}
