namespace Chartplanner.EncViewerService {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SetInstallationIdResponseResult", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Contracts.EncViewerService")]
    public enum SetInstallationIdResponseResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Success")]
        InstallationIdSetSuccessfully = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoCPContract = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoEncViewerModule = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InstallationIdAlreadySet = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DongleContentAlreadySet = 4,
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
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EncViewerService.IEncViewerService")]
    public interface IEncViewerService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncViewerService/SetInstallationId", ReplyAction="http://tempuri.org/IEncViewerService/SetInstallationIdResponse")]
        Chartplanner.EncViewerService.SetInstallationIdResponse SetInstallationId(Chartplanner.EncViewerService.SetInstallationIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncViewerService/SetInstallationId", ReplyAction="http://tempuri.org/IEncViewerService/SetInstallationIdResponse")]
        System.Threading.Tasks.Task<Chartplanner.EncViewerService.SetInstallationIdResponse> SetInstallationIdAsync(Chartplanner.EncViewerService.SetInstallationIdRequest request);
    }
}
