using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CaldeZo.GarnoVan.Tests
{
    // Starts the SSO stand-in on a free loopback port for the tests and stops it after them.
    public sealed class SsoServer : IDisposable
    {
        public readonly string Url;
        private readonly Process process;

        public SsoServer()
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once so the server process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}/MobileApplicationApi/";
            string dir = AppContext.BaseDirectory;
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(dir, "SsoServer.dll")}\" --urls http://127.0.0.1:{port} --contentRoot \"{dir}\"")
            { RedirectStandardOutput = true });
            // Polls up to 200 times at 50 ms intervals, about ten seconds, until a connection
            // succeeds. Otherwise it throws.
            for (int i = 0; i < 200; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(50); }
            }
            throw new TimeoutException("The SSO stand-in did not start");
        }

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before the test run goes on.
            process.Kill();
            process.WaitForExit();
        }
    }
}
