namespace ServiceReference3 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference3.IService3")]
    public interface IService3 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/GetCurrentRunningPC", ReplyAction="http://tempuri.org/IService3/GetCurrentRunningPCResponse")]
        ServiceReference3.GetCurrentRunningPCResponse GetCurrentRunningPC(ServiceReference3.GetCurrentRunningPCRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/GetCurrentRunningPC", ReplyAction="http://tempuri.org/IService3/GetCurrentRunningPCResponse")]
        System.Threading.Tasks.Task<ServiceReference3.GetCurrentRunningPCResponse> GetCurrentRunningPCAsync(ServiceReference3.GetCurrentRunningPCRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/RegisterLocal2", ReplyAction="http://tempuri.org/IService3/RegisterLocal2Response")]
        short RegisterLocal2(string strLocal, string strName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/RegisterLocal2", ReplyAction="http://tempuri.org/IService3/RegisterLocal2Response")]
        System.Threading.Tasks.Task<short> RegisterLocal2Async(string strLocal, string strName);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IService3Channel : ServiceReference3.IService3, System.ServiceModel.IClientChannel {
    }
}
