/*
 * Exception carrying a message; its internal constructor limits creation to this assembly.
 */
using System;

namespace Weldefen.Coolendar2Api.Client
{
    public class FailedToAuthenticateException : Exception
    {
        internal FailedToAuthenticateException(string message) : base(message)
        {
        }
    }
}
