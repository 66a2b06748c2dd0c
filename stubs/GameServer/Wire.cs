// Stand-in for the game's web services: reading a request (query, url-encoded or multipart form)
// and writing the blank PNG pictures the catalogue points at.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace GameServer
{
    /// <summary>One posted file of a multipart form.</summary>
    internal sealed class FilePart
    {
        public string Field, FileName, ContentType;
        public byte[] Data;
    }

    /// <summary>A request as the handlers see it: verb, path, query and form fields merged.</summary>
    internal sealed class Req
    {
        public string Verb, Path, Method, Host;
        public readonly Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<FilePart> Files = new List<FilePart>();

        /// <summary>A field's value, or null when the request does not carry it.</summary>
        public string this[string key] => Fields.TryGetValue(key, out string v) ? v : null;

        public static Req Read(HttpListenerRequest request)
        {
            Req r = new Req { Verb = request.HttpMethod };
            string raw = request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            r.Path = q < 0 ? raw : raw.Substring(0, q);
            Dictionary<string, string> query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (q >= 0) ParseUrlEncoded(raw.Substring(q + 1), query);
            foreach (var kv in query) r.Fields[kv.Key] = kv.Value;

            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = request.ContentType ?? string.Empty;
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                ParseMultipart(body, Boundary(type), r.Fields, r.Files);
            else if (body.Length > 0)
                ParseUrlEncoded(Encoding.UTF8.GetString(body), r.Fields);

            // The method name may be in the query or in the form; the query's wins.
            r.Method = query.TryGetValue("method", out string m) ? m : r["method"];
            r.Host = request.Headers["Host"] ?? request.Url.Authority;
            return r;
        }

        static void ParseUrlEncoded(string text, Dictionary<string, string> into)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                into[key] = value;
            }
        }

        static string Boundary(string contentType)
        {
            foreach (string part in contentType.Split(';'))
            {
                string p = part.Trim();
                if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring(9).Trim('"');
            }
            return string.Empty;
        }

        static void ParseMultipart(byte[] body, string boundary, Dictionary<string, string> fields, List<FilePart> files)
        {
            if (boundary.Length == 0) return;
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
                start += 2; // the line break after the delimiter
                int next = IndexOf(body, delimiter, start);
                if (next < 0) break;
                int end = next - 2; // the line break before the next delimiter
                int headers = IndexOf(body, headEnd, start);
                if (headers >= 0 && headers < end)
                {
                    string head = Encoding.UTF8.GetString(body, start, headers - start);
                    int dataStart = headers + 4;
                    byte[] data = new byte[Math.Max(0, end - dataStart)];
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    string name = HeaderParam(head, "name"), fileName = HeaderParam(head, "filename");
                    if (name != null && fileName == null)
                        fields[name] = Encoding.UTF8.GetString(data);
                    else if (name != null)
                        files.Add(new FilePart { Field = name, FileName = fileName, ContentType = PartType(head), Data = data });
                }
                pos = next;
            }
        }

        static string HeaderParam(string head, string param)
        {
            foreach (string line in head.Split("\r\n"))
            {
                if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase)) continue;
                foreach (string part in line.Split(';'))
                {
                    string p = part.Trim();
                    if (p.StartsWith(param + "=", StringComparison.OrdinalIgnoreCase))
                        return p.Substring(param.Length + 1).Trim('"');
                }
            }
            return null;
        }

        static string PartType(string head)
        {
            foreach (string line in head.Split("\r\n"))
                if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
                    return line.Substring(13).Trim();
            return "application/octet-stream";
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            if (from > data.Length) return -1;
            int i = data.AsSpan(from).IndexOf(pattern);
            return i < 0 ? -1 : from + i;
        }
    }

    /// <summary>A tiny PNG encoder: one colour, 8-bit RGBA, no filtering.</summary>
    internal static class Png
    {
        static readonly uint[] CrcTable = MakeTable();

        public static byte[] Blank(int width, int height, byte r, byte g, byte b)
        {
            int stride = 1 + width * 4;
            byte[] raw = new byte[stride * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = y * stride + 1 + x * 4;
                    raw[i] = r; raw[i + 1] = g; raw[i + 2] = b; raw[i + 3] = 255;
                }
            byte[] packed;
            using (MemoryStream z = new MemoryStream())
            {
                using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
                packed = z.ToArray();
            }
            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8;  // bit depth
            header[9] = 6;  // colour type RGBA
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed);
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = CrcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            byte[] tail = new byte[4];
            BigEndian(tail, 0, crc ^ 0xFFFFFFFF);
            s.Write(tail);
        }

        static void BigEndian(byte[] into, int at, uint v)
        {
            into[at] = (byte)(v >> 24); into[at + 1] = (byte)(v >> 16); into[at + 2] = (byte)(v >> 8); into[at + 3] = (byte)v;
        }

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }
    }
}
