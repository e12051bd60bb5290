/*
 * Holds a database version, either parsed from text or given directly; only code in this assembly
 * can construct it.
 */
using System;

// ReSharper disable CheckNamespace
namespace Weldefen.Coolendar2Api.Data
// ReSharper restore CheckNamespace
{
    public class CoolendarDbMetadata
    {
        /// <summary>
        /// The Version constructor throws on null or malformed text, so "1.2" parses but "abc"
        /// throws.
        /// </summary>
        internal CoolendarDbMetadata(string version)
            : this(new Version(version))
        {
        }

        internal CoolendarDbMetadata(Version version)
        {
            Version = version;
        }

        public Version Version { get; private set; }
    }
}
