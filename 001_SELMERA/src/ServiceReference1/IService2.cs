namespace ServiceReference1 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IService2")]
    public interface IService2 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/Open", ReplyAction="http://tempuri.org/IService2/OpenResponse")]
        long Open(string strIP, string strLicense, string strLocal);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/Open", ReplyAction="http://tempuri.org/IService2/OpenResponse")]
        System.Threading.Tasks.Task<long> OpenAsync(string strIP, string strLicense, string strLocal);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/Close", ReplyAction="http://tempuri.org/IService2/CloseResponse")]
        void Close(long iSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/Close", ReplyAction="http://tempuri.org/IService2/CloseResponse")]
        System.Threading.Tasks.Task CloseAsync(long iSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/HeartBeat", ReplyAction="http://tempuri.org/IService2/HeartBeatResponse")]
        void HeartBeat(long iSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/HeartBeat", ReplyAction="http://tempuri.org/IService2/HeartBeatResponse")]
        System.Threading.Tasks.Task HeartBeatAsync(long iSession);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetOption", ReplyAction="http://tempuri.org/IService2/GetOptionResponse")]
        uint GetOption(string strLicense);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetOption", ReplyAction="http://tempuri.org/IService2/GetOptionResponse")]
        System.Threading.Tasks.Task<uint> GetOptionAsync(string strLicense);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetCount", ReplyAction="http://tempuri.org/IService2/GetCountResponse")]
        ServiceReference1.GetCountResponse GetCount(ServiceReference1.GetCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetCount", ReplyAction="http://tempuri.org/IService2/GetCountResponse")]
        System.Threading.Tasks.Task<ServiceReference1.GetCountResponse> GetCountAsync(ServiceReference1.GetCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetRemainDays", ReplyAction="http://tempuri.org/IService2/GetRemainDaysResponse")]
        short GetRemainDays(string strLicense);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetRemainDays", ReplyAction="http://tempuri.org/IService2/GetRemainDaysResponse")]
        System.Threading.Tasks.Task<short> GetRemainDaysAsync(string strLicense);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetInfo", ReplyAction="http://tempuri.org/IService2/GetInfoResponse")]
        ServiceReference1.GetInfoResponse GetInfo(ServiceReference1.GetInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetInfo", ReplyAction="http://tempuri.org/IService2/GetInfoResponse")]
        System.Threading.Tasks.Task<ServiceReference1.GetInfoResponse> GetInfoAsync(ServiceReference1.GetInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/RegisterLocal", ReplyAction="http://tempuri.org/IService2/RegisterLocalResponse")]
        short RegisterLocal(string strLocal, string strName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/RegisterLocal", ReplyAction="http://tempuri.org/IService2/RegisterLocalResponse")]
        System.Threading.Tasks.Task<short> RegisterLocalAsync(string strLocal, string strName);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IService2Channel : ServiceReference1.IService2, System.ServiceModel.IClientChannel {
    }
}
