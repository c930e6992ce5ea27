namespace ServiceReference3 {

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "2.1.10.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.datacontract.org/2004/07/WcfServiceLicenseBin", IsNullable=false)]
    public partial class GetCurrentRunningPCRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string licenseCodeField;

        public GetCurrentRunningPCRequest() {
        }

        public GetCurrentRunningPCRequest(string licenseCode) {
            this.licenseCode = licenseCode;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string licenseCode {
            get {
                return this.licenseCodeField;
            }
            set {
                this.licenseCodeField = value;
                this.RaisePropertyChanged("licenseCode");
            }
        }


        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler? propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "2.1.10.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.datacontract.org/2004/07/WcfServiceLicenseBin", IsNullable=false)]
    public partial class GetCurrentRunningPCResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string[]? arRunningPCField;
        
        private bool bResultField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("string", IsNullable=true)]
        public string[]? arRunningPC {
            get {
                return this.arRunningPCField;
            }
            set {
                this.arRunningPCField = value;
                this.RaisePropertyChanged("arRunningPC");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool bResult {
            get {
                return this.bResultField;
            }
            set {
                this.bResultField = value;
                this.RaisePropertyChanged("bResult");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler? propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class Service3Client : System.ServiceModel.ClientBase<ServiceReference3.IService3>, ServiceReference3.IService3 {
        
        public Service3Client() {
        }
        
        public Service3Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceReference3.GetCurrentRunningPCResponse GetCurrentRunningPC(ServiceReference3.GetCurrentRunningPCRequest request) {
            return base.Channel.GetCurrentRunningPC(request);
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
    }
}
