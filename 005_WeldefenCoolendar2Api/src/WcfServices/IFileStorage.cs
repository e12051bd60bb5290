using System;
using System.ServiceModel;
using System.IO;
using Weldefen.Coolendar2Api.WcfServices.DataContracts;

namespace Weldefen.Coolendar2Api.WcfServices
{
	/// <summary>
    /// The service contract of FileStorage
    /// </summary>
    [ServiceContract(Namespace = "http://weldefen.com/WCF/Coolendar2", SessionMode = SessionMode.NotAllowed)]
    public interface IFileStorage : IServiceBase
    {
        /// <summary>
        /// Upload a file
        /// </summary>
        /// <param name="message">The upload message that contains the properties of the file and the actual content</param>
        [OperationContract]
        void Upload(FileUploadMessage message);

        /// <summary>
        /// Download a file
        /// </summary>
        /// <param name="fileInfoKey">File information key</param>
        /// <returns>The actual content of the file</returns>
        [OperationContract]
        Stream Download(int fileInfoKey);

        /// <summary>
        /// Download a file from the offset
        /// </summary>
        /// <param name="fileInfoKey">File information key</param>
        /// <param name="offset">Offset</param>
        /// <returns>The actual content of the file from the offset</returns>
        [OperationContract]
        Stream DownloadFrom(int fileInfoKey, long offset);

        /// <summary>
        /// Download a part of a file
        /// </summary>
        /// <param name="fileInfoKey">File information key</param>
        /// <param name="offset">Offset</param>
        /// <param name="count">Byte count</param>
        /// <returns>The actual content of the part of the file (as specified by the offset and the count)</returns>
        [OperationContract]
        Stream DownloadPart(int fileInfoKey, long offset, long count);
    }

    
}
