/*
 * Tests of Mailer against real SMTP servers on 127.0.0.1 (netDumbster in-process, and SmtpRecorder for
 * multipart mail): the bool result, OK, Status, the order of the events, and what the server received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using netDumbster.smtp;
using Xunit;

namespace Fennevo.Library.WebSite.Tests
{
    public class MailerTests
    {
        /// <summary>
        /// The same address serves as From, and in TestConnection also as the only recipient.
        /// </summary>
        private const string Sender = "sender@example.test";

        /// <summary>
        /// A Mailer for the given port whose events and announced Status texts are logged in order.
        /// </summary>
        private static Mailer NewMailer(int port, List<string> log)
        {
            Mailer mailer = new Mailer { Email = Sender, Name = "Sender", Server = "127.0.0.1", Port = port, Login = "user", Password = "secret" };
            // Each entry records OK and Status at the moment of the event, so the expected lists
            // check values and order together.
            mailer.StatusUpdated += (sender, e) => log.Add("StatusUpdated " + mailer.OK + " " + mailer.Status);
            mailer.ConnectionEstablish += (sender, e) => log.Add("ConnectionEstablish");
            mailer.ConnectionError += (sender, e) => log.Add("ConnectionError");
            mailer.SendSuccessful += (sender, e) => log.Add("SendSuccessful");
            mailer.SendError += (sender, e) => log.Add("SendError");
            return mailer;
        }

        private static SimpleSmtpServer StartServer()
        {
            // A random loopback port keeps tests from clashing over one port.
            return Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
        }

        [Fact]
        public void TestConnection_sends_one_message_from_Email_to_Email()
        {
            List<string> log = new List<string>();
            using (SimpleSmtpServer server = StartServer())
            {
                Mailer mailer = NewMailer(server.Configuration.Port, log);
                Assert.True(mailer.TestConnection());
                Assert.True(mailer.OK);
                // Assert.Single fails unless exactly one message arrived and returns it for the
                // address checks.
                SmtpMessage received = Assert.Single(server.ReceivedEmail);
                Assert.Equal(Sender, received.FromAddress.Address);
                Assert.Equal(Sender, Assert.Single(received.ToAddresses).Address);
            }
            // OK is still false during the start status and true only at the success status;
            // ConnectionEstablish comes after both.
            Assert.Equal(new[] { "StatusUpdated False Start establishing connection ...", "StatusUpdated True Successfully established connection!", "ConnectionEstablish" }, log);
        }

        [Fact]
        public void TestConnection_with_nothing_listening_reports_the_error()
        {
            List<string> log = new List<string>();
            // Nothing listens on this port, so the connection is refused.
            Mailer mailer = NewMailer(PageServer.FreePort(), log);
            // OK is forced true first, so the later false shows TestConnection resets it instead
            // of keeping an earlier value.
            mailer.OK = true;
            Assert.False(mailer.TestConnection());
            Assert.False(mailer.OK);
            Assert.False(string.IsNullOrEmpty(mailer.Status));
            // The second entry is read back from Status, because the error text comes from the
            // failure itself.
            Assert.Equal(new[] { "StatusUpdated False Start establishing connection ...", "StatusUpdated False " + mailer.Status, "ConnectionError" }, log);
        }

        [Fact]
        public void SendEmail_delivers_to_all_recipients_with_attachments_as_HTML()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string[] attachments = { Path.Combine(folder, "first.txt"), Path.Combine(folder, "second.txt") };
            File.WriteAllText(attachments[0], "one");
            File.WriteAllText(attachments[1], "two");
            List<string> log = new List<string>();
            using (SmtpRecorder server = new SmtpRecorder())
            {
                Mailer mailer = NewMailer(server.Port, log);
                mailer.HTML = true;
                Assert.True(mailer.SendEmail(new[] { "ann@example.test", "bob@example.test" }, new[] { "Ann", "Bob" }, "Hi", "<b>Hello</b>", attachments));
                // Transcript waits for the server thread, so it holds the whole session only once
                // the client has quit.
                string received = server.Transcript;
                // A single DATA line means both recipients share one message, not one message
                // each.
                Assert.Single(received.Split('\n'), line => line.StartsWith("DATA"));
                Assert.Contains("RCPT TO:<ann@example.test>", received);
                Assert.Contains("RCPT TO:<bob@example.test>", received);
                // The header name is compared without case.
                Assert.Contains("content-type: text/html", received, StringComparison.OrdinalIgnoreCase);
                Assert.Contains("<b>Hello</b>", received);
                Assert.Contains("filename=first.txt", received);
                Assert.Contains("filename=second.txt", received);
            }
            Directory.Delete(folder, true);
            // The start text ends with a space, and the exact match depends on it.
            Assert.Equal(new[] { "StatusUpdated False Start sending email ... ", "StatusUpdated True Successfully sent email!", "SendSuccessful" }, log);
        }

        [Fact]
        public void SendEmail_with_fewer_names_than_addresses_sends_nothing()
        {
            List<string> log = new List<string>();
            using (SimpleSmtpServer server = StartServer())
            {
                Mailer mailer = NewMailer(server.Configuration.Port, log);
                Assert.False(mailer.SendEmail(new[] { "ann@example.test", "bob@example.test" }, new[] { "Ann" }, "Hi", "Hello", null));
                Assert.False(mailer.OK);
                Assert.Equal(0, server.ReceivedEmailCount);
                // No start status is logged, because the mismatch is rejected before sending
                // begins; only the error status and SendError follow.
                Assert.Equal(new[] { "StatusUpdated False " + mailer.Status, "SendError" }, log);
            }
        }
    }
}
