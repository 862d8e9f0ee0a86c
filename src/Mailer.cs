/*
 * Sends mail through an SMTP server described by the public properties and reports each outcome
 * three ways: a bool return, the OK and Status properties, and events. Callers set Email, Server,
 * Port, SSL, Login and Password, and optionally Name and HTML, before calling either method. Both
 * methods follow the same sequence: build the message, clear OK and announce a start Status, send,
 * then set OK and Status to the result and raise StatusUpdated followed by the success or error
 * event. Any exception, including a malformed address, is caught and its message becomes Status.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Linq;

namespace Fennevo.Library.WebSite
{
    public class Mailer
    {
        #region public attributes

        public string Email
        { 
            get; 
            set;
        }

        public string Name
        { 
            get;
            set; 
        }

        public string Server
        { 
            get;
            set; 
        }

        public int Port
        { 
            get; 
            set;
        }

        public bool SSL
        { 
            get;
            set;
        }

        public bool HTML
        {
            get; 
            set;
        }

        public string Login
        {
            get;
            set;
        }

        public string Password
        { 
            get;
            set; 
        }

        /// <summary>
        /// True only when the most recent call finished sending; it is cleared before each send and
        /// stays false after a failure.
        /// </summary>
        public bool OK
        { 
            get;
            set;
        }

        /// <summary>
        /// Holds a progress text while sending, then either a success text or the exception message
        /// from the last failure.
        /// </summary>
        public string Status
        {
            get; 
            set;
        }

        public event EventHandler SendSuccessful;
        public event EventHandler SendError;
        public event EventHandler ConnectionEstablish;
        public event EventHandler ConnectionError;
        public event EventHandler StatusUpdated;

        #endregion

        #region public methods

        /// <summary>
        /// Checks the settings by sending a test message from Email to Email itself, so success
        /// means the server accepted the login and the message, not just that a connection opened.
        /// </summary>
        public bool TestConnection()
        {
            MailMessage mailMessage = new MailMessage();
            SmtpClient smtpClient = null;
            try
            {
                mailMessage.From = new MailAddress(this.Email);
                mailMessage.To.Add(new MailAddress(this.Email));
                mailMessage.Subject = "Fennevo Mass Mailer";
                mailMessage.Body = "Fennevo mail connection tester";
                smtpClient = new SmtpClient(this.Server, this.Port);
                smtpClient.EnableSsl = this.SSL;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtpClient.UseDefaultCredentials = false;
                NetworkCredential smtpCredential = new NetworkCredential(this.Login, this.Password);
                smtpClient.Credentials = smtpCredential;
                // Cleared before Send so a StatusUpdated handler running during the attempt never
                // sees the previous call's success.
                this.OK = false;
                this.Status = "Start establishing connection ...";
                if(this.StatusUpdated != null)
                    this.StatusUpdated(this, new EventArgs());
                smtpClient.Send(mailMessage);
                mailMessage.Dispose();
                smtpClient.Dispose();
            }
            catch(Exception e)
            {
                mailMessage.Dispose();
                if(smtpClient != null)
                    smtpClient.Dispose();
                // StatusUpdated fires before ConnectionError, so the error text is already in
                // Status when ConnectionError handlers run.
                this.OK = false;
                this.Status = e.Message;
                if(this.StatusUpdated != null)
                    this.StatusUpdated(this, new EventArgs());
                if(this.ConnectionError != null)
                    this.ConnectionError(this, new EventArgs());
                return false;
            }
            this.OK = true;
            this.Status = "Successfully established connection!";
            if(this.StatusUpdated != null)
                this.StatusUpdated(this, new EventArgs());
            if(this.ConnectionEstablish != null)
                this.ConnectionEstablish(this, new EventArgs());
            return true;
        }

        /// <summary>
        /// Sends one message to all recipients. toEmails[i] is paired with toNames[i], so toNames
        /// needs at least as many entries; otherwise the index error is caught and the method
        /// returns false. A null toEmails also returns false.
        /// </summary>
        public bool SendEmail(string[] toEmails, string[] toNames, String subject, String message, string[] attachments)
        {
            MailMessage mailMessage = new MailMessage();
            SmtpClient smtpClient = null;
            try
            {
                mailMessage.From = new MailAddress(this.Email, this.Name);
                // For example, with two addresses and one name the second pass throws, and nothing
                // is sent.
                for(int i = 0; i < toEmails.Count(); i++) 
                    mailMessage.To.Add(new MailAddress(toEmails[i], toNames[i]));
                mailMessage.Subject = subject;
                mailMessage.Body = message;
                mailMessage.IsBodyHtml = HTML;
                // Each entry is a file path opened as an attachment; a missing file makes the
                // whole send fail and return false.
                if(attachments != null && attachments.Length > 0)
                    foreach (string attachment in attachments)
                        mailMessage.Attachments.Add(new Attachment(attachment));
                smtpClient = new SmtpClient(this.Server, this.Port);
                smtpClient.EnableSsl = this.SSL;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtpClient.UseDefaultCredentials = false;
                NetworkCredential smtpCredential = new NetworkCredential(this.Login, this.Password);
                smtpClient.Credentials = smtpCredential;
                this.OK = false;
                this.Status = "Start sending email ... ";
                if(this.StatusUpdated != null)
                    this.StatusUpdated(this, new EventArgs());
                smtpClient.Send(mailMessage);
                mailMessage.Dispose();
                smtpClient.Dispose();
            }
            catch (Exception e)
            {
                mailMessage.Dispose();
                if(smtpClient != null)
                    smtpClient.Dispose();
                this.OK = false;
                this.Status = e.Message;
                if(this.StatusUpdated != null)
                    this.StatusUpdated(this, new EventArgs());
                if(this.SendError != null)
                    this.SendError(this, new EventArgs());
                return false;
            }
            // Reached only when Send returned without throwing.
            this.OK = true;
            this.Status = "Successfully sent email!";
            if(this.StatusUpdated != null)
                this.StatusUpdated(this, new EventArgs());
            if(this.SendSuccessful != null)
                this.SendSuccessful(this, new EventArgs());
            return true;
        }

        #endregion
    }
}
