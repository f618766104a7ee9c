/*
 * Holds simple property bags for incoming request payloads, plus a static routine that creates a
 * WCF host for Service1 and opens it.
 */
using Newtonsoft.Json;
using System.ServiceModel.Channels;
using Org.BouncyCastle.Asn1.Ocsp;

namespace JALVOTOR
{
    public class encodedRequest
    {
        public string encodedRequest1 { get; set; }
    }
    public class ServiceHostInitializer
    {
        public static void InitializeServiceHost()
        {
            var svcHost = new System.ServiceModel.ServiceHost(typeof(JALVOTOR.Service1));
            // No endpoints are added in code, so what Open exposes comes from the application's
            // configuration.
            svcHost.Open();
        }

    }
    public class SYNOROEncyptedREQ
    {
        public string apiKey { get; set; }

        public string sessionKey { get; set; }

        public string reqData { get; set; }
        public string reqToken { get; set; }
        
    }
  }
