/*
 * Added and deleted tags for Topic that also carry an IsSync flag, fixed at construction and
 * readable publicly.
 */
namespace Weldefen.Coolendar2Api.Client.Tags
{
    using Weldefen.Coolendar2Api.DataContracts;

    public class TopicAddedTag : AddedTag<Topic>
    {
        internal TopicAddedTag(Topic target, bool isSync)
            : base(target)
        {
            this.IsSync = isSync;
        }
        
        public bool IsSync
        {
            get;
            
            private set;
        }
    }

    public class TopicDeletedTag : DeletedTag<Topic>
    {
        /// <summary>
        /// The deleted Topic is passed to DeletedTag as its key argument.
        /// </summary>
        internal TopicDeletedTag(Topic key, bool isSync)
            : base(key)
        {
            this.IsSync = isSync;
        }
        
        public bool IsSync
        {
            get;
            
            private set;
        }
    }
}
