/*
 * Fetches remote content over HTTP in three forms: page text as a string, a file saved to a local
 * path, or a decoded picture. Every method catches all exceptions and reports failure through its
 * return value (null or false) instead of throwing, so callers must check the result. The methods
 * share no state and can be called in any order.
 */
using System.Net;
using System.IO;
using System.Drawing;

namespace Fennevo.Library.WebSite
{
    public class Downloader
    {
        /// <summary>
        /// Returns the whole response body as text, or null if the request fails or times out.
        /// </summary>
        public string DownloadHTMLPage(string url)
        {
            string resultString = null;
            HttpWebRequest objHttp;
            try
            {
                objHttp = (HttpWebRequest)WebRequest.Create(url);
            }
            catch
            {
                return null;
            }
            // Timeout is in milliseconds, so the server gets one second to respond before
            // GetResponse throws and the method returns null.
            objHttp.Timeout = 1000;
            objHttp.KeepAlive = false;
            objHttp.ServicePoint.ConnectionLeaseTimeout = 1000;
            objHttp.ServicePoint.MaxIdleTime = 1000;
            try
            {
                using (WebResponse response = objHttp.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (StreamReader readStream = new StreamReader(responseStream))
                        {
                            resultString = readStream.ReadToEnd();
                            readStream.Close();
                        }
                        responseStream.Flush();
                        responseStream.Close();
                    }
                    response.Close();
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                // Runs after success as well as failure to release the connection; with KeepAlive
                // off it is not kept for reuse.
                objHttp.Abort();
            }

            return resultString;
        }

        /// <summary>
        /// Saves the resource at url to fileName and returns true; any failure, such as a bad url
        /// or an unwritable path, returns false.
        /// </summary>
        public bool DownloadFile(string url, string fileName)
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(url, fileName);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Decodes the response stream into an Image with a ten-second timeout; returns null if the
        /// request fails or the data is not a format System.Drawing can read.
        /// </summary>
        public Image DownloadImage(string url)
        {
            try
            {
                Image image = null;
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWebRequest.AllowWriteStreamBuffering = true;
                httpWebRequest.Timeout = 10000;
                using (WebResponse webResponse = httpWebRequest.GetResponse())
                {
                    // The image reads its stream for as long as it lives, so it gets a copy in
                    // memory rather than the response stream that is closed here.
                    Stream stream = webResponse.GetResponseStream();
                    MemoryStream memoryStream = new MemoryStream();
                    stream.CopyTo(memoryStream);
                    image = Image.FromStream(memoryStream);
                }
                return image;
            }
            catch
            {
                return null;
            }
        }
    }
}
