using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.ServiceModel;

namespace Chartplanner.GetHoldingsServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MedicDocumentType", Namespace="http://schemas.datacontract.org/2004/07/service.HoldingService.Model")]
    public enum MedicDocumentType : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Certificate = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Items = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DestructionForm = 2,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        ItemsExcel = 3,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="GetHoldingsServiceReference.IGetHoldingsService")]
    public interface IGetHoldingsService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/GetHoldings", ReplyAction="http://tempuri.org/IGetHoldingsService/GetHoldingsResponse")]
        GetHoldingDataResponse GetHoldings(GetHoldingDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/GetHoldings", ReplyAction="http://tempuri.org/IGetHoldingsService/GetHoldingsResponse")]
        System.Threading.Tasks.Task<GetHoldingDataResponse> GetHoldingsAsync(GetHoldingDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/GetSubscribedServices", ReplyAction="http://tempuri.org/IGetHoldingsService/GetSubscribedServicesResponse")]
        GetSubscribedServicesResponse GetSubscribedServices(GetSubscribedServicesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/GetSubscribedServices", ReplyAction="http://tempuri.org/IGetHoldingsService/GetSubscribedServicesResponse")]
        System.Threading.Tasks.Task<GetSubscribedServicesResponse> GetSubscribedServicesAsync(GetSubscribedServicesRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/GetMedicDocument", ReplyAction="http://tempuri.org/IGetHoldingsService/GetMedicDocumentResponse")]
        GetMedicDocumentResponse GetMedicDocument(GetMedicDocumentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/GetMedicDocument", ReplyAction="http://tempuri.org/IGetHoldingsService/GetMedicDocumentResponse")]
        System.Threading.Tasks.Task<GetMedicDocumentResponse> GetMedicDocumentAsync(GetMedicDocumentRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IGetHoldingsService/GetMedicDocumentV2", ReplyAction = "http://tempuri.org/IGetHoldingsService/GetMedicDocumentV2Response")]
        GetMedicDocumentResponse GetMedicDocumentV2(GetMedicDocumentRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IGetHoldingsService/GetMedicDocumentV2", ReplyAction = "http://tempuri.org/IGetHoldingsService/GetMedicDocumentV2Response")]
        System.Threading.Tasks.Task<GetMedicDocumentResponse> GetMedicDocumentV2Async(GetMedicDocumentRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/Ping", ReplyAction="http://tempuri.org/IGetHoldingsService/PingResponse")]
        bool Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGetHoldingsService/Ping", ReplyAction="http://tempuri.org/IGetHoldingsService/PingResponse")]
        System.Threading.Tasks.Task<bool> PingAsync();
    }
}
