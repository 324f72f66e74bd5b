namespace Chartplanner.GetHoldingsServiceReference {
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="PublicationType", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public enum PublicationType : int {
        [EnumMember()] S63 = 0,
        [EnumMember()] Enc = 1,
        [EnumMember()] Avcs = 2,
        [EnumMember()] Adp = 3,
        [EnumMember()] Arcs = 4,
        [EnumMember()] eNP = 5,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Result", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public enum Result : int {
        [EnumMember()] Succeeded = 0,
        [EnumMember()] Failed = 1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetHoldingDataRequest", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public partial class GetHoldingDataRequest {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public PublicationType PublicationType { get; set; }
    }

    /// <summary>
    /// One holding on the wire: E is the expiry date, P the publication and T its type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Holding", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public partial class Holding {
        [DataMember] public System.DateTime E { get; set; }
        [DataMember] public string P { get; set; }
        [DataMember] public string T { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetHoldingDataResponse", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public partial class GetHoldingDataResponse {
        [DataMember] public Result Result { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public Holding[] Holdings { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetSubscribedServicesRequest", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public partial class GetSubscribedServicesRequest {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetSubscribedServicesResponse", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public partial class GetSubscribedServicesResponse {
        [DataMember] public Result Result { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public byte[] Content { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetMedicDocumentRequest", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public partial class GetMedicDocumentRequest {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public MedicDocumentType DocumentType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetMedicDocumentResponse", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public partial class GetMedicDocumentResponse {
        [DataMember] public Result Result { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public byte[] Content { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetHoldingsServiceClient : System.ServiceModel.ClientBase<IGetHoldingsService>, IGetHoldingsService {
        public GetHoldingsServiceClient() { }
        public GetHoldingsServiceClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public GetHoldingsServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public GetHoldingsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public GetHoldingDataResponse GetHoldings(GetHoldingDataRequest request) { return base.Channel.GetHoldings(request); }
        public System.Threading.Tasks.Task<GetHoldingDataResponse> GetHoldingsAsync(GetHoldingDataRequest request) { return base.Channel.GetHoldingsAsync(request); }
        public GetSubscribedServicesResponse GetSubscribedServices(GetSubscribedServicesRequest request) { return base.Channel.GetSubscribedServices(request); }
        public System.Threading.Tasks.Task<GetSubscribedServicesResponse> GetSubscribedServicesAsync(GetSubscribedServicesRequest request) { return base.Channel.GetSubscribedServicesAsync(request); }
        public GetMedicDocumentResponse GetMedicDocument(GetMedicDocumentRequest request) { return base.Channel.GetMedicDocument(request); }
        public System.Threading.Tasks.Task<GetMedicDocumentResponse> GetMedicDocumentAsync(GetMedicDocumentRequest request) { return base.Channel.GetMedicDocumentAsync(request); }
        public GetMedicDocumentResponse GetMedicDocumentV2(GetMedicDocumentRequest request) { return base.Channel.GetMedicDocumentV2(request); }
        public System.Threading.Tasks.Task<GetMedicDocumentResponse> GetMedicDocumentV2Async(GetMedicDocumentRequest request) { return base.Channel.GetMedicDocumentV2Async(request); }
        public bool Ping() { return base.Channel.Ping(); }
        public System.Threading.Tasks.Task<bool> PingAsync() { return base.Channel.PingAsync(); }
    }
}
