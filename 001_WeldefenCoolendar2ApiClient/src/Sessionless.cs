/*
 * Runs a worker thread that drains a queue of sessionless work items and hands each one to a
 * SessionlessWorkHandler.DoWork overload, chosen by reflection from the item's runtime type.
 * Callers construct it, subscribe to Error, call StartAsync and then Enqueue work. The worker
 * wakes when the queue becomes non-empty or when the engine's end handle is signaled. Before
 * running an item, the loop connects to the public or notice service if the item needs one, but
 * after a failed connection it skips that reconnect for an hour unless a refreshable item forces a
 * refresh. A SessionlessCacheManager is created on the worker thread and shared by every handler.
 */
namespace Weldefen.Coolendar2Api.Client
{
    using System;
    using System.Reflection;
    using System.Threading;
    
    using Weldefen.Coolendar2Api.Client.Works;

    internal class Sessionless : StatedThreader, IErrorRaiser
    {
        private WorkQueue<ISessionlessWork> workQueue;

        private WaitHandle[] endRequestedWaitHandles;

        private IPreferredCultureProvider preferredCultureProvider;

        private SessionlessCacheManager cacheManager;
        
        public Sessionless(WaitHandle engineEndRequestedWaitHandle, WorkQueue<ISessionlessWork> workQueue, IPreferredCultureProvider preferredCultureProvider)
        {
            // The engine's end handle is the only one reported through EndRequestedWaitHandles, so
            // an end request from the engine is what interrupts this thread's waits.
            endRequestedWaitHandles = new WaitHandle[] { engineEndRequestedWaitHandle };
            this.workQueue = workQueue;
            this.preferredCultureProvider = preferredCultureProvider;
        }
        
        public override WaitHandle[] EndRequestedWaitHandles
        {
            get { return endRequestedWaitHandles; }
        }

        public event EventHandler<ErrorEventArgs> Error;

        protected virtual void OnError(ErrorEventArgs e)
        {
            // Copying the delegate to a local first means that an unsubscribe between the null
            // check and the call cannot cause a null invocation.
            EventHandler<ErrorEventArgs> error = Error;
            if (error != null)
            {
                error(this, e);
            }
        }

        /// <summary>
        /// Null arguments are rejected before OnError is called, so subscribers never receive a
        /// null ErrorEventArgs.
        /// </summary>
        public void Raise(ErrorEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            OnError(e);
        }

        public void StartAsync()
        {
            StartThread(null);
        }

        public void Enqueue(ISessionlessWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            workQueue.Enqueue(work);
        }

        protected override void ThreadProcCore(object parameter)
        {
            {
                // The cache manager is built and started on the worker thread before the loop
                // begins, so it already exists when the first handler is constructed with it.
                cacheManager = new SessionlessCacheManager(this);
                cacheManager.StartAsync();

                // A null value means a connection attempt is allowed. These are locals so that the
                // connect callbacks below can capture and set them.
                DateTime? latestFailedCoolendarPublicDateTime = null;
                DateTime? latestFailedCoolendarNoticeDateTime = null;

                Type sessionlessWorkHandlerType = typeof(SessionlessWorkHandler);
                // These reflection buffers are reused for every item and overwritten each time.
                // This works only because one thread uses them.
                Type[] methodParameterTypes = new Type[1];
                object[] parameters = new object[1];

                WaitHandle[] waitHandles = this.GetEndRequestedWaitHandlesWith(this.workQueue.NotEmptyWaitHandle);
                while (true)
                {
                    // WaitAny returns on either an end signal or queued work. The end check comes
                    // first, so a pending end stops the loop even when items are waiting.
                    WaitHandle.WaitAny(waitHandles);
                    if (this.IsEndRequested())
                    {
                        break;
                    }

                    // A new handler is made on each wake-up and disposed once Dequeue returns
                    // null, meaning the queue is drained.
                    using (SessionlessWorkHandler workHandler = new SessionlessWorkHandler(this, cacheManager, preferredCultureProvider))
                    {
                        ISessionlessWork work;
                        while ((work = this.workQueue.Dequeue(this)) != null)
                        {
                            // Connect works are created only by this loop itself. If one is found
                            // in the queue, the exception leaves the thread procedure.
                            if (work is ConnectToPublicWork)
                            {
                                throw new NotSupportedWorkException("ConnectToPublicWork can not be in the queue.");
                            }
                            else if (work is ConnectToNoticeWork)
                            {
                                throw new NotSupportedWorkException("ConnectToNoticeWork can not be in the queue.");
                            }

                            if (work.IsPublicConnectionRequired)
                            {
                                if (latestFailedCoolendarPublicDateTime.HasValue)
                                {
                                    // Example: a public connect fails at 10:00. An item needing it
                                    // at 10:30 does not trigger a reconnect, but one at 11:00
                                    // gives TotalHours 1, so the mark is cleared and a reconnect
                                    // is attempted. ForceRefresh clears the mark at once.
                                    TimeSpan timeSpan = DateTime.Now - latestFailedCoolendarPublicDateTime.Value;
                                    if (timeSpan.TotalHours >= 1 || (work is IRefreshableWork && ((IRefreshableWork)work).ForceRefresh))
                                        latestFailedCoolendarPublicDateTime = null;
                                }

                                if (latestFailedCoolendarPublicDateTime == null)
                                {
                                    // The callback records the failure time only when the result
                                    // is not a success. Whether or not the connect happened or
                                    // succeeded, the item itself still runs below.
                                    workHandler.DoWork(new ConnectToPublicWork((e) =>
                                    {
                                        if (e.IsSuccess == false)
                                        {
                                            latestFailedCoolendarPublicDateTime = DateTime.Now;
                                        }
                                    }, true));
                                }
                            }

                            // Notice failures are tracked separately, so a failed public connect
                            // does not hold back notice connects.
                            if (work.IsNoticeConnectionRequired)
                            {
                                if (latestFailedCoolendarNoticeDateTime.HasValue)
                                {
                                    TimeSpan time = DateTime.Now - latestFailedCoolendarNoticeDateTime.Value;
                                    if (time.TotalHours >= 1 || (work is IRefreshableWork && ((IRefreshableWork)work).ForceRefresh))
                                        latestFailedCoolendarNoticeDateTime = null;
                                }

                                if (latestFailedCoolendarNoticeDateTime == null)
                                {
                                    workHandler.DoWork(new ConnectToNoticeWork((e) =>
                                    {
                                        if (e.IsSuccess == false)
                                        {
                                            latestFailedCoolendarNoticeDateTime = DateTime.Now;
                                        }
                                    }, true));
                                }
                            }

                            methodParameterTypes[0] = work.GetType();
                            // This looks up a public DoWork overload that accepts the item's
                            // runtime type. An item type with no matching overload is rejected
                            // with NotSupportedWorkException.
                            MethodInfo methodInfo = sessionlessWorkHandlerType.GetMethod("DoWork", methodParameterTypes);
                            if (methodInfo == null)
                            {
                                throw new NotSupportedWorkException(work);
                            }

                            parameters[0] = work;
                            // Exceptions thrown inside DoWork reach the caller wrapped in
                            // TargetInvocationException, because the call goes through reflection.
                            methodInfo.Invoke(workHandler, parameters);

                            // The end request is checked after each item, so any items still
                            // queued are left unprocessed. Returning here still disposes the
                            // handler through using.
                            if (this.IsEndRequested())
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
