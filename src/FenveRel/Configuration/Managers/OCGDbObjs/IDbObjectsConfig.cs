namespace FenveRel.Configuration.Managers.OCGDbObjs {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="FenveRel.Configuration.Services", ConfigurationName="OCGDbObjs.IDbObjectsConfig")]
    public interface IDbObjectsConfig {
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/SaveCachedActivitiesServiceRequestF" +
            "aultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/SaveCachedActivities", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/SaveCachedActivitiesResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.ActivityResponse SaveCachedActivities(FenveRel.Configuration.Managers.OCGDbObjs.SaveCachedActivitiesRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/GetObjectServiceRequestFaultFault" +
            "", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/GetObject", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/GetObjectResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.GetObjectResponse GetObject(FenveRel.Configuration.Managers.OCGDbObjs.GetObjectRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/CreateOwnerServiceRequestFau" +
            "ltFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/CreateOwner", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/CreateOwnerResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.CreateOwnerResponse CreateOwner(FenveRel.Configuration.Managers.OCGDbObjs.CreateOwnerRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/RemovePropertyByIdServiceRequ" +
            "estFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/RemovePropertyById", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/RemovePropertyByIdResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse RemovePropertyById(FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/RemovePropertyServiceReque" +
            "stFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/RemoveProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/RemovePropertyResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse RemoveProperty(FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertyActivityRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/GetPropertyServiceRequestFa" +
            "ultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/GetProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/GetPropertyResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse GetProperty(FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/GetPropertyByIdServiceRequ" +
            "estFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/GetPropertyById", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/GetPropertyByIdResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse GetPropertyById(FenveRel.Configuration.Managers.OCGDbObjs.IdActivityRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/GetServerPropertyService" +
            "RequestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/GetServerProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/GetServerPropertyRespons" +
            "e")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse GetServerProperty(FenveRel.Configuration.Managers.OCGDbObjs.GetServerPropertyRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/GetCatalogPropertyServiceR" +
            "equestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/GetCatalogProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/GetCatalogPropertyResp" +
            "onse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse GetCatalogProperty(FenveRel.Configuration.Managers.OCGDbObjs.GetCatalogPropertyRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/GetObjectPropertyServiceReq" +
            "uestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/GetObjectProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/GetObjectPropertyResponse" +
            "")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse GetObjectProperty(FenveRel.Configuration.Managers.OCGDbObjs.GetObjectPropertyRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/SavePropertyServiceReques" +
            "tFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/SaveProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/SavePropertyResponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse SaveProperty(FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/SavePropertyByIdService" +
            "RequestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/SavePropertyById", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/SavePropertyByIdRespon" +
            "se")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse SavePropertyById(FenveRel.Configuration.Managers.OCGDbObjs.SavePropertyByIdRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/SaveServerPropertyServ" +
            "iceRequestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/SaveServerProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/SaveServerPropertyRe" +
            "sponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse SaveServerProperty(FenveRel.Configuration.Managers.OCGDbObjs.SaveServerPropertyRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/SaveCatalogPropertySer" +
            "viceRequestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/SaveCatalogProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/SaveCatalogPropertyRe" +
            "sponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse SaveCatalogProperty(FenveRel.Configuration.Managers.OCGDbObjs.SaveCatalogPropertyRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/SaveObjectPropertySe" +
            "rviceRequestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/SaveObjectProperty", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/SaveObjectPropertyRe" +
            "sponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.PropertyActivityResponse SaveObjectProperty(FenveRel.Configuration.Managers.OCGDbObjs.SaveObjectPropertyRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/GetPropertiesServiceR" +
            "equestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/GetProperties", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/GetPropertiesR" +
            "esponse")]
        FenveRel.Configuration.Managers.OCGDbObjs.GetPropertiesResponse GetProperties(FenveRel.Configuration.Managers.OCGDbObjs.GetPropertiesRequest request);
        
        [System.ServiceModel.FaultContractAttribute(typeof(FenveRel.Configuration.Managers.OCGDbObjs.ServiceRequestFault), Action="FenveRel.Configuration.Services/IDbObjectsConfig/RemovePropertiesServiceReq" +
            "uestFaultFault", Name="ServiceRequestFault")]
        [System.ServiceModel.OperationContractAttribute(Action="FenveRel.Configuration.Services/RemoveProperties", ReplyAction="FenveRel.Configuration.Services/IDbObjectsConfig/RemovePropertiesResp" +
            "onse")]
        FenveRel.Configuration.Managers.OCGDbObjs.ActivityResponse RemoveProperties(FenveRel.Configuration.Managers.OCGDbObjs.RemovePropertiesRequest request);
    }
}
