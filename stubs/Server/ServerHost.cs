// Stand-in for the brand's web server: the HttpListener host, its routes and the file-backed state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Server;

/// <summary>Runs the replacement server on http://127.0.0.1:port/ with its state under dataDir.</summary>
public static class ServerHost
{
    static readonly object Gate = new object();
    static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);
    static readonly string[] Faces = { "up", "down", "left", "right", "front", "back" };
    static readonly string[] OrderFields = { "scene_number", "panel", "pro", "shipping", "other", "logistics", "anzhuang", "remaks", "sname", "saddress", "stel", "jswidth", "jsheight", "jstotal", "producttype", "total", "username", "ewm" };
    static readonly Random Rng = new Random();

    static HttpListener listener;
    static Thread acceptThread;
    static string dataDir, appDir, stateDir;

    public static void Start(int listenPort, string dataFolder)
    {
        Stop();
        string listVersion;
        lock (Gate)
        {
            dataDir = Path.GetFullPath(dataFolder);
            appDir = Path.Combine(dataDir, "app");
            stateDir = Path.Combine(dataDir, "state");
            CopySeed();
            Directory.CreateDirectory(stateDir);
            MakeBundles();
            listVersion = CurrentListVersion();
        }
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + listenPort + "/");
        listener.Start();
        HttpListener current = listener;
        acceptThread = new Thread(() => AcceptLoop(current)) { IsBackground = true, Name = "ServerHost" };
        acceptThread.Start();
        Console.WriteLine("Server listening on http://127.0.0.1:" + listenPort + "/ (data " + dataDir + ", list version " + listVersion + ")");
    }

    public static void Stop()
    {
        HttpListener old = listener;
        listener = null;
        if (old != null)
        {
            try { old.Stop(); old.Close(); } catch (Exception) { }
        }
        if (acceptThread != null)
        {
            acceptThread.Join(2000);
            acceptThread = null;
        }
    }

    static void AcceptLoop(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = l.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    static void Handle(HttpListenerContext context)
    {
        try
        {
            Reply reply;
            lock (Gate)
            {
                reply = Route(context.Request);
            }
            Send(context.Response, reply);
        }
        catch (Exception e)
        {
            Console.WriteLine("Server error: " + e);
            try { Send(context.Response, new Reply(500, "text/plain; charset=utf-8", e.Message)); } catch (Exception) { }
        }
    }

    static void Send(HttpListenerResponse response, Reply reply)
    {
        response.StatusCode = reply.Status;
        response.ContentType = reply.ContentType;
        response.ContentLength64 = reply.Body.Length;
        response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
        response.OutputStream.Close();
        response.Close();
    }

    sealed class Reply
    {
        public int Status;
        public string ContentType;
        public byte[] Body;
        public Reply(int status, string contentType, byte[] body) { Status = status; ContentType = contentType; Body = body; }
        public Reply(int status, string contentType, string text) : this(status, contentType, Utf8.GetBytes(text)) { }
    }

    static Reply Text(string text) { return new Reply(200, "text/plain; charset=utf-8", text); }
    static Reply Xml(XmlDocument doc) { return new Reply(200, "text/xml; charset=utf-8", doc.DocumentElement.OuterXml); }
    static Reply Page(string body) { return new Reply(200, "text/html; charset=utf-8", "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Showroom</title></head><body>" + body + "</body></html>"); }
    static Reply Fail(int status, string message) { return new Reply(status, "text/plain; charset=utf-8", message); }

    static Reply FileReply(string path)
    {
        if (!File.Exists(path))
        {
            return Fail(404, "not found");
        }
        return new Reply(200, ContentTypeOf(path), File.ReadAllBytes(path));
    }

    static string ContentTypeOf(string path)
    {
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".jpg": case ".jpeg": return "image/jpeg";
            case ".png": return "image/png";
            case ".xml": return "text/xml; charset=utf-8";
            case ".html": case ".htm": return "text/html; charset=utf-8";
            case ".txt": return "text/plain; charset=utf-8";
            default: return "application/octet-stream";
        }
    }

    // ---------------------------------------------------------------- routes

    static Reply Route(HttpListenerRequest request)
    {
        string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
        string host = "http://" + request.Headers["Host"];
        FormData form = FormData.Read(request);
        if (path == "/api")
        {
            return Api(form, host);
        }
        if (path.StartsWith("/f/", StringComparison.Ordinal))
        {
            return Download(path.Substring(3));
        }
        if (path.StartsWith("/order/", StringComparison.Ordinal))
        {
            return OrderFile(path.Substring(7));
        }
        if (path.StartsWith("/vr/", StringComparison.Ordinal))
        {
            return VrFile(path.Substring(4));
        }
        switch (path)
        {
            case "/addr": return AddressUrl(request.HttpMethod, form);
            case "/bind": return BindingPage(form);
            case "/order": return OrderPage(form, host);
            case "/vr": return VrPage(form);
            case "/qr": return ProductQr(form, host);
            case "/sms": return SmsInbox(form);
        }
        return Fail(404, "not found");
    }

    static Reply Api(FormData f, string host)
    {
        switch (f.Text("a"))
        {
            case "rlistxml": return FileList(f, host);
            case "sceneuse": return SceneUse();
            case "cuslist": return CustomerList(f);
            case "addcustomer": return AddCustomer(f);
            case "ordergetcode": return OrderGetCode(f, host);
            case "orderadd": return OrderAdd(f);
            case "orderlist": return OrderList(f, host);
            case "orderinfo": return OrderInfo(f, host);
            case "orderdel": return OrderDelete(f);
            case "delproduct": return DeleteProduct(f);
            case "modify": return Modify(f);
            case "modifytel": return ModifyTel(f);
            case "uploadvr": return UploadVr(f, host);
            case "imagecode": return ImageCode(f);
            case "sendcode": return SendCode(f);
            case "feedback": return Feedback(f);
            case "productview": return ProductView(f);
        }
        return Text("-1*未知的请求");
    }

    // ---------------------------------------------------------------- file list and downloads

    /// <summary>a=rlistxml: the files of the brand, help, top-level scene and user folders, and the scene catalogue.</summary>
    static Reply FileList(FormData f, string host)
    {
        string brand = f.Text("brandid");
        string user = f.Text("username");
        if (!IsPlainName(brand) || brand == "help" || brand == "user" || brand == "scene" || !Directory.Exists(Path.Combine(appDir, brand)))
        {
            return Fail(404, "unknown brand");
        }
        XmlDocument doc = NewNote();
        doc.DocumentElement.SetAttribute("version", CurrentListVersion());
        foreach (string title in ListedTitles(brand, user))
        {
            XmlElement x = Add(doc.DocumentElement, "xml");
            x.SetAttribute("title", title);
            x.SetAttribute("url", host + "/f/" + EscapePath(title));
            x.SetAttribute("version", FileVersion(Path.Combine(appDir, title)));
        }
        foreach (XmlElement s in Scenes().DocumentElement.SelectNodes("scene"))
        {
            string name = s.GetAttribute("name");
            XmlElement x = Add(doc.DocumentElement, "scene");
            foreach (string attr in new[] { "id", "name", "src", "version", "text", "FunctionSpace", "SpaceStyle", "ProductCate" })
            {
                x.SetAttribute(attr, s.GetAttribute(attr));
            }
            x.SetAttribute("url", host + "/f/scene/" + Uri.EscapeDataString(name) + ".unity3d");
            x.SetAttribute("title", "scene/" + name + ".unity3d");
            foreach (string attr in new[] { "istour", "usenum", "area", "free" })
            {
                x.SetAttribute(attr, s.GetAttribute(attr));
            }
        }
        return Xml(doc);
    }

    /// <summary>Titles (relative to the app root, '/' separated) that the app keeps for this brand and user.</summary>
    static List<string> ListedTitles(string brand, string user)
    {
        List<string> titles = new List<string>();
        foreach (string file in Directory.GetFiles(Path.Combine(appDir, brand), "*", SearchOption.AllDirectories))
        {
            if (Path.GetFileName(file) != "zips.xml")
            {
                titles.Add(Title(file));
            }
        }
        titles.AddRange(TopFiles("help"));
        titles.AddRange(TopFiles("scene").Where(t => !t.EndsWith(".unity3d", StringComparison.Ordinal) && !t.EndsWith(".hx", StringComparison.Ordinal)));
        if (IsPlainName(user))
        {
            titles.AddRange(TopFiles("user/" + user));
        }
        titles.Sort(StringComparer.Ordinal);
        return titles;
    }

    static IEnumerable<string> TopFiles(string folder)
    {
        string dir = Path.Combine(appDir, folder);
        return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(Title) : Enumerable.Empty<string>();
    }

    static string Title(string file)
    {
        return file.Substring(appDir.Length + 1).Replace('\\', '/');
    }

    static string EscapePath(string title)
    {
        return string.Join("/", title.Split('/').Select(Uri.EscapeDataString));
    }

    static string FileVersion(string file)
    {
        using (MD5 md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", string.Empty).Substring(0, 8).ToLowerInvariant();
        }
    }

    /// <summary>The list version: a counter raised whenever any listed file or scene entry (use counts aside) changes.</summary>
    static string CurrentListVersion()
    {
        StringBuilder all = new StringBuilder();
        foreach (string file in Directory.GetFiles(appDir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
        {
            if (!file.EndsWith(".unity3d", StringComparison.Ordinal))
            {
                all.Append(Title(file)).Append('\t').Append(FileVersion(file)).Append('\n');
            }
        }
        foreach (XmlElement s in Scenes().DocumentElement.SelectNodes("scene"))
        {
            foreach (XmlAttribute a in s.Attributes)
            {
                if (a.Name != "usenum")
                {
                    all.Append(a.Name).Append('=').Append(a.Value).Append(' ');
                }
            }
            all.Append('\n');
        }
        string hash;
        using (MD5 md5 = MD5.Create())
        {
            hash = BitConverter.ToString(md5.ComputeHash(Utf8.GetBytes(all.ToString()))).Replace("-", string.Empty);
        }
        XmlDocument state = LoadState("version.xml");
        XmlElement root = state.DocumentElement;
        if (root.GetAttribute("hash") != hash)
        {
            int n;
            int.TryParse(root.GetAttribute("version"), out n);
            root.SetAttribute("version", (n + 1).ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("hash", hash);
            SaveState(state, "version.xml");
        }
        return root.GetAttribute("version");
    }

    /// <summary>GET /f/&lt;title&gt;: a file of the app tree; a scene bundle download counts as one use of the scene.</summary>
    static Reply Download(string title)
    {
        string file = InsideApp(title);
        if (file == null || !File.Exists(file))
        {
            return Fail(404, "not found");
        }
        if (title.StartsWith("scene/", StringComparison.Ordinal) && title.EndsWith(".unity3d", StringComparison.Ordinal))
        {
            XmlDocument scenes = Scenes();
            XmlElement s = FindScene(scenes, Path.GetFileNameWithoutExtension(title));
            if (s != null)
            {
                s.SetAttribute("usenum", (ToInt(s.GetAttribute("usenum")) + 1).ToString(CultureInfo.InvariantCulture));
                SaveXml(scenes, Path.Combine(dataDir, "scenes.xml"));
            }
        }
        return FileReply(file);
    }

    static string InsideApp(string relative)
    {
        if (relative.Length == 0 || relative.Contains("\\"))
        {
            return null;
        }
        string full = Path.GetFullPath(Path.Combine(appDir, relative));
        return full.StartsWith(appDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
    }

    // ---------------------------------------------------------------- scenes

    static XmlDocument Scenes()
    {
        return LoadXml(Path.Combine(dataDir, "scenes.xml"));
    }

    static XmlElement FindScene(XmlDocument scenes, string name)
    {
        foreach (XmlElement s in scenes.DocumentElement.SelectNodes("scene"))
        {
            if (s.GetAttribute("name") == name)
            {
                return s;
            }
        }
        return null;
    }

    /// <summary>a=sceneuse: the stored use count of every scene.</summary>
    static Reply SceneUse()
    {
        XmlDocument doc = NewNote();
        foreach (XmlElement s in Scenes().DocumentElement.SelectNodes("scene"))
        {
            XmlElement x = Add(doc.DocumentElement, "s");
            x.SetAttribute("id", s.GetAttribute("id"));
            x.SetAttribute("usenum", s.GetAttribute("usenum"));
        }
        return Xml(doc);
    }

    /// <summary>Writes app/scene/&lt;name&gt;.unity3d for each catalogue scene whose bundle is missing or of another version.</summary>
    static void MakeBundles()
    {
        string sceneDir = Path.Combine(appDir, "scene");
        Directory.CreateDirectory(sceneDir);
        foreach (XmlElement s in Scenes().DocumentElement.SelectNodes("scene"))
        {
            string name = s.GetAttribute("name");
            string file = Path.Combine(sceneDir, name + ".unity3d");
            byte[] version = Utf8.GetBytes(s.GetAttribute("version"));
            if (File.Exists(file))
            {
                byte[] old = File.ReadAllBytes(file);
                if (old.Length >= 4 + version.Length && BitConverter.ToInt32(old, 0) == version.Length && old.Skip(4).Take(version.Length).SequenceEqual(version))
                {
                    continue;
                }
            }
            XmlDocument bundle = new XmlDocument();
            XmlElement root = bundle.CreateElement("Scene");
            root.SetAttribute("name", name);
            bundle.AppendChild(root);
            Add(root, "GameObject").SetAttribute("name", "Root");
            byte[] content = Utf8.GetBytes(root.OuterXml);
            using (MemoryStream packed = new MemoryStream())
            {
                byte[] length = BitConverter.GetBytes(version.Length);
                if (!BitConverter.IsLittleEndian) Array.Reverse(length);
                packed.Write(length, 0, 4);
                packed.Write(version, 0, version.Length);
                packed.Write(content, 0, content.Length);
                File.WriteAllBytes(file, packed.ToArray());
            }
        }
    }

    // ---------------------------------------------------------------- customers

    /// <summary>a=cuslist: every customer the user added.</summary>
    static Reply CustomerList(FormData f)
    {
        string user = f.Text("username");
        XmlDocument doc = NewNote();
        foreach (XmlElement c in LoadState("customers.xml").DocumentElement.SelectNodes("c"))
        {
            if (c.GetAttribute("username") == user)
            {
                XmlElement x = Add(doc.DocumentElement, "c");
                foreach (string attr in new[] { "id", "title", "phone", "address" })
                {
                    x.SetAttribute(attr, c.GetAttribute(attr));
                }
            }
        }
        return Xml(doc);
    }

    /// <summary>a=addcustomer: appends {id, name, phone, address} to the user's customers.</summary>
    static Reply AddCustomer(FormData f)
    {
        string user = f.Text("username");
        string name = f.Text("customername").Trim();
        if (user.Length == 0)
        {
            return Text("-1*用户未登录");
        }
        if (name.Length == 0)
        {
            return Text("-1*客户姓名不能为空");
        }
        XmlDocument doc = LoadState("customers.xml");
        XmlElement c = Add(doc.DocumentElement, "c");
        c.SetAttribute("id", NextId(doc));
        c.SetAttribute("username", user);
        c.SetAttribute("title", name);
        c.SetAttribute("phone", f.Text("customerphone"));
        c.SetAttribute("address", f.Text("customeraddress"));
        SaveState(doc, "customers.xml");
        return Text("1");
    }

    // ---------------------------------------------------------------- order QR codes and the address form

    /// <summary>a=ordergetcode: a fresh QR id with its address and binding URLs, and the user's price ratio.</summary>
    static Reply OrderGetCode(FormData f, string host)
    {
        string user = f.Text("username");
        if (user.Length == 0)
        {
            return Text("-1*用户未登录");
        }
        XmlDocument doc = LoadState("qrcodes.xml");
        XmlElement q = Add(doc.DocumentElement, "q");
        string id = "Q" + NextId(doc) + Guid.NewGuid().ToString("N").Substring(0, 6);
        q.SetAttribute("id", id);
        q.SetAttribute("username", user);
        q.SetAttribute("uuid", f.Text("uuid"));
        q.SetAttribute("time", Now());
        SaveState(doc, "qrcodes.xml");
        string ratio = User(LoadState("users.xml"), user, false)?.GetAttribute("priceratio");
        if (string.IsNullOrEmpty(ratio))
        {
            ratio = "1";
        }
        return Text("1*" + host + "/bind?id=" + id + "*" + host + "/addr?id=" + id + "*" + id + "*" + ratio);
    }

    // The element of that kind whose id attribute is id, or null.
    static XmlElement ById(XmlDocument doc, string element, string id)
    {
        return doc.DocumentElement.SelectNodes(element).Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("id") == id);
    }

    /// <summary>addUrl: GET = the phone's address form; a POST of that form stores the address;
    /// the app's POST (username [+ type=rzt]) gets "" or the stored address.</summary>
    static Reply AddressUrl(string method, FormData f)
    {
        XmlDocument doc = LoadState("qrcodes.xml");
        XmlElement q = ById(doc, "q", f.Text("id"));
        if (q == null)
        {
            return Fail(404, "unknown code");
        }
        string action = "/addr?id=" + Uri.EscapeDataString(q.GetAttribute("id"));
        if (method == "POST" && f.Has("address"))
        {
            if (f.Text("name").Trim().Length == 0 || f.Text("address").Trim().Length == 0)
            {
                return Page("<p>请填写姓名和地址。</p>" + AddressForm(action, f.Text("name"), f.Text("tel"), f.Text("address"), f.Text("rem")));
            }
            q.SetAttribute("name", f.Text("name").Trim());
            q.SetAttribute("tel", f.Text("tel").Trim());
            q.SetAttribute("address", f.Text("address").Trim());
            q.SetAttribute("rem", f.Text("rem").Trim());
            q.SetAttribute("stored", "1");
            SaveState(doc, "qrcodes.xml");
            return Page("<p>地址已提交。</p>");
        }
        if (method == "POST")
        {
            if (f.Text("type") == "rzt")
            {
                foreach (string attr in new[] { "name", "tel", "address", "rem", "stored" })
                {
                    q.RemoveAttribute(attr);
                }
                SaveState(doc, "qrcodes.xml");
                return Text(string.Empty);
            }
            if (q.GetAttribute("stored") != "1" || (f.Has("username") && f.Text("username") != q.GetAttribute("username")))
            {
                return Text(string.Empty);
            }
            XmlDocument reply = NewNote();
            XmlElement x = Add(reply.DocumentElement, "xml");
            foreach (string attr in new[] { "name", "tel", "address", "rem" })
            {
                x.SetAttribute(attr, q.GetAttribute(attr));
            }
            return Xml(reply);
        }
        return Page(AddressForm(action, q.GetAttribute("name"), q.GetAttribute("tel"), q.GetAttribute("address"), q.GetAttribute("rem")));
    }

    static string AddressForm(string action, string name, string tel, string address, string rem)
    {
        return "<h1>填写收货信息</h1><form method=\"post\" action=\"" + Html(action) + "\">"
            + "<p>姓名 <input name=\"name\" value=\"" + Html(name) + "\"></p>"
            + "<p>电话 <input name=\"tel\" value=\"" + Html(tel) + "\"></p>"
            + "<p>地址 <input name=\"address\" value=\"" + Html(address) + "\"></p>"
            + "<p>备注 <input name=\"rem\" value=\"" + Html(rem) + "\"></p>"
            + "<p><button type=\"submit\">提交</button></p></form>";
    }

    /// <summary>bindingUrl: a page naming the code and its user (the app only shows it as a QR code).</summary>
    static Reply BindingPage(FormData f)
    {
        XmlElement q = ById(LoadState("qrcodes.xml"), "q", f.Text("id"));
        if (q == null)
        {
            return Fail(404, "unknown code");
        }
        return Page("<h1>订单码 " + Html(q.GetAttribute("id")) + "</h1><p>用户：" + Html(q.GetAttribute("username")) + "</p>");
    }

    // ---------------------------------------------------------------- orders

    /// <summary>a=orderadd: stores the order with its post image and paving.xml; replies 1*orderNumber.</summary>
    static Reply OrderAdd(FormData f)
    {
        string user = f.Text("username");
        if (user.Length == 0)
        {
            return Text("-1*用户未登录");
        }
        if (f.Text("pro").Trim().Length == 0)
        {
            return Text("-1*订单中没有产品");
        }
        XmlDocument doc = LoadState("orders.xml");
        XmlElement o = Add(doc.DocumentElement, "order");
        string id = NextId(doc);
        o.SetAttribute("id", id);
        o.SetAttribute("orderid", "DD" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + id.PadLeft(4, '0'));
        o.SetAttribute("time", Now());
        o.SetAttribute("state", "0");
        o.SetAttribute("paid", "0.00");
        o.SetAttribute("kind", f.Has("producttype") ? "item" : "plan");
        foreach (string field in OrderFields)
        {
            o.SetAttribute(field, f.Text(field));
        }
        foreach (string field in new[] { "shipping", "other", "logistics", "anzhuang", "panel", "total" })
        {
            if (o.GetAttribute(field).Length == 0)
            {
                o.SetAttribute(field, "0");
            }
        }
        string folder = Path.Combine(stateDir, "orders", id);
        Directory.CreateDirectory(folder);
        byte[] post = f.Bytes("post");
        if (post != null && post.Length > 0)
        {
            File.WriteAllBytes(Path.Combine(folder, "post.jpg"), post);
        }
        byte[] paving = f.Bytes("paving");
        if (paving != null && paving.Length > 0)
        {
            File.WriteAllBytes(Path.Combine(folder, "paving.xml"), paving);
        }
        SaveState(doc, "orders.xml");
        return Text("1*" + o.GetAttribute("orderid"));
    }


    static bool HasOrderFile(XmlElement o, string name)
    {
        return File.Exists(Path.Combine(stateDir, "orders", o.GetAttribute("id"), name));
    }

    /// <summary>a=orderlist: the user's orders, newest first, filtered by state and search text.</summary>
    static Reply OrderList(FormData f, string host)
    {
        string user = f.Text("username");
        string state = f.Text("state");
        string select = f.Text("select").Trim();
        XmlDocument doc = NewNote();
        List<XmlElement> orders = LoadState("orders.xml").DocumentElement.SelectNodes("order").Cast<XmlElement>().ToList();
        orders.Reverse();
        foreach (XmlElement o in orders)
        {
            if (o.GetAttribute("username") != user || (state != "all" && state != o.GetAttribute("state")))
            {
                continue;
            }
            if (select.Length > 0 && !new[] { "orderid", "sname", "stel", "saddress", "remaks" }.Any(a => o.GetAttribute(a).Contains(select)))
            {
                continue;
            }
            string id = o.GetAttribute("id");
            bool post = HasOrderFile(o, "post.jpg");
            XmlElement x = Add(doc.DocumentElement, "order");
            x.SetAttribute("id", id);
            x.SetAttribute("orderid", o.GetAttribute("orderid"));
            x.SetAttribute("time", o.GetAttribute("time"));
            x.SetAttribute("total", o.GetAttribute("total"));
            x.SetAttribute("paid", o.GetAttribute("paid"));
            x.SetAttribute("state", o.GetAttribute("state"));
            x.SetAttribute("shipping", o.GetAttribute("shipping"));
            x.SetAttribute("remaks", o.GetAttribute("remaks"));
            x.SetAttribute("minthumb", post ? host + "/order/" + id + "/min.jpg" : string.Empty);
            x.SetAttribute("thumb", post ? host + "/order/" + id + "/post.jpg" : string.Empty);
            x.SetAttribute("username", o.GetAttribute("sname"));
            x.SetAttribute("phone", o.GetAttribute("stel"));
            x.SetAttribute("address", o.GetAttribute("saddress"));
            x.SetAttribute("jswidth", o.GetAttribute("jswidth"));
            x.SetAttribute("jsheight", o.GetAttribute("jsheight"));
            x.SetAttribute("jstotal", o.GetAttribute("jstotal"));
        }
        return Xml(doc);
    }

    /// <summary>a=orderinfo: the order's product rows and fees; HTTP 404 for an unknown id.</summary>
    static Reply OrderInfo(FormData f, string host)
    {
        XmlElement o = ById(LoadState("orders.xml"), "order", f.Text("id"));
        if (o == null)
        {
            return Fail(404, "unknown order");
        }
        string id = o.GetAttribute("id");
        XmlDocument doc = NewNote();
        doc.DocumentElement.SetAttribute("otype", "1");
        decimal products = 0;
        foreach (string row in o.GetAttribute("pro").Split('$'))
        {
            if (row.Length == 0)
            {
                continue;
            }
            string[] p = row.Split('*');
            Func<int, string> part = i => i < p.Length ? p[i] : string.Empty;
            string price = part(3).Length > 0 ? part(3) : "0.00";
            products += ToDecimal(price);
            XmlElement x = Add(doc.DocumentElement, "pro");
            x.SetAttribute("proid", part(0));
            x.SetAttribute("scene_number", part(1));
            x.SetAttribute("position", part(2));
            x.SetAttribute("remaks", part(4));
            x.SetAttribute("price", price);
        }
        decimal light = ToDecimal(o.GetAttribute("total")) - products - ToDecimal(o.GetAttribute("other"));
        if (o.GetAttribute("kind") != "item")
        {
            light -= ToDecimal(o.GetAttribute("logistics")) + ToDecimal(o.GetAttribute("anzhuang"));
        }
        XmlElement xml = Add(doc.DocumentElement, "xml");
        xml.SetAttribute("url", host + "/order?id=" + id);
        xml.SetAttribute("other", o.GetAttribute("other"));
        xml.SetAttribute("logistics", o.GetAttribute("logistics"));
        xml.SetAttribute("anzhuang", o.GetAttribute("anzhuang"));
        xml.SetAttribute("remaks", o.GetAttribute("remaks"));
        xml.SetAttribute("panel", o.GetAttribute("panel"));
        xml.SetAttribute("dbprice", (o.GetAttribute("panel") == "1" ? Math.Max(light, 0) : 0).ToString("0.00", CultureInfo.InvariantCulture));
        if (HasOrderFile(o, "paving.xml"))
        {
            xml.SetAttribute("paving", host + "/order/" + id + "/paving.xml");
        }
        return Xml(doc);
    }

    /// <summary>a=orderdel: removes one of the user's orders (states 0, 1 and 7 only) with its files.</summary>
    static Reply OrderDelete(FormData f)
    {
        XmlDocument doc = LoadState("orders.xml");
        XmlElement o = ById(doc, "order", f.Text("id"));
        if (o == null || o.GetAttribute("username") != f.Text("username"))
        {
            return Text("-1*订单不存在");
        }
        string state = o.GetAttribute("state");
        if (state != "0" && state != "1" && state != "7")
        {
            return Text("-1*该订单不能删除");
        }
        o.ParentNode.RemoveChild(o);
        SaveState(doc, "orders.xml");
        string folder = Path.Combine(stateDir, "orders", o.GetAttribute("id"));
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        return Text("1");
    }

    /// <summary>GET /order/&lt;id&gt;/min.jpg|post.jpg (the stored post image) and /order/&lt;id&gt;/paving.xml.</summary>
    static Reply OrderFile(string rest)
    {
        string[] p = rest.Split('/');
        if (p.Length != 2 || ById(LoadState("orders.xml"), "order", p[0]) == null)
        {
            return Fail(404, "not found");
        }
        string folder = Path.Combine(stateDir, "orders", p[0]);
        switch (p[1])
        {
            case "min.jpg":
            case "post.jpg":
                return FileReply(Path.Combine(folder, "post.jpg"));
            case "paving.xml":
                return FileReply(Path.Combine(folder, "paving.xml"));
        }
        return Fail(404, "not found");
    }

    /// <summary>orderinfo url (opened in the browser with &amp;uid=): a page with the order.</summary>
    static Reply OrderPage(FormData f, string host)
    {
        XmlElement o = ById(LoadState("orders.xml"), "order", f.Text("id"));
        if (o == null)
        {
            return Fail(404, "unknown order");
        }
        StringBuilder b = new StringBuilder();
        b.Append("<h1>订单 ").Append(Html(o.GetAttribute("orderid"))).Append("</h1><p>下单时间：").Append(Html(o.GetAttribute("time")))
         .Append("</p><p>客户：").Append(Html(o.GetAttribute("sname"))).Append(" ").Append(Html(o.GetAttribute("stel")))
         .Append("</p><p>地址：").Append(Html(o.GetAttribute("saddress"))).Append("</p><p>合计：").Append(Html(o.GetAttribute("total")))
         .Append("</p><table border=\"1\"><tr><th>产品</th><th>场景</th><th>位置</th><th>价格</th><th>备注</th></tr>");
        foreach (string row in o.GetAttribute("pro").Split('$').Where(r => r.Length > 0))
        {
            b.Append("<tr>");
            foreach (string cell in row.Split('*'))
            {
                b.Append("<td>").Append(Html(cell)).Append("</td>");
            }
            b.Append("</tr>");
        }
        b.Append("</table>");
        if (HasOrderFile(o, "post.jpg"))
        {
            b.Append("<p><img src=\"").Append(host).Append("/order/").Append(o.GetAttribute("id")).Append("/post.jpg\"></p>");
        }
        return Page(b.ToString());
    }

    // ---------------------------------------------------------------- products

    /// <summary>a=delproduct: drops a user product from products_content.xml and its images from the file list.</summary>
    static Reply DeleteProduct(FormData f)
    {
        string user = f.Text("name");
        string id = f.Text("id");
        string folder = Path.Combine(appDir, "user", user);
        string file = Path.Combine(folder, "products_content.xml");
        if (!IsPlainName(user) || !File.Exists(file))
        {
            return Text("-1*产品不存在");
        }
        XmlDocument doc = LoadXml(file);
        XmlElement product = doc.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("cid") == id);
        if (id.Length == 0 || product == null)
        {
            return Text("-1*产品不存在");
        }
        product.ParentNode.RemoveChild(product);
        SaveXml(doc, file);
        foreach (string attr in new[] { "src", "puthumb" })
        {
            string image = IsPlainName(product.GetAttribute(attr)) ? Path.Combine(folder, product.GetAttribute(attr)) : null;
            if (image != null && File.Exists(image))
            {
                File.Delete(image);
            }
        }
        return Text("1");
    }

    /// <summary>Finds a product's paving image (brand products.xml, then user products) as a title under the app root.</summary>
    static string ProductImageTitle(string id, out string caption)
    {
        caption = id;
        foreach (string brandDir in Directory.GetDirectories(appDir))
        {
            string brand = Path.GetFileName(brandDir);
            string file = Path.Combine(brandDir, "products.xml");
            if (brand == "help" || brand == "user" || brand == "scene" || !File.Exists(file))
            {
                continue;
            }
            foreach (XmlElement p in LoadXml(file).DocumentElement.SelectNodes("product"))
            {
                if (p.GetAttribute("id") == id)
                {
                    caption = p.GetAttribute("title");
                    string image = p.GetAttribute("putieimage").Length > 0 ? p.GetAttribute("putieimage") : p.GetAttribute("bigimage");
                    return image.Length > 0 ? brand + "/" + image : null;
                }
            }
        }
        string users = Path.Combine(appDir, "user");
        if (Directory.Exists(users))
        {
            foreach (string userDir in Directory.GetDirectories(users))
            {
                string file = Path.Combine(userDir, "products_content.xml");
                if (!File.Exists(file))
                {
                    continue;
                }
                foreach (XmlElement p in LoadXml(file).DocumentElement.ChildNodes.OfType<XmlElement>())
                {
                    if (p.GetAttribute("cid") == id && p.GetAttribute("src").Length > 0)
                    {
                        return "user/" + Path.GetFileName(userDir) + "/" + p.GetAttribute("src");
                    }
                }
            }
        }
        return null;
    }

    /// <summary>Product QR link /qr?id=X: with type=peizhuanbao the image URL as plain text ("" if unknown), else a product page.</summary>
    static Reply ProductQr(FormData f, string host)
    {
        string caption;
        string title = ProductImageTitle(f.Text("id").Trim(), out caption);
        string url = title != null && File.Exists(Path.Combine(appDir, title)) ? host + "/f/" + EscapePath(title) : null;
        if (f.Text("type") == "peizhuanbao")
        {
            return Text(url ?? string.Empty);
        }
        if (url == null)
        {
            return Fail(404, "unknown product");
        }
        return Page("<h1>" + Html(caption) + "</h1><p><img src=\"" + Html(url) + "\"></p>");
    }

    /// <summary>a=productview (SendMessageToServer.SendProductMessage): counts a product view; replies 1.</summary>
    static Reply ProductView(FormData f)
    {
        string id = f.Text("id").Trim();
        if (id.Length == 0)
        {
            return Text("-1*缺少产品编号");
        }
        XmlDocument doc = LoadState("views.xml");
        XmlElement v = ById(doc, "v", id);
        if (v == null)
        {
            v = Add(doc.DocumentElement, "v");
            v.SetAttribute("id", id);
        }
        v.SetAttribute("count", (ToInt(v.GetAttribute("count")) + 1).ToString(CultureInfo.InvariantCulture));
        SaveState(doc, "views.xml");
        return Text("1");
    }

    // ---------------------------------------------------------------- user profile

    static XmlElement User(XmlDocument users, string name, bool create)
    {
        XmlElement u = users.DocumentElement.SelectNodes("user").Cast<XmlElement>().FirstOrDefault(e => e.GetAttribute("name") == name);
        if (u == null && create)
        {
            u = Add(users.DocumentElement, "user");
            u.SetAttribute("name", name);
        }
        return u;
    }

    /// <summary>a=modify: stores nickname (when sent) and sex.</summary>
    static Reply Modify(FormData f)
    {
        string name = f.Text("name");
        string sex = f.Text("xingbie");
        if (name.Length == 0 || (sex != "男" && sex != "女" && sex != string.Empty))
        {
            return Text("-1");
        }
        XmlDocument users = LoadState("users.xml");
        XmlElement u = User(users, name, true);
        if (f.Has("nickname"))
        {
            u.SetAttribute("nickname", f.Text("nickname"));
        }
        u.SetAttribute("sex", sex);
        SaveState(users, "users.xml");
        return Text("1");
    }

    /// <summary>a=sendcode (ImageCodeView): "sends" an SMS code to tel (printed, and kept for /sms); replies 1*verificationId.</summary>
    static Reply SendCode(FormData f)
    {
        string tel = f.Text("tel").Trim();
        if (tel.Length == 0)
        {
            return Text("-1*请输入手机号");
        }
        XmlDocument images = LoadState("imagecodes.xml");
        XmlElement image = images.DocumentElement.SelectNodes("code").Cast<XmlElement>().LastOrDefault(e => e.GetAttribute("tel") == tel);
        if (image == null || image.GetAttribute("code") != f.Text("imagecode").Trim())
        {
            return Text("-1*图形验证码错误");
        }
        image.ParentNode.RemoveChild(image);
        SaveState(images, "imagecodes.xml");
        XmlDocument doc = LoadState("codes.xml");
        XmlElement c = Add(doc.DocumentElement, "code");
        string id = NextId(doc);
        string code = Rng.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
        c.SetAttribute("id", id);
        c.SetAttribute("tel", tel);
        c.SetAttribute("coutrycode", f.Text("coutrycode"));
        c.SetAttribute("code", code);
        c.SetAttribute("time", Now());
        SaveState(doc, "codes.xml");
        Console.WriteLine("SMS to " + f.Text("coutrycode") + " " + tel + ": code " + code + " (id " + id + ")");
        return Text("1*" + id);
    }

    /// <summary>a=imagecode (ImageCodeView): a new 4-digit picture code for tel, kept until sendcode checks it; replies a PNG.</summary>
    static Reply ImageCode(FormData f)
    {
        string code = Rng.Next(1000, 10000).ToString(CultureInfo.InvariantCulture);
        XmlDocument doc = LoadState("imagecodes.xml");
        XmlElement c = Add(doc.DocumentElement, "code");
        c.SetAttribute("tel", f.Text("tel").Trim());
        c.SetAttribute("code", code);
        SaveState(doc, "imagecodes.xml");
        Console.WriteLine("Picture code for " + f.Text("tel").Trim() + ": " + code);
        return new Reply(200, "image/png", DigitsPng(code));
    }

    // Draws digits from 3x5 dot patterns (no font needed), 8 pixels a dot.
    static byte[] DigitsPng(string digits)
    {
        string[] glyphs = { "111101101101111", "010110010010111", "111001111100111", "111001111001111", "101101111001001", "111100111001111", "111100111101111", "111001001001001", "111101111101111", "111101111001111" };
        using (var bmp = new System.Drawing.Bitmap(digits.Length * 32 + 8, 56))
        {
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            {
                g.Clear(System.Drawing.Color.White);
                for (int i = 0; i < digits.Length; i++)
                    for (int dot = 0; dot < 15; dot++)
                        if (glyphs[digits[i] - '0'][dot] == '1')
                            g.FillRectangle(System.Drawing.Brushes.Black, 8 + i * 32 + dot % 3 * 8, 8 + dot / 3 * 8, 8, 8);
            }
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }

    /// <summary>a=feedback (FeedbackController): stores the user's text; replies 1.</summary>
    static Reply Feedback(FormData f)
    {
        if (f.Text("content").Trim().Length == 0)
        {
            return Text("-1*请填写反馈内容");
        }
        XmlDocument doc = LoadState("feedback.xml");
        XmlElement e = Add(doc.DocumentElement, "feedback");
        e.SetAttribute("username", f.Text("username"));
        e.SetAttribute("time", Now());
        e.InnerText = f.Text("content");
        SaveState(doc, "feedback.xml");
        return Text("1");
    }

    /// <summary>GET /sms?tel=: the last code sent to that phone (the stand-in phone's inbox), "" if none.</summary>
    static Reply SmsInbox(FormData f)
    {
        XmlElement last = LoadState("codes.xml").DocumentElement.SelectNodes("code").Cast<XmlElement>().LastOrDefault(e => e.GetAttribute("tel") == f.Text("tel").Trim());
        return Text(last == null ? string.Empty : last.GetAttribute("code"));
    }

    /// <summary>a=modifytel: checks the code against the id issued by sendcode for that phone, then stores the phone.</summary>
    static Reply ModifyTel(FormData f)
    {
        string name = f.Text("name");
        string tel = f.Text("tel").Trim();
        XmlDocument codes = LoadState("codes.xml");
        XmlElement c = ById(codes, "code", f.Text("VerificationId"));
        if (name.Length == 0 || tel.Length == 0 || c == null || c.GetAttribute("used") == "1" || c.GetAttribute("tel") != tel || c.GetAttribute("code") != f.Text("VerificationCode").Trim())
        {
            return Text("-1");
        }
        c.SetAttribute("used", "1");
        SaveState(codes, "codes.xml");
        XmlDocument users = LoadState("users.xml");
        XmlElement u = User(users, name, true);
        u.SetAttribute("tel", tel);
        u.SetAttribute("coutrycode", f.Text("coutrycode"));
        SaveState(users, "users.xml");
        return Text("1");
    }

    // ---------------------------------------------------------------- VR panoramas

    /// <summary>a=uploadvr: stores the six faces and the paving text; replies 1*url of the panorama page.</summary>
    static Reply UploadVr(FormData f, string host)
    {
        string user = f.Text("userid");
        if (user.Length == 0)
        {
            return Text("-1*用户未登录");
        }
        foreach (string face in Faces)
        {
            byte[] b = f.Bytes(face);
            if (b == null || b.Length == 0)
            {
                return Text("-1*全景图片不完整");
            }
        }
        XmlDocument doc = LoadState("vr.xml");
        XmlElement v = Add(doc.DocumentElement, "vr");
        string id = NextId(doc);
        v.SetAttribute("id", id);
        v.SetAttribute("userid", user);
        v.SetAttribute("brandid", f.Text("brandid"));
        v.SetAttribute("scenenumber", f.Text("scenenumber"));
        v.SetAttribute("time", Now());
        string folder = Path.Combine(stateDir, "vr", id);
        Directory.CreateDirectory(folder);
        foreach (string face in Faces)
        {
            File.WriteAllBytes(Path.Combine(folder, face + ".jpg"), f.Bytes(face));
        }
        if (f.Has("paving"))
        {
            File.WriteAllBytes(Path.Combine(folder, "paving.xml"), f.Bytes("paving"));
        }
        SaveState(doc, "vr.xml");
        return Text("1*" + host + "/vr?id=" + id);
    }

    /// <summary>uploadvr url: a page showing the six stored faces.</summary>
    static Reply VrPage(FormData f)
    {
        XmlElement v = ById(LoadState("vr.xml"), "vr", f.Text("id"));
        if (v == null)
        {
            return Fail(404, "unknown panorama");
        }
        string id = v.GetAttribute("id");
        StringBuilder b = new StringBuilder("<h1>全景 " + Html(v.GetAttribute("scenenumber")) + "</h1>");
        foreach (string face in Faces)
        {
            b.Append("<figure><img src=\"/vr/").Append(id).Append('/').Append(face).Append(".jpg\" width=\"256\"><figcaption>").Append(face).Append("</figcaption></figure>");
        }
        if (File.Exists(Path.Combine(stateDir, "vr", id, "paving.xml")))
        {
            b.Append("<p><a href=\"/vr/").Append(id).Append("/paving.xml\">paving.xml</a></p>");
        }
        return Page(b.ToString());
    }

    /// <summary>GET /vr/&lt;id&gt;/&lt;face&gt;.jpg and /vr/&lt;id&gt;/paving.xml.</summary>
    static Reply VrFile(string rest)
    {
        string[] p = rest.Split('/');
        if (p.Length != 2 || !IsPlainName(p[0]) || !(p[1] == "paving.xml" || Faces.Any(face => face + ".jpg" == p[1])))
        {
            return Fail(404, "not found");
        }
        return FileReply(Path.Combine(stateDir, "vr", p[0], p[1]));
    }

    // ---------------------------------------------------------------- storage helpers

    /// <summary>On first start (no scenes.xml yet) copies the Seed folder shipped next to the exe into dataDir.</summary>
    static void CopySeed()
    {
        if (File.Exists(Path.Combine(dataDir, "scenes.xml")))
        {
            return;
        }
        string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Seed");
        foreach (string file in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(dataDir, file.Substring(seed.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (!File.Exists(target))
            {
                File.Copy(file, target);
            }
        }
    }

    static XmlDocument LoadXml(string file)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(file);
        return doc;
    }

    static void SaveXml(XmlDocument doc, string file)
    {
        XmlWriterSettings settings = new XmlWriterSettings { Encoding = Utf8, Indent = true };
        string temp = file + ".tmp";
        using (XmlWriter w = XmlWriter.Create(temp, settings))
        {
            doc.Save(w);
        }
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        File.Move(temp, file);
    }

    static XmlDocument LoadState(string name)
    {
        string file = Path.Combine(stateDir, name);
        return File.Exists(file) ? LoadXml(file) : NewNote();
    }

    static void SaveState(XmlDocument doc, string name)
    {
        SaveXml(doc, Path.Combine(stateDir, name));
    }

    static XmlDocument NewNote()
    {
        XmlDocument doc = new XmlDocument();
        doc.AppendChild(doc.CreateElement("note"));
        return doc;
    }

    static XmlElement Add(XmlElement parent, string name)
    {
        XmlElement e = parent.OwnerDocument.CreateElement(name);
        parent.AppendChild(e);
        return e;
    }

    /// <summary>Next value of the root's "next" counter (1, 2, ...).</summary>
    static string NextId(XmlDocument doc)
    {
        int n = Math.Max(ToInt(doc.DocumentElement.GetAttribute("next")), 1);
        doc.DocumentElement.SetAttribute("next", (n + 1).ToString(CultureInfo.InvariantCulture));
        return n.ToString(CultureInfo.InvariantCulture);
    }

    static bool IsPlainName(string name)
    {
        return !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.IndexOfAny(new[] { '/', '\\' }) < 0;
    }

    static int ToInt(string s)
    {
        int n;
        return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
    }

    static decimal ToDecimal(string s)
    {
        decimal d;
        return decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    static string Now()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    static string Html(string text)
    {
        return (text ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
    }
}
