/*
 * Tag types that report a changed configuration or metadata object, each passing that object to
 * ChangedTag, plus RemindingTagTask, which groups a period, a remind timing and a task. Every
 * constructor is internal, so these are created only inside this assembly.
 */
namespace Weldefen.Coolendar2Api.Client.Tags
{
    using Weldefen.Coolendar2Api.DataContracts;
    using Period = Weldefen.CoolendarCommonApi.DataContracts.Period;

    public class PublicScheduleConfigChangedTag : ChangedTag<PublicScheduleConfig>
    {
        internal PublicScheduleConfigChangedTag(PublicScheduleConfig target)
            : base(target)
        {
        }
    }

    public class MetadataChangedTag : ChangedTag<CoreMetadata>
    {
        internal MetadataChangedTag(CoreMetadata target)
            : base(target)
        {
        }
    }

    /// <summary>
    /// RemindingTagTask does not derive from Tag. Its three values are set once in the constructor
    /// and are not checked for null.
    /// </summary>
    public class RemindingTagTask
    {
        internal RemindingTagTask(Period period, RemindTiming remindTiming, Task task)
        {
            this.Period = period;
            this.RemindTiming = remindTiming;
            this.Task = task;
        }
        
        /// <summary>
        /// The Period type here is the common API Period selected by the alias above.
        /// </summary>
        public Period Period
        {
            get;
            
            private set;
        }

        public RemindTiming RemindTiming
        {
            get;
            
            private set;
        }

        public Task Task
        {
            get;
            
            private set;
        }
    }

    public class DefaultColorConfigChangedTag : ChangedTag<DefaultColorConfig>
    {
        internal DefaultColorConfigChangedTag(DefaultColorConfig target)
            : base(target)
        {
        }
    }
    
    public class DataDisplayConfigChangedTag : ChangedTag<DataDisplayConfig>
    {
        internal DataDisplayConfigChangedTag(DataDisplayConfig target)
            : base(target)
        {
        }
    }

    public class SyncConfigChangedTag : ChangedTag<SyncConfig>
    {
        internal SyncConfigChangedTag(SyncConfig target)
            : base(target)
        {
        }
    }
    
    public class RemindConfigChangedTag : ChangedTag<RemindConfig>
    {
        internal RemindConfigChangedTag(RemindConfig target)
            : base(target)
        {
        }
    }
}
