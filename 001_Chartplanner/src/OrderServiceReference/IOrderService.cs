namespace Chartplanner.OrderServiceReference {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="OrderServiceReference.IOrderService")]
    public interface IOrderService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderService/Order", ReplyAction="http://tempuri.org/IOrderService/OrderResponse")]
        Chartplanner.OrderServiceReference.ProcessOrderFromDofResponse Order(Chartplanner.OrderServiceReference.ProcessOrderFromDofRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderService/Order", ReplyAction="http://tempuri.org/IOrderService/OrderResponse")]
        System.Threading.Tasks.Task<Chartplanner.OrderServiceReference.ProcessOrderFromDofResponse> OrderAsync(Chartplanner.OrderServiceReference.ProcessOrderFromDofRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderService/Ping", ReplyAction="http://tempuri.org/IOrderService/PingResponse")]
        bool Ping();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderService/Ping", ReplyAction="http://tempuri.org/IOrderService/PingResponse")]
        System.Threading.Tasks.Task<bool> PingAsync();
    }
}
