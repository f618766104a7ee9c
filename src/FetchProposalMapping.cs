/*
 * Turns an entity-detail JSON reply into a flat JSON result. On responseCode "200" it walks the
 * parsed tree and copies selected proposal, policy-holder, plan, bank, sum-insured and premium
 * values into a Fetchproposalresponse. It also calls a licence lookup to fill CIFCode. Any other
 * code, or any exception while mapping, produces an ErrorResponse with ErrCode "1". A reply that
 * cannot be read in the normal shape is parsed again as getentityerrorres, and its messages fill
 * the error. The result is a JSON string unless that fallback parse itself throws.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace JALVOTOR
{
    /// <summary>
    /// Stateless: each call builds its own serializers and request object.
    /// </summary>
    public class FetchProposalMapping
    {
        /// <summary>
        /// res is the raw reply text; the return value is JSON from JavaScriptSerializer, either
        /// the mapped proposal or an error.
        /// </summary>
        public string Fetchproposalresponse(string res)
        {

            Fetchproposalresponse proposalResponse = new Fetchproposalresponse();

            string response = string.Empty;
            string partnerSpCode = string.Empty;
            string licenceResponse = string.Empty;
            // One request object serves every licence lookup made during this call.
            Renewaldropofflink.APIRequest apiRequest =new Renewaldropofflink.APIRequest();  
            // AppSettings returns null for a missing key, and that null is passed on to
            // callApipost as it is.
            string url = ConfigurationManager.AppSettings["LicenceLookupUrl"];
            try
            {

                // If this deserialization or the responseCode check throws, control falls to the
                // outer catch, which treats the input as an error reply.
                Response2 Getentityres = new JavaScriptSerializer().Deserialize<Response2>(res);

                // Created before the branch so that the inner catch and the else path share it.
                ErrorResponse errorResponse = new ErrorResponse();

                // A responseCode other than "200" that parses cleanly gets the error JSON with the
                // reply's responseMessage.
                if (Getentityres.response.responseCode == "200")
                {

                    try
                    {

                        // Within this branch responseCode is "200", so the test passes and ErrCode
                        // becomes "0".
                        if (Getentityres.response.responseCode != null && Getentityres.response.responseCode != "")
                        {
                            proposalResponse.ErrCode = "0";
                        }

                        // Fields are set only from non-empty source values; skipped ones stay null
                        // and serialize as null.
                        if (Getentityres.entityDetail.entityDetails.proposalNumber != null && Getentityres.entityDetail.entityDetails.proposalNumber != "")
                        {
                            proposalResponse.ProposalNo = Getentityres.entityDetail.entityDetails.proposalNumber.ToString();
                        }

                        // PremiumPaymentTerm gets the term too, but the later assignment of "EFT"
                        // replaces it before serializing.
                        if (Getentityres.entityDetail.entityDetails.policyTerm != null && Getentityres.entityDetail.entityDetails.policyTerm != "")
                        {
                            proposalResponse.PolicyTerm = Getentityres.entityDetail.entityDetails.policyTerm.ToString();
                            proposalResponse.PremiumPaymentTerm = Getentityres.entityDetail.entityDetails.policyTerm.ToString();
                        }
                        if (!string.IsNullOrEmpty(Getentityres.entityDetail.entityDetails.premiumFrequency))
                        {
                            proposalResponse.Frequency = Getentityres.entityDetail.entityDetails.premiumFrequency.ToString();
                        }





                        // A null relations list throws and lands in the inner catch.
                        foreach (var relation in Getentityres.entityDetail.entityDetails.relations)
                        {
                            // Only this role is read. If several relations match, each non-empty
                            // field of a later one overwrites the earlier value, while empty
                            // fields leave it.
                            if (relation.role == "POLICY-HOL")
                            {
                                if (relation.party.initial != null && relation.party.initial != "")
                                {
                                    proposalResponse.Title = relation.party.initial.ToString();
                                }

                                if (relation.party.firstName != null && relation.party.firstName != "")
                                {
                                    proposalResponse.Firstname = relation.party.firstName.ToString();
                                }
                                if (!string.IsNullOrEmpty(relation.party.middleName))
                                {
                                    proposalResponse.Middlename = relation.party.middleName.ToString();
                                }
                                if (!string.IsNullOrEmpty(relation.party.lastName))
                                {
                                    proposalResponse.Lastname = relation.party.lastName.ToString();
                                }
                                if (!string.IsNullOrEmpty(relation.party.dateofBirth))
                                {
                                    proposalResponse.DOB = relation.party.dateofBirth.ToString();

                                }
                                // The last non-empty "PAN Number" attribute wins; a null
                                // partyDetails list or attributes object throws into the inner
                                // catch.
                                foreach (PartyDetail pd in relation.party.partyDetails)
                                {
                                    if (pd.attributes.attributeName == "PAN Number")
                                    {
                                        if (pd.attributes.attributeValue != null && pd.attributes.attributeValue != "")
                                        {
                                            proposalResponse.PAN_Required = pd.attributes.attributeValue.ToString();
                                        }
                                    }
                                }


                            }
                        }
                        foreach (BasicdetailAttribute ba in Getentityres.entityDetail.entityDetails.basicdetailAttribute)
                        {


                            // Plan_name is copied even when empty, and a null value throws on
                            // ToString.
                            if (ba.name == "Plan")
                            {
                                proposalResponse.Plan_name = ba.value.ToString();

                            }
                            // Each "Partner SP Code" with a value triggers one licence lookup,
                            // sent as {"licenceNumber":"<code>"}.
                            if (ba.name == "Partner SP Code")
                            {
                                if (ba.value != null)
                                {
                                    partnerSpCode = ba.value.ToString();
                                    var licenceRequest = new { licenceNumber = partnerSpCode };
                                    string licenceRequestJson = JsonConvert.SerializeObject(licenceRequest);
                                    // licenceResponse is passed by ref, and whatever text it holds
                                    // afterwards is parsed below.
                                    apiRequest.callApipost(url, licenceRequestJson, ref licenceResponse);
                                    // The lookup reply is prefixed with "200_" on success;
                                    // stripping that prefix leaves the JSON body.
                                    licenceResponse = Regex.Replace(licenceResponse, "^200_", "");

                                    // A reply that is not JSON, or one without LicenceNumber,
                                    // throws here or on ToString, which turns the whole result
                                    // into the error JSON.
                                    licence licenceReply = new JavaScriptSerializer().Deserialize<licence>(licenceResponse);
                                    proposalResponse.CIFCode = licenceReply.LicenceNumber.ToString();
                                }
                            }
                            // This scan sits inside the outer loop, so the full list is rescanned
                            // once per attribute. BankAccountNo ends as the last non-null "Bank
                            // A/C No" value in the nested lists, as one scan would give.
                            for (int i = 0; i < Getentityres.entityDetail.entityDetails.basicdetailAttribute.Count; i++)
                            {
                                // multisetAttribute and its attributes may be null in the reply,
                                // so each level is checked before indexing.
                                if (Getentityres.entityDetail.entityDetails.basicdetailAttribute[i].multisetAttribute != null)
                                {
                                    for (int j = 0; j < Getentityres.entityDetail.entityDetails.basicdetailAttribute[i].multisetAttribute.Count; j++)
                                    {
                                        if (Getentityres.entityDetail.entityDetails.basicdetailAttribute[i].multisetAttribute[j].attributes != null)
                                        {
                                            for (int k = 0; k < Getentityres.entityDetail.entityDetails.basicdetailAttribute[i].multisetAttribute[j].attributes.Count; k++)
                                            {
                                                if (Getentityres.entityDetail.entityDetails.basicdetailAttribute[i].multisetAttribute[j].attributes[k].name == "Bank A/C No")
                                                {
                                                    if (Getentityres.entityDetail.entityDetails.basicdetailAttribute[i].multisetAttribute[j].attributes[k].value != null)
                                                    {
                                                        proposalResponse.BankAccountNo = Getentityres.entityDetail.entityDetails.basicdetailAttribute[i].multisetAttribute[j].attributes[k].value.ToString();
                                                    }
                                                }

                                            }
                                        }
                                    }

                                }


                            }



                        }
                        // Set after the loops regardless of input, so a successful result always
                        // carries "EFT" here.
                        proposalResponse.PremiumPaymentTerm = "EFT";
                        // The last non-empty "Applicable Sum Insured" across all members wins; a
                        // null members or memberDetails list throws into the inner catch.
                        foreach (Member mi in Getentityres.entityDetail.entityDetails.members)
                            {
                                foreach (MemberDetail md in mi.memberDetails)
                            {
                                if(md.name == "Applicable Sum Insured")
                                {
                                    if (md.value != "" && md.value != null)
                                    {
                                        proposalResponse.BasicSumAssured = md.value.ToString();
                                    }
                                }
                            }
                            }
                       
                        // The last "Net Premium" entry sets Totalpremiumamount, and a null value
                        // throws on ToString.
                        foreach (PremiumDetail pm in Getentityres.entityDetail.premiumDetails.premiumDetails)
                        {
                            if(pm.name == "Net Premium")
                            {
                                proposalResponse.Totalpremiumamount = pm.value.ToString();
                            }
                        }

                        response = new JavaScriptSerializer().Serialize(proposalResponse).ToString();
                        return response;
                    }
                    catch (Exception ex)
                    {
                        // A failure inside the mapping gives the error JSON with its message.
                        errorResponse.ErrCode = "1";
                        // Only the message is kept; control then falls through to the final
                        // return.
                        errorResponse.ErrDescription = ex.Message;
                        response = new JavaScriptSerializer().Serialize(errorResponse).ToString();
                    }

                }
                else
                {
                    errorResponse.ErrCode = "1";
                    // The reply's own responseMessage becomes the description, and Remarks stays
                    // null.
                    errorResponse.ErrDescription = Getentityres.response.responseMessage;
                    response = new JavaScriptSerializer().Serialize(errorResponse).ToString();
                }
            }
            catch
            {
                // Reached after any failure in the outer try, including invalid JSON. If this
                // parse throws, or response or messages is null, the exception leaves the method.
                getentityerrorres Getentityres = new JavaScriptSerializer().Deserialize<getentityerrorres>(res);

                ErrorResponse errorResponse = new ErrorResponse();

                // With an empty responseCode, ErrCode stays null in the error JSON.
                if (Getentityres.response.responseCode != null && Getentityres.response.responseCode != "")
                {
                    errorResponse.ErrCode = "1";
                }


                // Each non-empty description and type overwrites the previous one, so the last
                // message's values win; an empty list leaves both null.
                foreach (Message1 item in Getentityres.response.messages)
                {
                    if (item.messageDescription != null && item.messageDescription != "")
                    {
                        errorResponse.ErrDescription = item.messageDescription.ToString();
                    }
                    if (item.messageType != null && item.messageType != "")
                    {
                        errorResponse.Remarks = item.messageType.ToString();
                    }
                }

                response = new JavaScriptSerializer().Serialize(errorResponse).ToString();
            }
            return response;
        }


    }
}
