// Stand-in for the program's backend, run as a program: `dotnet run --project stubs/Server -- --port 2323
// [--files DIR]` listens on the loopback interface (2323 is the local-server port that
// CymasphereServer names), serves the files under DIR at their relative paths, and runs until killed.
using System;
using System.Threading;

namespace Welnotra.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 2323;
            string files = null;
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--files") files = args[++i];
            }

            var server = new BackendServer();
            if (files != null) server.PutFolder(files);
            server.Start(port);
            Console.WriteLine(server.BaseUrl);

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
