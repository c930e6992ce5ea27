namespace QualaRa.ServiceReference1 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetCountRequest", Namespace="http://schemas.datacontract.org/2004/07/WcfSample")]
    [System.SerializableAttribute()]
    public partial class GetCountRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string strLicenseField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strLicense {
            get {
                return this.strLicenseField;
            }
            set {
                this.strLicenseField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetCountResponse", Namespace="http://schemas.datacontract.org/2004/07/WcfSample")]
    [System.SerializableAttribute()]
    public partial class GetCountResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int iAvailableField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int iRemainField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public int iAvailable {
            get {
                return this.iAvailableField;
            }
            set {
                this.iAvailableField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public int iRemain {
            get {
                return this.iRemainField;
            }
            set {
                this.iRemainField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetInfoRequest", Namespace="http://schemas.datacontract.org/2004/07/WcfSample")]
    [System.SerializableAttribute()]
    public partial class GetInfoRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string strLicenseField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strLicense {
            get {
                return this.strLicenseField;
            }
            set {
                this.strLicenseField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetInfoResponse", Namespace="http://schemas.datacontract.org/2004/07/WcfSample")]
    [System.SerializableAttribute()]
    public partial class GetInfoResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime dayLimiteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string strLicense1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string strLicense2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string strLicense3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string strProductField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private short sCustomCodeField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public System.DateTime dayLimite {
            get {
                return this.dayLimiteField;
            }
            set {
                this.dayLimiteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strLicense1 {
            get {
                return this.strLicense1Field;
            }
            set {
                this.strLicense1Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string strLicense2 {
            get {
                return this.strLicense2Field;
            }
            set {
                this.strLicense2Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strLicense3 {
            get {
                return this.strLicense3Field;
            }
            set {
                this.strLicense3Field = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string strProduct {
            get {
                return this.strProductField;
            }
            set {
                this.strProductField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public short sCustomCode {
            get {
                return this.sCustomCodeField;
            }
            set {
                this.sCustomCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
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
        GetCountResponse GetCount(GetCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetCount", ReplyAction="http://tempuri.org/IService2/GetCountResponse")]
        System.Threading.Tasks.Task<GetCountResponse> GetCountAsync(GetCountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetRemainDays", ReplyAction="http://tempuri.org/IService2/GetRemainDaysResponse")]
        short GetRemainDays(string strLicense);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetRemainDays", ReplyAction="http://tempuri.org/IService2/GetRemainDaysResponse")]
        System.Threading.Tasks.Task<short> GetRemainDaysAsync(string strLicense);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetInfo", ReplyAction="http://tempuri.org/IService2/GetInfoResponse")]
        GetInfoResponse GetInfo(GetInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/GetInfo", ReplyAction="http://tempuri.org/IService2/GetInfoResponse")]
        System.Threading.Tasks.Task<GetInfoResponse> GetInfoAsync(GetInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/RegisterLocal", ReplyAction="http://tempuri.org/IService2/RegisterLocalResponse")]
        short RegisterLocal(string strLocal, string strName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService2/RegisterLocal", ReplyAction="http://tempuri.org/IService2/RegisterLocalResponse")]
        System.Threading.Tasks.Task<short> RegisterLocalAsync(string strLocal, string strName);
    }
}


namespace QualaRa.ServiceReference3 {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetCurrentRunningPCRequest", Namespace="http://schemas.datacontract.org/2004/07/LicenseService2018")]
    [System.SerializableAttribute()]
    public partial class GetCurrentRunningPCRequest : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string strLicenseField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strLicense {
            get {
                return this.strLicenseField;
            }
            set {
                this.strLicenseField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GetCurrentRunningPCResponse", Namespace="http://schemas.datacontract.org/2004/07/LicenseService2018")]
    [System.SerializableAttribute()]
    public partial class GetCurrentRunningPCResponse : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] arRunningPCField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string[] arRunningPC {
            get {
                return this.arRunningPCField;
            }
            set {
                this.arRunningPCField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference3.IService3")]
    public interface IService3 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/GetCurrentRunningPC", ReplyAction="http://tempuri.org/IService3/GetCurrentRunningPCResponse")]
        GetCurrentRunningPCResponse GetCurrentRunningPC(GetCurrentRunningPCRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/GetCurrentRunningPC", ReplyAction="http://tempuri.org/IService3/GetCurrentRunningPCResponse")]
        System.Threading.Tasks.Task<GetCurrentRunningPCResponse> GetCurrentRunningPCAsync(GetCurrentRunningPCRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/RegisterLocal2", ReplyAction="http://tempuri.org/IService3/RegisterLocal2Response")]
        short RegisterLocal2(string strLocal, string strName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService3/RegisterLocal2", ReplyAction="http://tempuri.org/IService3/RegisterLocal2Response")]
        System.Threading.Tasks.Task<short> RegisterLocal2Async(string strLocal, string strName);
    }
}
