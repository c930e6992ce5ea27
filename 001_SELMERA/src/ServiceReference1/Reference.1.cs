namespace ServiceReference1 {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCount", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetCountRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string strLicense;
        
        public GetCountRequest() {
        }
        
        public GetCountRequest(string strLicense) {
            this.strLicense = strLicense;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCountResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetCountResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public short GetCountResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public int iAvailable;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public int iRemain;
        
        public GetCountResponse() {
        }
        
        public GetCountResponse(short GetCountResult, int iAvailable, int iRemain) {
            this.GetCountResult = GetCountResult;
            this.iAvailable = iAvailable;
            this.iRemain = iRemain;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetInfo", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetInfoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string strLicense;
        
        public GetInfoRequest() {
        }
        
        public GetInfoRequest(string strLicense) {
            this.strLicense = strLicense;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetInfoResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public short GetInfoResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string strProduct;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string strLicense1;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string strLicense2;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string strLicense3;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public System.DateTime dayLimite;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=6)]
        public short sCustomCode;
        
        public GetInfoResponse() {
        }
        
        public GetInfoResponse(short GetInfoResult, string strProduct, string strLicense1, string strLicense2, string strLicense3, System.DateTime dayLimite, short sCustomCode) {
            this.GetInfoResult = GetInfoResult;
            this.strProduct = strProduct;
            this.strLicense1 = strLicense1;
            this.strLicense2 = strLicense2;
            this.strLicense3 = strLicense3;
            this.dayLimite = dayLimite;
            this.sCustomCode = sCustomCode;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    public class Service2Client : System.ServiceModel.ClientBase<ServiceReference1.IService2>, ServiceReference1.IService2 {
        public enum EndpointConfiguration
        {
            BasicHttpBinding_IService2,
        }

        public Service2Client() : 
                base(Service2Client.GetDefaultBinding(), Service2Client.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.BasicHttpBinding_IService2.ToString();
        }
        
        public Service2Client(EndpointConfiguration endpointConfiguration) : 
                base(Service2Client.GetBindingForEndpoint(endpointConfiguration), Service2Client.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Service2Client(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(Service2Client.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Service2Client(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(Service2Client.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Service2Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public long Open(string strIP, string strLicense, string strLocal) {
            return base.Channel.Open(strIP, strLicense, strLocal);
        }
        
        public System.Threading.Tasks.Task<long> OpenAsync(string strIP, string strLicense, string strLocal) {
            return base.Channel.OpenAsync(strIP, strLicense, strLocal);
        }
        
        public void Close(long iSession) {
            base.Channel.Close(iSession);
        }
        
        public System.Threading.Tasks.Task CloseAsync(long iSession) {
            return base.Channel.CloseAsync(iSession);
        }
        
        public void HeartBeat(long iSession) {
            base.Channel.HeartBeat(iSession);
        }
        
        public System.Threading.Tasks.Task HeartBeatAsync(long iSession) {
            return base.Channel.HeartBeatAsync(iSession);
        }
        
        public uint GetOption(string strLicense) {
            return base.Channel.GetOption(strLicense);
        }
        
        public System.Threading.Tasks.Task<uint> GetOptionAsync(string strLicense) {
            return base.Channel.GetOptionAsync(strLicense);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ServiceReference1.GetCountResponse ServiceReference1.IService2.GetCount(ServiceReference1.GetCountRequest request) {
            return base.Channel.GetCount(request);
        }
        
        public short GetCount(string strLicense, out int iAvailable, out int iRemain) {
            ServiceReference1.GetCountRequest inValue = new ServiceReference1.GetCountRequest();
            inValue.strLicense = strLicense;
            ServiceReference1.GetCountResponse retVal = ((ServiceReference1.IService2)(this)).GetCount(inValue);
            iAvailable = retVal.iAvailable;
            iRemain = retVal.iRemain;
            return retVal.GetCountResult;
        }
        
        public System.Threading.Tasks.Task<ServiceReference1.GetCountResponse> GetCountAsync(ServiceReference1.GetCountRequest request) {
            return base.Channel.GetCountAsync(request);
        }
        
        public short GetRemainDays(string strLicense) {
            return base.Channel.GetRemainDays(strLicense);
        }
        
        public System.Threading.Tasks.Task<short> GetRemainDaysAsync(string strLicense) {
            return base.Channel.GetRemainDaysAsync(strLicense);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ServiceReference1.GetInfoResponse ServiceReference1.IService2.GetInfo(ServiceReference1.GetInfoRequest request) {
            return base.Channel.GetInfo(request);
        }
        
        public short GetInfo(string strLicense, out string strProduct, out string strLicense1, out string strLicense2, out string strLicense3, out System.DateTime dayLimite, out short sCustomCode) {
            ServiceReference1.GetInfoRequest inValue = new ServiceReference1.GetInfoRequest();
            inValue.strLicense = strLicense;
            ServiceReference1.GetInfoResponse retVal = ((ServiceReference1.IService2)(this)).GetInfo(inValue);
            strProduct = retVal.strProduct;
            strLicense1 = retVal.strLicense1;
            strLicense2 = retVal.strLicense2;
            strLicense3 = retVal.strLicense3;
            dayLimite = retVal.dayLimite;
            sCustomCode = retVal.sCustomCode;
            return retVal.GetInfoResult;
        }
        
        public System.Threading.Tasks.Task<ServiceReference1.GetInfoResponse> GetInfoAsync(ServiceReference1.GetInfoRequest request) {
            return base.Channel.GetInfoAsync(request);
        }
        
        public short RegisterLocal(string strLocal, string strName) {
            return base.Channel.RegisterLocal(strLocal, strName);
        }
        
        public System.Threading.Tasks.Task<short> RegisterLocalAsync(string strLocal, string strName) {
            return base.Channel.RegisterLocalAsync(strLocal, strName);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync1() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IService2)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647L;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("名前 \'{0}\' のエンドポイントは見つかりません。", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IService2)) {
                return new System.ServiceModel.EndpointAddress("http://licsvr.example/NetLicense/Service2.svc");
            }
            throw new System.InvalidOperationException(string.Format("名前 \'{0}\' のエンドポイントは見つかりません。", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return Service2Client.GetBindingForEndpoint(EndpointConfiguration.BasicHttpBinding_IService2);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return Service2Client.GetEndpointAddress(EndpointConfiguration.BasicHttpBinding_IService2);
        }
    }
}
