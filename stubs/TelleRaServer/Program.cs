// Stand-in for the TelleRa server (an ASP.NET application hosted by IIS, not in the repository):
// the console program that starts StandInServer.
using System;
using System.Threading;

namespace TelleRaServer
{
    public class Program
    {
        /// <summary>
        /// Arguments: [port, default 8080] [service name, default TelleRa] [application folder,
        /// default the current directory].
        /// </summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 8080;
            string service = args.Length > 1 ? args[1] : "TelleRa";
            string folder = args.Length > 2 ? args[2] : Environment.CurrentDirectory;

            // The server's settings (its registration) are kept apart from the desktop's: on Mono
            // the application data folder follows XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.GetFullPath(folder));

            StandInServer server = new StandInServer(port, service, folder);
            server.Start();
            Console.WriteLine("TelleRa server stand-in answering at " + server.Prefix + "client.req (Ctrl+C stops it)");

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
