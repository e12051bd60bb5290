// Start for the stand-ins of the maker's CoolendarPublic and CoolendarNotice services (stubs/CoolendarPublic,
// stubs/CoolendarNotice), which are not in this repository. It hosts both on the base address given on its
// command line, at {base}public/core.svc and {base}notice/core.svc, with the binding of the client's proxies,
// over PublicData.xml and NoticeData.xml in the Data folder beside it, until it is stopped:
//   mono CoolendarSessionlessServices.exe http://127.0.0.1:18790/
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using NoticeService = Weldefen.CoolendarNoticeApi.WcfServices;
using PublicService = Weldefen.CoolendarPublicApi.WcfServices;

namespace Weldefen.Stubs
{
    public static class SessionlessServices
    {
        /// <summary>
        /// Opens both services at the base address over the data files in the data folder.
        /// </summary>
        public static ServiceHost[] Open(string baseAddress, string dataFolderPath)
        {
            baseAddress = baseAddress.TrimEnd('/') + "/";
            var publicHost = new ServiceHost(new PublicService.Core(Path.Combine(dataFolderPath, "PublicData.xml")));
            publicHost.AddServiceEndpoint(typeof(PublicService.ICore), new BasicHttpBinding(), baseAddress + "public/core.svc");
            var noticeHost = new ServiceHost(new NoticeService.Core(Path.Combine(dataFolderPath, "NoticeData.xml")));
            noticeHost.AddServiceEndpoint(typeof(NoticeService.ICore), new BasicHttpBinding(), baseAddress + "notice/core.svc");
            publicHost.Open();
            noticeHost.Open();
            return new[] { publicHost, noticeHost };
        }

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: CoolendarSessionlessServices.exe <base address, e.g. http://127.0.0.1:18790/>");
                return 1;
            }
            foreach (var host in Open(args[0], Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")))
                Console.WriteLine(host.Description.Endpoints[0].Address);
            Console.WriteLine("(Ctrl-C stops)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
