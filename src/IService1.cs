/*
 * Declares the WCF contract for five POST operations over web HTTP: four take and return raw
 * Message objects with JSON declared both ways, and one reads the request body as a Stream.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Web;
using System.Web;


namespace JALVOTOR
{
    [ServiceContract]
    public interface IService1
    {
                                 
        /// <summary>
        /// Using Message for input and output leaves reading and writing the body to the
        /// implementation instead of automatic serialization.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/ESB_FetchPolicy", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, Method = "POST")]
        Message Ucofetchpolicy(Message encodedRequest);

        /// <summary>
        /// With one Stream parameter, the body arrives unparsed; no format is declared.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/ESB_FetchProposal", Method = "POST")]
        Message SynoroFetchProposal(Stream stream);

        [OperationContract]
        [WebInvoke(UriTemplate = "/ESB_ PolicyStatus", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, Method = "POST")]
        Message SynoroPolicyStatus(Message encodedRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/ESB_PaymentPosting", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, Method = "POST")]
        Message SynoroPaymentPosting(Message encodedRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/affinity/Paymentposting", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, Method = "POST")]
        Message PaymentPostingAffinity(Message encodedRequest);
       
      
    }
}
