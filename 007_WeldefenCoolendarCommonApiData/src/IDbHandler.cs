using System;

namespace Weldefen.CoolendarCommonApi.Data
{
	/// <summary>
	/// 데이터베이스 핸들러의 공통 인터페이스.
	/// Close leaves the handler reusable; Dispose releases the connection.
	/// </summary>
	public interface IDbHandler : IDisposable
	{
		void Close();
	}
}
