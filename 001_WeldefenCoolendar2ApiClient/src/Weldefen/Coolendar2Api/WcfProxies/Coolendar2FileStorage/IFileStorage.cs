namespace Weldefen.Coolendar2Api.WcfProxies.Coolendar2FileStorage {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://weldefen.com/WCF/Coolendar2", ConfigurationName="WcfProxies.Coolendar2FileStorage.IFileStorage", SessionMode=System.ServiceModel.SessionMode.NotAllowed)]
    internal interface IFileStorage {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/SetPreferredCulture", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/SetPreferredCultureResponse")]
        void SetPreferredCulture(string culture);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicket", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicketResponse")]
        string CreateTicket(string encryptionKey, string encryptionIv, int userKey, string address, bool isLong);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicketById", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicketByIdResponse")]
        string CreateTicketById(string encryptionKey, string encryptionIv, string userId, string address, bool isLong);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetPublicKey", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetPublicKeyResponse")]
        string GetPublicKey();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetCryptType", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetCryptTypeResponse")]
        int GetCryptType();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignIn", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInResponse")]
        Weldefen.Coolendar2Api.DataContracts.SignInResult SignIn(string userId, string password, bool isLong);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByPki", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByPkiResponse")]
        Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByPki(string userId, string encryptedPassword, bool isLong);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByTicket", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByTicketResponse")]
        Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByTicket(string ticket, bool isLong);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignOut", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignOutResponse")]
        void SignOut();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IFileStorage/Upload", ReplyAction="http://weldefen.com/WCF/Coolendar2/IFileStorage/UploadResponse")]
        UploadResponse Upload(FileUploadMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IFileStorage/Download", ReplyAction="http://weldefen.com/WCF/Coolendar2/IFileStorage/DownloadResponse")]
        System.IO.Stream Download(int fileInfoKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IFileStorage/DownloadFrom", ReplyAction="http://weldefen.com/WCF/Coolendar2/IFileStorage/DownloadFromResponse")]
        System.IO.Stream DownloadFrom(int fileInfoKey, long offset);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IFileStorage/DownloadPart", ReplyAction="http://weldefen.com/WCF/Coolendar2/IFileStorage/DownloadPartResponse")]
        System.IO.Stream DownloadPart(int fileInfoKey, long offset, long count);
    }
}
