namespace Chartplanner.OrderServiceReference {
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Result", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.OrderService")]
    public enum Result : int {
        [EnumMember()] Succeeded = 0,
        [EnumMember()] Failed = 1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ProcessOrderFromDofRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.OrderService")]
    public partial class ProcessOrderFromDofRequest {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public string DofContents { get; set; }
        [DataMember] public string FleetManagerEmail { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ProcessOrderFromDofResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.OrderService")]
    public partial class ProcessOrderFromDofResponse {
        [DataMember] public Result Result { get; set; }
        [DataMember] public string ResultMessage { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OrderServiceClient : System.ServiceModel.ClientBase<IOrderService>, IOrderService {
        public OrderServiceClient() { }
        public OrderServiceClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public OrderServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public OrderServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public ProcessOrderFromDofResponse Order(ProcessOrderFromDofRequest request) { return base.Channel.Order(request); }
        public System.Threading.Tasks.Task<ProcessOrderFromDofResponse> OrderAsync(ProcessOrderFromDofRequest request) { return base.Channel.OrderAsync(request); }
        public bool Ping() { return base.Channel.Ping(); }
        public System.Threading.Tasks.Task<bool> PingAsync() { return base.Channel.PingAsync(); }
    }
}
