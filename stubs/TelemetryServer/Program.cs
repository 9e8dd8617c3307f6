// Stand-in for the DAWS telemetry server at https://telemetry.example (and telemetry-test/-dev.example), to which
// the AppTelemetry plugin (004) sends each event as GET /Action/LogEvent?<fields>&ts=..&hmac=.. through the system
// proxy. This program is that proxy: it answers CONNECT for those three names only (nothing leaves the machine),
// ends TLS with <folder>/server.pfx (made by make-certs.sh, issued by a test CA the client's certificate store
// trusts) and answers as the server does:
//   200  the X-Torritix-DawsApiKey header names a key of <folder>/keys.txt (lines "apiKey secretKey") and hmac is
//        Base64(HMAC-SHA256) of the other fields, "k=v" sorted by key and joined by '|', under UTF-8 of the
//        trimmed, upper-cased secret (the algorithm of 004 Repository/Encryption.cs);
//   401  unknown key or wrong hmac;   400  no eventTypeName, ts or hmac;   404  another path;
//   the status code written in <folder>/status, while that file exists (how a test makes the server fail).
// Every request is appended to <folder>/events.log: status, API key, device info, path and query (tab-separated).
// It also stands for the cloud config server https://cloudappconfig.blob.core.windows.net of the Apollo plugin (002),
// the same way (CONNECT for that name too; not logged): GET <path> answers the file <folder>/cloud/<path> with its
// Last-Modified date, 304 when If-Modified-Since is not older than that date, 404 when there is no such file.
// Usage: mono TelemetryServer.exe <folder> [port]   (prints "Listening on 127.0.0.1:<port>"; port 0 = any free one)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;

static class TelemetryServer
{
    const string CloudHost = "cloudappconfig.blob.core.windows.net";
    static readonly string[] Hosts = { "telemetry.example", "telemetry-test.example", "telemetry-dev.example", CloudHost };
    static readonly object logLock = new object();
    static string folder;
    static X509Certificate2 certificate;

    static void Main(string[] args)
    {
        folder = Path.GetFullPath(args[0]);
        certificate = new X509Certificate2(Path.Combine(folder, "server.pfx"), string.Empty);
        var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 0);
        listener.Start();
        Console.WriteLine("Listening on 127.0.0.1:{0}", ((IPEndPoint)listener.LocalEndpoint).Port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            ThreadPool.QueueUserWorkItem(_ => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                string[] connect = ReadLine(stream).Split(' ');
                ReadHeaders(stream);
                string host = connect.Length > 1 ? connect[1].Split(':')[0] : string.Empty;
                if (connect[0] != "CONNECT" || !Hosts.Contains(host, StringComparer.OrdinalIgnoreCase))
                {
                    Write(stream, "HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    return;
                }
                Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                using (var tls = new SslStream(stream))
                {
                    tls.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    string target = ReadLine(tls).Split(' ')[1];
                    Dictionary<string, string> headers = ReadHeaders(tls);
                    if (host.Equals(CloudHost, StringComparison.OrdinalIgnoreCase))
                    {
                        ServeFile(tls, target, headers);
                        return;
                    }
                    int status = Answer(target, headers);
                    lock (logLock)
                    {
                        File.AppendAllText(Path.Combine(folder, "events.log"), string.Join("\t", status,
                            Header(headers, "X-Torritix-DawsApiKey"), Header(headers, "X-Torritix-DeviceInfo"), target) + "\n");
                    }
                    Write(tls, string.Format("HTTP/1.1 {0} {1}\r\nContent-Length: 0\r\nConnection: close\r\n\r\n",
                        status, HttpWorkerRequest.GetStatusDescription(status)));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }
    }

    static int Answer(string target, Dictionary<string, string> headers)
    {
        string forced = Path.Combine(folder, "status");
        if (File.Exists(forced))
            return int.Parse(File.ReadAllText(forced).Trim());
        string[] parts = target.Split(new[] { '?' }, 2);
        if (!parts[0].Equals("/Action/LogEvent", StringComparison.OrdinalIgnoreCase))
            return 404;
        NameValueCollection query = HttpUtility.ParseQueryString(parts.Length > 1 ? parts[1] : string.Empty);
        if (new[] { "eventTypeName", "ts", "hmac" }.Any(k => string.IsNullOrEmpty(query[k])))
            return 400;
        string apiKey = Header(headers, "X-Torritix-DawsApiKey");
        string secret = File.ReadAllLines(Path.Combine(folder, "keys.txt"))
            .Select(l => l.Split(new[] { ' ' }, 2)).Where(p => p.Length == 2 && p[0] == apiKey).Select(p => p[1]).FirstOrDefault();
        return secret != null && Sign(secret, query) == query["hmac"] ? 200 : 401;
    }

    static void ServeFile(Stream stream, string target, Dictionary<string, string> headers)
    {
        string file = Path.Combine(folder, "cloud", target.Split('?')[0].TrimStart('/'));
        if (!File.Exists(file))
        {
            Write(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            return;
        }
        DateTime modified = File.GetLastWriteTimeUtc(file), since;
        modified = modified.AddTicks(-(modified.Ticks % TimeSpan.TicksPerSecond)); // HTTP dates are in whole seconds
        if (DateTime.TryParse(Header(headers, "If-Modified-Since"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out since)
            && modified <= since)
        {
            Write(stream, "HTTP/1.1 304 Not Modified\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            return;
        }
        byte[] body = File.ReadAllBytes(file);
        Write(stream, string.Format(CultureInfo.InvariantCulture, "HTTP/1.1 200 OK\r\nLast-Modified: {0:R}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
            modified, body.Length));
        stream.Write(body, 0, body.Length);
    }

    static string Sign(string secret, NameValueCollection query)
    {
        string text = string.Join("|", query.AllKeys.Where(k => !k.Equals("hmac", StringComparison.OrdinalIgnoreCase))
            .OrderBy(k => k, StringComparer.InvariantCulture).Select(k => k + "=" + query[k]));
        using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret.Trim().ToUpperInvariant())))
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
    }

    static string Header(Dictionary<string, string> headers, string name)
    {
        string value;
        return headers.TryGetValue(name, out value) ? value : string.Empty;
    }

    static Dictionary<string, string> ReadHeaders(Stream stream)
    {
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
                headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }
        return headers;
    }

    static string ReadLine(Stream stream)
    {
        var bytes = new List<byte>();
        for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
        {
            if (b != '\r')
                bytes.Add((byte)b);
        }
        return Encoding.UTF8.GetString(bytes.ToArray());
    }

    static void Write(Stream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }
}
