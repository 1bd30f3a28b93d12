// Stand-in for the update server, which can't be had here: a small HttpListener server on
// 127.0.0.1 that computes every answer from the data it holds (files in its data folder).
// Usage: CoudServer.exe <port> [data folder, default: CoudServerData beside the exe]
// The data folder holds the Launcher's version file (WelnoRiaVersion.xml), the catalogue of what the
// server offers (catalogue.xml: <program version joint file><module name version/>...</program>) and
// the package files the catalogue names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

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
            string service = req.QueryString["smt-service"] ?? name;
            if (req.HttpMethod == "GET" && name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                ServeVersionFile(Path.Combine(_dataDir, name), req, res);
                return;
            }
            if (req.HttpMethod == "GET" && req.Url.AbsolutePath.Contains("/prog/"))
            {
                ServePackage(name, req, res);
                return;
            }
            string body;
            using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            res.Headers["X-Status"] = "OK";
            res.Headers["X-App-Res"] = "OK";
            if (service.StartsWith("opcon.lmgr."))
            {
                WriteText(res, "text/xml", Opcon(service.Substring(11), Form(body)));
                return;
            }
            XmlDocument request = new XmlDocument { XmlResolver = null };
            request.LoadXml(body);
            XmlElement root = request.DocumentElement;
            XmlDocument reply = new XmlDocument();
            reply.AppendChild(reply.CreateElement("coud_response"));
            switch (service)
            {
                case "udug.info": UpdateInfo(root, reply); break;
                case "progmgr.detail": Detail(root, reply); break;
                case "mapmgr.licencekey":
                    // a licence server: every licence key request is refused
                    Add(reply, "mode", "reply_licencekey");
                    Add(reply, "err_code", "00020001");
                    break;
                default: res.StatusCode = 404; return;
            }
            WriteText(res, "text/xml", reply.OuterXml);
        }

        // A form-encoded body (System.Web is not used: loading it in a process changes that process's
        // configuration system).
        private static Dictionary<string, string> Form(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return form;
        }

        private static XmlElement Add(XmlNode parent, string name, string text = null)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlNode to = parent is XmlDocument ? doc.DocumentElement : parent;
            XmlElement e = doc.CreateElement(name);
            if (text != null) e.InnerText = text;
            to.AppendChild(e);
            return e;
        }

        private static void WriteText(HttpListenerResponse res, string contentType, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            res.ContentType = contentType;
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
        }

        private XmlElement[] Programs()
        {
            string path = Path.Combine(_dataDir, "catalogue.xml");
            if (!File.Exists(path)) return new XmlElement[0];
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.SelectNodes("/catalogue/program").Cast<XmlElement>()
                .OrderBy(p => p.GetAttribute("version"), StringComparer.Ordinal).ToArray();
        }

        // A program package is newer when one of its modules is newer than the card's module of that
        // name (or the card lacks it); the newest such package is offered.
        private void UpdateInfo(XmlElement request, XmlDocument reply)
        {
            Dictionary<string, string> card = request.SelectNodes("module").Cast<XmlNode>()
                .ToDictionary(m => m["name"].InnerText, m => m["version"].InnerText);
            Func<XmlElement, bool> newer = p => p.SelectNodes("module").Cast<XmlElement>().Any(m =>
                !card.ContainsKey(m.GetAttribute("name"))
                || string.CompareOrdinal(m.GetAttribute("version"), card[m.GetAttribute("name")]) > 0);
            XmlElement[] programs = Programs();
            XmlElement offer = programs.LastOrDefault(newer);
            XmlElement installed = programs.LastOrDefault(p => !newer(p));
            Add(reply, "mode", "reply_info");
            Add(reply, "err_code", "00000000");
            Add(reply, "prog_exist", offer == null ? "NO" : "YES");
            if (offer != null)
            {
                XmlElement prog = Add(reply, "prog");
                Add(Add(prog, "before"), "version", installed == null ? "0000" : installed.GetAttribute("version"));
                Add(Add(prog, "after"), "version", offer.GetAttribute("version"));
                Add(prog, "joint", offer.GetAttribute("joint"));
            }
            Add(reply, "map_exist", "NO");
            Add(reply, "progmap_exist", "NO");
        }

        // The details of the package asked for by its version and joint.
        private void Detail(XmlElement request, XmlDocument reply)
        {
            XmlElement program = Programs().FirstOrDefault(p => p.GetAttribute("version") == request["after"].InnerText
                && p.GetAttribute("joint") == request["joint"].InnerText);
            Add(reply, "mode", "reply_detail");
            if (program == null)
            {
                Add(reply, "err_code", "00020002");
                return;
            }
            FileInfo file = new FileInfo(Path.Combine(_dataDir, program.GetAttribute("file")));
            Add(reply, "err_code", "00000000");
            Add(reply, "dl_permission", "1");
            Add(reply, "dl_size", file.Length.ToString());
            XmlElement info = Add(reply, "update_info");
            Add(info, "last_pack_ver", program.GetAttribute("version"));
            Add(info, "joint", program.GetAttribute("joint"));
            XmlElement structure = Add(info, "structure");
            foreach (XmlElement m in program.SelectNodes("module"))
            {
                XmlElement module = Add(structure, "module");
                Add(module, "name", m.GetAttribute("name"));
                Add(module, "version", m.GetAttribute("version"));
            }
            Add(reply, "pack_cnt", "1");
            XmlElement pack = Add(reply, "pack_info");
            Add(pack, "name", file.Name);
            Add(pack, "size", file.Length.ToString());
            using (SHA256 sha = SHA256.Create())
            using (FileStream fs = file.OpenRead())
                Add(pack, "check", string.Concat(sha.ComputeHash(fs).Select(b => b.ToString("x2"))));
            Add(pack, "info_num", "0");
        }

        // A package file of the catalogue, whole or the byte range asked for (206).
        private void ServePackage(string name, HttpListenerRequest req, HttpListenerResponse res)
        {
            if (!Programs().Any(p => p.GetAttribute("file") == name))
            {
                res.StatusCode = 404;
                return;
            }
            byte[] data = File.ReadAllBytes(Path.Combine(_dataDir, name));
            long from = 0, to = data.Length - 1;
            string range = req.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                string[] ends = range.Substring(6).Split('-');
                from = long.Parse(ends[0]);
                to = Math.Min(long.Parse(ends[1]), data.Length - 1);
                res.StatusCode = 206;
                res.Headers["Content-Range"] = "bytes " + from + "-" + to + "/" + data.Length;
            }
            res.Headers["X-Status"] = "OK";
            res.Headers["X-App-Res"] = "OK";
            res.ContentType = "application/zip";
            res.ContentLength64 = to - from + 1;
            res.OutputStream.Write(data, (int)from, (int)(to - from + 1));
        }

        // opcon.lmgr: a device start date is taken; no licence is ever held (unpaid), so the list is
        // empty and a licence update is refused.
        private static string Opcon(string api, Dictionary<string, string> form)
        {
            switch (api)
            {
                case "registDevStartDate":
                    return !form.ContainsKey("activateDate") ? "<RESPONSE><RESULT>NG</RESULT><ERROR_CODE>PARAM</ERROR_CODE></RESPONSE>" : "<RESPONSE><RESULT>OK</RESULT></RESPONSE>";
                case "getLicenceList":
                    return "<RESPONSE><RESULT>OK</RESULT></RESPONSE>";
                default:
                    return "<RESPONSE><RESULT>NG</RESULT><ERROR_CODE>LICENCE_NOT_FOUND</ERROR_CODE></RESPONSE>";
            }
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
