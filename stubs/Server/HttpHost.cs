// Stand-in for the web server in front of the program's backend: a plain HTTP/1.1 listener on the
// loopback interface (TcpListener), one request per connection, each handed to one handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Welnotra.Server
{
    public class HttpRequest
    {
        public string Method;
        public string Path;
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = Array.Empty<byte>();

        public string BodyText => Encoding.UTF8.GetString(Body);
        public string Header(string name) => Headers.TryGetValue(name, out var v) ? v : null;
    }

    public class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = Array.Empty<byte>();
    }

    internal class HttpHost
    {
        private readonly Func<HttpRequest, HttpResponse> _handler;
        private readonly List<TcpListener> _listeners = new List<TcpListener>();

        public int Port { get; private set; }

        public HttpHost(Func<HttpRequest, HttpResponse> handler) => _handler = handler;

        public void Start(int port)
        {
            var v4 = new TcpListener(IPAddress.Loopback, port);
            v4.Start();
            Port = ((IPEndPoint)v4.LocalEndpoint).Port;
            _listeners.Add(v4);
            // "localhost" may resolve to ::1 first, so the same port is taken there too when it can be.
            try
            {
                var v6 = new TcpListener(IPAddress.IPv6Loopback, Port);
                v6.Start();
                _listeners.Add(v6);
            }
            catch (SocketException)
            {
            }

            foreach (var l in _listeners) _ = AcceptLoop(l);
        }

        public void Stop()
        {
            foreach (var l in _listeners) l.Stop();
            _listeners.Clear();
        }

        private async Task AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var net = client.GetStream())
            {
                try
                {
                    var input = new BufferedStream(net);
                    var req = Read(input, net);
                    if (req == null) return;
                    HttpResponse res;
                    try
                    {
                        res = _handler(req);
                    }
                    catch (Exception e)
                    {
                        res = new HttpResponse { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.ToString()) };
                    }

                    Write(net, res);
                }
                catch (Exception)
                {
                    // A client that goes away mid-request gets no answer.
                }
            }
        }

        private static HttpRequest Read(Stream input, Stream output)
        {
            var line = ReadLine(input);
            if (string.IsNullOrEmpty(line)) return null;
            var parts = line.Split(' ');
            if (parts.Length < 2) return null;
            var target = parts[1];
            var q = target.IndexOf('?');
            var req = new HttpRequest { Method = parts[0].ToUpperInvariant(), Path = q < 0 ? target : target.Substring(0, q) };

            while (!string.IsNullOrEmpty(line = ReadLine(input)))
            {
                var colon = line.IndexOf(':');
                if (colon > 0) req.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            if (string.Equals(req.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                output.Write(cont, 0, cont.Length);
            }

            if (string.Equals(req.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                var body = new MemoryStream();
                int size;
                while ((size = Convert.ToInt32(ReadLine(input).Split(';')[0].Trim(), 16)) > 0)
                {
                    body.Write(ReadExact(input, size));
                    ReadLine(input);
                }

                while (!string.IsNullOrEmpty(ReadLine(input)))
                {
                }

                req.Body = body.ToArray();
            }
            else if (long.TryParse(req.Header("Content-Length"), out var length) && length > 0)
            {
                req.Body = ReadExact(input, (int)length);
            }

            return req;
        }

        private static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) != -1 && b != '\n')
            {
                if (b != '\r') sb.Append((char)b);
            }

            return b == -1 && sb.Length == 0 ? null : sb.ToString();
        }

        private static byte[] ReadExact(Stream s, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = s.Read(buffer, read, count - read);
                if (n == 0) throw new IOException("Connection closed before the body was read");
                read += n;
            }

            return buffer;
        }

        private static void Write(Stream s, HttpResponse res)
        {
            var reason = res.Status == 200 ? "OK" : ((HttpStatusCode)res.Status).ToString();
            var head = $"HTTP/1.1 {res.Status} {reason}\r\n" +
                       $"Content-Type: {res.ContentType}\r\n" +
                       $"Content-Length: {res.Body.Length}\r\n" +
                       "Connection: close\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(head);
            s.Write(bytes, 0, bytes.Length);
            s.Write(res.Body, 0, res.Body.Length);
            s.Flush();
        }
    }
}
