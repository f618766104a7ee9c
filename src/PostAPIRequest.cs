/*
 * Sends a JSON body by HTTP POST with HttpWebRequest and reads the reply body back as text,
 * turning every failure into a false result instead of an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Text;

namespace JALVOTOR
{
    public class PostAPIRequest
    {
        /// <summary>
        /// Returns true only for a successful HTTP response; on false, responseJson holds either the
        /// server's error body or an exception message.
        /// </summary>
        public bool callApi(string url, string requestJson, ref string responseJson)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                
                request.Method = "POST";
                request.ContentType = "application/json";
                // ContentLength must equal the bytes written below; counting UTF-8 bytes rather
                // than characters keeps the two equal when the JSON has non-ASCII text.
                request.ContentLength = Encoding.UTF8.GetByteCount(requestJson);
                // 180000 ms is three minutes, covering both getting the request stream and getting
                // the response.
                request.Timeout = 180000;
                
                // write the data to be posted to the request stream 
                using (Stream requestStream = request.GetRequestStream())
                {
                    if (requestStream == null) return false;
                    byte[] buff = Encoding.UTF8.GetBytes(requestJson);
                    requestStream.Write(buff, 0, buff.Length);
                    requestStream.Close();
                }
                // get the response from the server 
                HttpWebResponse response = null;
                try
                {
                    // HttpWebRequest throws WebException for non-success status codes, so error
                    // statuses are handled in the catch below rather than by checking StatusCode.
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException webEx)
                {
                    var httpResponse = webEx.Response as HttpWebResponse;
                    // A response exists for HTTP errors such as 400 or 500 and gives the server's
                    // body; timeouts and connection failures have none, so only the message is
                    // kept.
                    if (httpResponse != null)
                    {
                        using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            responseJson = streamReader.ReadToEnd();
                        }
                    }
                    else
                    {
                        responseJson = webEx.Message;
                    }
                    return false;
                }

                using (response)
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                    responseJson = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {

                responseJson = e.Message;
                return false;

            }
            return true;
        }
    }
}
