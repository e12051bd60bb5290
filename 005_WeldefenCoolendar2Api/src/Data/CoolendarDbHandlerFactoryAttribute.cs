/*
 * Attribute that pairs a caller-given name with the Coolendar handler factory interface; only the
 * name varies, because the factory type is always passed to the base attribute.
 */
using Weldefen.CoolendarCommonApi.Data;

// ReSharper disable CheckNamespace
namespace Weldefen.Coolendar2Api.Data
// ReSharper restore CheckNamespace
{
    public class CoolendarDbHandlerFactoryAttribute : DbHandlerFactoryAttribute
    {
        public CoolendarDbHandlerFactoryAttribute(string name)
            : base(typeof(ICoolendarDbHandlerFactory), name)
        {

        }
    }
}
