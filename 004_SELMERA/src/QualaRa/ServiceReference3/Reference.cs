#pragma warning disable 1591

namespace QualaRa.ServiceReference3 {
    
    
    public interface Service1Channel : QualaRa.ServiceReference3.Service1 {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCurrentRunningPCResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetCurrentRunningPCResponse {
        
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
}

namespace QualaRa.ServiceReference1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetInfoResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetInfoResponse {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCountResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetCountResponse {
        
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class Service2Client : System.ServiceModel.ClientBase<QualaRa.ServiceReference1.IService2>, QualaRa.ServiceReference1.IService2 {
        
        public Service2Client() {
        }
        
        public Service2Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Service2Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Service2Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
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
        QualaRa.ServiceReference1.GetCountResponse QualaRa.ServiceReference1.IService2.GetCount(QualaRa.ServiceReference1.GetCountRequest request) {
            return base.Channel.GetCount(request);
        }
        
        public short GetCount(string strLicense, out int iAvailable, out int iRemain) {
            QualaRa.ServiceReference1.GetCountRequest request = new QualaRa.ServiceReference1.GetCountRequest();
            request.strLicense = strLicense;
            QualaRa.ServiceReference1.GetCountResponse response = ((QualaRa.ServiceReference1.IService2)(this)).GetCount(request);
            iAvailable = response.iAvailable;
            iRemain = response.iRemain;
            return response.GetCountResult;
        }
        
        public System.Threading.Tasks.Task<QualaRa.ServiceReference1.GetCountResponse> GetCountAsync(QualaRa.ServiceReference1.GetCountRequest request) {
            return base.Channel.GetCountAsync(request);
        }
        
        public short GetRemainDays(string strLicense) {
            return base.Channel.GetRemainDays(strLicense);
        }
        
        public System.Threading.Tasks.Task<short> GetRemainDaysAsync(string strLicense) {
            return base.Channel.GetRemainDaysAsync(strLicense);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        QualaRa.ServiceReference1.GetInfoResponse QualaRa.ServiceReference1.IService2.GetInfo(QualaRa.ServiceReference1.GetInfoRequest request) {
            return base.Channel.GetInfo(request);
        }
        
        public short GetInfo(string strLicense, out string strProduct, out string strLicense1, out string strLicense2, out string strLicense3, out System.DateTime dayLimite, out short sCustomCode) {
            QualaRa.ServiceReference1.GetInfoRequest request = new QualaRa.ServiceReference1.GetInfoRequest();
            request.strLicense = strLicense;
            QualaRa.ServiceReference1.GetInfoResponse response = ((QualaRa.ServiceReference1.IService2)(this)).GetInfo(request);
            strProduct = response.strProduct;
            strLicense1 = response.strLicense1;
            strLicense2 = response.strLicense2;
            strLicense3 = response.strLicense3;
            dayLimite = response.dayLimite;
            sCustomCode = response.sCustomCode;
            return response.GetInfoResult;
        }
        
        public System.Threading.Tasks.Task<QualaRa.ServiceReference1.GetInfoResponse> GetInfoAsync(QualaRa.ServiceReference1.GetInfoRequest request) {
            return base.Channel.GetInfoAsync(request);
        }
        
        public short RegisterLocal(string strLocal, string strName) {
            return base.Channel.RegisterLocal(strLocal, strName);
        }
        
        public System.Threading.Tasks.Task<short> RegisterLocalAsync(string strLocal, string strName) {
            return base.Channel.RegisterLocalAsync(strLocal, strName);
        }
    }
}

#pragma warning restore 1591
