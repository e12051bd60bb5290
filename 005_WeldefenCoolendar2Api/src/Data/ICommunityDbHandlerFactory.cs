using Weldefen.CoolendarCommonApi.Data;

// ReSharper disable CheckNamespace
namespace Weldefen.Coolendar2Api.Data
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// The MEF export contract of the community db handler factories.
	/// </summary>
	public interface ICommunityDbHandlerFactory : IDbHandlerFactory<ICommunityDbHandler>
	{
	}
}
