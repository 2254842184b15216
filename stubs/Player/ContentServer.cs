// Stand-in for the game's web servers: the scene bundle host (manifest.json, <scene>.scene zips),
// the "online" check, the gallery host (reached through http_proxy) and the Zendesk helpdesk API.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// Zendesk keeps each uploaded file and returns its attachment details with the token, but this
/// stub discards the posted body and answers only with a token built from a running count (upload1,
/// upload2, and so on).
/// </summary>
public static class ContentServer
{
    private static readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
    private static readonly JArray tickets = new JArray();
    private static byte[] manifest;
    private static int uploads;
    public static volatile bool Online = true;

    public static void Start(int port, string contentDir)
    {
        var info = new JObject();
        foreach (var dir in Directory.GetDirectories(contentDir).OrderBy(d => d))
        {
            var bytes = Zip(dir);
            var name = Path.GetFileName(dir);
            bundles[name] = bytes;
            // A one-line "version" file beside main.prefab gives the bundle's version; 1 without one.
            var version = Path.Combine(dir, "version");
            info[name] = new JObject { ["CRC"] = Crc32.HashToUInt32(bytes), ["Version"] = File.Exists(version) ? int.Parse(File.ReadAllText(version)) : 1, ["FileSize"] = bytes.Length };
        }
        manifest = Encoding.UTF8.GetBytes(info.ToString());

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        });
    }

    private static byte[] Zip(string dir)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                var entry = zip.CreateEntry(Path.GetFileName(file));
                entry.LastWriteTime = new DateTimeOffset(2016, 1, 1, 0, 0, 0, TimeSpan.Zero);
                using var s = entry.Open();
                s.Write(File.ReadAllBytes(file));
            }
        }
        return stream.ToArray();
    }

    private static void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0) return;
                head.Append((char)b);
            }
            var lines = head.ToString().Split("\r\n");
            var request = lines[0].Split(' ');
            var length = lines.Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                .Select(l => int.Parse(l.Substring(15).Trim())).FirstOrDefault();
            var body = new byte[length];
            for (var read = 0; read < length;) read += stream.Read(body, read, length - read);

            Console.WriteLine("[server] {0} {1}", request[0], request[1]);
            // Proxy requests carry an absolute URI; only the path counts.
            var path = Regex.Replace(request[1], "^[a-z]+://[^/]+", "").Split('?')[0];
            var (status, type, reply) = Handle(request[0], path, body);
            var header = $"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {reply.Length}\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(header));
            stream.Write(reply);
        }
    }

    private static (string, string, byte[]) Handle(string method, string path, byte[] body)
    {
        const string json = "application/json";
        var folder = Regex.Match(path, @"^/content(-dev)?/unity5/android/(hd|sd)/(.*)$");
        if (folder.Success && !Online)
            return ("503 Service Unavailable", "text/plain", Encoding.ASCII.GetBytes("offline"));
        if (folder.Success && folder.Groups[3].Value == "manifest.json")
            return ("200 OK", json, manifest);
        var scene = Regex.Match(folder.Groups[3].Value, @"^v\d+/(\w+)\.scene$");
        if (folder.Success && scene.Success && bundles.ContainsKey(scene.Groups[1].Value))
            return ("200 OK", "application/octet-stream", bundles[scene.Groups[1].Value]);
        if (path == "/online")
            return ("200 OK", "text/plain", Encoding.ASCII.GetBytes(Online ? "online" : "offline"));
        if (Regex.IsMatch(path, @"^/gallery/max/max\d+\.jpg$"))
            return ("200 OK", "image/png", BlankPng(350, 350));
        if (path == "/api/v2/uploads.json" && method == "POST")
        {
            lock (tickets)
                return ("201 Created", json, Encoding.UTF8.GetBytes(new JObject { ["upload"] = new JObject { ["token"] = "upload" + ++uploads } }.ToString()));
        }
        if (path == "/api/v2/tickets.json")
        {
            lock (tickets)
            {
                if (method == "GET")
                    return ("200 OK", json, Encoding.UTF8.GetBytes(new JObject { ["tickets"] = tickets }.ToString()));
                var ticket = (JObject)JObject.Parse(Encoding.UTF8.GetString(body))["ticket"];
                // Ids here are the list length plus one, and the ticket is stored exactly as
                // posted, without the fields Zendesk fills in itself, such as status and creation
                // time.
                ticket["id"] = tickets.Count + 1;
                tickets.Add(ticket);
                Console.WriteLine("[server] ticket " + ticket["id"] + ": " + ticket["subject"]);
                return ("201 Created", json, Encoding.UTF8.GetBytes(new JObject { ["ticket"] = ticket }.ToString()));
            }
        }
        return ("404 Not Found", "text/plain", Encoding.ASCII.GetBytes("not found"));
    }

    private static byte[] BlankPng(int width, int height)
    {
        var raw = new byte[(width + 1) * height];
        for (var i = 0; i < raw.Length; i++) raw[i] = (byte)(i % (width + 1) == 0 ? 0 : 255);
        var data = new MemoryStream();
        using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) z.Write(raw);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
        Chunk(png, "IDAT", data.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void Chunk(Stream png, string type, byte[] data)
    {
        var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        png.Write(BigEndian(data.Length));
        png.Write(typed);
        png.Write(BigEndian((int)Crc32.HashToUInt32(typed)));
    }

    private static byte[] BigEndian(int value)
    {
        return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }
}
