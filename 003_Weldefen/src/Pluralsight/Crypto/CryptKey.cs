using System;

namespace Pluralsight.Crypto
{
    /// <summary>
    /// A key in a CryptoAPI key container. Disposing releases the handle; the key itself stays in
    /// the container.
    /// </summary>
    internal abstract class CryptKey : IDisposable
    {
        internal CryptKey(CryptContext ctx, IntPtr handle)
        {
            Context = ctx;
            Handle = handle;
        }

        internal CryptContext Context { get; private set; }
        internal IntPtr Handle { get; private set; }

        public abstract KeyType Type { get; }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                CryptContext.CryptDestroyKey(Handle);
                Handle = IntPtr.Zero;
            }
        }
    }
}
