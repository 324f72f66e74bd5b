using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
using System.ServiceModel.Description;

namespace Chartplanner.NauticalDataService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AuthenticationType", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.BusinessLogic.DalmefenDirect.Authentic" +
        "ation.Model")]
    public enum AuthenticationType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MacAddress = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Service = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ChartplannerV2 = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SeaIq = 6,
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NauticalDataType", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NauticalDataS" +
        "ervice.Model")]
    public enum NauticalDataType {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ENC = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        eNP = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ADP = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NTM = 3,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseResult", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NauticalDataS" +
        "ervice.Model")]
    public enum ResponseResult {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateTooLarge = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpToDate = 3,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="NauticalDataService.INauticalDataService")]
    public interface INauticalDataService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INauticalDataService/GetNauticalUpdateData", ReplyAction="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataResponse")]
        Chartplanner.NauticalDataService.NauticalDataResponse GetNauticalUpdateData(Chartplanner.NauticalDataService.NauticalDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/INauticalDataService/GetNauticalUpdateData", ReplyAction="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataResponse")]
        System.IAsyncResult BeginGetNauticalUpdateData(Chartplanner.NauticalDataService.NauticalDataRequest request, System.AsyncCallback callback, object asyncState);
        
        Chartplanner.NauticalDataService.NauticalDataResponse EndGetNauticalUpdateData(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV1", ReplyAction="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV1Response")]
        Chartplanner.NauticalDataService.NauticalDataResponse GetNauticalUpdateDataV1(Chartplanner.NauticalDataService.NauticalDataRequestV1 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV1", ReplyAction="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV1Response")]
        System.IAsyncResult BeginGetNauticalUpdateDataV1(Chartplanner.NauticalDataService.NauticalDataRequestV1 request, System.AsyncCallback callback, object asyncState);
        
        Chartplanner.NauticalDataService.NauticalDataResponse EndGetNauticalUpdateDataV1(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV2", ReplyAction="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV2Response")]
        Chartplanner.NauticalDataService.NauticalDataResponse GetNauticalUpdateDataV2(Chartplanner.NauticalDataService.NauticalDataRequestV2 request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV2", ReplyAction="http://tempuri.org/INauticalDataService/GetNauticalUpdateDataV2Response")]
        System.IAsyncResult BeginGetNauticalUpdateDataV2(Chartplanner.NauticalDataService.NauticalDataRequestV2 request, System.AsyncCallback callback, object asyncState);
        
        Chartplanner.NauticalDataService.NauticalDataResponse EndGetNauticalUpdateDataV2(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INauticalDataService/GetRequestedUpdate", ReplyAction="http://tempuri.org/INauticalDataService/GetRequestedUpdateResponse")]
        System.IO.Stream GetRequestedUpdate(string file);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/INauticalDataService/GetRequestedUpdate", ReplyAction="http://tempuri.org/INauticalDataService/GetRequestedUpdateResponse")]
        System.IAsyncResult BeginGetRequestedUpdate(string file, System.AsyncCallback callback, object asyncState);
        
        System.IO.Stream EndGetRequestedUpdate(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INauticalDataService/Ping", ReplyAction="http://tempuri.org/INauticalDataService/PingResponse")]
        bool Ping();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/INauticalDataService/Ping", ReplyAction="http://tempuri.org/INauticalDataService/PingResponse")]
        System.IAsyncResult BeginPing(System.AsyncCallback callback, object asyncState);
        
        bool EndPing(System.IAsyncResult result);
    }
}
