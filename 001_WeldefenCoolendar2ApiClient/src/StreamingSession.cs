/*
 * Runs a background worker that waits for queued streaming-session works and executes each through
 * a StreamingSessionWorkHandler, first connecting and signing in to the file storage service when
 * a work needs it. Connection info and identity live on the shared Session. CloseAsync, Dispose or
 * the session's own end handles stop the worker between works. NotSupportedWorkException leaves
 * the thread procedure, while other failures are reported through the Error event.
 */
using System;
using System.Threading;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
  internal class StreamingSession : StatedThreader, IErrorRaiser
  {
    private Session session;
    private WorkQueue<IStreamingSessionWork> workQueue;
    private ManualResetEvent endRequestedEvent = new ManualResetEvent(false);
    private WaitHandle[] endRequestedWaitHandles;
    private IPreferredCultureProvider preferredCultureProvider;


    public StreamingSession(Session session, WorkQueue<IStreamingSessionWork> workQueue, IPreferredCultureProvider preferredCultureProvider)
    {
      // Combines the session's end handles with this instance's event, so either ending the
      // session or calling CloseAsync stops the worker.
      this.endRequestedWaitHandles = session.GetEndRequestedWaitHandlesWith(this.endRequestedEvent);

      this.session = session;
      this.workQueue = workQueue;
      this.preferredCultureProvider = preferredCultureProvider;
    }


    public override WaitHandle[] EndRequestedWaitHandles
    {
      get { return this.endRequestedWaitHandles; }
    }


    #region IErrorRaiser Members

    public event EventHandler<ErrorEventArgs> Error;
    protected virtual void OnError(ErrorEventArgs e)
    {
      var handler = this.Error;
      if (handler != null) { handler(this, e); }
    }

    public void Raise(ErrorEventArgs e)
    {
      if (e == null) { throw new ArgumentNullException("e"); }
      this.OnError(e);
    }

    #endregion


    /// <summary>
    /// Gets or sets the connection information.
    /// </summary>
    public ConnectionInfo ConnectionInfo
    {
      get { return this.session.ConnectionInfo; }
      internal set { this.session.ConnectionInfo = value; }
    }

    /// <summary>
    /// Gets or sets the signed in user's identity.
    /// </summary>
    public Identity Identity
    {
      get { return this.session.Identity; }
      internal set { this.session.Identity = value; }
    }


    public void StartAsync()
    {
      // The null parameter is ignored by ThreadProcCore.
      this.StartThread(null);
    }

    public void CloseAsync()
    {
      // Only signals the event and does not wait; the worker notices it at its next wait or after
      // the current work finishes.
      this.endRequestedEvent.Set();
    }

    public void Enqueue(IStreamingSessionWork work)
    {
      if (work == null) { throw new ArgumentNullException("work"); }
      this.workQueue.Enqueue(work);
    }


    protected override void ThreadProcCore(object parameter)
    {
      try
      {
        // The whole URI is lowercased so the Core host file name matches regardless of case, and
        // the result stays lowercase apart from the inserted FileStorage name.
        var fileServiceUriString = this.Identity.ServiceUri.ToString().ToLower().Replace(
          KnownWcfServiceHostHelper.ConvertToFileName(KnownWcfServiceHost.Core).ToLower(),
          KnownWcfServiceHostHelper.ConvertToFileName(KnownWcfServiceHost.FileStorage));

        var streamingSessionWorkHandlerType = typeof(StreamingSessionWorkHandler);
        // One-element arrays reused for the reflective DoWork lookup and call of every work.
        var parameterTypes = new Type[1];
        var parameters = new object[1];

        // Wakes when the queue becomes non-empty or an end is requested.
        var endRequestableWaitHandles = this.GetEndRequestedWaitHandlesWith(this.workQueue.NotEmptyWaitHandle);
        while (true)
        {
          // 작업의 종료 또는 유휴 상태 처리
          WaitHandle.WaitAny(endRequestableWaitHandles);
          if (this.IsEndRequested()) { break; }

          // A fresh handler serves each batch until the queue is drained, so IsConnected and
          // IsSignedIn reflect only that handler.
          using (var workHandler = new StreamingSessionWorkHandler(this, this.preferredCultureProvider))
          {
            IStreamingSessionWork work;
            while ((work = this.workQueue.Dequeue(this)) != null)
            {
              // These works are created only here, as prerequisites, never taken from the queue.
              if (work is ConnectToFileStorageWork) { throw new NotSupportedWorkException("ConnectToFileStorageWork can not be in the queue."); }
              if (work is SignInToFileStorageWork) { throw new NotSupportedWorkException("SignInToFileStorageWork can not be in the queue."); }

              if (work.IsConnectionRequired && !workHandler.IsConnected)
              {
                workHandler.DoWork(new ConnectToFileStorageWork(fileServiceUriString, null, true));
              }

              if (work.IsAuthenticationRequired && !workHandler.IsSignedIn)
              {
                workHandler.DoWork(new SignInToFileStorageWork(null, true));
              }

              parameterTypes[0] = work.GetType();
              // Selects the DoWork overload matching the work's runtime type; exceptions thrown
              // inside it arrive wrapped in TargetInvocationException and reach the Error event.
              var doWorkMethodInfo = streamingSessionWorkHandlerType.GetMethod("DoWork", parameterTypes);
              if (doWorkMethodInfo == null) { throw new NotSupportedWorkException(work); }
              parameters[0] = work;
              doWorkMethodInfo.Invoke(workHandler, parameters);

              // 작업의 종료 처리
              if (this.IsEndRequested()) { return; }
            }
          }
        }
      }
      catch (NotSupportedWorkException)
      {
        // Propagates out of the thread procedure instead of being reported through Error.
        throw;
      }
      catch (Exception ex)
      {
        // Any other failure ends the worker loop and is reported once.
        this.OnError(new ErrorEventArgs(ex));
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // Disposal also requests the worker to end.
      if (disposing) { this.CloseAsync(); }
    }
  }
}
