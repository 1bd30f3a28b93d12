// Stand-in for the update server, which can't be had here: a small HttpListener server on
// 127.0.0.1 that computes every answer from the data it holds (files in its data folder).
// Usage: CoudServer.exe <port> [data folder, default: CoudServerData beside the exe]
// The data folder holds the Launcher's version file (WelnoRiaVersion.xml), the catalogue of what the
// server offers and the package files it names (catalogue.xml:
//   <catalogue>
//     <program version="0200" joint="J2" file="prog.zip"><module name="10" version="102"/>...</program>
//       (a program with map="<map id>" goes with that map: offered as program+map when both are newer)
//     <map id="0020130101013000" ticket="T1" name="全国地図" size="1234" file="map.zip"/>
//     <dlmgr slots="2" not_connect_interval="60">   (reservations each hour slot takes)
//       <distribution dis_kind="1" not_from="2026/12/01 00" not_to=".." res_from=".." res_to=".."
//                     dis_from=".." dis_to=".."/>    (dates yyyy/MM/dd HH)
//     </dlmgr>
//   </catalogue>)
// and keeps the reservations and downloads it has taken in memory.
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
        private readonly int _port;
        private Thread _thread;

        public CoudServer(int port, string dataDir)
        {
            _dataDir = dataDir;
            _port = port;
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
                ServePackage(Programs().Any(p => p.GetAttribute("file") == name) ? name : null, req, res);
                return;
            }
            if (req.HttpMethod == "GET" && req.Url.AbsolutePath.Contains("/cic/"))
            {
                XmlElement map = Catalogue("/catalogue/map").FirstOrDefault(m => m.GetAttribute("id") + ".zip" == name);
                if (map == null)
                    WriteText(res, "application/xml", "<cic_response><status>HAWME404</status></cic_response>");
                else
                    ServePackage(map.GetAttribute("file"), req, res);
                return;
            }
            string body;
            using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            res.Headers["X-Status"] = "OK";
            res.Headers["X-App-Res"] = "OK";
            if (service.StartsWith("opcon.lmgr."))
            {
                WriteText(res, "text/xml", Opcon(service.Substring(11), Pid(req), Form(body)));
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
                default:
                    if (!service.StartsWith("dlmgr."))
                    {
                        res.StatusCode = 404;
                        return;
                    }
                    Dlmgr(req.QueryString["type"], root, reply);
                    break;
            }
            WriteText(res, "text/xml", reply.OuterXml);
        }

        private static string Pid(HttpListenerRequest req)
        {
            foreach (string part in (req.Headers["Cookie"] ?? "").Split(';'))
                if (part.Trim().StartsWith("PID=")) return part.Trim().Substring(4);
            return "";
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

        private XmlElement[] Catalogue(string xpath)
        {
            string path = Path.Combine(_dataDir, "catalogue.xml");
            if (!File.Exists(path)) return new XmlElement[0];
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.SelectNodes(xpath).Cast<XmlElement>().ToArray();
        }

        private XmlElement[] Programs()
        {
            return Catalogue("/catalogue/program").OrderBy(p => p.GetAttribute("version"), StringComparer.Ordinal).ToArray();
        }

        // A full map (characters 11-13 of its ID "013") is newer than the card's full map; a difference
        // map ("003") newer than both of the card's maps. Characters 3-10 are the map's date.
        private static bool NewerMap(string id, string all, string diff)
        {
            Func<string, bool> older = card => card.Length < 10 || string.CompareOrdinal(id.Substring(2, 8), card.Substring(2, 8)) > 0;
            return id.Substring(10, 3) == "013" ? older(all) : older(all) && older(diff);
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
            string all = request.SelectSingleNode("map_ver/all") == null ? null : request.SelectSingleNode("map_ver/all").InnerText;
            string diff = request.SelectSingleNode("map_ver/diff") == null ? "" : request.SelectSingleNode("map_ver/diff").InnerText;
            List<XmlElement> maps = all == null ? new List<XmlElement>()
                : Catalogue("/catalogue/map").Where(m => NewerMap(m.GetAttribute("id"), all, diff)).ToList();
            XmlElement withMap = offer == null ? null : maps.FirstOrDefault(m => m.GetAttribute("id") == offer.GetAttribute("map"));
            Add(reply, "mode", "reply_info");
            Add(reply, "err_code", "00000000");
            Add(reply, "prog_exist", offer == null || withMap != null ? "NO" : "YES");
            if (offer != null && withMap == null)
            {
                XmlElement prog = Add(reply, "prog");
                Add(Add(prog, "before"), "version", installed == null ? "0000" : installed.GetAttribute("version"));
                Add(Add(prog, "after"), "version", offer.GetAttribute("version"));
                Add(prog, "joint", offer.GetAttribute("joint"));
            }
            maps.Remove(withMap);
            Add(reply, "map_exist", maps.Count == 0 ? "NO" : "YES");
            if (maps.Count > 0)
                MapItems(Add(reply, "map"), maps);
            Add(reply, "progmap_exist", withMap == null ? "NO" : "YES");
            if (withMap != null)
            {
                XmlElement progmap = Add(reply, "progmap");
                XmlElement prog = Add(progmap, "prog");
                Add(prog, "version", offer.GetAttribute("version"));
                Add(prog, "joint", offer.GetAttribute("joint"));
                MapItems(Add(progmap, "map"), new[] { withMap });
            }
        }

        private static void MapItems(XmlElement map, IEnumerable<XmlElement> maps)
        {
            foreach (XmlElement m in maps)
            {
                XmlElement item = Add(map, "item");
                Add(item, "id", m.GetAttribute("id"));
                Add(item, "ticket", m.GetAttribute("ticket"));
                Add(item, "name", Uri.EscapeDataString(m.GetAttribute("name")));
                Add(item, "size", m.GetAttribute("size"));
            }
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
            if (name == null)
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

        private class Reservation
        {
            public string DisKind, DataDetail, MapSize, StrSize, Mbps;
            public DateTime From;
        }

        private readonly Dictionary<string, Reservation> _reservations = new Dictionary<string, Reservation>();
        private readonly Dictionary<string, string> _downloads = new Dictionary<string, string>();
        private int _lastDlId;

        private const string Hour = "yyyy/MM/dd HH", Minute = "yyyy/MM/dd HH:mm";

        private static DateTime Parse(string text, string format)
        {
            return DateTime.ParseExact(text, format, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string Text(XmlElement request, string name)
        {
            return request[name] == null ? "" : request[name].InnerText;
        }

        // The hour slots of a distribution: every hour of its distribution window.
        private static IEnumerable<DateTime> Slots(XmlElement dist, DateTime day)
        {
            DateTime from = Parse(dist.GetAttribute("dis_from"), Hour), to = Parse(dist.GetAttribute("dis_to"), Hour);
            for (DateTime t = day.Date; t < day.Date.AddDays(1); t = t.AddHours(1))
                if (t >= from && t < to) yield return t;
        }

        private int Taken(DateTime slot, string exceptPid)
        {
            return _reservations.Count(r => r.Key != exceptPid && r.Value.From == slot);
        }

        // Minutes the data takes at the line speed, as HH:mm.
        private static string DlTime(string mapSize, string strSize, string mbps)
        {
            long bytes, more;
            double speed;
            long.TryParse(mapSize, out bytes);
            long.TryParse(strSize, out more);
            if (!double.TryParse(mbps, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out speed) || speed <= 0)
                speed = 1;
            int minutes = (int)Math.Ceiling((bytes + more) * 8 / (speed * 1000000) / 60);
            return string.Format("{0:00}:{1:00}", minutes / 60 % 100, minutes % 60);
        }

        // dlmgr: schedules, availability and the reservation and download of each PID.
        private void Dlmgr(string type, XmlElement request, XmlDocument reply)
        {
            XmlElement[] dlmgr = Catalogue("/catalogue/dlmgr");
            int slots = dlmgr.Length == 0 ? 0 : int.Parse(dlmgr[0].GetAttribute("slots"));
            XmlElement[] dists = dlmgr.Length == 0 ? new XmlElement[0] : dlmgr[0].SelectNodes("distribution").Cast<XmlElement>().ToArray();
            XmlElement dist = dists.FirstOrDefault(d => d.GetAttribute("dis_kind") == Text(request, "dis_kind"));
            string pid = Text(request, "pid");
            Reservation mine;
            _reservations.TryGetValue(pid, out mine);
            string err = "00000000";
            List<Action> body = new List<Action>();
            switch (type)
            {
                case "release":
                {
                    // sch_kind 0 notice, 1 reservation, 2 distribution: the schedules whose window is open now; 9 all
                    string kind = Text(request, "sch_kind");
                    string[] prefix = { "not", "res", "dis" };
                    int k;
                    XmlElement[] open = dists.Where(d => kind == "9" || int.TryParse(kind, out k) && k >= 0 && k < 3
                        && Parse(d.GetAttribute(prefix[k] + "_from"), Hour) <= DateTime.Now
                        && DateTime.Now < Parse(d.GetAttribute(prefix[k] + "_to"), Hour)).ToArray();
                    if (open.Length == 0) err = "01020001";
                    foreach (XmlElement d in open)
                        body.Add(() =>
                        {
                            XmlElement e = Add(reply, "distribution");
                            foreach (string a in new[] { "dis_kind", "not_from", "not_to", "res_from", "res_to", "dis_from", "dis_to" })
                                Add(e, a, d.GetAttribute(a));
                        });
                    break;
                }
                case "avail_m":
                {
                    if (dist == null) { err = "01120001"; break; }
                    DateTime month = Parse(Text(request, "year_month") + "/01 00", Hour);
                    body.Add(() => Add(reply, "year_month", month.ToString("yyyy/MM")));
                    for (DateTime day = month; day < month.AddMonths(1); day = day.AddDays(1))
                    {
                        DateTime[] hours = Slots(dist, day).ToArray();
                        if (hours.Length == 0) continue;
                        DateTime[] free = hours.Where(h => Taken(h, null) < slots).ToArray();
                        string status = free.Length == 0 ? "2" : hours.Any(h => Taken(h, null) > 0) ? "1" : "0";
                        DateTime d = day;
                        body.Add(() =>
                        {
                            XmlElement e = Add(reply, "reserve");
                            Add(e, "day", d.ToString("dd"));
                            Add(e, "status", status);
                            Add(e, "res_max_time", hours.Last().ToString("HH:mm"));
                            Add(e, "res_time", (free.Length == 0 ? hours.Last() : free.First()).ToString("HH:mm"));
                        });
                    }
                    break;
                }
                case "avail_d":
                {
                    if (dist == null) { err = "01220001"; break; }
                    DateTime day = Parse(Text(request, "date") + " 00", Hour);
                    body.Add(() => Add(reply, "date", day.ToString("yyyy/MM/dd")));
                    foreach (DateTime h in Slots(dist, day).ToArray())
                    {
                        string status = Taken(h, null) < slots ? "0" : "2";
                        body.Add(() =>
                        {
                            XmlElement e = Add(reply, "reserve");
                            Add(e, "time", h.ToString("HH:mm"));
                            Add(e, "status", status);
                        });
                    }
                    break;
                }
                case "check":
                    if (mine == null) { err = "02020001"; break; }
                    body.Add(() =>
                    {
                        Add(reply, "dis_kind", mine.DisKind);
                        Add(reply, "data_detail", mine.DataDetail);
                        Add(reply, "map_size", mine.MapSize);
                        Add(reply, "str_size", mine.StrSize);
                        Add(reply, "mbps", mine.Mbps);
                        Add(reply, "res_from", mine.From.ToString(Minute));
                        Add(reply, "res_to", mine.From.AddHours(1).ToString(Minute));
                    });
                    break;
                case "make":
                case "change":
                {
                    if (type == "make" && mine != null) { err = "02120002"; break; }      // already reserved
                    if (type == "change" && mine == null) { err = "02320002"; break; }    // not reserved
                    DateTime from = Parse(Text(request, "res_from"), Minute);
                    from = from.AddMinutes(-from.Minute);
                    if (from.AddHours(1) <= DateTime.Now) { err = type == "make" ? "02120001" : "02320001"; break; }   // in the past
                    if (dist == null || !Slots(dist, from).Contains(from) || Taken(from, pid) >= slots)
                    {
                        err = type == "make" ? "02120003" : "02320003";                   // the slot is not free
                        break;
                    }
                    Reservation r = new Reservation
                    {
                        DisKind = Text(request, "dis_kind"), DataDetail = Text(request, "data_detail"), MapSize = Text(request, "map_size"),
                        StrSize = Text(request, "str_size"), Mbps = Text(request, "mbps"), From = from,
                    };
                    _reservations[pid] = r;
                    body.Add(() =>
                    {
                        Add(reply, "res_from", r.From.ToString(Minute));
                        Add(reply, "res_to", r.From.AddHours(1).ToString(Minute));
                        Add(reply, "dl_time", DlTime(r.MapSize, r.StrSize, r.Mbps));
                    });
                    break;
                }
                case "cancel":
                    if (!_reservations.Remove(pid)) err = "02220001";
                    break;
                case "begin":
                {
                    string dlId = (++_lastDlId).ToString("D8");
                    _downloads[pid] = dlId;
                    string interval = dlmgr.Length == 0 ? "" : dlmgr[0].GetAttribute("not_connect_interval");
                    body.Add(() =>
                    {
                        Add(reply, "url", "http://127.0.0.1:" + _port + "/cic/");
                        Add(reply, "dl_id", dlId);
                        Add(reply, "dl_time", DlTime(Text(request, "map_size"), Text(request, "str_size"), Text(request, "mbps")));
                        Add(reply, "not_connect_interval", interval);
                    });
                    break;
                }
                case "end":
                {
                    string dlId;
                    if (!_downloads.TryGetValue(pid, out dlId) || dlId != Text(request, "dl_id")) { err = "03120001"; break; }
                    _downloads.Remove(pid);
                    _reservations.Remove(pid);      // the reserved download is done
                    break;
                }
                case "notice":
                    if (!_downloads.ContainsKey(pid)) err = "03220001";
                    break;
            }
            Add(reply, "mode", (type == "release" || type.StartsWith("avail") ? "reply_info_" : type == "begin" || type == "end" || type == "notice" ? "reply_dl_" : "reply_res_") + type);
            Add(reply, "svr_date", DateTime.Now.ToString(Minute));
            Add(reply, "err_code", err);
            if (err == "00000000")
                body.ForEach(a => a());
        }

        private readonly Dictionary<string, string> _startDates = new Dictionary<string, string>();

        // opcon.lmgr: the device start dates are kept per PID; registering the same dates again is fine,
        // other dates for a registered device are refused (OL001E, start date changed);
        // no licence is ever held (unpaid), so the list is empty and a licence update is refused.
        private string Opcon(string api, string pid, Dictionary<string, string> form)
        {
            switch (api)
            {
                case "registDevStartDate":
                    if (!form.ContainsKey("activateDate"))
                        return "<RESPONSE><RESULT>NG</RESULT><ERROR_CODE>PARAM</ERROR_CODE></RESPONSE>";
                    string dates = string.Join(",", form.Where(f => f.Key.EndsWith("Date")).OrderBy(f => f.Key).Select(f => f.Value));
                    string registered;
                    if (_startDates.TryGetValue(pid, out registered) && registered != dates)
                        return "<RESPONSE><RESULT>NG</RESULT><ERROR_CODE>OL001E</ERROR_CODE></RESPONSE>";
                    _startDates[pid] = dates;
                    return "<RESPONSE><RESULT>OK</RESULT></RESPONSE>";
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
