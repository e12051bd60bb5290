using System;
using Weldefen.Coolendar2Api.Properties;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// No address of the server answered.
    /// </summary>
    public class FailedToConnectException : Exception
    {
        internal static readonly FailedToConnectException Instance = new FailedToConnectException();
        private FailedToConnectException() : base(Resources.S_CanNotConnectToServer) { }
    }

    /// <summary>
    /// The work needs a connection that is not made.
    /// </summary>
    public class NotConnectedException : Exception
    {
        internal static readonly NotConnectedException Instance = new NotConnectedException();
        private NotConnectedException() : base(Resources.S_NotConnectedToServer) { }
    }

    /// <summary>
    /// The work needs a signed-in identity and there is none.
    /// </summary>
    public class NotAuthenticatedException : Exception
    {
        internal static readonly NotAuthenticatedException Instance = new NotAuthenticatedException();
        private NotAuthenticatedException() : base(Resources.S_SignInRequired) { }
    }

    /// <summary>
    /// The session was ended; every later work of it gets this.
    /// </summary>
    public class SessionAbortedException : Exception
    {
        internal static readonly SessionAbortedException Instance = new SessionAbortedException();
        private SessionAbortedException() : base(Resources.S_SessionAborted) { }
    }

    /// <summary>
    /// The worker thread was asked to end while a call was waiting.
    /// </summary>
    public class StatedThreaderEndRequestedException : Exception
    {
        internal static readonly StatedThreaderEndRequestedException Instance = new StatedThreaderEndRequestedException();
        private StatedThreaderEndRequestedException() : base(Resources.S_StatedThreaderEndRequested) { }
    }

    /// <summary>
    /// The progress callback set Cancel during an upload.
    /// </summary>
    public class UploadCanceledException : OperationCanceledException
    {
        internal static readonly UploadCanceledException Instance = new UploadCanceledException();
        private UploadCanceledException() : base(Resources.S_OperationCanceledByUser) { }
    }

    /// <summary>
    /// The progress callback set Cancel during a download.
    /// </summary>
    public class DownloadCanceledException : OperationCanceledException
    {
        internal static readonly DownloadCanceledException Instance = new DownloadCanceledException();
        private DownloadCanceledException() : base(Resources.S_OperationCanceledByUser) { }
    }
}
