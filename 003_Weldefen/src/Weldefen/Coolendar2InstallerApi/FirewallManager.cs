using System;
using NetFwTypeLib;

namespace Weldefen.Coolendar2InstallerApi
{
    /// <summary>
    /// Opens and closes TCP ports in the current Windows Firewall profile.
    /// </summary>
    public class FirewallManager
    {
        private readonly INetFwMgr manager;

        public FirewallManager()
        {
            manager = (INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr"));
        }

        /// <summary>
        /// Adds a globally open TCP port; an entry on the same port is replaced.
        /// </summary>
        public void SetGloballyOpenPort(int port, string name, bool enabled)
        {
            var openPort = (INetFwOpenPort)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWOpenPort"));
            openPort.Name = name;
            openPort.Port = port;
            openPort.Enabled = enabled;
            manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
        }

        public void RemoveGloballyOpenPort(int port)
        {
            manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(
                port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
        }
    }
}
