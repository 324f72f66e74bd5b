using System;
using System.Threading.Tasks;

namespace Chartplanner.FleetManagerServiceReference
{
    #region Service Contracts


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName = "FleetManagerServiceReference.IFleetmanagerServiceV2")]
    public interface IFleetmanagerServiceV2
    {

        // CODEGEN: Generating message contract since the wrapper name (GetShipsRequestV2) of message GetShipsRequestV2 does not match the default value (GetShips)
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFleetmanagerServiceV2/GetShips", ReplyAction="http://tempuri.org/IFleetmanagerServiceV2/GetShipsResponse")]
    GetShipResponseV2 GetShips(GetShipsRequestV2 request);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFleetmanagerServiceV2/GetShips", ReplyAction="http://tempuri.org/IFleetmanagerServiceV2/GetShipsResponse")]
    System.Threading.Tasks.Task<GetShipResponseV2> GetShipsAsync(GetShipsRequestV2 request);

        // CODEGEN: Generating message contract since the wrapper name (GetImpersonationDetailsRequestV2) of message GetImpersonationDetailsRequestV2 does not match the default value (GetImpersonationDetails)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFleetmanagerServiceV2/GetImpersonationDetails", ReplyAction="http://tempuri.org/IFleetmanagerServiceV2/GetImpersonationDetailsResponse")]
        GetImpersonationDetailsResponseV2 GetImpersonationDetails(GetImpersonationDetailsRequestV2 request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFleetmanagerServiceV2/GetImpersonationDetails", ReplyAction="http://tempuri.org/IFleetmanagerServiceV2/GetImpersonationDetailsResponse")]
        System.Threading.Tasks.Task<GetImpersonationDetailsResponseV2> GetImpersonationDetailsAsync(GetImpersonationDetailsRequestV2 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFleetmanagerServiceV2/Ping", ReplyAction="http://tempuri.org/IFleetmanagerServiceV2/PingResponse")]
        bool Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFleetmanagerServiceV2/Ping", ReplyAction="http://tempuri.org/IFleetmanagerServiceV2/PingResponse")]
        System.Threading.Tasks.Task<bool> PingAsync();
    }

    #endregion
}
