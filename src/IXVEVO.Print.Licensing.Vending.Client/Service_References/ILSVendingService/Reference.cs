namespace IXVEVO.Print.License.Contract.Data {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Feature", Namespace="http://schemas.datacontract.org/2004/07/HP.Print.License.Contract.Data")]
    public partial class Feature : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.DateTime ExpiryDateField;
        
        private string FeatureNameField;
        
        private int NumberOfLicenseHoldingField;
        
        private int NumberOfLicenseTransactField;
        
        private int TotalSeatsAvailableField;
        
        private int TotalSeatsinUseField;
        
        private string VersionField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ExpiryDate {
            get {
                return this.ExpiryDateField;
            }
            set {
                this.ExpiryDateField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                this.FeatureNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumberOfLicenseHolding {
            get {
                return this.NumberOfLicenseHoldingField;
            }
            set {
                this.NumberOfLicenseHoldingField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumberOfLicenseTransact {
            get {
                return this.NumberOfLicenseTransactField;
            }
            set {
                this.NumberOfLicenseTransactField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalSeatsAvailable {
            get {
                return this.TotalSeatsAvailableField;
            }
            set {
                this.TotalSeatsAvailableField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalSeatsinUse {
            get {
                return this.TotalSeatsinUseField;
            }
            set {
                this.TotalSeatsinUseField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version {
            get {
                return this.VersionField;
            }
            set {
                this.VersionField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FileMetadata", Namespace="http://schemas.datacontract.org/2004/07/HP.Print.License.Contract.Data")]
    public partial class FileMetadata : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string LicenseFileNameField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseFileName {
            get {
                return this.LicenseFileNameField;
            }
            set {
                this.LicenseFileNameField = value;
            }
        }
    }
}


/// <summary>
/// The request wrapper.
/// </summary>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(WrapperName="LicenseFileData", WrapperNamespace="http://printlicenseservice.example/2014/07/2.0", IsWrapped=true)]
public partial class LicenseFileData {
    
    [System.ServiceModel.MessageHeaderAttribute(Namespace="http://printlicenseservice.example/2014/07/2.0")]
    public IXVEVO.Print.License.Contract.Data.FileMetadata Metadata;
    
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://printlicenseservice.example/2014/07/2.0", Order=0)]
    public System.IO.Stream FileByteStream;
    
    public LicenseFileData() {
    }
    
    public LicenseFileData(IXVEVO.Print.License.Contract.Data.FileMetadata Metadata, System.IO.Stream FileByteStream) {
        this.Metadata = Metadata;
        this.FileByteStream = FileByteStream;
    }
}


/// <summary>
/// The response message wrapper.
/// </summary>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public partial class AddFeatureResponse {
    
    public AddFeatureResponse() {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public partial class LSVendingClient : System.ServiceModel.ClientBase<ILSVending>, ILSVending {
    
    public LSVendingClient() {
    }
    
    public LSVendingClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public LSVendingClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public LSVendingClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public LSVendingClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public int InitSession(out string lsSession) {
        return base.Channel.InitSession(out lsSession);
    }
    
    public int ResetSession(out string lsSession) {
        return base.Channel.ResetSession(out lsSession);
    }
    
    public int CheckoutFeature(string lsSession, IXVEVO.Print.License.Contract.Data.Feature feature) {
        return base.Channel.CheckoutFeature(lsSession, feature);
    }
    
    public int CheckinFeature(string lsSession, IXVEVO.Print.License.Contract.Data.Feature feature) {
        return base.Channel.CheckinFeature(lsSession, feature);
    }
    
    public int AreFeaturesValid(out bool[] valid, ref IXVEVO.Print.License.Contract.Data.Feature[] featureNames, string sessionCode) {
        return base.Channel.AreFeaturesValid(out valid, ref featureNames, sessionCode);
    }
    
    public int CloseSession(string lsSession) {
        return base.Channel.CloseSession(lsSession);
    }
    
    public int GetExpiryForFeaturesInNDays(out int[] daysToExpire, ref IXVEVO.Print.License.Contract.Data.Feature[] features, string sessionCode, int numberOfDays) {
        return base.Channel.GetExpiryForFeaturesInNDays(out daysToExpire, ref features, sessionCode, numberOfDays);
    }
    
    public int GetSeatsInfoForFeature(out int totalSeats, out int seatsInUse, string lsSession, IXVEVO.Print.License.Contract.Data.Feature feature) {
        return base.Channel.GetSeatsInfoForFeature(out totalSeats, out seatsInUse, lsSession, feature);
    }
    
    public int LSPing() {
        return base.Channel.LSPing();
    }
    
    public int GetNoticeStringForFeature(out string noticeString, string featureName, string featureVersion) {
        return base.Channel.GetNoticeStringForFeature(out noticeString, featureName, featureVersion);
    }
    
    public int GetSeatsInfoForFeatures(out int[] totalSeats, out int[] seatsInUse, string lsSession, IXVEVO.Print.License.Contract.Data.Feature[] feature) {
        return base.Channel.GetSeatsInfoForFeatures(out totalSeats, out seatsInUse, lsSession, feature);
    }
    
    public int GetFeatureDetails(string lsSession, ref IXVEVO.Print.License.Contract.Data.Feature[] features) {
        return base.Channel.GetFeatureDetails(lsSession, ref features);
    }
    
    public int GetContractVersion(out string version) {
        return base.Channel.GetContractVersion(out version);
    }
    
    public int GetCompositeHostId(out string[] compositeHostIds) {
        return base.Channel.GetCompositeHostId(out compositeHostIds);
    }
    
    public int GetAllFeaturesInUse(out string[] lsSessions, out IXVEVO.Print.License.Contract.Data.Feature[] features, out string[] users) {
        return base.Channel.GetAllFeaturesInUse(out lsSessions, out features, out users);
    }
    
    public int RevokeFeature(string lsSession, IXVEVO.Print.License.Contract.Data.Feature[] features) {
        return base.Channel.RevokeFeature(lsSession, features);
    }
    
    public int AddLicense(string licenseFileText) {
        return base.Channel.AddLicense(licenseFileText);
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    AddFeatureResponse ILSVending.AddFeature(LicenseFileData request) {
        return base.Channel.AddFeature(request);
    }
    
    public void AddFeature(IXVEVO.Print.License.Contract.Data.FileMetadata Metadata, System.IO.Stream FileByteStream) {
        LicenseFileData inValue = new LicenseFileData();
        inValue.Metadata = Metadata;
        inValue.FileByteStream = FileByteStream;
        ((ILSVending)(this)).AddFeature(inValue);
    }
}
