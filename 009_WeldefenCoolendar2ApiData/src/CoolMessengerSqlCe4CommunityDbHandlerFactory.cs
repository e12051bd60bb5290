/*
 * Empty subclass that fixes the generic handler factory to the SqlCe4 handler and tags it with a
 * name string.
 */
using Weldefen.CoolendarCommonApi;

namespace Weldefen.Coolendar2Api.Data
{
	[CommunityDbHandlerFactoryAttribute("CoolMessengerSqlCe4")]
	public class CoolMessengerSqlCe4CommunityDbHandlerFactory :
		CommunityDbHandlerFactory<CoolMessengerSqlCe4CommunityDbHandler>
	{
	}
}
