/*
 * Runs the Windows service in-process and talks to it over plain HTTP with SOAP 1.1 at a fixed
 * loopback address. Call builds the envelope and SOAPAction header from the service file, contract
 * and operation, and FaultCode pulls the fault code out of the reply. The test sets the working
 * folder, starts the service, and waits for the licence flag to clear. It then expects both
 * endpoints to fault as unlicensed, and after the service stops it expects connections to be
 * refused.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ExecutionContext = Weldefen.Coolendar2Api.WcfServices.ExecutionContext;
using Weldefen.Coolendar2WinServiceForCoolMessenger;
using Xunit;

namespace Service.Tests
{
    public class WinServiceTests
    {
        private const string Address = "http://127.0.0.1:22930/coolendar2";

        /// <summary>Runs the service's own start and stop, as the service control manager would.</summary>
        private class ControlledWinService : WinService
        {
            /// <summary>
            /// OnStart and OnStop are protected, so this subclass exposes them, passing an empty
            /// array for no start parameters.
            /// </summary>
            public void Start() { OnStart(new string[0]); }
            public void Stop() { OnStop(); }
        }

        /// <summary>Posts a SOAP 1.1 call with no arguments and returns the response body, faults included.</summary>
        private static string Call(string service, string contract, string operation)
        {
            var request = (HttpWebRequest)WebRequest.Create(Address + "/" + service);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            // The quoted action is the namespace, the contract and the operation, for example
            // ".../ICore/GetMetadata".
            request.Headers["SOAPAction"] = "\"http://weldefen.com/WCF/Coolendar2/" + contract + "/" + operation + "\"";
            var body = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operation + " xmlns=\"http://weldefen.com/WCF/Coolendar2\"/></s:Body></s:Envelope>");
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            try
            {
                using (var response = request.GetResponse())
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
            catch (WebException e) when (e.Response != null)
            {
                // A SOAP fault arrives as an HTTP error status, so its body is read from the
                // exception's response. A failure with no response, such as a refused connection,
                // still propagates, and the final asserts rely on that.
                using (var response = e.Response)
                    return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        /// <summary>The SOAP 1.1 fault code, or the whole response when it is no fault.</summary>
        private static string FaultCode(string response)
        {
            var match = Regex.Match(response, "<faultcode>(.*)</faultcode>");
            return match.Success ? match.Groups[1].Value : response;
        }

        [Fact]
        public void StartOpensCoreAndFileStorageBehindTheLicenceAndStopClosesThem()
        {
            // mono-service runs the service in its folder (start.sh's .run/), where the relative paths of its config point.
            var folder = Path.Combine(Path.GetTempPath(), "Coolendar2.Service.Tests");
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            var service = new ControlledWinService();
            service.Start();
            try
            {
                Assert.Null(ExecutionContext.FatalErrorMessage);
                // The service's licence loop finds no licence on this machine.
                for (var i = 0; i < 100 && ExecutionContext.IsLicensed; i++)
                    Thread.Sleep(100);
                // The loop above waits at most 100 × 100 ms, about ten seconds, and then goes on
                // either way, so a licence flag that never clears shows up here.
                Assert.Equal("Coolendar2WebServiceNotLicensed", FaultCode(Call("Core.svc", "ICore", "GetMetadata")));
                Assert.Equal("Coolendar2WebServiceNotLicensed", FaultCode(Call("FileStorage.svc", "IServiceBase", "GetPublicKey")));
            }
            finally
            {
                service.Stop();
            }
            // Once the service has stopped, nothing listens on the port, so the request fails with
            // ConnectFailure instead of returning a fault.
            Assert.Equal(WebExceptionStatus.ConnectFailure, Assert.Throws<WebException>(() => Call("Core.svc", "ICore", "GetMetadata")).Status);
            Assert.Equal(WebExceptionStatus.ConnectFailure, Assert.Throws<WebException>(() => Call("FileStorage.svc", "IServiceBase", "GetPublicKey")).Status);
        }
    }
}
