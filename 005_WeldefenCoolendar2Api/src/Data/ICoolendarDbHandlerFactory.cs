using Weldefen.CoolendarCommonApi.Data;

// ReSharper disable CheckNamespace
namespace Weldefen.Coolendar2Api.Data
// ReSharper restore CheckNamespace
{
	/// <summary>
	/// The MEF export contract of the Coolendar db handler factories.
	/// </summary>
	public interface ICoolendarDbHandlerFactory : IDbHandlerFactory<ICoolendarDbHandler>
	{
	}
}
