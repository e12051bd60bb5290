/*
 * Wraps a key handle from a CryptContext as a CryptKey whose Type always reports KeyType.Exchange.
 */
using System;

namespace Pluralsight.Crypto
{
    /// <summary>
    /// A Key Exchange key.
    /// </summary>
    internal class KeyExchangeKey : CryptKey
    {
        internal KeyExchangeKey(CryptContext ctx, IntPtr handle)
            : base(ctx, handle)
        {
        }

        public override KeyType Type
        {
            get { return KeyType.Exchange; }
        }
    }
}
