/*
 * Turns the JSON reply of a policy fetch into a flat JSON result: the reply is parsed into
 * Response2, selected fields are copied into a Response1, and that object is serialized back to
 * text. Name/value lists are scanned by fixed names, and where several entries match, the last
 * non-empty one wins. Any failure while mapping makes the same text be read again as an error
 * reply, whose code and messages fill an ErrorResponse with ErrCode "1". A failure to parse at
 * all, or a failure inside that error path, yields an ErrorResponse holding the exception message.
 */
using System;
using Newtonsoft.Json;

namespace JALVOTOR
{
    public class MappingForFetchPolicy
{
    public string Fetchpolicyresponse(string res)
    {
        Response1 serres = new Response1();
        string policyresponse = string.Empty;
        try
        {
            // Malformed JSON throws here, which skips the inner catch and lands in the outer one,
            // so no error-reply reparse is tried.
            var Jsonres = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Response2>(res);
          
            try
            {
                // ErrCode becomes "0" only when responseCode is non-empty; with an empty code, the
                // success object is serialized with ErrCode left unset.
                if (Jsonres.response.responseCode != null && Jsonres.response.responseCode != "")
                {
                    serres.ErrCode = "0";
                }
                // Each scalar is copied only when non-empty, so an absent or empty field leaves
                // the matching Response1 property unset rather than holding an empty string.
                if (Jsonres.entityDetail.entityDetails.policyNumber != null && Jsonres.entityDetail.entityDetails.policyNumber != "")
                {
                    serres.PolNo = Jsonres.entityDetail.entityDetails.policyNumber.ToString();
                }
                if (Jsonres.entityDetail.entityDetails.proposalNumber != null && Jsonres.entityDetail.entityDetails.proposalNumber != "")
                {
                    serres.ProposalNo = Jsonres.entityDetail.entityDetails.proposalNumber.ToString();
                }
                if (Jsonres.entityDetail.entityDetails.productName != null && Jsonres.entityDetail.entityDetails.productName != "")
                {
                    serres.ProductName = Jsonres.entityDetail.entityDetails.productName.ToString();
                }
                if (Jsonres.entityDetail.entityDetails.policyStatus != null && Jsonres.entityDetail.entityDetails.policyStatus != "")
                {
                    serres.PolicyStatus = Jsonres.entityDetail.entityDetails.policyStatus.ToString();
                }
                if (Jsonres.entityDetail.entityDetails.productCode != null && Jsonres.entityDetail.entityDetails.productCode != "")
                {
                    serres.ProdCode = Jsonres.entityDetail.entityDetails.productCode.ToString();
                }
                if (!string.IsNullOrEmpty(Jsonres.entityDetail.entityDetails.premiumFrequency))
                {
                    serres.Frequency = Jsonres.entityDetail.entityDetails.premiumFrequency.ToString();
                }
                // Only relations whose role is exactly "POLICY-HOL" supply the holder's title,
                // names and birth date. If two match, the later one overwrites the fields it has,
                // and fields it lacks keep the earlier values. A null relations list, or a
                // matching relation with no party, throws into the catch.
                foreach (JALVOTOR.Relation item in Jsonres.entityDetail.entityDetails.relations)
                {
                    if (item.role == "POLICY-HOL")
                    {
                        if (item.party.initial != null && item.party.initial != "")
                        {
                            serres.Title = item.party.initial.ToString();
                        }
                        if (item.party.firstName != null && item.party.firstName != "")
                        {
                            serres.Firstname = item.party.firstName.ToString();
                        }
                        if (!string.IsNullOrEmpty(item.party.middleName))
                        {
                            serres.Middlename = item.party.middleName.ToString();
                        }
                        if (!string.IsNullOrEmpty(item.party.lastName))
                        {
                            serres.Lastname = item.party.lastName.ToString();
                        }
                        if (!string.IsNullOrEmpty(item.party.dateofBirth))
                        {
                            serres.DOB = item.party.dateofBirth.ToString();
                        }

                    }
                }

                // Channel Type and Partner SP Code are matched by exact, case-sensitive name;
                // every entry, matched or not, is still checked for multisetAttribute sets.
                foreach (JALVOTOR.BasicdetailAttribute basicdetailAttribute in Jsonres.entityDetail.entityDetails.basicdetailAttribute)
                {
                    if (basicdetailAttribute.name == "Channel Type")
                    {
                        if (basicdetailAttribute.value != null && basicdetailAttribute.value != "")
                        {
                            serres.ChanType = basicdetailAttribute.value.ToString();
                        }
                    }
                    if (basicdetailAttribute.name == "Partner SP Code")
                    {
                        if (basicdetailAttribute.value != null && basicdetailAttribute.value != "")
                        {
                            serres.CIFCode = basicdetailAttribute.value.ToString();
                        }
                    }
                    if (basicdetailAttribute.multisetAttribute != null)
                    {
                        foreach (JALVOTOR.multisetAttribute multisetAttribute in basicdetailAttribute.multisetAttribute)
                        {
                            // Two passes are needed because ID Number may come before ID Type in
                            // the list. Example: [ID Number=X1, ID Type=PAN] sets isPan in the
                            // first pass and copies X1 in the second, while [ID Type=Passport, ID
                            // Number=X2] copies nothing. isPan is reset for each set, so one set's
                            // type never applies to another set's number.
                            bool isPan = false;
                            foreach (Attribute1 attribute in multisetAttribute.attributes)
                            {
                                if (attribute.name == "ID Type" && attribute.value == "PAN")
                                {
                                    isPan = true;
                                }
                            }
                            foreach (Attribute1 attribute in multisetAttribute.attributes)
                            {
                                if (isPan && attribute.name == "ID Number")
                                {
                                    if (attribute.value != null && attribute.value != "")
                                    {
                                        serres.Pancard = attribute.value.ToString();
                                    }
                                }

                            }
                        }
                    }
                }


        // Every cycle in every payment detail is scanned, so the last non-empty "Payment due date"
        // found becomes DueDate.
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
                    serres.DueDate = PCD.value.ToString();
                }
            }
        }
    }
}

// Only the first-level list under entityDetail.premiumDetails is read; the nested premiumDetails
// inside each PremiumDetail are not entered, so amounts held only there are not picked up.
foreach (JALVOTOR.PremiumDetail premiumDetails in Jsonres.entityDetail.premiumDetails.premiumDetails)
{
    if (premiumDetails.name == "Net Premium")
    {
        if (premiumDetails.value != null && premiumDetails.value != "")
        {
            serres.PremAmt = premiumDetails.value.ToString();
        }
    }
    if (premiumDetails.name == "Gross Premium")
    {
        if (premiumDetails.value != null && premiumDetails.value != "")
        {
            serres.GrossAmt = premiumDetails.value.ToString();
        }
    }
    if (premiumDetails.name == "Tax Amount")
    {
        if (premiumDetails.value != null && premiumDetails.value != "")
        {
            serres.ServTax = premiumDetails.value.ToString();
        }
    }
}

// ChanId comes from the "Channel Code" entry of the collection details, not from the Channel Type
// attribute read above.
foreach (JALVOTOR.CollectionDetail coll in Jsonres.entityDetail.entityDetails.collectionDetail)
{
    foreach (JALVOTOR.CollectionDetail2 coll1 in coll.collectionDetails)
    {
        if (coll1.name == "Channel Code")
        {
            if (coll1.value != null && coll1.value != "")
            {
                serres.ChanId = coll1.value.ToString();
            }
        }
    }
}
        // Serialized only after every loop finishes, so a throw in any loop discards the partial
        // mapping.
        policyresponse = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(serres).ToString();
            }
            catch
            {
                // Reached on any failure in the success mapping; the same text is reparsed as an
                // error reply. If that also fails, the outer catch gives an error reply with the
                // exception's message.
                var errorJson = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<getentityerrorres>(res);
                ErrorResponse errres = new ErrorResponse();
                // ErrCode is "1" only when the error reply's responseCode is non-empty.
                if (errorJson.response.responseCode != null && errorJson.response.responseCode != "")
                {
                    errres.ErrCode = "1";
                }
                // With several messages, the last non-empty description and type are kept; a null
                // messages list throws into the outer catch.
                foreach (Message1 item in errorJson.response.messages)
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
    catch (Exception ex)
    {
        // Reached when the first parse fails or the error reparse throws, with ex.Message as the
        // description.
        policyresponse = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(new ErrorResponse { ErrCode = "1", ErrDescription = ex.Message }).ToString();
    }
    return policyresponse;
}
}
}
