// A plain stand-in of SQL Server for the project's tests: runs the TdsServer from the command line.
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var stop = new ManualResetEventSlim();
            // Without a port argument it listens on a free port the system picks, not 1433.
            using (var server = new TdsServer(args.Length > 1 ? args[1] : ".", args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                server.Start();
                Console.WriteLine("Listening on 127.0.0.1," + server.Port);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                new Thread(() =>
                {
                    while (Console.In.ReadLine() != null)
                    {
                    }
                    stop.Set();
                }) { IsBackground = true }.Start();
                stop.Wait();
            }
        }
    }
}
