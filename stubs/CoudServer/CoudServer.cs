// Stand-in for the update server, which can't be had here: a small HttpListener server on
// 127.0.0.1 that computes every answer from the data it holds (files in its data folder).
// Usage: CoudServer.exe <port> [data folder, default: CoudServerData beside the exe]
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace WelnoRia.Stubs
{
    public class CoudServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataDir;
        private Thread _thread;

        public CoudServer(int port, string dataDir)
        {
            _dataDir = dataDir;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Dispatch(ctx.Request, ctx.Response); }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    ctx.Response.StatusCode = 500;
                }
                try { ctx.Response.Close(); } catch (Exception) { }
            }
        }

        private void Dispatch(HttpListenerRequest req, HttpListenerResponse res)
        {
            string name = Path.GetFileName(req.Url.AbsolutePath);
            if (name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                ServeVersionFile(Path.Combine(_dataDir, name), req, res);
                return;
            }
            res.StatusCode = 404;
        }

        // The Launcher's version file: Last-Modified is the file's time; an If-Modified-Since at or
        // after it gets 304.
        private static void ServeVersionFile(string path, HttpListenerRequest req, HttpListenerResponse res)
        {
            if (!File.Exists(path))
            {
                res.StatusCode = 404;
                return;
            }
            DateTime modified = File.GetLastWriteTimeUtc(path);
            modified = modified.AddTicks(-(modified.Ticks % TimeSpan.TicksPerSecond));
            DateTime since;
            string header = req.Headers["If-Modified-Since"];
            if (header != null && DateTime.TryParse(header, null,
                    System.Globalization.DateTimeStyles.AdjustToUniversal, out since) && modified <= since)
            {
                res.StatusCode = 304;
                return;
            }
            byte[] body = File.ReadAllBytes(path);
            res.ContentType = "text/xml";
            res.Headers["Last-Modified"] = modified.ToString("R");
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string dataDir = args.Length > 1 ? args[1]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoudServerData");
            CoudServer server = new CoudServer(port, dataDir);
            server.Start();
            Console.WriteLine("CoudServer: http://127.0.0.1:" + port + "/ serving " + dataDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
