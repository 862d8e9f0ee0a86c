/*
 * Test helper: a real HTTP server on 127.0.0.1 and a free port, made with HttpListener, that serves
 * fixed bodies by path and answers 404 for any other path.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Fennevo.Library.WebSite.Tests
{
    public sealed class PageServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> bodies;

        public PageServer(Dictionary<string, byte[]> bodies)
        {
            this.bodies = bodies;
            // HttpListener needs a prefix ending in "/", and the same string is the base URL the
            // tests append paths to.
            this.Url = "http://127.0.0.1:" + FreePort() + "/";
            this.listener.Prefixes.Add(this.Url);
            this.listener.Start();
            // A background thread does not keep the test process alive; Serve loops until the
            // listener is closed.
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public string Url
        {
            get;
        }

        /// <summary>
        /// A port of 127.0.0.1 that nothing listens on once this returns.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read back before the probe stops.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request arrives and throws once Dispose closes the
                    // listener, which ends the loop.
                    context = this.listener.GetContext();
                }
                catch
                {
                    return;
                }
                byte[] body;
                // The lookup uses only the path, so "/page?x=1" is served the "/page" body.
                if (!this.bodies.TryGetValue(context.Request.Url.AbsolutePath, out body))
                {
                    context.Response.StatusCode = 404;
                    body = new byte[0];
                }
                // The length is set before writing, so the response goes out with that length; an
                // empty 404 body sends zero.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                // Close ends the response so the client receives it.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            this.listener.Close();
        }
    }
}
