[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://hp.printlicenseservice.com/2014/07/2.0", ConfigurationName="ILSVending")]
public interface ILSVending
{
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/InitSession", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/InitSessionResponse")]
    int InitSession(out string lsSession);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/ResetSession", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/ResetSessionResponse")]
    int ResetSession(out string lsSession);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/CheckoutFeature", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/CheckoutFeatureResponse")]
    int CheckoutFeature(string lsSession, IXVEVO.Print.License.Contract.Data.Feature feature);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/CheckinFeature", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/CheckinFeatureResponse")]
    int CheckinFeature(string lsSession, IXVEVO.Print.License.Contract.Data.Feature feature);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/AreFeaturesValid", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/AreFeaturesValidResponse")]
    int AreFeaturesValid(out bool[] valid, ref IXVEVO.Print.License.Contract.Data.Feature[] featureNames, string sessionCode);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/CloseSession", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/CloseSessionResponse")]
    int CloseSession(string lsSession);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetExpiryForFeaturesInNDays", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetExpiryForFeaturesInNDaysResponse")]
    int GetExpiryForFeaturesInNDays(out int[] daysToExpire, ref IXVEVO.Print.License.Contract.Data.Feature[] features, string sessionCode, int numberOfDays);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetSeatsInfoForFeature", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetSeatsInfoForFeatureResponse")]
    int GetSeatsInfoForFeature(out int totalSeats, out int seatsInUse, string lsSession, IXVEVO.Print.License.Contract.Data.Feature feature);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/LSPing", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/LSPingResponse")]
    int LSPing();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetNoticeStringForFeature", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetNoticeStringForFeatureRe" +
        "sponse")]
    int GetNoticeStringForFeature(out string noticeString, string featureName, string featureVersion);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetSeatsInfoForFeatures", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetSeatsInfoForFeaturesRes" +
        "ponse")]
    int GetSeatsInfoForFeatures(out int[] totalSeats, out int[] seatsInUse, string lsSession, IXVEVO.Print.License.Contract.Data.Feature[] feature);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetFeatureDetails", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetFeatureDetailsResponse")]
    int GetFeatureDetails(string lsSession, ref IXVEVO.Print.License.Contract.Data.Feature[] features);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetContractVersion", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetContractVersionResp" +
        "onse")]
    int GetContractVersion(out string version);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetCompositeHostId", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetCompositeHostIdResp" +
        "onse")]
    int GetCompositeHostId(out string[] compositeHostIds);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetAllFeaturesInUse", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/GetAllFeaturesInUseResp" +
        "onse")]
    int GetAllFeaturesInUse(out string[] lsSessions, out IXVEVO.Print.License.Contract.Data.Feature[] features, out string[] users);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/RevokeFeature", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/RevokeFeatureResponse")]
    int RevokeFeature(string lsSession, IXVEVO.Print.License.Contract.Data.Feature[] features);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/AddLicense", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/AddLicenseResponse")]
    int AddLicense(string licenseFileText);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/AddFeature", ReplyAction="http://hp.printlicenseservice.com/2014/07/2.0/ILSVending/AddFeatureResponse")]
    AddFeatureResponse AddFeature(LicenseFileData request);
}
