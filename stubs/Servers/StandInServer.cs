// Stand-in for the outside HTTP servers the game calls (newsletter, metrics): listens on 127.0.0.1 and records what arrives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SpaceCraft.Servers
{
    public class StandInServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly List<string> _received = new List<string>();
        readonly string _logFile;
        public string Name { get; }
        public int Port { get; }

        public StandInServer(string name, int port, string logFile = null)
        {
            Name = name;
            Port = port;
            _logFile = logFile;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public StandInServer Start()
        {
            _listener.Start();
            Task.Run(Listen);
            return this;
        }

        /// <summary>Each request as "METHOD /path?query", in the order it arrived.</summary>
        public List<string> Received
        {
            get { lock (_received) return new List<string>(_received); }
        }

        /// <summary>Waits until count requests have arrived (true) or the time is up (false).</summary>
        public bool WaitForRequest(int count, TimeSpan timeout, Action betweenChecks = null)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Received.Count < count && DateTime.UtcNow < end)
            {
                betweenChecks?.Invoke();
                Thread.Sleep(10);
            }
            return Received.Count >= count;
        }

        async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string line = context.Request.HttpMethod + " " + context.Request.RawUrl;
                lock (_received) _received.Add(line);
                Console.WriteLine("[" + Name + "] " + line);
                if (_logFile != null) File.AppendAllText(_logFile, Name + " " + line + Environment.NewLine);
                byte[] body = Encoding.UTF8.GetBytes("OK");
                context.Response.StatusCode = 200;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }
    }
}
