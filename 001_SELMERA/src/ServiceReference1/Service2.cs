namespace ServiceReference1 {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "2.1.10.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.datacontract.org/2004/07/WcfServiceLicenseBin", IsNullable=false)]
    public partial class GetCountRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string productCodeField;
        
        private string cpuIDField;

        private System.DateTime dtDemoField;

        private bool isTrialField;

        public GetCountRequest() {
        }

        public GetCountRequest(string productCode) {
            this.ProductCode = productCode;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ProductCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
                this.RaisePropertyChanged("ProductCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CpuId {
            get {
                return this.cpuIDField;
            }
            set {
                this.cpuIDField = value;
                this.RaisePropertyChanged("CpuId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime DtDemo {
            get {
                return this.dtDemoField;
            }
            set {
                this.dtDemoField = value;
                this.RaisePropertyChanged("DtDemo");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public bool IsTrial {
            get {
                return this.isTrialField;
            }
            set {
                this.isTrialField = value;
                this.RaisePropertyChanged("IsTrial");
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
    public partial class GetCountResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int iRemainField;
        
        private int iAvailableField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int iRemain {
            get {
                return this.iRemainField;
            }
            set {
                this.iRemainField = value;
                this.RaisePropertyChanged("iRemain");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int iAvailable {
            get {
                return this.iAvailableField;
            }
            set {
                this.iAvailableField = value;
                this.RaisePropertyChanged("iAvailable");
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
    public partial class GetInfoRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string productCodeField;

        public GetInfoRequest() {
        }

        public GetInfoRequest(string productCode) {
            this.ProductCode = productCode;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ProductCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
                this.RaisePropertyChanged("ProductCode");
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
    public partial class GetInfoResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.DateTime dayLimiteField;
        
        private string strLicense1Field;
        
        private string strLicense2Field;
        
        private string strLicense3Field;
        
        private string strProductField;

        private short sCustomCodeField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime dayLimite {
            get {
                return this.dayLimiteField;
            }
            set {
                this.dayLimiteField = value;
                this.RaisePropertyChanged("dayLimite");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string strLicense1 {
            get {
                return this.strLicense1Field;
            }
            set {
                this.strLicense1Field = value;
                this.RaisePropertyChanged("strLicense1");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string strLicense2 {
            get {
                return this.strLicense2Field;
            }
            set {
                this.strLicense2Field = value;
                this.RaisePropertyChanged("strLicense2");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string strLicense3 {
            get {
                return this.strLicense3Field;
            }
            set {
                this.strLicense3Field = value;
                this.RaisePropertyChanged("strLicense3");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string strProduct {
            get {
                return this.strProductField;
            }
            set {
                this.strProductField = value;
                this.RaisePropertyChanged("strProduct");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5, Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public short sCustomCode {
            get {
                return this.sCustomCodeField;
            }
            set {
                this.sCustomCodeField = value;
                this.RaisePropertyChanged("sCustomCode");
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
    public partial class Service2Client : System.ServiceModel.ClientBase<ServiceReference1.IService2>, ServiceReference1.IService2 {
        public Service2Client() {
        }
        
        public Service2Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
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
        
        public ServiceReference1.GetCountResponse GetCount(ServiceReference1.GetCountRequest request) {
            return base.Channel.GetCount(request);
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
        
        public ServiceReference1.GetInfoResponse GetInfo(ServiceReference1.GetInfoRequest request) {
            return base.Channel.GetInfo(request);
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
    }
}
