using System.ServiceProcess;

namespace Weldefen.Coolendar2WinServiceForCoolMessenger
{
    static class Program
    {
        /// <summary>
        /// The service name is the one the installer stops and the uninstaller removes.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new WinService { ServiceName = "Coolendar2ServerForCoolMessenger" } });
        }
    }
}
