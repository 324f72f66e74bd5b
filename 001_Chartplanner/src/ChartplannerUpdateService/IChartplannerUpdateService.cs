namespace Chartplanner.ChartplannerUpdateService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseResult", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.C" +
        "hartplannerUpdateService.Model")]
    public enum ResponseResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateTooLarge = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseVersion5Result", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.C" +
        "hartplannerUpdateService.Model")]
    public enum ResponseVersion5Result : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateTooLarge = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResponseVersion6Result", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.C" +
        "hartplannerUpdateService.Model")]
    public enum ResponseVersion6Result : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateTooLarge = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AuthenticationType", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.BusinessLogic.DalmefenDirect.Authenti" +
        "cation.Model")]
    public enum AuthenticationType : int {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ChartplannerUpdateService.IChartplannerUpdateService")]
    public interface IChartplannerUpdateService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChartplannerUpdateService/GetRequestedUpdate", ReplyAction="http://tempuri.org/IChartplannerUpdateService/GetRequestedUpdateResponse")]
        System.IO.Stream GetRequestedUpdate(string file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion4", ReplyAction="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion4Response" +
            "")]
        Chartplanner.ChartplannerUpdateService.ChartplannerUpdateResponse GetChartplannerDbUpdatesVersion4(Chartplanner.ChartplannerUpdateService.ChartplannerDbUpdatesVersion4Request chartplannerDbUpdatesVersion4Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion4V1", ReplyAction="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion4V1Resp" +
            "onse")]
        Chartplanner.ChartplannerUpdateService.ChartplannerUpdateResponse GetChartplannerDbUpdatesVersion4V1(Chartplanner.ChartplannerUpdateService.ChartplannerDbUpdatesVersion4RequestV1 chartplannerDbUpdatesVersion4Request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion5", ReplyAction="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion5Response" +
            "")]
        Chartplanner.ChartplannerUpdateService.ChartplannerVersion5UpdateResponse GetChartplannerDbUpdatesVersion5(Chartplanner.ChartplannerUpdateService.ChartplannerDbUpdatesVersion5Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion6", ReplyAction="http://tempuri.org/IChartplannerUpdateService/GetChartplannerDbUpdatesVersion6Response" +
            "")]
        Chartplanner.ChartplannerUpdateService.ChartplannerVersion6UpdateResponse GetChartplannerDbUpdatesVersion6(Chartplanner.ChartplannerUpdateService.ChartplannerDbUpdatesVersion6Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChartplannerUpdateService/LogApplicationsStatus", ReplyAction="http://tempuri.org/IChartplannerUpdateService/LogApplicationsStatusResponse")]
        void LogApplicationsStatus(Chartplanner.ChartplannerUpdateService.LogApplicationsStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChartplannerUpdateService/Ping", ReplyAction="http://tempuri.org/IChartplannerUpdateService/PingResponse")]
        bool Ping();
    }
}
