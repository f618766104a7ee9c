/*
 * Maps the JSON reply of a status query into a PolicystatusRES holding the proposal number, policy
 * number, a short status code and the payment due date, then serializes it. Numeric policy status
 * codes from the reply are turned into letter codes through a fixed table. If the reply cannot be
 * parsed as Response2 at all, it is parsed again as an error reply and its messages fill an
 * ErrorResponse. A failure during mapping instead returns an ErrorResponse carrying the exception
 * message.
 */
using System;
using System.Web.Script;
using System.Web.Script.Serialization;

namespace JALVOTOR
{
    public class MappingPolicyStatus
{
    public string PolicyStatusResponse(string res)
    {
        PolicystatusRES Policystatusresp = new PolicystatusRES();
        string policyresponse = string.Empty;
        try
        {
            // Only exceptions from this line reach the outer catch, because the inner catch
            // handles everything thrown during mapping.
            var Jsonres = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Response2>(res);
           
            try
            {
                if (Jsonres.entityDetail.entityDetails.proposalNumber != null && Jsonres.entityDetail.entityDetails.proposalNumber != "")
                {
                    Policystatusresp.ProposalNo = Jsonres.entityDetail.entityDetails.proposalNumber.ToString();
                }
                // ErrCode becomes "0" only when responseCode is non-empty; otherwise the result is
                // serialized with ErrCode null.
                if (Jsonres.response.responseCode != null && Jsonres.response.responseCode != "")
                {
                    Policystatusresp.ErrCode = "0";

                }
                // Unlisted codes such as "04" or "08" get "UW".
                if (Jsonres.entityDetail.entityDetails.policyStatus != null && Jsonres.entityDetail.entityDetails.policyStatus != "")
                {
                    // Reached only for a non-empty status; an empty or missing one leaves Status
                    // null rather than "UW". The codes are distinct, so at most one if matches.
                    // Example: "03" gives "AP" and skips the fallback, while "1" without its
                    // leading zero matches nothing and gives "UW".
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "01")
                    {
                        Policystatusresp.Status = "PS";
                    }
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "02")
                    {
                        Policystatusresp.Status = "RJ";
                    }
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "03")
                    {
                        Policystatusresp.Status = "AP";
                    }
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "05")
                    {
                        Policystatusresp.Status = "IF";
                    }
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "06")
                    {
                        Policystatusresp.Status = "IPE";
                    }
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "07")
                    {
                        Policystatusresp.Status = "QT3";
                    }
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "09")
                    {
                        Policystatusresp.Status = "CN";
                    }
                    if (Jsonres.entityDetail.entityDetails.policyStatus == "74")
                    {
                        Policystatusresp.Status = "CH";
                    }
                    // Any other status except for given cross references
                    if (Policystatusresp.Status == null)
                    {
                        Policystatusresp.Status = "UW";
                    }
                }
                if (Jsonres.entityDetail.entityDetails.policyNumber != null && Jsonres.entityDetail.entityDetails.policyNumber != "")
                {
                    Policystatusresp.PolicyNo = Jsonres.entityDetail.entityDetails.policyNumber.ToString();

                }
             
                // The last non-empty "Payment due date" across all cycles wins; a null list at any
                // level throws into the inner catch.
                foreach (JALVOTOR.PolicyPaymentCycleDetail PPCD in Jsonres.entityDetail.entityDetails.policyPaymentCycleDetails)
                {
                    foreach (JALVOTOR.PaymentCycle PC in PPCD.paymentCycle)
                    {
                        foreach (JALVOTOR.PaymentCycleDetail PCD in PC.paymentCycleDetails)
                        {
                            if (PCD.name == "Payment due date")
                            {
                                if (PCD.value != null && PCD.value != "")
                                {
                                    Policystatusresp.DueDate = PCD.value.ToString();
                                }
                            }
                        }
                    }
                }

                // The inner try returns here, while the inner catch falls through to the final
                // return with its error text.
                policyresponse = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(Policystatusresp).ToString();
                return policyresponse;
            }
            catch (Exception ex)
            {
                // A failure in the mapping above, such as a reply without entityDetail, gives the
                // error reply with its message.
                policyresponse = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new ErrorResponse { ErrCode = "1", ErrDescription = ex.Message }).ToString();
            }






        }
        catch
        {
            // If this reparse or the messages loop throws, nothing here catches it and the
            // exception reaches the caller.
            var Jsonres = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<getentityerrorres>(res);
            ErrorResponse errres = new ErrorResponse();
            if (Jsonres.response.responseCode != null && Jsonres.response.responseCode != "")
            {
                errres.ErrCode = "1";

            }
            // With several messages, the last non-empty description and type are kept.
            foreach (Message1 item in Jsonres.response.messages)
            {
                if (item.messageDescription != null && item.messageDescription != "")
                {
                    errres.ErrDescription = item.messageDescription.ToString();
                }
                if (item.messageType != null && item.messageType != "")
                {
                    errres.Remarks = item.messageType.ToString();
                }
            }
            policyresponse = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(errres).ToString();
        }
        return policyresponse;
    }
}
    /// <summary>
    /// Result shape serialized for the caller. ErrCode is "0" on the mapped path, and properties
    /// left unset appear as null in the JSON output.
    /// </summary>
    public class PolicystatusRES
    {
        public string ErrCode { get; set; }
        public string ProposalNo { get; set; }
        public string PolicyNo { get; set; }
        public string Status { get; set; }
        public string LastRenewalDate { get; set; }
        public string DueDate { get; set; }
        public string Remarks { get; set; }
    }
}
