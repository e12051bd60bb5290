using System;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Weldefen.Coolendar2Api.Client.Works.NotSupportedWorkException 클래스 입니다.
	/// </summary>
	public class NotSupportedWorkException : System.Exception
	{
		/// <summary>
		/// Initializes a new instance of the NotSupportedWorkException class.
		/// </summary>
		/// <param name="work">지원되지 않는 Work입니다.</param>
		internal NotSupportedWorkException(IWork work)
			: base(String.Format("The work '{0}' is not supported in this context.", work.ToString()))
		{ }
		/// <summary>
		/// Initializes a new instance of the NotSupportedWorkException class.
		/// </summary>
		/// <param name="message">지원되지 않는 Work에 대한 자세한 메시지입니다.</param>
		internal NotSupportedWorkException(string message)
			: base(message)
		{ }
	}
}
