using System;
using System.IO;
using System.Net;
using System.Text;

namespace Renewaldropofflink
{
    /// <summary>
    /// Calls the insurer's JSON APIs and hands back the reply text through a ref argument.
    /// </summary>
    public class APIRequest
    {
        /// <summary>
        /// GETs url. On success response is the status code, "_" and the body, e.g. "200_{...}".
        /// </summary>
        public bool callApi(string url, ref string response)
        {
            return send(url, "GET", null, ref response);
        }

        /// <summary>
        /// POSTs json to url; the reply is given back as in callApi.
        /// </summary>
        public bool callApipost(string url, string json, ref string response)
        {
            return send(url, "POST", json, ref response);
        }

        /// <summary>
        /// Returns true only for a successful HTTP response; on false, response holds either the
        /// server's error body as it came or an exception message.
        /// </summary>
        private bool send(string url, string method, string json, ref string response)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (json != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(json);
                    request.ContentType = "application/json";
                    request.ContentLength = body.Length;
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(body, 0, body.Length);
                    }
                }
                using (var reply = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(reply.GetResponseStream()))
                {
                    response = (int)reply.StatusCode + "_" + reader.ReadToEnd();
                }
                return true;
            }
            catch (WebException webEx) when (webEx.Response != null)
            {
                using (var reader = new StreamReader(webEx.Response.GetResponseStream()))
                {
                    response = reader.ReadToEnd();
                }
                return false;
            }
            catch (Exception e)
            {
                response = e.Message;
                return false;
            }
        }
    }
}
