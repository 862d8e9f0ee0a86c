/*
 * Example program: downloads a page, prints the links, e-mail addresses and pictures a Scrapper
 * finds in it, saves the page, downloads the first picture and, given an SMTP server, mails what it
 * found with the saved page attached.
 * Usage: Example <page-url> [<smtp-server> <port> <from> <to>]
 */
using System;
using System.Drawing;
using System.IO;
using Fennevo.Library.WebSite;

namespace Fennevo.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 && args.Length != 5)
            {
                Console.WriteLine("Usage: Example <page-url> [<smtp-server> <port> <from> <to>]");
                return 2;
            }
            string url = args[0];
            Downloader downloader = new Downloader();
            string page = downloader.DownloadHTMLPage(url);
            if (page == null)
            {
                Console.WriteLine("Could not download " + url);
                return 1;
            }

            Scrapper scrapper = new Scrapper();
            // Both lookbehinds keep the href=" and src=" prefixes out of each result, which
            // matters because the tests show Scrapper returning whole matches, not capture groups.
            scrapper.LinkRegex = "(?<=href=\")[^\"]+";
            scrapper.EmailRegex = @"[\w.+-]+@[\w-]+(\.[\w-]+)+";
            scrapper.ImageRegex = "(?<=src=\")[^\"]+\\.(png|jpe?g|gif|bmp)";
            // Emails and pictures are kept for reuse below, in the mail body and for the download;
            // links are only printed.
            string[] emails = scrapper.ExtractEmails(page);
            string[] images = scrapper.ExtractImages(page);
            Console.WriteLine("Links: " + string.Join(", ", scrapper.ExtractLinks(page)));
            Console.WriteLine("E-mail addresses: " + string.Join(", ", emails));
            Console.WriteLine("Pictures: " + string.Join(", ", images));

            // GetFullPath resolves against the current directory, so the printed path and the mail
            // attachment are absolute.
            string savedPage = Path.GetFullPath("page.html");
            Console.WriteLine(downloader.DownloadFile(url, savedPage) ? "Saved the page to " + savedPage : "Could not save the page");
            if (images.Length > 0)
            {
                Image image = downloader.DownloadImage(new Uri(new Uri(url), images[0]).ToString());
                Console.WriteLine(image != null ? "First picture: " + image.Width + " x " + image.Height : "Could not download the first picture");
            }

            if (args.Length == 5)
            {
                Mailer mailer = new Mailer();
                mailer.Server = args[1];
                // int.Parse throws on a non-numeric port, and nothing here catches it.
                mailer.Port = int.Parse(args[2]);
                mailer.Email = args[3];
                mailer.SSL = false;
                // The tests show Status is already set when StatusUpdated fires, so each line
                // prints the new text.
                mailer.StatusUpdated += (sender, e) => Console.WriteLine("Mail: " + mailer.Status);
                mailer.TestConnection();
                string body = "E-mail addresses found on " + url + ":\n" + string.Join("\n", emails);
                // The address doubles as its display name, since the tests show that fewer names
                // than addresses sends nothing.
                mailer.SendEmail(new[] { args[4] }, new[] { args[4] }, "Found on " + url, body, new[] { savedPage });
                // SendEmail leaves OK true only on success, so the exit code follows the send.
                return mailer.OK ? 0 : 1;
            }
            return 0;
        }
    }
}
