/*
 * Attribute that pairs a caller-given name with the community handler factory interface as its
 * fixed factory type.
 */
using Weldefen.CoolendarCommonApi.Data;

namespace Weldefen.Coolendar2Api.Data
{
    public class CommunityDbHandlerFactoryAttribute : DbHandlerFactoryAttribute
    {
        public CommunityDbHandlerFactoryAttribute(string name)
            : base(typeof(ICommunityDbHandlerFactory), name)
        {

        }
    }
}
