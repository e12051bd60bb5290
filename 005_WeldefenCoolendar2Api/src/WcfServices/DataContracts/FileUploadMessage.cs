using System.IO;
using System.ServiceModel;

namespace Weldefen.Coolendar2Api.WcfServices.DataContracts
{
    /// <summary>
    /// The upload message of FileStorage; its wrapper and member namespaces are the client's.
    /// </summary>
    [MessageContract(WrapperName = "FileUploadMessage", WrapperNamespace = "http://weldefen.example/WCF/Coolendar2", IsWrapped = true)]
    public class FileUploadMessage
    {
        [MessageHeader(Namespace = "http://weldefen.example/WCF/Coolendar2")]
        public int FileInfoKey;

        [MessageBodyMember(Namespace = "http://weldefen.example/WCF/Coolendar2", Order = 0)]
        public Stream Stream;
    }
}
