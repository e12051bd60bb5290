/*
 * Runs a background loop that checks the session's connection once a second until the session's
 * ended handle is signalled. While disconnected, each tick advances a backoff countdown, raises a
 * ConnectionRecovering state event with the failure count and countdown, and enqueues a
 * RecoverConnectionWork when the countdown reaches zero. When the connection is back,
 * ConnectionRecoveryEnded is raised once, and only if a recovery was under way, and the backoff is
 * reset. RecoverConnectionAsync only sets a flag that the loop reads on its next disconnected
 * tick, forcing an immediate recovery attempt.
 */
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;

namespace Weldefen.Coolendar2Api.Client
{
    internal class SessionConnectionManager : BackgroundThreader
    {
        /// <summary>
        /// Poll period, and also the unit of the recovery countdown, so one countdown step is
        /// roughly one second.
        /// </summary>
        const int ConnectionCheckIntervalMilliseconds = 1 * 1000;
        /// <summary>
        /// Countdown, in ticks, before the first recovery attempt; later waits are multiples of it.
        /// </summary>
        const int FirstRecoveryCountDown = 5;
        /// <summary>
        /// Upper bound for the countdown; it is also the failure count beyond which the
        /// multiplication is skipped.
        /// </summary>
        const int MaxRecoveryCountDown = 60;

        Session session;
        /// <summary>
        /// Counts countdowns that reached zero while still disconnected; each one lengthens the
        /// next wait.
        /// </summary>
        int recoveryFailureCount;
        int recoveryCountDown = -1; // -1 means not in recovery
        /// <summary>
        /// Set from the caller's thread and consumed on the background thread inside
        /// UpdateRecoveryCountDown.
        /// </summary>
        bool isRecoverRequested;

        public SessionConnectionManager(Session session)
        {
            this.session = session;
        }

        public void StartAsync()
        {
            StartThread(null);
        }

        public void RecoverConnectionAsync()
        {
            isRecoverRequested = true;
        }

        private void EndConnectionRecovery()
        {
            // The ended event is raised only when a recovery was actually running, so ticks that
            // find the connection up do not repeat it.
            if (recoveryCountDown != -1)
            {
                session.Raise(
                    new StateChangedEventArgs(
                        StateType.ConnectionRecovery,
                        TagType.ConnectionRecoveryEnded,
                        ConnectionRecoveryEndedTag.Instance));
            }
            recoveryFailureCount = 0;
            recoveryCountDown = -1;
            isRecoverRequested = false;
        }

        /// <summary>
        /// Trace: the first disconnected tick sets 5, then 4, 3, 2, 1, 0; at 0 the loop enqueues a
        /// recovery. If still down on the next tick the failure count becomes 1 and the countdown
        /// 5*2=10, then 15, and so on until 5*12=60 is capped at 60.
        /// </summary>
        private void UpdateRecoveryCountDown()
        {
            if (recoveryCountDown == -1)
            {
                recoveryCountDown = FirstRecoveryCountDown;
            }
            else
            {
                if (recoveryCountDown == 0)
                {
                    recoveryFailureCount++;
                    // Past 60 failures the product would exceed the cap anyway, so 60 is used
                    // directly.
                    if (recoveryFailureCount > MaxRecoveryCountDown)
                    {
                        recoveryCountDown = MaxRecoveryCountDown;
                    }
                    else
                    {
                        recoveryCountDown = FirstRecoveryCountDown * (recoveryFailureCount + 1);
                        if (recoveryCountDown > MaxRecoveryCountDown)
                        {
                            recoveryCountDown = MaxRecoveryCountDown;
                        }
                    }
                }
                else
                {
                    recoveryCountDown--;
                }
            }
            // A pending request overrides the computed value, so the loop below enqueues a
            // recovery on this same tick.
            if (isRecoverRequested)
            {
                recoveryCountDown = 0;
                isRecoverRequested = false;
            }
        }

        protected override void ThreadProcCore(object parameter)
        {
            while (true)
            {
                // The timed wait serves as both the one-second sleep and the end check.
                if (session.EndedWaitHandle.WaitOne(ConnectionCheckIntervalMilliseconds))
                {
                    return;
                }
                if (session.ConnectionInfo.IsConnected)
                {
                    EndConnectionRecovery();
                }
                else
                {
                    UpdateRecoveryCountDown();
                    session.Raise(
                        new StateChangedEventArgs(
                            StateType.ConnectionRecovery,
                            TagType.ConnectionRecovering,
                            new ConnectionRecoveringTag(
                                recoveryFailureCount,
                                recoveryCountDown)));
                    // After the event is raised, the loop checks again whether the session has
                    // ended or reconnected before acting on the countdown.
                    if (session.EndedWaitHandle.WaitOne(0))
                    {
                        return;
                    }
                    if (session.ConnectionInfo.IsConnected)
                    {
                        EndConnectionRecovery();
                    }
                    else
                    {
                        // A recovery is enqueued only on the tick where the countdown is exactly
                        // zero; the next disconnected tick then starts a longer countdown.
                        if (recoveryCountDown == 0)
                        {
                            session.Enqueue(
                                new RecoverConnectionWork(
                                    null,
                                    true));
                        }
                    }
                }
            }
        }
    }
}
