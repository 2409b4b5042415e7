using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ElnoZa.Tests
{
    /// <summary>
    /// The app on the device, against a server stand-in of its own (a free port, the seed data),
    /// which WSRALBEDEX_URL points the app at.
    /// </summary>
    public sealed class Sicom : IDisposable
    {
        readonly Process server;
        readonly Device device;

        public Sicom()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var dll = typeof(Sicom).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "Server").Value;
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            server.BeginOutputReadLine();
            try
            {
                Connect(port);
                Environment.SetEnvironmentVariable("WSRALBEDEX_URL", $"http://127.0.0.1:{port}/WSPedidos.asmx");
                device = new Device(typeof(LogIn).Assembly);
            }
            catch
            {
                server.Kill();
                throw;
            }
        }

        /// <summary>Waits until the server answers on its port.</summary>
        void Connect(int port)
        {
            for (var deadline = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    break;
                }
                catch (SocketException) when (DateTime.UtcNow < deadline && !server.HasExited)
                {
                }
            }
        }

        /// <summary>Stops the server, as when the network is down.</summary>
        public void StopServer()
        {
            server.Kill();
            server.WaitForExit();
        }

        /// <summary>Starts the launcher, or the screen T with the user id and the extras given as name, value pairs.</summary>
        public string Start<T>(string user = null, params string[] extras)
        {
            var intent = new Intent(null, typeof(T));
            if (user != null)
            {
                intent.PutExtra("idUsrLog", user);
            }
            for (int i = 0; i < extras.Length; i += 2)
            {
                intent.PutExtra(extras[i], extras[i + 1]);
            }
            return device.Start(typeof(T) == typeof(LogIn) ? null : intent);
        }

        /// <summary>Runs the device's commands in order and returns the last screen.</summary>
        public string Do(params string[] commands) => commands.Aggregate("", (screen, command) => device.Run(command));

        /// <summary>The screen's line of one view, without its indent.</summary>
        public static string Line(string screen, string view) =>
            screen.Split('\n').Select(line => line.Trim()).FirstOrDefault(line => line.StartsWith(view + " "));

        public void Dispose()
        {
            device.Dispose();
            if (!server.HasExited)
            {
                server.Kill();
            }
            server.Dispose();
        }
    }
}
