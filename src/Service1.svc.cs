/*
 * Handles encrypted, signed JSON requests for policy, proposal, policy-status and payment
 * operations, passing each on to a back-end HTTP service and returning an encrypted, signed reply.
 * Each of the five operation methods takes a base64-encoded JSON envelope with apiKey, sessionKey,
 * reqData and reqToken. It decrypts the two keys with the private key from a pfx file, decrypts
 * reqData with the session key, and verifies reqToken over the received envelope fields with a
 * public certificate. After a valid token it writes paired log rows through stored procedures,
 * calls the back end with a URL alone or with a URL and a JSON body, and writes the result back
 * into both rows. It then encrypts that result with the same session key, signs it with the
 * private key and returns a new envelope as base64 text. No state is shared between calls: each
 * method builds its own certificates, serializers, database helper and key material.
 */
using JALVOTOR.SYNOROClass;
using Newtonsoft.Json;
using Renewaldropofflink;
using System;
using System.Collections;
using System.CodeDom;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Security;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Formatting = System.Xml.Formatting;
using System.IO.Pipes;
using System.Web.Script.Serialization;
using JALVOTOR.SYNOROClass.AffinityRequest;
using System.Globalization;
using Org.BouncyCastle.Asn1.Ocsp;

namespace JALVOTOR
{
    /// <summary>
    /// The methods read HttpContext.Current.Request.Url for their log rows. That object exists only
    /// when the host turns ASP.NET compatibility on, which Allowed permits but does not force.
    /// Without it, the log insert throws and the caller gets the error reply.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class Service1 : IService1
    {
        /// <summary>
        /// Policy lookup. It decrypts and verifies the envelope, queries the back end by policy
        /// number, maps the back-end text through MappingForFetchPolicy, and returns the mapped
        /// JSON encrypted and signed.
        /// </summary>
        public Message Ucofetchpolicy(System.ServiceModel.Channels.Message encodedRequest)
        {

            string encodedRequestData;

            // ReadContentAsBase64 turns the body element's content into bytes, and those bytes are
            // read as UTF-8. That text must itself be the base64 form of the JSON envelope, which
            // DecodeBase64 unwraps next.
            XmlDictionaryReader bodyReader = encodedRequest.GetReaderAtBodyContents();
            byte[] bodyBytes = bodyReader.ReadContentAsBase64();
            encodedRequestData = Encoding.UTF8.GetString(bodyBytes);

            // If DecodeBase64 returned null because of bad base64, or the text is not JSON, the
            // envelope's Deserialize inside the try block throws, and the reply is the error body.
            string decodedString = DecodeBase64(encodedRequestData);

            string responseData = string.Empty;
            string response = string.Empty;
            string respToken = string.Empty;
            string prequest = string.Empty;
            string reqData = string.Empty;
            string apiKeyForRequest = string.Empty;
            string sessionKey = string.Empty;
            string decapikey = string.Empty;
            string decsessionkey = string.Empty;
            string encsessionkey = string.Empty;
            fetchpolreq fetchpolicy = new fetchpolreq();
            MappingForFetchPolicy fetchpol = new MappingForFetchPolicy();
            string resp_reqToken;
            APIRequest api = new APIRequest();
            System.Collections.Hashtable hsdt = new System.Collections.Hashtable();
            DAL dal = new DAL();
            string strPolicyNo = string.Empty;
            string apiResponse = string.Empty;
            string resp_policyNo;
            string encryptedresp = string.Empty;
            EncryptedRESPONSE encRESP = new EncryptedRESPONSE();
            EncryptandDecrypt enc = new EncryptandDecrypt();


            // The .cer supplies the public key used to verify the caller's reqToken and to
            // re-encrypt the session key for the reply. The pfx holds the private key that
            // decrypts the incoming apiKey and sessionKey and signs the reply. A missing or
            // unreadable .cer throws here, outside both try blocks, so the exception leaves the
            // method instead of becoming a text reply.
            string PubkeyPath = @"E:\ServiceAccount\keys\certificateSYNORO.cer";
            X509Certificate2 PubKeyuco = new X509Certificate2(PubkeyPath); //Public Key certificate
            string PriKeyPath = @"E:\ServiceAccount\keys\synoro.pfx";

            string passwordPriKey = "<pfx-password>";

            // Placeholder instance only; it is replaced inside the try, and the method returns
            // early if that load fails.
            X509Certificate2 PrivateKeyuco = new X509Certificate2();
            try
            {
                // The pfx file is loaded into the machine key store, not persisted there, so the
                // account the service runs under needs access to that store. If loading fails, the
                // exception message is sent back as a plain text reply and nothing else runs.
                PrivateKeyuco = new X509Certificate2(PriKeyPath, passwordPriKey, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable); //Pvt Certificate/Pvt Key generated and provided by Requester (Bank)
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                // This reply is the raw exception message. It is neither wrapped in the error JSON
                // nor base64 encoded, so callers see two reply shapes depending on where a failure
                // happens.
                Message msg2 = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(e.Message);

                return msg2;
            }

            try
            {

                // The envelope fields apiKey, sessionKey, reqData and reqToken are read by name.
                // Their values stay in the encrypted form the caller sent until they are decrypted
                // below.
                SYNOROEncyptedREQ policyrequest = new JavaScriptSerializer().Deserialize<SYNOROEncyptedREQ>(decodedString);
                string txn_RRN = enc.GetTXNRRN();

                string encryptedApiKey = enc.EncryptAPIKey(txn_RRN, PubKeyuco);
                string sessionKey1 = enc.generateSessionKey(); //Requester (SH) generates a random string that will be used for further encryption of payload and key communication with server
                string encryptedSessionkey = enc.EncryptSessionKeyWithDSC(sessionKey1, PubKeyuco); // encrypted using servers public key
                encRESP.apiKey = encryptedApiKey;
                encRESP.sessionKey = encryptedSessionkey;

                // A missing or empty apiKey leaves apiKeyForRequest as string.Empty, and that
                // value is passed to DecryptAPIKey as is. The same holds for sessionKey and
                // reqData below.
                if (!string.IsNullOrEmpty(policyrequest.apiKey))
                {
                    apiKeyForRequest = policyrequest.apiKey;
                }
                // decapikey is passed as the third argument to both DecryptStringWithSessionKey
                // and EncryptStringWithSessionKey, so the request payload and the reply payload
                // both depend on it.
                decapikey = enc.DecryptAPIKey(apiKeyForRequest, PrivateKeyuco);

                if (!string.IsNullOrEmpty(policyrequest.sessionKey))
                {
                    sessionKey = policyrequest.sessionKey;
                }

                // decsessionkey is the plain session key. It decrypts reqData now and encrypts the
                // reply later, so both directions share one key per call.
                decsessionkey = enc.DecryptSessionKeyWithDSC(sessionKey, PrivateKeyuco);


                // The plain session key is encrypted again with the public certificate. This new
                // value, not the caller's sessionKey, goes into the reply envelope and into the
                // string that is signed for the reply.
                encsessionkey = enc.EncryptSessionKeyWithDSC(decsessionkey, PubKeyuco);

                if (!string.IsNullOrEmpty(policyrequest.reqData))
                {
                    reqData = policyrequest.reqData;
                }
                // prequest is the decrypted payload JSON. It is parsed only inside the reqToken
                // branch below.
                prequest = enc.DecryptStringWithSessionKey(decsessionkey, reqData, decapikey);


                // Only this branch sets response on success or on a token failure. Nothing else
                // here produces a non-error reply.
                if (!string.IsNullOrEmpty(policyrequest.reqToken))
                {
                    resp_reqToken = policyrequest.reqToken;

                    // The caller must have signed these three fields in their received, encrypted
                    // form, in this order and joined by dots. For example, apiKey "A", sessionKey
                    // "B" and reqData "C" give "A.B.C". Any change to the order or separator makes
                    // every token fail.
                    var reqDataToVerify = apiKeyForRequest + "." + sessionKey + "." + reqData;

                    // The token is checked against the public key in the .cer file. The result
                    // only picks between the normal reply and "Invalid Request Token"; it does not
                    // throw.
                    bool token = enc.VerifySignedStringWithDSC(reqDataToVerify, resp_reqToken, PubKeyuco);

                    // The payload is parsed before token is tested. A payload that fails to parse
                    // therefore ends in the exception's error reply even when the token would have
                    // been rejected.
                    fetchpolicy = new JavaScriptSerializer().Deserialize<fetchpolreq>(prequest);

                    if (token)
                    {

                        // PolicyNo must be present. Calling ToString on a null value throws and
                        // leads to the error reply.
                        resp_policyNo = fetchpolicy.PolicyNo.ToString();
                        // EscapeDataString encodes reserved characters in the policy number, so
                        // "P/1 2" becomes "P%2F1%202" and cannot add query parameters of its own.
                        string url = "https://policyapi.example/BaNCSServicesHL/api/UnderwritingServices/HealthMember/13.0/getEntity?policyNumber=" + Uri.EscapeDataString(resp_policyNo);
                        // responseData holds the decrypted request re-serialized as JSON. It is
                        // what the inbound log row stores as its request message.
                        responseData = new JavaScriptSerializer().Serialize(fetchpolicy);


                        // Clear is needed before each reuse: Hashtable.Add throws on a key that is
                        // already present, such as a second @RequestUri.
                        hsdt.Clear();
                        hsdt.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                        hsdt.Add("@RequestMessage", responseData);
                        // The inserts and updates come in pairs. Each insert returns the Id of the
                        // new log row, and the matching SP_UpdateLogs call below writes the
                        // response into that row. The first row logs the inbound call and the
                        // mapped reply. The second row logs the outbound URL and the raw back-end
                        // text. Keep inboundLogId and outboundLogId paired with the right update.
                        int inboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);


                        hsdt.Clear();
                        hsdt.Add("@RequestUri", url);
                        hsdt.Add("@RequestMessage", "");
                        // The outbound row's request message is empty because this call sends only
                        // the URL.
                        int outboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);


                        // callApi writes the back-end reply into apiResponse through ref.
                        // apiResponse starts as string.Empty, so if callApi leaves it untouched
                        // the mapper receives an empty string.
                        api.callApi(url, ref apiResponse);

                        // The leading marker "200_" is removed before the text is mapped.
                        apiResponse = Regex.Replace(apiResponse, "^200_", "");

                        // responseJson is the mapped reply. It, not the raw back-end text, is
                        // logged on the inbound row and encrypted for the caller.
                        var responseJson = fetchpol.Fetchpolicyresponse(apiResponse);

                        // The log updates run only after mapping succeeds. If the call or the
                        // mapping throws, both rows stay without a response message.
                        hsdt.Clear();
                        hsdt.Add("@Id", inboundLogId);
                        hsdt.Add("@ResMessage", responseJson);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);


                        hsdt.Clear();
                        hsdt.Add("@Id", outboundLogId);
                        hsdt.Add("@ResMessage", apiResponse);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);


                        // The reply is encrypted with the same session key and decrypted apiKey
                        // that opened the request, so the caller can open it with the key material
                        // it already holds.
                        encryptedresp = enc.EncryptStringWithSessionKey(decsessionkey, responseJson, decapikey);

                        var respType = "Resp";
                        // The signed string is "Resp" followed by the caller's encrypted apiKey as
                        // received, the freshly re-encrypted session key and the encrypted
                        // payload, joined by dots, for example "Resp.A.B2.D". It matches the
                        // fields placed in the envelope below, in that order.
                        var respDataToSign = respType + "." + apiKeyForRequest + "." + encsessionkey + "." + encryptedresp;

                        // The signature is made with the pfx private key, so the caller checks it
                        // with the matching public key.
                        string respTokenResult = enc.SignStringWithDSC(respDataToSign, PrivateKeyuco);

                        // respType, apiKey, sessionKey and respData here must be the same values
                        // that went into respDataToSign; otherwise the caller's signature check
                        // fails.
                        var encRESPO = new EncryptedRESPONSE
                        {
                            respType = "Resp",
                            apiKey = apiKeyForRequest,
                            sessionKey = encsessionkey,
                            respData = encryptedresp,
                            respToken = respTokenResult

                        };

                        apiResponse = new JavaScriptSerializer().Serialize(encRESPO);

                        // The envelope JSON is UTF-8 encoded and base64'd, mirroring how the
                        // request arrived.
                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(apiResponse));
                    }
                    else
                    {

                        // A rejected token is reported as the standard error JSON with statusCd
                        // "1", also base64 encoded.
                        apiResponse = CreateErrorResponse("Invalid Request Token");

                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(apiResponse));

                    }

                }
            }
            catch (Exception e)
            {

                // Any exception in the main block is caught here, whether from parsing,
                // decryption, the database, the HTTP call or the mapping. Its message becomes
                // errorMsg in the base64 error JSON.
                response = Convert.ToBase64String(Encoding.UTF8.GetBytes(CreateErrorResponse(e.Message)));
            }

            // The variable response is still string.Empty when reqToken was missing, and the
            // caller then receives an empty text body; a step that threw gave the error body.
            Message msg = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(response);

            return msg;

        }
        /// <summary>
        /// Builds the error JSON. Properties are serialized in declaration order, so "Invalid
        /// Request Token" gives {"statusCd":"1","errorMsg":"Invalid Request
        /// Token","messageType":"string"}, with quotes in the message escaped. The result is not
        /// base64 encoded; callers do that.
        /// </summary>
        private string CreateErrorResponse(string message)
        {
            var pres = new
            {
                statusCd = "1",
                errorMsg = message,
                messageType = "string"
            };
            string messageResponse = new JavaScriptSerializer().Serialize(pres);
            return messageResponse;
        }

        /// <summary>
        /// Returns the UTF-8 text of a base64 string, or null when decoding fails, including on
        /// null input. For example, "eyJhIjoxfQ==" returns {"a":1}.
        /// </summary>
        public string DecodeBase64(string encodedString)
        {

            try
            {

                byte[] decodedBytes = Convert.FromBase64String(encodedString);

                string decodedString = Encoding.UTF8.GetString(decodedBytes);
                // Each CRLF pair becomes one space, so a line-broken JSON envelope stays
                // parseable. A lone "\n" or "\r" is left unchanged.
                decodedString = decodedString.Replace("\r\n", " ");
                return decodedString;
            }
            catch (Exception ex)
            {
                // The error goes only to standard output, and null is returned instead of
                // throwing. The caller then fails later, when it deserializes null.
                Console.WriteLine("Error decoding base64 string: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Proposal lookup. It matches the policy lookup except that the body comes in as a raw
        /// stream of text rather than a base64 message element, passes through PreprocessJson
        /// first, and is queried by proposal number.
        /// </summary>
        public Message SynoroFetchProposal(Stream stream)
        {
            string request;

            // Disposing the reader also closes the request stream, so the stream cannot be read a
            // second time after this.
            using (var reader = new StreamReader(stream))
                request = reader.ReadToEnd();

            // Text the serializer cannot parse comes back unchanged. Text it can parse comes back
            // re-serialized, and only then is it base64-decoded.
            request = PreprocessJson(request);

            string decodedString = DecodeBase64(request);

            string responseData = string.Empty;
            string response = string.Empty;
            string respToken = string.Empty;
            string prequest = string.Empty;
            string reqData = string.Empty;
            string apiKeyForRequest = string.Empty;
            string sessionKey = string.Empty;
            string decapikey = string.Empty;
            string decsessionkey = string.Empty;
            string encsessionkey = string.Empty;
            string apiResponse = string.Empty;
            string encryptedresp = string.Empty;
            string resp_reqToken;
            string resp_eproposalNumber;
            EncryptedRESPONSE encRESP = new EncryptedRESPONSE();
            FetchProposalReq proposalRequest2 = new FetchProposalReq();
            FetchProposalMapping fetchProp = new FetchProposalMapping();
            APIRequest api = new APIRequest();
            System.Collections.Hashtable hsdt = new System.Collections.Hashtable();
            DAL dal = new DAL();

            string PubkeyPath = @"E:\ServiceAccount\keys\certificateSYNORO.cer";
            X509Certificate2 PubKeyuco = new X509Certificate2(PubkeyPath); //Public Key certificate
            string PubkeyPathSYNORO = @"E:\ServiceAccount\keys\New folder\ucoabhipublickey.cer";
            // This certificate file must exist too. Its constructor runs outside the try blocks,
            // so a missing file throws out of the method.
            X509Certificate2 PubKeySYNORO = new X509Certificate2(PubkeyPathSYNORO);
            string PriKeyPath = @"E:\ServiceAccount\keys\synoro.pfx";
            string passwordPriKey = "<pfx-password>";
            EncryptandDecrypt enc = new EncryptandDecrypt();
            string eproposalNumber = string.Empty;

            X509Certificate2 PrivateKeyuco = new X509Certificate2();
            try
            {
                // As in the other operations, only a CryptographicException from loading the pfx
                // is turned into a plain-text reply; other exceptions propagate.
                PrivateKeyuco = new X509Certificate2(PriKeyPath, passwordPriKey, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable); //Pvt Certificate/Pvt Key generated and provided by Requester (Bank)
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                Message msg2 = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(e.Message);

                return msg2;
            }

            try
            {

                // A null decodedString, from bad base64, makes this call throw, and the caller
                // receives the error reply.
                SYNOROEncyptedREQ proposalRequest = new JavaScriptSerializer().Deserialize<SYNOROEncyptedREQ>(decodedString);
                string txn_RRN = enc.GetTXNRRN();

                string encryptedApiKey = enc.EncryptAPIKey(txn_RRN, PubKeyuco);
                string sessionKey1 = enc.generateSessionKey(); //Requester (SH) generates a random string that will be used for further encryption of payload and key communication with server
                string encryptedSessionkey = enc.EncryptSessionKeyWithDSC(sessionKey1, PubKeyuco); // encrypted using servers public key
                encRESP.apiKey = encryptedApiKey;
                encRESP.sessionKey = encryptedSessionkey;

                if (!string.IsNullOrEmpty(proposalRequest.apiKey))
                {
                    apiKeyForRequest = proposalRequest.apiKey;
                }
                // An empty or missing apiKey reaches DecryptAPIKey as string.Empty, and its result
                // feeds both payload decryption and reply encryption.
                decapikey = enc.DecryptAPIKey(apiKeyForRequest, PrivateKeyuco);

                if (!string.IsNullOrEmpty(proposalRequest.sessionKey))
                {
                    sessionKey = proposalRequest.sessionKey;
                }
                // The caller's sessionKey is decrypted with the private key. Both directions of
                // this call use the plain result.
                decsessionkey = enc.DecryptSessionKeyWithDSC(sessionKey, PrivateKeyuco);

                // The re-encrypted session key, not the caller's value, goes into the reply
                // envelope and its signed string.
                encsessionkey = enc.EncryptSessionKeyWithDSC(decsessionkey, PubKeyuco);

                if (!string.IsNullOrEmpty(proposalRequest.reqData))
                {
                    reqData = proposalRequest.reqData;
                }
                // Decrypts the payload with the plain session key and decrypted apiKey. This
                // happens before reqToken is checked.
                prequest = enc.DecryptStringWithSessionKey(decsessionkey, reqData, decapikey);

                // ProposalNo must be present in the decrypted payload. A null value makes ToString
                // throw below, which ends in the error reply.
                FetchProposalReq proposalRequest1 = new JavaScriptSerializer().Deserialize<FetchProposalReq>(prequest);

                // proposalRequest1 is parsed before this check. A payload that fails to parse
                // therefore gives the error reply even when reqToken is missing, while a parseable
                // payload with no reqToken gives an empty reply.
                if (!string.IsNullOrEmpty(proposalRequest.reqToken))
                {
                    resp_reqToken = proposalRequest.reqToken;

                    // The signed fields must be the received encrypted apiKey, sessionKey and
                    // reqData, in this order and joined by dots.
                    var reqDataToVerify = apiKeyForRequest + "." + sessionKey + "." + reqData;

                    bool token = enc.VerifySignedStringWithDSC(reqDataToVerify, resp_reqToken, PubKeyuco);

                    if (token)
                    {
                        resp_eproposalNumber = proposalRequest1.ProposalNo.ToString();
                        // Same endpoint as the policy lookup, but keyed by the proposalNumber
                        // query parameter. The number is escaped the same way.
                        string url = "https://policyapi.example/BaNCSServicesHL/api/UnderwritingServices/HealthMember/13.0/getEntity?proposalNumber=" + Uri.EscapeDataString(resp_eproposalNumber);
                        responseData = new JavaScriptSerializer().Serialize(proposalRequest1);

                        // The inbound row stores the re-serialized decrypted request. The outbound
                        // row below stores the back-end URL with an empty request message.
                        hsdt.Clear();
                        hsdt.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                        hsdt.Add("@RequestMessage", responseData);
                        int inboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);

                        hsdt.Clear();
                        hsdt.Add("@RequestUri", url);
                        hsdt.Add("@RequestMessage", "");
                        int outboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);


                        // The back-end text comes back through ref, and the "200_" prefix is
                        // stripped before mapping, as in the policy lookup.
                        api.callApi(url, ref apiResponse);

                        apiResponse = Regex.Replace(apiResponse, "^200_", "");

                        // Fetchproposalresponse turns the back-end text into the reply JSON. That
                        // JSON is logged on the inbound row and encrypted for the caller.
                        var responseJson = fetchProp.Fetchproposalresponse(apiResponse);

                        // The inbound row gets the mapped reply and the outbound row gets the raw
                        // back-end text. Both updates run only after mapping succeeds.
                        hsdt.Clear();
                        hsdt.Add("@Id", inboundLogId);
                        hsdt.Add("@ResMessage", responseJson);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);

                        hsdt.Clear();
                        hsdt.Add("@Id", outboundLogId);
                        hsdt.Add("@ResMessage", apiResponse);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);



                        encryptedresp = enc.EncryptStringWithSessionKey(decsessionkey, responseJson, decapikey);

                        var respType = "Resp";

                        // The reply signature covers "Resp", the received apiKey, the re-encrypted
                        // session key and the encrypted payload, joined by dots in this order.
                        var respDataToSign = respType + "." + apiKeyForRequest + "."+encsessionkey+"." + encryptedresp;

                        string respTokenResult = enc.SignStringWithDSC(respDataToSign, PrivateKeyuco);

                        // The envelope fields must carry the same values that were signed, or the
                        // caller's check fails.
                        var encRESPO = new EncryptedRESPONSE
                        {
                            respType = "Resp",
                            apiKey = apiKeyForRequest,
                            sessionKey = encsessionkey,
                            respData = encryptedresp,
                            respToken = respTokenResult

                        };

                        apiResponse = new JavaScriptSerializer().Serialize(encRESPO);

                        // The reply goes out as base64 of the envelope JSON.
                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(apiResponse));
                    }
                    else
                    {
                        apiResponse = CreateErrorResponse("Invalid Request Token");

                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(apiResponse));
                    }

                }
            }
            catch (Exception e)
            {

                // Exception messages are returned inside the error JSON, base64 encoded like every
                // other reply from this block.
                response = Convert.ToBase64String(Encoding.UTF8.GetBytes(CreateErrorResponse(e.Message)));
            }

            Message msg = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(response);

            return msg;
        }
        /// <summary>
        /// Status lookup for a single number that may be a policy number or a proposal number. The
        /// number's shape picks the query parameter, and MappingPolicyStatus maps the back-end
        /// reply in either case.
        /// </summary>
        public Message SynoroPolicyStatus(Message encodedRequest)
        {
            string encodedRequestData;

            XmlDictionaryReader bodyReader = encodedRequest.GetReaderAtBodyContents();
            byte[] bodyBytes = bodyReader.ReadContentAsBase64();
            encodedRequestData = Encoding.UTF8.GetString(bodyBytes);

            // A base64 failure yields null here, and the Deserialize call below then throws into
            // the error reply.
            string decodedString = DecodeBase64(encodedRequestData);

            string responseData = string.Empty;
            string response = string.Empty;
            string respToken = string.Empty;
            string prequest = string.Empty;
            string reqData = string.Empty;
            string apiKeyForRequest = string.Empty;
            string sessionKey = string.Empty;
            string decapikey = string.Empty;
            string decsessionkey = string.Empty;
            PolicyStatusreq policyStatusrequest1 = new PolicyStatusreq();
            PostAPIRequest API = new PostAPIRequest();
            MappingPolicyStatus PolicyStatusMapping = new MappingPolicyStatus();
            APIRequest api = new APIRequest();
            System.Collections.Hashtable hsdt = new System.Collections.Hashtable();
            DAL dal = new DAL();
            string resp_reqToken;
            string policyNumberOrProposalNumber;
            string responseJson;
            string apiResponse = string.Empty;
            string response1 = string.Empty;
            string encryptedresp = string.Empty;
            EncryptedRESPONSE encRESP = new EncryptedRESPONSE();


            string PubkeyPath = @"E:\ServiceAccount\keys\certificateSYNORO.cer";
            X509Certificate2 PubKeyuco = new X509Certificate2(PubkeyPath); //Public Key certificate
            string PriKeyPath = @"E:\ServiceAccount\keys\synoro.pfx";

            string passwordPriKey = "<pfx-password>";

            EncryptandDecrypt enc = new EncryptandDecrypt();


            X509Certificate2 PrivateKeyuco = new X509Certificate2();
            try
            {
                PrivateKeyuco = new X509Certificate2(PriKeyPath, passwordPriKey, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable); //Pvt Certificate/Pvt Key generated and provided by Requester (Bank)

            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                Message msg2 = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(e.Message);

                return msg2;
            }

            try
            {

                // The envelope is parsed with the same field names as the other operations.
                SYNOROEncyptedREQ policyStatusrequest = new JavaScriptSerializer().Deserialize<SYNOROEncyptedREQ>(decodedString);
                string txn_RRN = enc.GetTXNRRN();

                string encryptedApiKey = enc.EncryptAPIKey(txn_RRN, PubKeyuco);
                string sessionKey1 = enc.generateSessionKey(); //Requester (SH) generates a random string that will be used for further encryption of payload and key communication with server
                string encryptedSessionkey = enc.EncryptSessionKeyWithDSC(sessionKey1, PubKeyuco); // encrypted using servers public key
                encRESP.apiKey = encryptedApiKey;
                encRESP.sessionKey = encryptedSessionkey;

                if (!string.IsNullOrEmpty(policyStatusrequest.apiKey))
                {
                    apiKeyForRequest = policyStatusrequest.apiKey;
                }

                decapikey = enc.DecryptAPIKey(apiKeyForRequest, PrivateKeyuco);
                if (!string.IsNullOrEmpty(policyStatusrequest.sessionKey))
                {
                    sessionKey = policyStatusrequest.sessionKey;
                }

                // The plain session key decrypts reqData here and encrypts the reply later.
                decsessionkey = enc.DecryptSessionKeyWithDSC(sessionKey, PrivateKeyuco);

                var encsessionkey = enc.EncryptSessionKeyWithDSC(decsessionkey, PubKeyuco);

                if (!string.IsNullOrEmpty(policyStatusrequest.reqData))
                {
                    reqData = policyStatusrequest.reqData;
                }
                // The decrypted payload is parsed immediately below, before reqToken is checked. A
                // parse failure therefore always ends in the error reply.
                prequest = enc.DecryptStringWithSessionKey(decsessionkey, reqData, decapikey);

                PolicyStatusreq policyStatusrequest2 = new JavaScriptSerializer().Deserialize<PolicyStatusreq>(prequest);

                // When reqToken is missing or empty, response stays string.Empty and the caller
                // gets an empty body.
                if (!string.IsNullOrEmpty(policyStatusrequest.reqToken))
                {
                    resp_reqToken = policyStatusrequest.reqToken;

                    // The signature must cover the encrypted apiKey, sessionKey and reqData as
                    // received, joined by dots.
                    var reqDataToVerify = apiKeyForRequest + "." + sessionKey + "." + reqData;

                    bool token = enc.VerifySignedStringWithDSC(reqDataToVerify, resp_reqToken, PubKeyuco);

                    if (token)
                    {
                        // responseJson is replaced in both branches below by the mapped back-end
                        // reply, so the encrypted reply carries the mapping result.
                        responseJson = new JavaScriptSerializer().Serialize(policyStatusrequest2);

                        // PolicyProposalNo must be present; ToString on null throws and leads to
                        // the error reply.
                        policyNumberOrProposalNumber = policyStatusrequest2.PolicyProposalNo.ToString();
                        string url;
                        // Any hyphen selects a policy number query, so "1234-5678" uses
                        // policyNumber and "98765" uses proposalNumber.
                        if (policyNumberOrProposalNumber.Contains("-"))
                        {
                            string policyNumber = policyNumberOrProposalNumber;
                            url = "https://policyapi.example/BaNCSServicesHL/api/UnderwritingServices/HealthMember/13.0/getEntity?policyNumber=" + Uri.EscapeDataString(policyNumber);

                            hsdt.Clear();
                            hsdt.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                            // In this method the inbound row stores reqData, the still-encrypted
                            // payload, rather than the re-serialized decrypted request that the
                            // other operations store.
                            hsdt.Add("@RequestMessage", reqData);
                            int inboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);

                            hsdt.Clear();
                            hsdt.Add("@RequestUri", url);
                            hsdt.Add("@RequestMessage", "");
                            int outboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);

                            // The GET-style call takes only the URL, so the outbound row's request
                            // message is empty.
                            api.callApi(url, ref apiResponse);

                            apiResponse = Regex.Replace(apiResponse, "^200_", "");

                            // The mapped reply is logged on the inbound row, and the raw text
                            // without its "200_" prefix is logged on the outbound row.
                            responseJson = PolicyStatusMapping.PolicyStatusResponse(apiResponse);

                            hsdt.Clear();
                            hsdt.Add("@Id", inboundLogId);
                            hsdt.Add("@ResMessage", responseJson);
                            dal.execute_sprc("SP_UpdateLogs", hsdt);

                            hsdt.Clear();
                            hsdt.Add("@Id", outboundLogId);
                            hsdt.Add("@ResMessage", apiResponse);
                            dal.execute_sprc("SP_UpdateLogs", hsdt);
                        }
                        else
                        {
                            // Same steps as the hyphen branch. Only the query parameter name
                            // differs, so changes to the logging or mapping must be made in both
                            // branches.
                            string proposalnumber = policyNumberOrProposalNumber;
                            url = "https://policyapi.example/BaNCSServicesHL/api/UnderwritingServices/HealthMember/13.0/getEntity?proposalNumber=" + Uri.EscapeDataString(proposalnumber);
                            
                            hsdt.Clear();
                            hsdt.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                            hsdt.Add("@RequestMessage", reqData);
                            int inboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);

                            hsdt.Clear();
                            hsdt.Add("@RequestUri", url);
                            hsdt.Add("@RequestMessage", "");
                            int outboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);

                            api.callApi(url, ref apiResponse);

                            apiResponse = Regex.Replace(apiResponse, "^200_", "");

                            responseJson = PolicyStatusMapping.PolicyStatusResponse(apiResponse);


                            hsdt.Clear();
                            hsdt.Add("@Id", inboundLogId);
                            hsdt.Add("@ResMessage", responseJson);
                            dal.execute_sprc("SP_UpdateLogs", hsdt);


                            hsdt.Clear();
                            hsdt.Add("@Id", outboundLogId);
                            hsdt.Add("@ResMessage", apiResponse);
                            dal.execute_sprc("SP_UpdateLogs", hsdt);
                        }


                        // The mapped reply from whichever branch ran is encrypted with the
                        // request's session key and decrypted apiKey.
                        encryptedresp = enc.EncryptStringWithSessionKey(decsessionkey, responseJson, decapikey);

                        var respType = "Resp";

                        // The reply signature covers "Resp", the received apiKey, the re-encrypted
                        // session key and the encrypted payload, in this order and joined by dots.
                        var respDataToSign = respType + "." + apiKeyForRequest + "." + encsessionkey + "." + encryptedresp;

                        string respTokenResult = enc.SignStringWithDSC(respDataToSign, PrivateKeyuco);

                        var encRESPO = new EncryptedRESPONSE
                        {
                            respType = "Resp",
                            apiKey = apiKeyForRequest,
                            sessionKey = encsessionkey,
                            respData = encryptedresp,
                            respToken = respTokenResult

                        };

                        // response1 holds the envelope JSON before it is base64 encoded into
                        // response.
                        response1 = new JavaScriptSerializer().Serialize(encRESPO);

                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(response1));
                    }
                    else
                    {
                        // A token that fails verification yields the standard error JSON, base64
                        // encoded.
                        response1 = CreateErrorResponse("Invalid Request Token");

                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(response1));
                    }
                }
            }
            catch (Exception e)
            {

                // All exceptions from the main block become base64 error JSON carrying the
                // exception message.
                response = Convert.ToBase64String(Encoding.UTF8.GetBytes(CreateErrorResponse(e.Message)));
            }
            Message msg = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(response);
            return msg;
        }
        /// <summary>
        /// Payment posting. After a valid token, the decrypted payload is re-serialized and POSTed
        /// to a fixed URL. The back-end reply, with the "200_" prefix stripped, is encrypted and
        /// returned without any mapping.
        /// </summary>
        public Message SynoroPaymentPosting(Message encodedRequest)
        {
            string encodedRequestData;
            XmlDictionaryReader bodyReader = encodedRequest.GetReaderAtBodyContents();
            byte[] bodyBytes = bodyReader.ReadContentAsBase64();
            encodedRequestData = Encoding.UTF8.GetString(bodyBytes);

            // As elsewhere, bad base64 gives null and the parse below throws into the error reply.
            string decodedString = DecodeBase64(encodedRequestData);

            string responseData = string.Empty;
            string response = string.Empty;
            string respToken = string.Empty;
            string prequest = string.Empty;
            string reqData = string.Empty;
            string apiKeyForRequest = string.Empty;
            string sessionKey = string.Empty;
            string decapikey = string.Empty;
            string decsessionkey = string.Empty;
            PostAPIRequest API = new PostAPIRequest();
            PaymentPostingREQ paymentrequest1 = new PaymentPostingREQ();
            MappingPolicyStatus PolicyStatusMapping = new MappingPolicyStatus();
            APIRequest api = new APIRequest();
            System.Collections.Hashtable hsdt = new System.Collections.Hashtable();
            DAL dal = new DAL();
            string resp_reqToken;
            string responseJson;
            string url;
            string apiResponse = string.Empty;
            string response1 = string.Empty;
            string encryptedresp = string.Empty;
            EncryptedRESPONSE encRESP = new EncryptedRESPONSE();
            string PubkeyPath = @"E:\ServiceAccount\keys\certificateSYNORO.cer";
            X509Certificate2 PubKeyuco = new X509Certificate2(PubkeyPath); //Public Key certificate
            string PriKeyPath = @"E:\ServiceAccount\keys\synoro.pfx";
            string passwordPriKey = "<pfx-password>";
            EncryptandDecrypt enc = new EncryptandDecrypt();
            X509Certificate2 PrivateKeyuco = new X509Certificate2();

            try
            {
                PrivateKeyuco = new X509Certificate2(PriKeyPath, passwordPriKey, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable); //Pvt Certificate/Pvt Key generated and provided by Requester (Bank)
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                Message msg2 = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(e.Message);

                return msg2;
            }

            try
            {
                // The envelope is parsed with the same field names as the other operations.
                SYNOROEncyptedREQ paymentrequest = new JavaScriptSerializer().Deserialize<SYNOROEncyptedREQ>(decodedString);
                string txn_RRN = enc.GetTXNRRN();
                string encryptedApiKey = enc.EncryptAPIKey(txn_RRN, PubKeyuco);
                string sessionKey1 = enc.generateSessionKey(); //Requester (SH) generates a random string that will be used for further encryption of payload and key communication with server
                string encryptedSessionkey = enc.EncryptSessionKeyWithDSC(sessionKey1, PubKeyuco); // encrypted using servers public key
                encRESP.apiKey = encryptedApiKey;
                encRESP.sessionKey = encryptedSessionkey;

                if (!string.IsNullOrEmpty(paymentrequest.apiKey))
                {
                    apiKeyForRequest = paymentrequest.apiKey;
                }

                decapikey = enc.DecryptAPIKey(apiKeyForRequest, PrivateKeyuco);

                if (!string.IsNullOrEmpty(paymentrequest.sessionKey))
                {
                    sessionKey = paymentrequest.sessionKey;
                }

                // The plain session key is used both to decrypt reqData and to encrypt the reply.
                decsessionkey = enc.DecryptSessionKeyWithDSC(sessionKey, PrivateKeyuco);


                var encsessionkey = enc.EncryptSessionKeyWithDSC(decsessionkey, PubKeyuco);

                if (!string.IsNullOrEmpty(paymentrequest.reqData))
                {
                    reqData = paymentrequest.reqData;
                }

                // The decrypted payload is parsed right after this, before the token check, so a
                // malformed payload yields the error reply even without a valid token.
                prequest = enc.DecryptStringWithSessionKey(decsessionkey, reqData, decapikey);

                PaymentPostingREQ paymentrequest2 = new JavaScriptSerializer().Deserialize<PaymentPostingREQ>(prequest);

                if (!string.IsNullOrEmpty(paymentrequest.reqToken))
                {
                    resp_reqToken = paymentrequest.reqToken;

                    // The signature must cover the encrypted apiKey, sessionKey and reqData as
                    // received, joined by dots.
                    var reqDataToVerify = apiKeyForRequest + "." + sessionKey + "." + reqData;

                    bool token = enc.VerifySignedStringWithDSC(reqDataToVerify, resp_reqToken, PubKeyuco);

                    if (token)
                    {
                        url = "https://seller-uat.example/UAT/ucobank/paymentPosting";

                        // Despite its name, responseJson here is the outbound request body: the
                        // decrypted payload re-serialized through PaymentPostingREQ. Any field
                        // that class lacks is dropped.
                        responseJson = new JavaScriptSerializer().Serialize(paymentrequest2);

                        hsdt.Clear();
                        hsdt.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                        hsdt.Add("@RequestMessage", responseJson);
                        int inboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);


                        hsdt.Clear();
                        hsdt.Add("@RequestUri", url);
                        // Unlike the lookup operations, the outbound row records the body, because
                        // this call sends one.
                        hsdt.Add("@RequestMessage", responseJson);
                        int outboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);

                        // The body is posted with the URL, and the reply comes back through ref
                        // into apiResponse.
                        API.callApi(url, responseJson, ref apiResponse);

                        apiResponse = Regex.Replace(apiResponse, "^200_", "");


                        // No mapping step exists here, so both log rows receive the same stripped
                        // back-end text.
                        hsdt.Clear();
                        hsdt.Add("@Id", inboundLogId);
                        hsdt.Add("@ResMessage", apiResponse);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);


                        hsdt.Clear();
                        hsdt.Add("@Id", outboundLogId);
                        hsdt.Add("@ResMessage", apiResponse);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);

                        // The raw back-end text, not a mapped JSON, is what the caller decrypts.
                        encryptedresp = enc.EncryptStringWithSessionKey(decsessionkey, apiResponse, decapikey);

                        var respType = "Resp";

                        // The reply signature uses the same layout as the other operations:
                        // "Resp", apiKey, re-encrypted session key and encrypted payload, joined
                        // by dots.
                        var respDataToSign = respType + "." + apiKeyForRequest + "." + encsessionkey + "." + encryptedresp;

                        string respTokenResult = enc.SignStringWithDSC(respDataToSign, PrivateKeyuco);

                        var encRESPO = new EncryptedRESPONSE
                        {
                            respType = "Resp",
                            apiKey = apiKeyForRequest,
                            sessionKey = encsessionkey,
                            respData = encryptedresp,
                            respToken = respTokenResult

                        };

                        response1 = new JavaScriptSerializer().Serialize(encRESPO);

                        // The reply goes out as base64 of the envelope JSON.
                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(response1));
                    }
                    else
                    {
                        // A failed token check returns the error JSON, base64 encoded.
                        response1 = CreateErrorResponse("Invalid Request Token");

                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(response1));
                    }
                }
            }
            catch (Exception e)
            {

                // Exceptions, including failures of the POST or the log procedures, are reported
                // through the error JSON.
                response = Convert.ToBase64String(Encoding.UTF8.GetBytes(CreateErrorResponse(e.Message)));
            }
            Message msg = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(response);
            return msg;
        }

        /// <summary>
        /// Parses any JSON into generic objects and writes it back in compact form, so "{ \"a\" : 1
        /// }" becomes "{\"a\":1}". On any parse or serialize failure, the input is returned as is.
        /// </summary>
        private string PreprocessJson(string json)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                object obj = serializer.Deserialize<object>(json);
                return serializer.Serialize(obj);
            }
            catch (Exception)
            {
                return json;
            }
        }
        /// <summary>
        /// Payment posting in a second format. The decrypted PaymentPostingREQ is copied field by
        /// field into affinityPostingREQ as strings, with TranDate reformatted, then POSTed to a
        /// fixed URL. The stripped back-end reply is returned encrypted and signed without mapping.
        /// </summary>
        public Message PaymentPostingAffinity(Message encodedRequest)
        {
            string encodedRequestData;

            XmlDictionaryReader bodyReader = encodedRequest.GetReaderAtBodyContents();
            byte[] bodyBytes = bodyReader.ReadContentAsBase64();
            encodedRequestData = Encoding.UTF8.GetString(bodyBytes);

            string decodedString = DecodeBase64(encodedRequestData);

            string responseData = string.Empty;
            string response = string.Empty;
            string respToken = string.Empty;
            string prequest = string.Empty;
            string reqData = string.Empty;
            string apiKeyForRequest = string.Empty;
            string sessionKey = string.Empty;
            string decapikey = string.Empty;
            string decsessionkey = string.Empty;
            PostAPIRequest API = new PostAPIRequest();
            PaymentPostingREQ paymentrequest1 = new PaymentPostingREQ();
            MappingPolicyStatus PolicyStatusMapping = new MappingPolicyStatus();
            APIRequest api = new APIRequest();
            System.Collections.Hashtable hsdt = new System.Collections.Hashtable();
            DAL dal = new DAL();
            string resp_reqToken;
            string responseJson;
            string url;
            string apiResponse = string.Empty;
            string response1 = string.Empty;
            string encryptedresp = string.Empty;
            EncryptedRESPONSE encRESP = new EncryptedRESPONSE();
            // affReq1 is the object serialized as the outbound POST body. Only the fields set
            // below are given values.
            affinityPostingREQ affReq1 = new affinityPostingREQ();


            string PubkeyPath = @"E:\ServiceAccount\keys\certificateSYNORO.cer";
            X509Certificate2 PubKeyuco = new X509Certificate2(PubkeyPath); //Public Key certificate
            EncryptandDecrypt enc = new EncryptandDecrypt();
            affinityPostingREQ affreq = new affinityPostingREQ();

            string PriKeyPath = @"E:\ServiceAccount\keys\synoro.pfx";

            string passwordPriKey = "<pfx-password>";

            X509Certificate2 PrivateKeyuco = new X509Certificate2();

            try
            {
                PrivateKeyuco = new X509Certificate2(PriKeyPath, passwordPriKey, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable); //Pvt Certificate/Pvt Key generated and provided by Requester (Bank)
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                Message msg2 = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(e.Message);

                return msg2;
            }

            try
            {
                // A null decodedString, from bad base64, makes this parse throw into the error
                // reply.
                SYNOROEncyptedREQ paymentrequest = new JavaScriptSerializer().Deserialize<SYNOROEncyptedREQ>(decodedString);
                string txn_RRN = enc.GetTXNRRN();
                string encryptedApiKey = enc.EncryptAPIKey(txn_RRN, PubKeyuco);
                string sessionKey1 = enc.generateSessionKey(); //Requester (SH) generates a random string that will be used for further encryption of payload and key communication with server
                string encryptedSessionkey = enc.EncryptSessionKeyWithDSC(sessionKey1, PubKeyuco); // encrypted using servers public key
                encRESP.apiKey = encryptedApiKey;
                encRESP.sessionKey = encryptedSessionkey;

                if (!string.IsNullOrEmpty(paymentrequest.apiKey))
                {
                    apiKeyForRequest = paymentrequest.apiKey;
                }
                decapikey = enc.DecryptAPIKey(apiKeyForRequest, PrivateKeyuco);

                if (!string.IsNullOrEmpty(paymentrequest.sessionKey))
                {
                    sessionKey = paymentrequest.sessionKey;
                }
                // The plain session key is used for reqData decryption and again for reply
                // encryption.
                decsessionkey = enc.DecryptSessionKeyWithDSC(sessionKey, PrivateKeyuco);

                var encsessionkey = enc.EncryptSessionKeyWithDSC(decsessionkey, PubKeyuco);

                if (!string.IsNullOrEmpty(paymentrequest.reqData))
                {
                    reqData = paymentrequest.reqData;
                }

                // The payload is decrypted before the token check, and the parse on the next line
                // runs before it too.
                prequest = enc.DecryptStringWithSessionKey(decsessionkey, reqData, decapikey);

                PaymentPostingREQ paymentrequest2 = new JavaScriptSerializer().Deserialize<PaymentPostingREQ>(prequest);

                if (!string.IsNullOrEmpty(paymentrequest.reqToken))
                {
                    resp_reqToken = paymentrequest.reqToken;

                    // The signature must cover the encrypted apiKey, sessionKey and reqData as
                    // received, joined by dots.
                    var reqDataToVerify = apiKeyForRequest + "." + sessionKey + "." + reqData;

                    bool token = enc.VerifySignedStringWithDSC(reqDataToVerify, resp_reqToken, PubKeyuco);

                    if (token)
                    {
                        // Fixed back-end URL. Unlike the lookup operations, no caller value is
                        // added to it; the data travels in the POST body.
                        url = "https://crm-uat.example/UAT_DIA/CRMWebServices/proposalstatusfetch.php";


                        // Each field is copied through ToString. If a field is null this throws,
                        // the outer catch takes over, and the error reply is returned.
                        affReq1.PremiumType = paymentrequest2.PremiumType.ToString();
                        affReq1.TranId = paymentrequest2.TranId.ToString();
                        affReq1.PolicyProposalNo = paymentrequest2.PolicyProposalNo.ToString();
                        affReq1.TranAmt = paymentrequest2.TranAmt.ToString();
                        affReq1.BankCode = paymentrequest2.BankCode.ToString();
                        affReq1.BranchCode = paymentrequest2.BranchCode.ToString();
                        affReq1.DebitAcNo = paymentrequest2.DebitAcNo.ToString();
                        affReq1.PayMode = paymentrequest2.PayMode.ToString();

                        string dateString = paymentrequest2.TranDate;
                        string inputFormat = "ddMMyyyy";
                        string outputFormat = "dd/MM/yyyy";
                        DateTime date;
                        // A date such as "05032024" in ddMMyyyy form becomes "05/03/2024", with
                        // "/" whatever the server's culture. If the input does not match exactly,
                        // including its length and the digits only, TranDate is left unset on
                        // affReq1 and serializes as null.
                        if (DateTime.TryParseExact(dateString, inputFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        {
                            string formattedDate = date.ToString(outputFormat, CultureInfo.InvariantCulture);
                            affReq1.TranDate = formattedDate;

                        }

                        // JavaScriptSerializer uses affinityPostingREQ's property names as JSON
                        // keys, so renaming a property changes the body the back end receives.
                        responseJson = new JavaScriptSerializer().Serialize(affReq1);

                        hsdt.Clear();
                        hsdt.Add("@RequestUri", HttpContext.Current.Request.Url.ToString());
                        hsdt.Add("@RequestMessage", responseJson);
                        // The inbound and outbound rows both log the converted body, and both are
                        // updated below with the same back-end text.
                        int inboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);


                        hsdt.Clear();
                        hsdt.Add("@RequestUri", url);
                        hsdt.Add("@RequestMessage", responseJson);
                        int outboundLogId = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);


                        // Posts the converted body and receives the back-end text through ref into
                        // apiResponse.
                        API.callApi(url, responseJson, ref apiResponse);

                        // The "200_" prefix is removed only at the start of the text, and the
                        // remainder is what gets logged and encrypted.
                        apiResponse = Regex.Replace(apiResponse, "^200_", "");


                        hsdt.Clear();
                        hsdt.Add("@Id", inboundLogId);
                        hsdt.Add("@ResMessage", apiResponse);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);


                        hsdt.Clear();
                        hsdt.Add("@Id", outboundLogId);
                        hsdt.Add("@ResMessage", apiResponse);
                        dal.execute_sprc("SP_UpdateLogs", hsdt);

                        // The stripped back-end text is encrypted as is with the request's session
                        // key and decrypted apiKey.
                        encryptedresp = enc.EncryptStringWithSessionKey(decsessionkey, apiResponse, decapikey);
                        var respType = "Resp";

                        // The reply signature covers "Resp", the received apiKey, the re-encrypted
                        // session key and the encrypted payload, joined by dots in this order.
                        var respDataToSign = respType + "." + apiKeyForRequest + "."+encsessionkey+"." + encryptedresp;

                        // The signature uses the pfx private key, so the caller verifies it with
                        // the matching public key.
                        string respTokenResult = enc.SignStringWithDSC(respDataToSign, PrivateKeyuco);

                        var encRESPO = new EncryptedRESPONSE
                        {
                            respType = "Resp",
                            apiKey = apiKeyForRequest,
                            sessionKey = encsessionkey,
                            respData = encryptedresp,
                            respToken = respTokenResult

                        };

                        response1 = new JavaScriptSerializer().Serialize(encRESPO);

                        // The reply goes out as base64 of the envelope JSON.
                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(response1));
                    }
                    else
                    {

                        // A failed token check returns the standard error JSON, also base64
                        // encoded.
                        response1 = CreateErrorResponse("Invalid Request Token");

                        response = Convert.ToBase64String(Encoding.UTF8.GetBytes(response1));

                    }
                }
            }
            catch (Exception e)
            {

                // Any failure in the main block, such as a null field in the copy step or a failed
                // POST, ends here as base64 error JSON.
                response = Convert.ToBase64String(Encoding.UTF8.GetBytes(CreateErrorResponse(e.Message)));
            }
            Message msg = System.ServiceModel.Web.WebOperationContext.Current.CreateTextResponse(response);
            return msg;
        }
    }

}
