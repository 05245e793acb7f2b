using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SimPressN5.html
{
    /// <summary>
    /// HTTP client of one worker's login: every request shares this instance's cookies, so the
    /// session the login opens goes with each later call. Failed requests throw WebException.
    /// </summary>
    class HttpHelper
    {
        private readonly CookieContainer cookies = new CookieContainer();

        public string Get(string url)
        {
            return Send(url, "GET", null);
        }

        /// <summary>
        /// Posts the fields as a UTF-8 form body (application/x-www-form-urlencoded).
        /// </summary>
        public string Post(string url, Dictionary<string, string> postdata)
        {
            string body = string.Join("&", postdata.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            return Send(url, "POST", Encoding.UTF8.GetBytes(body));
        }

        private string Send(string url, string method, byte[] body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.CookieContainer = cookies;
            if (body != null)
            {
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
