/*
 * Test helper: a minimal SMTP server on 127.0.0.1 that takes one session and keeps every line the
 * client sent. It serves where the message is multipart: under Mono, netDumbster cannot parse such
 * a message (Mono leaves AttachmentBase.ContentId null) and drops the connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Fennevo.Library.WebSite.Tests
{
    public sealed class SmtpRecorder : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly StringBuilder transcript = new StringBuilder();
        private readonly Thread thread;

        public SmtpRecorder()
        {
            this.listener.Start();
            this.Port = ((IPEndPoint)this.listener.LocalEndpoint).Port;
            this.thread = new Thread(this.Serve) { IsBackground = true };
            this.thread.Start();
        }

        public int Port
        {
            get;
        }

        /// <summary>
        /// The commands and message text of the session, read once the client has quit.
        /// </summary>
        public string Transcript
        {
            get
            {
                this.thread.Join(5000);
                return this.transcript.ToString();
            }
        }

        private void Serve()
        {
            using (TcpClient client = this.listener.AcceptTcpClient())
            {
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 ready");
                bool inData = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    this.transcript.AppendLine(line);
                    if (inData)
                    {
                        inData = line != ".";
                        if (!inData)
                            writer.WriteLine("250 queued");
                    }
                    else if (line == "DATA")
                    {
                        inData = true;
                        writer.WriteLine("354 go on");
                    }
                    else if (line == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        return;
                    }
                    else
                        writer.WriteLine("250 OK");
                }
            }
        }

        public void Dispose()
        {
            this.listener.Stop();
        }
    }
}
