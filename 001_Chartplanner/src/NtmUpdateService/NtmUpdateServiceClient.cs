namespace Chartplanner.NtmUpdateService {
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ApplicationInfo", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class ApplicationInfo {
        [DataMember] public System.Version Version { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NtmUpdateRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class NtmUpdateRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NtmUpdateRequestV1", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class NtmUpdateRequestV1 {
        [DataMember] public ApplicationInfo Application { get; set; }
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public int RequestWeek { get; set; }
        [DataMember] public int RequestYear { get; set; }
        [DataMember] public long MaximumPackageSize { get; set; }
        [DataMember] public NtmRequestType NtmRequestType { get; set; }
        [DataMember] public System.DateTime ChartplannerDbUpdatedUntil { get; set; }
        [DataMember] public ChartplannerCatalogVersion ChartplannerCatalogType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NtmUpdateResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class NtmUpdateResponse {
        [DataMember] public ProcessNtmUpdateResult ResponseResult { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public string DownloadUrl { get; set; }
        [DataMember] public long Length { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NtmPublication", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class NtmPublication {
        [DataMember] public string PublicationId { get; set; }
        [DataMember] public string PublicationType { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NtmOutfit", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class NtmOutfit {
        [DataMember] public string Name { get; set; }
        [DataMember] public bool IsActive { get; set; }
        [DataMember] public NtmPublication[] Publications { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetNtmOutfitsRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class GetNtmOutfitsRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetNtmOutfitsRequestV1", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class GetNtmOutfitsRequestV1 {
        [DataMember] public ApplicationInfo Application { get; set; }
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetNtmOutfitResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class GetNtmOutfitResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="GetNtmOutfitResponseV1", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class GetNtmOutfitResponseV1 {
        [DataMember] public ProcessNtmUpdateResult Result { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public NtmOutfit[] NtmOutfit { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SaveNtmOutfitsRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class SaveNtmOutfitsRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SaveNtmOutfitsRequestV1", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class SaveNtmOutfitsRequestV1 {
        [DataMember] public ApplicationInfo Application { get; set; }
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public NtmOutfit[] NtmOutfits { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SaveNtmOutfitsResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class SaveNtmOutfitsResponse {
        [DataMember] public ProcessNtmUpdateResult Result { get; set; }
        [DataMember] public string ResultMessage { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NtmUpdateMailRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class NtmUpdateMailRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NtmUpdateMailResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public partial class NtmUpdateMailResponse {
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NtmUpdateServiceClient : System.ServiceModel.ClientBase<INtmUpdateService>, INtmUpdateService {
        public NtmUpdateServiceClient() { }
        public NtmUpdateServiceClient(string endpointConfigurationName) : base(endpointConfigurationName) { }
        public NtmUpdateServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }
        public NtmUpdateServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public NtmUpdateResponse GetNtmUpdate(NtmUpdateRequest ntmUpdateRequest) { return base.Channel.GetNtmUpdate(ntmUpdateRequest); }
        public NtmUpdateResponse GetNtmUpdateV1(NtmUpdateRequestV1 request) { return base.Channel.GetNtmUpdateV1(request); }
        public GetNtmOutfitResponse GetNtmOutfits(GetNtmOutfitsRequest request) { return base.Channel.GetNtmOutfits(request); }
        public GetNtmOutfitResponseV1 GetNtmOutfitsV1(GetNtmOutfitsRequestV1 request) { return base.Channel.GetNtmOutfitsV1(request); }
        public void SaveNtmOutfits(SaveNtmOutfitsRequest saveNtmOutfitsRequest) { base.Channel.SaveNtmOutfits(saveNtmOutfitsRequest); }
        public SaveNtmOutfitsResponse SaveNtmOutfitsV1(SaveNtmOutfitsRequestV1 request) { return base.Channel.SaveNtmOutfitsV1(request); }
        public NtmUpdateMailResponse SendNtmUpdateMailForShip(NtmUpdateMailRequest request) { return base.Channel.SendNtmUpdateMailForShip(request); }
        public bool Ping() { return base.Channel.Ping(); }
    }
}
