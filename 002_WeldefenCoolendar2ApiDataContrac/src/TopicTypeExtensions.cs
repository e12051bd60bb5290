/*
 * Maps each TopicType value to its localized display text from Resources, with six named cases.
 */
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
    {
    public static class TopicTypeExtensions
        {
        public static string ToLocalizedString(this TopicType topicType)
            {
            switch (topicType)
                {
                case TopicType.Birthday:
                    return Resources.TopicType_Birthday;
                case TopicType.LongService:
                    return Resources.TopicType_LongService;
                case TopicType.Leave:
                    return Resources.TopicType_Leave;
                case TopicType.BusinessTrip:
                    return Resources.TopicType_BusinessTrip;
                case TopicType.Resource:
                    return Resources.TopicType_Resource;
                case TopicType.Custom:
                    return Resources.TopicType_Custom;
                default:
                    // Any other value, including one not defined on TopicType, falls back to the
                    // enum's own ToString, e.g. an undefined value 99 returns "99".
                    return topicType.ToString();
                }
            }
        }
    }
