// Stand-in for the Unity engine: WWW (real HTTP on a worker thread, file:// reads the local file) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's WWW, this stub has no progress, uploadProgress or responseHeaders, and no
    /// constructor that takes raw post data or request headers; only a URL, with or without a
    /// WWWForm, can be given.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly object sync = new object();
        bool m_Done;
        string m_Error;
        byte[] m_Bytes;
        HttpWebRequest m_Request;
        bool m_Disposed;

        static WWW()
        {
            if (ServicePointManager.DefaultConnectionLimit < 16) ServicePointManager.DefaultConnectionLimit = 16;
        }

        public WWW(string url) : this(url, null) { }

        // The request starts here: GET without a form, POST with one.
        public WWW(string url, WWWForm form)
        {
            byte[] body = null;
            string contentType = null;
            if (form != null) body = form.Encode(out contentType);
            Thread t = new Thread(() => Run(url, body, contentType));
            t.IsBackground = true;
            t.Name = "WWW";
            t.Start();
        }

        public bool isDone { get { lock (sync) return m_Done; } }

        public override bool keepWaiting { get { return !isDone; } }

        // Null on success (and while running); a message on failure or an HTTP error status.
        public string error { get { lock (sync) return m_Done ? m_Error : null; } }

        public byte[] bytes
        {
            get { lock (sync) return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }

        // Each read decodes the body into a new readable texture (8x8 placeholder when it is no image).
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(8, 8, TextureFormat.RGB24, false);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void Dispose()
        {
            HttpWebRequest req;
            lock (sync)
            {
                m_Disposed = true;
                req = m_Request;
            }
            if (req != null)
            {
                try { req.Abort(); } catch (Exception) { }
            }
        }

        void Finish(byte[] data, string err)
        {
            lock (sync)
            {
                m_Bytes = data;
                m_Error = err;
                m_Request = null;
                m_Done = true;
            }
        }

        void Run(string target, byte[] body, string contentType)
        {
            try
            {
                if (target != null && target.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string raw = target.Substring(7);
                    string path = Uri.UnescapeDataString(raw);
                    if (!File.Exists(path) && raw.Contains("+")) path = Uri.UnescapeDataString(raw.Replace("+", " "));
                    if (!File.Exists(path)) { Finish(null, "Couldn't open file " + path); return; }
                    Finish(File.ReadAllBytes(path), null);
                    return;
                }
                Uri uri = new Uri(target);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
                if (uri.IsLoopback) req.Proxy = null;
                req.Method = body != null ? "POST" : "GET";
                req.Timeout = 100000;
                req.ReadWriteTimeout = 100000;
                lock (sync)
                {
                    if (m_Disposed) { m_Done = true; m_Error = "Request aborted"; return; }
                    m_Request = req;
                }
                if (body != null)
                {
                    req.ContentType = contentType;
                    req.ContentLength = body.Length;
                    using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    byte[] data = ReadAll(resp);
                    int code = (int)resp.StatusCode;
                    Finish(data, code >= 200 && code < 300 ? null : code + " " + resp.StatusDescription);
                }
            }
            catch (WebException e)
            {
                HttpWebResponse resp = e.Response as HttpWebResponse;
                if (resp != null)
                {
                    byte[] data = null;
                    try { data = ReadAll(resp); } catch (Exception) { }
                    string err = (int)resp.StatusCode + " " + resp.StatusDescription;
                    resp.Close();
                    Finish(data, err);
                }
                else Finish(null, string.IsNullOrEmpty(e.Message) ? "Network error" : e.Message);
            }
            catch (Exception e)
            {
                Finish(null, string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message);
            }
        }

        static byte[] ReadAll(HttpWebResponse resp)
        {
            using (Stream s = resp.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                if (s != null) s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// Unlike Unity's WWWForm, this stub has no AddField overload for an int, no mimeType argument
    /// to AddBinaryData, and no public data or headers properties; the body is built only when WWW
    /// calls Encode.
    /// </summary>
    public class WWWForm
    {
        class Part
        {
            public string Name;
            public byte[] Data;
            public string FileName;
            public string MimeType;
        }

        readonly List<Part> parts = new List<Part>();
        bool hasBinary;

        public void AddField(string fieldName, string value)
        {
            parts.Add(new Part { Name = fieldName, Data = Encoding.UTF8.GetBytes(value ?? "") });
        }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            contents = contents ?? new byte[0];
            bool png = contents.Length >= 8 && contents[0] == 0x89 && contents[1] == 0x50 && contents[2] == 0x4E && contents[3] == 0x47;
            if (fileName == null) fileName = fieldName + (png ? ".png" : ".dat");
            parts.Add(new Part { Name = fieldName, Data = contents, FileName = fileName, MimeType = png ? "image/png" : "application/octet-stream" });
            hasBinary = true;
        }

        // The request body and its Content-Type: urlencoded for fields only, multipart once binary data is added.
        internal byte[] Encode(out string contentType)
        {
            MemoryStream ms = new MemoryStream();
            if (!hasBinary)
            {
                contentType = "application/x-www-form-urlencoded";
                bool first = true;
                foreach (Part p in parts)
                {
                    if (!first) ms.WriteByte((byte)'&');
                    first = false;
                    Write(ms, Escape(Encoding.UTF8.GetBytes(p.Name ?? "")));
                    ms.WriteByte((byte)'=');
                    Write(ms, Escape(p.Data));
                }
                return ms.ToArray();
            }
            string boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");
            contentType = "multipart/form-data; boundary=" + boundary;
            foreach (Part p in parts)
            {
                StringBuilder head = new StringBuilder();
                head.Append("--").Append(boundary).Append("\r\n");
                head.Append("Content-Disposition: form-data; name=\"").Append(p.Name).Append('"');
                if (p.FileName != null) head.Append("; filename=\"").Append(p.FileName).Append('"');
                head.Append("\r\n");
                head.Append("Content-Type: ").Append(p.FileName != null ? p.MimeType : "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
                Write(ms, Encoding.UTF8.GetBytes(head.ToString()));
                Write(ms, p.Data);
                Write(ms, Encoding.ASCII.GetBytes("\r\n"));
            }
            Write(ms, Encoding.ASCII.GetBytes("--" + boundary + "--\r\n"));
            return ms.ToArray();
        }

        static void Write(MemoryStream ms, byte[] b) { ms.Write(b, 0, b.Length); }

        static byte[] Escape(byte[] utf8)
        {
            const string hex = "0123456789ABCDEF";
            MemoryStream ms = new MemoryStream();
            foreach (byte c in utf8)
            {
                bool keep = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~';
                if (keep) ms.WriteByte(c);
                else { ms.WriteByte((byte)'%'); ms.WriteByte((byte)hex[c >> 4]); ms.WriteByte((byte)hex[c & 15]); }
            }
            return ms.ToArray();
        }
    }
}
