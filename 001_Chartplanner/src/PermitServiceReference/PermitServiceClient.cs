namespace Chartplanner.PermitServiceReference {
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="DownloadPermitResult", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.PermitService")]
    public enum DownloadPermitResult : int {
        [EnumMember()] OK = 0,
        [EnumMember()] Failure = 1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ResponseResult", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.PermitService")]
    public enum ResponseResult : int {
        [EnumMember()] Success = 0,
        [EnumMember()] Failure = 1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="DownloadPermitsRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.PermitService")]
    public partial class DownloadPermitsRequest {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public PermitType PermitType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="DownloadPermitsResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.PermitService")]
    public partial class DownloadPermitsResponse {
        [DataMember] public DownloadPermitResult Result { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public byte[] Content { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ADPStartupKeyRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.PermitService")]
    public partial class ADPStartupKeyRequest {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="AdpStartUpKeyResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.PermitService")]
    public partial class AdpStartUpKeyResponse {
        [DataMember] public ResponseResult ResponseResult { get; set; }
        [DataMember] public string StartupKey { get; set; }
        [DataMember] public string ResultMessage { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PermitServiceClient : System.ServiceModel.ClientBase<IPermitService>, IPermitService {
        public PermitServiceClient() { }
        public PermitServiceClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public PermitServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public PermitServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public DownloadPermitsResponse DownloadPermits(DownloadPermitsRequest request) { return base.Channel.DownloadPermits(request); }
        public System.Threading.Tasks.Task<DownloadPermitsResponse> DownloadPermitsAsync(DownloadPermitsRequest request) { return base.Channel.DownloadPermitsAsync(request); }
        public AdpStartUpKeyResponse GetAdpStartupKey(ADPStartupKeyRequest request) { return base.Channel.GetAdpStartupKey(request); }
        public System.Threading.Tasks.Task<AdpStartUpKeyResponse> GetAdpStartupKeyAsync(ADPStartupKeyRequest request) { return base.Channel.GetAdpStartupKeyAsync(request); }
        public bool Ping() { return base.Channel.Ping(); }
        public System.Threading.Tasks.Task<bool> PingAsync() { return base.Channel.PingAsync(); }
    }
}
