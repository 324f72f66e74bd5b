namespace Chartplanner.EncViewerService {
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="CredentialSet", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Contracts.EncViewerService")]
    public partial class CredentialSet {
        [DataMember] public string Passcode { get; set; }
        [DataMember] public string Usercode { get; set; }
        [DataMember] public AuthenticationType AuthenticationType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Application", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Contracts.EncViewerService")]
    public partial class Application {
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string DisplayVersion { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SystemInformation", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Contracts.EncViewerService")]
    public partial class SystemInformation {
        [DataMember] public string ComputerName { get; set; }
        [DataMember] public string WindowsVersion { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public Application[] Applications { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SetInstallationIdRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Contracts.EncViewerService")]
    public partial class SetInstallationIdRequest {
        [DataMember] public string InstallationId { get; set; }
        [DataMember] public int ShipId { get; set; }
        [DataMember] public CredentialSet CredentialSet { get; set; }
        [DataMember] public SystemInformation SystemInformation { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SetInstallationIdResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Contracts.EncViewerService")]
    public partial class SetInstallationIdResponse {
        [DataMember] public SetInstallationIdResponseResult ResponseResult { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class EncViewerServiceClient : System.ServiceModel.ClientBase<IEncViewerService>, IEncViewerService {
        public EncViewerServiceClient() { }
        public EncViewerServiceClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public EncViewerServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public EncViewerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public SetInstallationIdResponse SetInstallationId(SetInstallationIdRequest request) { return base.Channel.SetInstallationId(request); }
        public System.Threading.Tasks.Task<SetInstallationIdResponse> SetInstallationIdAsync(SetInstallationIdRequest request) { return base.Channel.SetInstallationIdAsync(request); }
    }
}
