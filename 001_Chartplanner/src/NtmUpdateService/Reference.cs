namespace Chartplanner.NtmUpdateService {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NtmUpdateService.INtmUpdateService")]
    public interface INtmUpdateService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/GetNtmUpdate", ReplyAction="http://tempuri.org/INtmUpdateService/GetNtmUpdateResponse")]
        Chartplanner.NtmUpdateService.NtmUpdateResponse GetNtmUpdate(Chartplanner.NtmUpdateService.NtmUpdateRequest ntmUpdateRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/GetNtmUpdateV1", ReplyAction="http://tempuri.org/INtmUpdateService/GetNtmUpdateV1Response")]
        Chartplanner.NtmUpdateService.NtmUpdateResponse GetNtmUpdateV1(Chartplanner.NtmUpdateService.NtmUpdateRequestV1 request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/GetNtmOutfits", ReplyAction="http://tempuri.org/INtmUpdateService/GetNtmOutfitsResponse")]
        Chartplanner.NtmUpdateService.GetNtmOutfitResponse GetNtmOutfits(Chartplanner.NtmUpdateService.GetNtmOutfitsRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/GetNtmOutfitsV1", ReplyAction="http://tempuri.org/INtmUpdateService/GetNtmOutfitsV1Response")]
        Chartplanner.NtmUpdateService.GetNtmOutfitResponseV1 GetNtmOutfitsV1(Chartplanner.NtmUpdateService.GetNtmOutfitsRequestV1 request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/SaveNtmOutfits", ReplyAction="http://tempuri.org/INtmUpdateService/SaveNtmOutfitsResponse")]
        void SaveNtmOutfits(Chartplanner.NtmUpdateService.SaveNtmOutfitsRequest saveNtmOutfitsRequest);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/SaveNtmOutfitsV1", ReplyAction="http://tempuri.org/INtmUpdateService/SaveNtmOutfitsV1Response")]
        Chartplanner.NtmUpdateService.SaveNtmOutfitsResponse SaveNtmOutfitsV1(Chartplanner.NtmUpdateService.SaveNtmOutfitsRequestV1 request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/SendNtmUpdateMailForShip", ReplyAction="http://tempuri.org/INtmUpdateService/SendNtmUpdateMailForShipResponse")]
        Chartplanner.NtmUpdateService.NtmUpdateMailResponse SendNtmUpdateMailForShip(Chartplanner.NtmUpdateService.NtmUpdateMailRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INtmUpdateService/Ping", ReplyAction="http://tempuri.org/INtmUpdateService/PingResponse")]
        bool Ping();
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NtmRequestType", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdateService.Model")]
    public enum NtmRequestType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FromDate = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ForDate = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BaseSet = 2,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProcessNtmUpdateResult", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.BusinessLogic.DalmefenDirect.NtmUpdatePackage")]
    public enum ProcessNtmUpdateResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateTooLarge = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ImoOrEncOnlineIdNotKnown = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShipHasNoDigitalNtm = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ShipHasNoActiveDigitalNtm = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NtmUpdateIsNotAvailable = 7,
    }
}
