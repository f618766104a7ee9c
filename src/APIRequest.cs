using System;
using System.IO;
using System.Net;

namespace Renewaldropofflink
{
    /// <summary>
    /// Calls the insurer's JSON APIs and hands back the reply text through a ref argument.
    /// </summary>
    public class APIRequest
    {
        /// <summary>
        /// GETs url. Returns true only for a successful HTTP response, and response is then the
        /// status code, "_" and the body, e.g. "200_{...}"; on false, response holds either the
        /// server's error body as it came or an exception message.
        /// </summary>
        public bool callApi(string url, ref string response)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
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

        /// <summary>
        /// POSTs json to url with PostAPIRequest; on success the body is prefixed with "200_", on
        /// failure response is as in callApi.
        /// </summary>
        public bool callApipost(string url, string json, ref string response)
        {
            bool ok = new JALVOTOR.PostAPIRequest().callApi(url, json, ref response);
            if (ok)
            {
                response = "200_" + response;
            }
            return ok;
        }
    }
}
