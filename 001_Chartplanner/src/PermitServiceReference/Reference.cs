namespace Chartplanner.PermitServiceReference {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PermitServiceReference.IPermitService")]
    public interface IPermitService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermitService/DownloadPermits", ReplyAction="http://tempuri.org/IPermitService/DownloadPermitsResponse")]
        Chartplanner.PermitServiceReference.DownloadPermitsResponse DownloadPermits(Chartplanner.PermitServiceReference.DownloadPermitsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermitService/DownloadPermits", ReplyAction="http://tempuri.org/IPermitService/DownloadPermitsResponse")]
        System.Threading.Tasks.Task<Chartplanner.PermitServiceReference.DownloadPermitsResponse> DownloadPermitsAsync(Chartplanner.PermitServiceReference.DownloadPermitsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermitService/GetAdpStartupKey", ReplyAction="http://tempuri.org/IPermitService/GetAdpStartupKeyResponse")]
        Chartplanner.PermitServiceReference.AdpStartUpKeyResponse GetAdpStartupKey(Chartplanner.PermitServiceReference.ADPStartupKeyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermitService/GetAdpStartupKey", ReplyAction="http://tempuri.org/IPermitService/GetAdpStartupKeyResponse")]
        System.Threading.Tasks.Task<Chartplanner.PermitServiceReference.AdpStartUpKeyResponse> GetAdpStartupKeyAsync(Chartplanner.PermitServiceReference.ADPStartupKeyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermitService/Ping", ReplyAction="http://tempuri.org/IPermitService/PingResponse")]
        bool Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPermitService/Ping", ReplyAction="http://tempuri.org/IPermitService/PingResponse")]
        System.Threading.Tasks.Task<bool> PingAsync();
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PermitType", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.PermitService")]
    public enum PermitType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Enc = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Avcs = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Arcs = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eNP = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ADP = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        S63 = 5,
    }
}
