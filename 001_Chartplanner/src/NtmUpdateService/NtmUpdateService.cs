using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Chartplanner.NtmUpdateService {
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
    [System.Runtime.Serialization.DataContractAttribute(Name="ChartplannerCatalogVersion", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdat" +
        "eService.Model")]
    public enum ChartplannerCatalogVersion {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        All = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Avcs = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Primar = 2,
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetNtmOutfitsResult", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NtmUpdat" +
        "eService")]
    public enum GetNtmOutfitsResult {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 1,
    }

}
