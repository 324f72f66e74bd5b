namespace Chartplanner.FleetManagerServiceReference {
    using System.Runtime.Serialization;
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ReturnCode", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.FleetManagerService")]
    public enum ReturnCode : int {
        [EnumMember()] Ok = 0,
        [EnumMember()] Error = 1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="LicenseType", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.FleetManagerService")]
    public enum LicenseType : int {
        [EnumMember()] Enc = 0,
        [EnumMember()] Avcs = 1,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="FleetShip", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.FleetManagerService")]
    public partial class FleetShip {
        [DataMember] public string Name { get; set; }
        [DataMember] public int ShipId { get; set; }
        [DataMember] public int? IMO { get; set; }
        [DataMember] public bool HasChartplannerLicense { get; set; }
        [DataMember] public LicenseType LicenseType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName="GetShipsRequestV2", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetShipsRequestV2 {
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=0)] public int ShipId { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=1)] public string ApiKey { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=2)] public string MacAddress { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName="GetShipResponseV2", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetShipResponseV2 {
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=0)] public ReturnCode Result { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=1)] public string ResultMessage { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=2)] public FleetShip[] FleetShips { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName="GetImpersonationDetailsRequestV2", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetImpersonationDetailsRequestV2 {
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=0)] public int ShipId { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=1)] public int FleetManagerShipId { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=2)] public string ApiKey { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=3)] public string MacAddress { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContract(WrapperName="GetImpersonationDetailsResponseV2", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetImpersonationDetailsResponseV2 {
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=0)] public ReturnCode Result { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=1)] public string ResultMessage { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=2)] public string ApiKey { get; set; }
        [MessageBodyMember(Namespace="http://tempuri.org/", Order=3)] public byte[] CpLicense { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FleetmanagerServiceV2Client : System.ServiceModel.ClientBase<IFleetmanagerServiceV2>, IFleetmanagerServiceV2 {
        public FleetmanagerServiceV2Client() { }
        public FleetmanagerServiceV2Client(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public FleetmanagerServiceV2Client(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public FleetmanagerServiceV2Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public GetShipResponseV2 GetShips(GetShipsRequestV2 request) { return base.Channel.GetShips(request); }
        public System.Threading.Tasks.Task<GetShipResponseV2> GetShipsAsync(GetShipsRequestV2 request) { return base.Channel.GetShipsAsync(request); }
        public GetImpersonationDetailsResponseV2 GetImpersonationDetails(GetImpersonationDetailsRequestV2 request) { return base.Channel.GetImpersonationDetails(request); }
        public System.Threading.Tasks.Task<GetImpersonationDetailsResponseV2> GetImpersonationDetailsAsync(GetImpersonationDetailsRequestV2 request) { return base.Channel.GetImpersonationDetailsAsync(request); }
        public bool Ping() { return base.Channel.Ping(); }
        public System.Threading.Tasks.Task<bool> PingAsync() { return base.Channel.PingAsync(); }
    }
}
