// Stand-in for the newsletter and metrics servers: both on 127.0.0.1 (ports 4000 and 4001 unless given), each request recorded in received.log.
using System;
using System.Threading;

namespace SpaceCraft.Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int newsletterPort = args.Length > 0 ? int.Parse(args[0]) : 4000;
            int metricsPort = args.Length > 1 ? int.Parse(args[1]) : 4001;
            using ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using StandInServer newsletter = new StandInServer("newsletter", newsletterPort, "received.log").Start();
            using StandInServer metrics = new StandInServer("metrics", metricsPort, "received.log").Start();
            Console.WriteLine("Newsletter on http://127.0.0.1:" + newsletterPort + "/, metrics on http://127.0.0.1:" + metricsPort + "/ (Ctrl-C stops)");
            stop.WaitOne();
        }
    }
}
