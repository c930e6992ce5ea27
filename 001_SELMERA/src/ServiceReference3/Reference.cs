namespace ServiceReference3 {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCurrentRunningPC", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetCurrentRunningPCRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string strLicense;
        
        public GetCurrentRunningPCRequest() {
        }
        
        public GetCurrentRunningPCRequest(string strLicense) {
            this.strLicense = strLicense;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCurrentRunningPCResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetCurrentRunningPCResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public short GetCurrentRunningPCResult;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string[] arRunningPC;

        public GetCurrentRunningPCResponse() {
        }

        public GetCurrentRunningPCResponse(short GetCurrentRunningPCResult, string[] arRunningPC) {
            this.GetCurrentRunningPCResult = GetCurrentRunningPCResult;
            this.arRunningPC = arRunningPC;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.2.0-preview1.23462.5")]
    public class Service3Client : System.ServiceModel.ClientBase<ServiceReference3.IService3>, ServiceReference3.IService3 {
        public enum EndpointConfiguration
        {
            BasicHttpBinding_IService3,
        }
        public Service3Client() : 
                base(Service3Client.GetDefaultBinding(), Service3Client.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.BasicHttpBinding_IService3.ToString();
        }
        
        public Service3Client(EndpointConfiguration endpointConfiguration) : 
                base(Service3Client.GetBindingForEndpoint(endpointConfiguration), Service3Client.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Service3Client(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(Service3Client.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Service3Client(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(Service3Client.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Service3Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ServiceReference3.GetCurrentRunningPCResponse ServiceReference3.IService3.GetCurrentRunningPC(ServiceReference3.GetCurrentRunningPCRequest request) {
            return base.Channel.GetCurrentRunningPC(request);
        }
        
        public short GetCurrentRunningPC(string strLicense, out string[] arRunningPC) {
            ServiceReference3.GetCurrentRunningPCRequest inValue = new ServiceReference3.GetCurrentRunningPCRequest();
            inValue.strLicense = strLicense;
            ServiceReference3.GetCurrentRunningPCResponse retVal = ((ServiceReference3.IService3)(this)).GetCurrentRunningPC(inValue);
            arRunningPC = retVal.arRunningPC;
            return retVal.GetCurrentRunningPCResult;
        }
        
        public System.Threading.Tasks.Task<ServiceReference3.GetCurrentRunningPCResponse> GetCurrentRunningPCAsync(ServiceReference3.GetCurrentRunningPCRequest request) {
            return base.Channel.GetCurrentRunningPCAsync(request);
        }

        public short RegisterLocal2(string strLocal, string strName) {
            return base.Channel.RegisterLocal2(strLocal, strName);
        }
        
        public System.Threading.Tasks.Task<short> RegisterLocal2Async(string strLocal, string strName) {
            return base.Channel.RegisterLocal2Async(strLocal, strName);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IService3)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("名前 \'{0}\' のエンドポイントは見つかりません。", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IService3)) {
                return new System.ServiceModel.EndpointAddress("http://licsvr.example/NetLicense/Service3.svc");
            }
            throw new System.InvalidOperationException(string.Format("名前 \'{0}\' のエンドポイントは見つかりません。", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return Service3Client.GetBindingForEndpoint(EndpointConfiguration.BasicHttpBinding_IService3);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return Service3Client.GetEndpointAddress(EndpointConfiguration.BasicHttpBinding_IService3);
        }
    }
}
