namespace FenveRel.Configuration.Managers.OCGDbObjs {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="SavePropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public partial class SavePropertyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public SavePropertyRequest() {
        }
        
        public SavePropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }



    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="CreateOwnerRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public partial class CreateOwnerRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public string Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public CreateOwnerRequest() {
        }
        
        public CreateOwnerRequest(string Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }



    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetServerPropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public partial class GetServerPropertyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public GetServerPropertyRequest() {
        }
        
        public GetServerPropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetCatalogPropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public partial class GetCatalogPropertyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public GetCatalogPropertyRequest() {
        }
        
        public GetCatalogPropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }
    


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetObjectPropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public partial class GetObjectPropertyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public GetObjectPropertyRequest() {
        }
        
        public GetObjectPropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="SavePropertyByIdRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class SavePropertyByIdRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public SavePropertyByIdRequest() {
        }
        
        public SavePropertyByIdRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }



    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="SaveServerPropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class SaveServerPropertyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public SaveServerPropertyRequest() {
        }
        
        public SaveServerPropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }



    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="SaveCatalogPropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class SaveCatalogPropertyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public SaveCatalogPropertyRequest() {
        }
        
        public SaveCatalogPropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }



    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="SaveObjectPropertyRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class SaveObjectPropertyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public SaveObjectPropertyRequest() {
        }
        
        public SaveObjectPropertyRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }



    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetPropertiesRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class GetPropertiesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public GetPropertiesRequest() {
        }
        
        public GetPropertiesRequest(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }



    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="GetPropertiesResponse", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class GetPropertiesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public FenveRel.Configuration.Managers.OCGDbObjs.Property[] Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        public GetPropertiesResponse() {
        }
        
        public GetPropertiesResponse(FenveRel.Configuration.Managers.OCGDbObjs.Property[] Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header) {
            this.Data = Data;
            this.Header = Header;
        }
    }



    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="RemovePropertiesRequest", WrapperNamespace="FenveRel.Configuration.Services", IsWrapped=true)]
    public class RemovePropertiesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=0)]
        public int[] Data;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=1)]
        public FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=2)]
        public string OwnerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="FenveRel.Configuration.Services", Order=3)]
        public string SessionId;
        
        public RemovePropertiesRequest() {
        }
        
        public RemovePropertiesRequest(int[] Data, FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            this.Data = Data;
            this.Header = Header;
            this.OwnerId = OwnerId;
            this.SessionId = SessionId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class DbObjectsConfigClient : System.ServiceModel.ClientBase<FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig>, FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig {
        
        public DbObjectsConfigClient() {
        }
        
        public DbObjectsConfigClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DbObjectsConfigClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DbObjectsConfigClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DbObjectsConfigClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.ActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.SaveCachedActivities(FenveRel.Configuration.Managers.OCGDbObjs.SaveCachedActivitiesRequest request) {
            return base.Channel.SaveCachedActivities(request);
        }
        
        public bool SaveCachedActivities(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo[] Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.SaveCachedActivitiesRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.SaveCachedActivitiesRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.ActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).SaveCachedActivities(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.GetObjectResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.GetObject(FenveRel.Configuration.Managers.OCGDbObjs.GetObjectRequest request) {
            return base.Channel.GetObject(request);
        }
        
        public string GetObject(FenveRel.Configuration.Managers.OCGDbObjs.ObjectIdentifier Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.GetObjectRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.GetObjectRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.GetObjectResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).GetObject(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.CreateOwnerResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.CreateOwner(FenveRel.Configuration.Managers.OCGDbObjs.CreateOwnerRequest request) {
            return base.Channel.CreateOwner(request);
        }
        
        public void CreateOwner(ref string Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.CreateOwnerRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.CreateOwnerRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.CreateOwnerResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).CreateOwner(inValue);
            Data = retVal.Data;
            Header = retVal.Header;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.RemovePropertyById(FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest request) {
            return base.Channel.RemovePropertyById(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property RemovePropertyById(int Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).RemovePropertyById(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.RemoveProperty(FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertyActivityRequest request) {
            return base.Channel.RemoveProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property RemoveProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertyActivityRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertyActivityRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).RemoveProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.GetProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityRequest request) {
            return base.Channel.GetProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property GetProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).GetProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.GetPropertyById(FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest request) {
            return base.Channel.GetPropertyById(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property GetPropertyById(int Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).GetPropertyById(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.GetServerProperty(FenveRel.Configuration.Managers.OCGDbObjs.GetServerPropertyRequest request) {
            return base.Channel.GetServerProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property GetServerProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.GetServerPropertyRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.GetServerPropertyRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).GetServerProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.GetCatalogProperty(FenveRel.Configuration.Managers.OCGDbObjs.GetCatalogPropertyRequest request) {
            return base.Channel.GetCatalogProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property GetCatalogProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.GetCatalogPropertyRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.GetCatalogPropertyRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).GetCatalogProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.GetObjectProperty(FenveRel.Configuration.Managers.OCGDbObjs.GetObjectPropertyRequest request) {
            return base.Channel.GetObjectProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property GetObjectProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.GetObjectPropertyRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.GetObjectPropertyRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).GetObjectProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.SaveProperty(FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyRequest request) {
            return base.Channel.SaveProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property SaveProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).SaveProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.SavePropertyById(FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyByIdRequest request) {
            return base.Channel.SavePropertyById(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property SavePropertyById(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyByIdRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyByIdRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).SavePropertyById(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.SaveServerProperty(FenveRel.Configuration.Managers.OCGDbObjs.SaveServerPropertyRequest request) {
            return base.Channel.SaveServerProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property SaveServerProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.SaveServerPropertyRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.SaveServerPropertyRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).SaveServerProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.SaveCatalogProperty(FenveRel.Configuration.Managers.OCGDbObjs.SaveCatalogPropertyRequest request) {
            return base.Channel.SaveCatalogProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property SaveCatalogProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.SaveCatalogPropertyRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.SaveCatalogPropertyRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).SaveCatalogProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.SaveObjectProperty(FenveRel.Configuration.Managers.OCGDbObjs.SaveObjectPropertyRequest request) {
            return base.Channel.SaveObjectProperty(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property SaveObjectProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.SaveObjectPropertyRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.SaveObjectPropertyRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).SaveObjectProperty(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.GetPropertiesResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.GetProperties(FenveRel.Configuration.Managers.OCGDbObjs.GetPropertiesRequest request) {
            return base.Channel.GetProperties(request);
        }
        
        public FenveRel.Configuration.Managers.OCGDbObjs.Property[] GetProperties(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityInfo Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.GetPropertiesRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.GetPropertiesRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.GetPropertiesResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).GetProperties(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FenveRel.Configuration.Managers.OCGDbObjs.ActivityResponse FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig.RemoveProperties(FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertiesRequest request) {
            return base.Channel.RemoveProperties(request);
        }
        
        public bool RemoveProperties(int[] Data, ref FenveRel.Configuration.Managers.OCGDbObjs.ServiceMessageHeader Header, string OwnerId, string SessionId) {
            FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertiesRequest inValue = new FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertiesRequest();
            inValue.Data = Data;
            inValue.Header = Header;
            inValue.OwnerId = OwnerId;
            inValue.SessionId = SessionId;
            FenveRel.Configuration.Managers.OCGDbObjs.ActivityResponse retVal = ((FenveRel.Configuration.Managers.OCGDbObjs.IDbObjectsConfig)(this)).RemoveProperties(inValue);
            Header = retVal.Header;
            return retVal.Data;
        }
    }
}
