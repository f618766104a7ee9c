// Stand-in for the insurer's servers, which can't be had here: its getEntity lookup, its agent
// licence-number lookup (FetchlicenceNumber: business data, not a software licence), its payment
// posting and the affinity posting (proposalstatusfetch.php), which is answered the same way.
// A small HttpListener program on 127.0.0.1 that answers from insurer.json for the tests.
// Build: mcs -r:System.Web.Extensions InsurerApi.cs    Run: mono InsurerApi.exe PORT insurer.json
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

class InsurerApi
{
    static readonly JavaScriptSerializer json = new JavaScriptSerializer();
    static Dictionary<string, object> data;

    static void Main(string[] args)
    {
        data = (Dictionary<string, object>)json.DeserializeObject(File.ReadAllText(args[1]));
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("InsurerApi listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            object reply;
            int status;
            try
            {
                status = Answer(context.Request, out reply);
            }
            catch (Exception e)
            {
                status = 500;
                reply = new { error = e.Message };
            }
            byte[] body = Encoding.UTF8.GetBytes(json.Serialize(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    static int Answer(HttpListenerRequest request, out object reply)
    {
        string path = request.Url.AbsolutePath;
        if (request.HttpMethod == "GET" && path.EndsWith("/getEntity"))
        {
            string key = request.QueryString["policyNumber"] != null ? "policyNumber" : "proposalNumber";
            string number = request.QueryString[key];
            Dictionary<string, object> entity = FindEntity(key, number);
            if (entity == null)
            {
                var message = new { messageCode = "E404", messageType = "Error", messageDescription = "No entity found for " + key + " " + number };
                reply = new { entityDetail = (object)null, response = new { responseCode = "404", responseMessage = "Not Found", messages = new[] { message } } };
                return 404;
            }
            var found = new { messageCode = "S200", messageType = "Success", messageDescription = "Entity found for " + key + " " + number };
            reply = new { entityDetail = entity, response = new { responseCode = "200", responseMessage = "Success", messages = found } };
            return 200;
        }
        Dictionary<string, object> posted;
        using (var reader = new StreamReader(request.InputStream))
        {
            posted = (Dictionary<string, object>)json.DeserializeObject(reader.ReadToEnd());
        }
        if (request.HttpMethod == "POST" && path.EndsWith("/FetchlicenceNumber"))
        {
            var licences = (Dictionary<string, object>)data["licences"];
            string code = (string)posted["licenceNumber"];
            if (!licences.ContainsKey(code))
            {
                reply = new { error = "No licence number for SP code " + code };
                return 404;
            }
            reply = new { LicenceNumber = licences[code] };
            return 200;
        }
        if (request.HttpMethod == "POST" && (path.EndsWith("/paymentPosting") || path.EndsWith("/proposalstatusfetch.php")))
        {
            string number = (string)posted["PolicyProposalNo"];
            if (FindEntity("policyNumber", number) == null && FindEntity("proposalNumber", number) == null)
            {
                reply = new { statusCd = "1", errorMsg = "No policy or proposal " + number };
                return 400;
            }
            reply = new
            {
                statusCd = "0",
                TranId = posted["TranId"],
                PolicyProposalNo = number,
                TranAmt = posted["TranAmt"],
                message = "Payment of " + posted["TranAmt"] + " posted to " + number
            };
            return 200;
        }
        reply = new { error = "No such endpoint: " + request.HttpMethod + " " + path };
        return 404;
    }

    static Dictionary<string, object> FindEntity(string key, string number)
    {
        return ((IEnumerable)data["entities"]).Cast<Dictionary<string, object>>()
            .FirstOrDefault(e => !string.IsNullOrEmpty(number) && number.Equals(((Dictionary<string, object>)e["entityDetails"])[key]));
    }
}
