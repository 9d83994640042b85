using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 for one test; every response carries Content-Length.
    /// </summary>
    sealed class LocalHttpServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly string Url;

        public LocalHttpServer(Action<HttpListenerContext> handle)
        {
            // Takes a free loopback port, released before HttpListener binds it.
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext c;
                    // GetContext throws once Close is called, which ends this thread.
                    try { c = _listener.GetContext(); } catch { return; }
                    // A handler exception on a pool thread would otherwise end the process.
                    ThreadPool.QueueUserWorkItem(_ => { try { handle(c); c.Response.Close(); } catch { } });
                }
            }) { IsBackground = true }.Start();
        }

        public static void Send(HttpListenerContext c, byte[] body)
        {
            // Content-Length is set before writing, so the response is not chunked.
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose() { _listener.Close(); }
    }

    /// <summary>
    /// A proxy on 127.0.0.1 that answers every request itself with the given body.
    /// </summary>
    sealed class LocalProxy : IDisposable
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly int Port;
        public string LastRequestLine;

        public LocalProxy(string body)
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = _listener.AcceptTcpClient(); } catch { return; }
                    using (client)
                    {
                        var s = client.GetStream();
                        var head = new StringBuilder();
                        // The header is read byte by byte up to the blank line; a closed
                        // connection (-1) ends it early.
                        while (!head.ToString().EndsWith("\r\n\r\n"))
                        {
                            int b = s.ReadByte();
                            if (b < 0) break;
                            head.Append((char)b);
                        }
                        LastRequestLine = head.ToString().Split('\r')[0];
                        // ASCII encodes one byte per character, so body.Length is the byte count.
                        var bytes = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                        s.Write(bytes, 0, bytes.Length);
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stop makes AcceptTcpClient throw, which ends the accept thread.
        /// </summary>
        public void Dispose() { _listener.Stop(); }
    }
}
