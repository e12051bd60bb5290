/*
 * Reads and writes per-user configuration for a session, pairing each server call with a local
 * cache. Each DoWork checks its work for null, runs its body through DoWorkAction, records an
 * ActionState, calls the user-config web service helpers and reports back through the work's
 * callback. Getters read from the cache unless ForceRefresh is set, and after a miss they store
 * the frozen server result. Setters write to the server first and update the cache only
 * afterwards.
 */
using System;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
    partial class SessionWorkHandler
    {
        public void DoWork(SetPublicScheduleConfigWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                // Checked inside the action, not before it, so this exception is raised while
                // DoWorkAction is running the body.
                if (work.PublicScheduleConfig == null) throw new ArgumentNullException("work.PublicScheduleConfig");
                this.SetWorkActionState(work.IsBackground, ActionState.SetPublicScheduleConfig);
            
                this.DoSetServerUserConfigWebServiceAction(work, work.PublicScheduleConfig);
            
                // Reached only if the server write returned without throwing, so a failed write
                // leaves the cached public schedule config as it was.
                this.SetPublicScheduleConfigCache(work.PublicScheduleConfig);
                
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }
        
        public void DoWork(GetInitializationConfigWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                this.SetWorkActionState(work.IsBackground, ActionState.GetInitializationConfig);
                
                InitializationConfig config = null;
                // With ForceRefresh set, the cache is skipped and config stays null, which forces
                // the server read below.
                if(!work.ForceRefresh)
                {
                    config = this.cacheManager.InitializationConfigCache.Value;
                }

                if(config == null)
                {
                    config = this.DoGetServerUserConfigWebServiceAction<InitializationConfig>(work, "Coolendar InitializationConfig");
                    // Frozen before caching because this same instance is handed to every later
                    // caller that hits the cache.
                    config.Freeze();
                    this.cacheManager.InitializationConfigCache.Value = config;
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<InitializationConfig>(null, config));
            });
        }

        public void DoWork(SetInitializationConfigWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.InitializationConfig == null) throw new ArgumentNullException("work.InitializationConfig");
                this.SetWorkActionState(work.IsBackground, ActionState.SetInitializationConfig);
            
                // The server is sent a new instance built from the caller's object, so the
                // instance frozen and cached below is not the caller's own object.
                var newConfig = new InitializationConfig(work.InitializationConfig);
            
                this.DoSetServerUserConfigWebServiceAction(work, newConfig);
            
                // Freezing and caching come after the server call, so the cache changes only when
                // the write did not throw.
                newConfig.Freeze();
            
                this.cacheManager.InitializationConfigCache.Value = newConfig;
                
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }

        public void DoWork(GetScheduleEditorConfigWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                this.SetWorkActionState(work.IsBackground, ActionState.GetScheduleEditorConfig);
                
                ScheduleEditorConfig config = null;
                // Same cache-first read as GetInitializationConfigWork, backed by
                // ScheduleEditorConfigCache.
                if(!work.ForceRefresh)
                {
                    config = this.cacheManager.ScheduleEditorConfigCache.Value;
                }

                if(config == null)
                {
                    config = this.DoGetServerUserConfigWebServiceAction<ScheduleEditorConfig>(work, "Coolendar ScheduleEditorConfig");
                    config.Freeze();
                    this.cacheManager.ScheduleEditorConfigCache.Value = config;
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<ScheduleEditorConfig>(null, config));
            });
        }

        public void DoWork(SetScheduleEditorConfigWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.ScheduleEditorConfig == null) throw new ArgumentNullException("work.ScheduleEditorConfig");
                this.SetWorkActionState(work.IsBackground, ActionState.SetScheduleEditorConfig);
            
                // As with SetInitializationConfigWork, a separate instance is written, frozen and
                // then cached.
                var newConfig = new ScheduleEditorConfig(work.ScheduleEditorConfig);
            
                this.DoSetServerUserConfigWebServiceAction(work, newConfig);
            
                newConfig.Freeze();
            
                this.cacheManager.ScheduleEditorConfigCache.Value = newConfig;
                
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }
    }
}
