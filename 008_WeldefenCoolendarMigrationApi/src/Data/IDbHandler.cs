using System;

namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Defines DbHandler.<br />
    /// Disposing a handler releases the connection of its DbSpecific.
    /// </summary>
    public interface IDbHandler : IDisposable
    {
    }
}
