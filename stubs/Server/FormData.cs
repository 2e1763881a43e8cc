// Stand-in for the brand server's request reader: form fields of a query string, an x-www-form-urlencoded body or a multipart/form-data body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Server
{
    /// <summary>Form fields by name; query-string fields first, body fields override them. File names are ignored.</summary>
    internal sealed class FormData
    {
        readonly Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>(StringComparer.Ordinal);

        public static FormData Read(HttpListenerRequest request)
        {
            FormData form = new FormData();
            form.AddUrlEncoded(request.Url.Query.TrimStart('?'));
            if (!request.HasEntityBody)
            {
                return form;
            }
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string contentType = request.ContentType ?? string.Empty;
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                Match m = Regex.Match(contentType, "boundary=(?:\"([^\"]+)\"|([^;\\s]+))", RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    form.AddMultipart(body, m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                }
            }
            else
            {
                form.AddUrlEncoded(Encoding.UTF8.GetString(body));
            }
            return form;
        }

        /// <summary>The field as UTF-8 text, or "" when absent.</summary>
        public string Text(string name)
        {
            byte[] value;
            return parts.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : string.Empty;
        }

        public bool Has(string name)
        {
            return parts.ContainsKey(name);
        }

        /// <summary>The raw bytes of the field, or null when absent.</summary>
        public byte[] Bytes(string name)
        {
            byte[] value;
            return parts.TryGetValue(name, out value) ? value : null;
        }

        void AddUrlEncoded(string text)
        {
            if (text.Length == 0)
            {
                return;
            }
            var fields = HttpUtility.ParseQueryString(text, Encoding.UTF8);
            foreach (string key in fields.AllKeys)
            {
                if (key != null)
                {
                    parts[key] = Encoding.UTF8.GetBytes(fields[key] ?? string.Empty);
                }
            }
        }

        void AddMultipart(byte[] body, string boundary)
        {
            byte[] first = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] next = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, first, 0);
            if (pos < 0)
            {
                return;
            }
            pos += first.Length;
            while (pos + 1 < body.Length && !(body[pos] == '-' && body[pos + 1] == '-'))
            {
                if (body[pos] == '\r' && body[pos + 1] == '\n')
                {
                    pos += 2;
                }
                int headersEnd = IndexOf(body, headerEnd, pos);
                if (headersEnd < 0)
                {
                    return;
                }
                string headers = Encoding.UTF8.GetString(body, pos, headersEnd - pos);
                int start = headersEnd + headerEnd.Length;
                int end = IndexOf(body, next, start);
                if (end < 0)
                {
                    return;
                }
                Match name = Regex.Match(headers, "(?<![A-Za-z*])name=(?:\"([^\"]*)\"|([^;\\s]+))", RegexOptions.IgnoreCase);
                if (name.Success)
                {
                    byte[] value = new byte[end - start];
                    Buffer.BlockCopy(body, start, value, 0, value.Length);
                    parts[name.Groups[1].Success ? name.Groups[1].Value : name.Groups[2].Value] = value;
                }
                pos = end + next.Length;
            }
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
