namespace Weldefen.Coolendar2Api.WcfProxies.Coolendar2FileStorage {
    using System.Diagnostics;
    using System.ServiceModel;

    [DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="FileUploadMessage", WrapperNamespace="http://weldefen.example/WCF/Coolendar2", IsWrapped=true)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal class FileUploadMessage {
        
        [MessageHeaderAttribute(Namespace="http://weldefen.example/WCF/Coolendar2")]
        public int FileInfoKey;
        
        [MessageBodyMemberAttribute(Namespace="http://weldefen.example/WCF/Coolendar2", Order=0)]
        public System.IO.Stream Stream;
        
        public FileUploadMessage() {
        }
        
        public FileUploadMessage(int FileInfoKey, System.IO.Stream Stream) {
            this.FileInfoKey = FileInfoKey;
            this.Stream = Stream;
        }
    }

    [DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal class UploadResponse {
        
        public UploadResponse() {
        }
    }

    [DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    internal class FileStorageClient : System.ServiceModel.ClientBase<IFileStorage>, IFileStorage {
        
        public FileStorageClient() {
        }
        
        public FileStorageClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public FileStorageClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FileStorageClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public FileStorageClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SetPreferredCulture(string culture) {
            base.Channel.SetPreferredCulture(culture);
        }
        
        public string CreateTicket(string encryptionKey, string encryptionIv, int userKey, string address, bool isLong) {
            return base.Channel.CreateTicket(encryptionKey, encryptionIv, userKey, address, isLong);
        }
        
        public string CreateTicketById(string encryptionKey, string encryptionIv, string userId, string address, bool isLong) {
            return base.Channel.CreateTicketById(encryptionKey, encryptionIv, userId, address, isLong);
        }
        
        public string GetPublicKey() {
            return base.Channel.GetPublicKey();
        }
        
        public int GetCryptType() {
            return base.Channel.GetCryptType();
        }
        
        public Weldefen.Coolendar2Api.DataContracts.SignInResult SignIn(string userId, string password, bool isLong) {
            return base.Channel.SignIn(userId, password, isLong);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByPki(string userId, string encryptedPassword, bool isLong) {
            return base.Channel.SignInByPki(userId, encryptedPassword, isLong);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByTicket(string ticket, bool isLong) {
            return base.Channel.SignInByTicket(ticket, isLong);
        }
        
        public void SignOut() {
            base.Channel.SignOut();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadResponse IFileStorage.Upload(FileUploadMessage request) {
            return base.Channel.Upload(request);
        }
        
        public void Upload(int FileInfoKey, System.IO.Stream Stream) {
            FileUploadMessage inValue = new FileUploadMessage();
            inValue.FileInfoKey = FileInfoKey;
            inValue.Stream = Stream;
            UploadResponse retVal = ((IFileStorage)(this)).Upload(inValue);
        }
        
        public System.IO.Stream Download(int fileInfoKey) {
            return base.Channel.Download(fileInfoKey);
        }
        
        public System.IO.Stream DownloadFrom(int fileInfoKey, long offset) {
            return base.Channel.DownloadFrom(fileInfoKey, offset);
        }
        
        public System.IO.Stream DownloadPart(int fileInfoKey, long offset, long count) {
            return base.Channel.DownloadPart(fileInfoKey, offset, count);
        }
    }
}
