/*
 * Tests of Downloader against a real local HTTP server: page text, a saved file and a decoded
 * picture, each with the null or false that a failure gives.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;

namespace Fennevo.Library.WebSite.Tests
{
    public class DownloaderTests
    {
        /// <summary>
        /// The picture is 3 by 2 with one red pixel at (1,1), so decoding is checked by size and
        /// content, not merely by a non-null result.
        /// </summary>
        private static byte[] MakePng()
        {
            using (Bitmap bitmap = new Bitmap(3, 2))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact]
        public void DownloadHTMLPage_returns_the_body_and_null_on_404_or_a_bad_url()
        {
            // The key must equal the request's AbsolutePath, the value PageServer looks up.
            Dictionary<string, byte[]> bodies = new Dictionary<string, byte[]> { { "/page", Encoding.UTF8.GetBytes("<p>Hello</p>") } };
            using (PageServer server = new PageServer(bodies))
            {
                Downloader downloader = new Downloader();
                Assert.Equal("<p>Hello</p>", downloader.DownloadHTMLPage(server.Url + "page"));
                // Here PageServer answers 404 with an empty body, yet null is expected, not an
                // empty string.
                Assert.Null(downloader.DownloadHTMLPage(server.Url + "missing"));
                Assert.Null(downloader.DownloadHTMLPage(null));
                // A null URL and an unparseable one both yield null rather than an exception.
                Assert.Null(downloader.DownloadHTMLPage("not a url"));
            }
        }

        [Fact]
        public void DownloadFile_saves_the_bytes_and_false_when_the_folder_is_missing()
        {
            // 250 and 255 are not valid UTF-8 bytes, so any text round trip would change them;
            // equality proves the bytes were copied as they are.
            byte[] data = { 0, 1, 2, 250, 255 };
            // A random folder name keeps concurrent runs from sharing files.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            using (PageServer server = new PageServer(new Dictionary<string, byte[]> { { "/file.bin", data } }))
            {
                Downloader downloader = new Downloader();
                string target = Path.Combine(folder, "file.bin");
                Assert.True(downloader.DownloadFile(server.Url + "file.bin", target));
                Assert.Equal(data, File.ReadAllBytes(target));
                // The "missing" subfolder is never created, so saving there must give false
                // instead of throwing.
                Assert.False(downloader.DownloadFile(server.Url + "file.bin", Path.Combine(folder, "missing", "file.bin")));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DownloadImage_decodes_a_png_and_null_when_the_body_is_no_picture()
        {
            Dictionary<string, byte[]> bodies = new Dictionary<string, byte[]>
            {
                { "/picture.png", MakePng() },
                { "/text.png", Encoding.UTF8.GetBytes("not a picture") },
            };
            using (PageServer server = new PageServer(bodies))
            {
                Downloader downloader = new Downloader();
                Image image = downloader.DownloadImage(server.Url + "picture.png");
                Assert.Equal(3, image.Width);
                Assert.Equal(2, image.Height);
                // The colours are compared as ARGB integers, because Color equality also compares
                // the known-colour name, and a pixel read back is no named colour.
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)image).GetPixel(1, 1).ToArgb());
                Assert.Null(downloader.DownloadImage(server.Url + "text.png"));
            }
        }
    }
}
