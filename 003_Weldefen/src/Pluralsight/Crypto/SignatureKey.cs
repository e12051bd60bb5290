/*
 * Wraps a key handle from a CryptContext as a CryptKey whose Type always reports
 * KeyType.Signature.
 */
using System;

namespace Pluralsight.Crypto
{
    /// <summary>
    /// The signature key.
    /// </summary>
    internal class SignatureKey : CryptKey
    {
        internal SignatureKey(CryptContext ctx, IntPtr handle)
            : base(ctx, handle)
        {
        }

        public override KeyType Type
        {
            get { return KeyType.Signature; }
        }
    }
}
