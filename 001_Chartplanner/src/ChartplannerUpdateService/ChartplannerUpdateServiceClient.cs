namespace Chartplanner.ChartplannerUpdateService {
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ApplicationInfo", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ApplicationInfo {
        [DataMember] public System.Version Version { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="CredentialSet", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class CredentialSet {
        [DataMember] public string Passcode { get; set; }
        [DataMember] public string Usercode { get; set; }
        [DataMember] public AuthenticationType AuthenticationType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="Application", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class Application {
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string DisplayVersion { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SystemInformation", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class SystemInformation {
        [DataMember] public string ComputerName { get; set; }
        [DataMember] public string WindowsVersion { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public Application[] Applications { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="LogApplicationsStatusRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class LogApplicationsStatusRequest {
        [DataMember] public CredentialSet CredentialSet { get; set; }
        [DataMember] public int ImoOrEncOnlineId { get; set; }
        [DataMember] public SystemInformation SystemInformation { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ChartplannerDbUpdatesVersion6Request", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ChartplannerDbUpdatesVersion6Request {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public ApplicationInfo Application { get; set; }
        [DataMember] public string CatalogType { get; set; }
        [DataMember] public System.DateTime FromDate { get; set; }
        [DataMember] public long MaximumPackageSize { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ChartplannerVersion6UpdateResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ChartplannerVersion6UpdateResponse {
        [DataMember] public ResponseVersion6Result ResponseResult { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public string DownloadUrl { get; set; }
        [DataMember] public long Length { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ChartplannerDbUpdatesVersion4Request", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ChartplannerDbUpdatesVersion4Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ChartplannerDbUpdatesVersion4RequestV1", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ChartplannerDbUpdatesVersion4RequestV1 {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ChartplannerUpdateResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ChartplannerUpdateResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ChartplannerDbUpdatesVersion5Request", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ChartplannerDbUpdatesVersion5Request {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ChartplannerVersion5UpdateResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.ChartplannerUpdateService.Model")]
    public partial class ChartplannerVersion5UpdateResponse {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ChartplannerUpdateServiceClient : System.ServiceModel.ClientBase<IChartplannerUpdateService>, IChartplannerUpdateService {
        public ChartplannerUpdateServiceClient() { }
        public ChartplannerUpdateServiceClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public ChartplannerUpdateServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public ChartplannerUpdateServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public System.IO.Stream GetRequestedUpdate(string file) { return base.Channel.GetRequestedUpdate(file); }
        public ChartplannerUpdateResponse GetChartplannerDbUpdatesVersion4(ChartplannerDbUpdatesVersion4Request chartplannerDbUpdatesVersion4Request) { return base.Channel.GetChartplannerDbUpdatesVersion4(chartplannerDbUpdatesVersion4Request); }
        public ChartplannerUpdateResponse GetChartplannerDbUpdatesVersion4V1(ChartplannerDbUpdatesVersion4RequestV1 chartplannerDbUpdatesVersion4Request) { return base.Channel.GetChartplannerDbUpdatesVersion4V1(chartplannerDbUpdatesVersion4Request); }
        public ChartplannerVersion5UpdateResponse GetChartplannerDbUpdatesVersion5(ChartplannerDbUpdatesVersion5Request request) { return base.Channel.GetChartplannerDbUpdatesVersion5(request); }
        public ChartplannerVersion6UpdateResponse GetChartplannerDbUpdatesVersion6(ChartplannerDbUpdatesVersion6Request request) { return base.Channel.GetChartplannerDbUpdatesVersion6(request); }
        public void LogApplicationsStatus(LogApplicationsStatusRequest request) { base.Channel.LogApplicationsStatus(request); }
        public bool Ping() { return base.Channel.Ping(); }
    }
}
