/*
 * Runs each job's insurer call against the server named by the InsurerApiUrl app setting and
 * passes the reply to that job's mapper. The mapper's JSON is then deserialised into the job's
 * response type so its fields can be asserted. Fetches use APIRequest.callApi with a getEntity
 * query and have the "200_" prefix removed before mapping; payment posting uses PostAPIRequest,
 * whose reply carries no prefix. The expected values come from the data the server answers with,
 * so the tests need that server running. NotFoundReply reaches the mappers' error paths without
 * any call.
 */
using System;
using System.Configuration;
using System.Web.Script.Serialization;
using JALVOTOR;
using Renewaldropofflink;
using Xunit;

namespace JALVOTOR.Tests
{
    /// <summary>
    /// Each job's insurer leg as Service1 joins it: the call to the stand-in, "200_" stripped, then
    /// the job's mapper.
    /// </summary>
    public class InsurerJobTests
    {
        /// <summary>
        /// The paths below are appended to this value directly, so the setting needs its trailing
        /// slash.
        /// </summary>
        private static readonly string Insurer = ConfigurationManager.AppSettings["InsurerApiUrl"];
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        /// <summary>
        /// Ends with "?" so that callers append only "key=value".
        /// </summary>
        private const string GetEntityPath = "BaNCSServicesHL/api/UnderwritingServices/HealthMember/13.0/getEntity?";
        // Parses as the success shape, but carries no entity and a code other than 200.
        private const string NotFoundReply = "{\"entityDetail\":null,\"response\":{\"responseCode\":\"404\",\"responseMessage\":\"Not Found\"}}";

        private static string GetEntity(string query)
        {
            string reply = string.Empty;
            new APIRequest().callApi(Insurer + GetEntityPath + query, ref reply);
            // The boolean from callApi is ignored. On an error status the reply is the server's
            // error body with no prefix, and it goes to the mapper as it came, which the error
            // tests rely on.
            return reply.Replace("200_", "");
        }

        [Fact]
        public void FetchPolicyMapsThePolicyHoldersPolicy()
        {
            string reply = string.Empty;
            // Uri.EscapeDataString leaves hyphens untouched. A true result together with the
            // "200_{" prefix shows a 200 status with a JSON object body.
            Assert.True(new APIRequest().callApi(Insurer + GetEntityPath + "policyNumber=" + Uri.EscapeDataString("2001-0004567-00"), ref reply));
            Assert.StartsWith("200_{", reply);

            // Deserialize fills properties by matching JSON names; any property the mapper leaves
            // out stays null.
            var policy = Json.Deserialize<Response1>(new MappingForFetchPolicy().Fetchpolicyresponse(reply.Replace("200_", "")));

            Assert.Equal("0", policy.ErrCode);
            Assert.Equal("2001-0004567-00", policy.PolNo);
            Assert.Equal("PR100234", policy.ProposalNo);
            // string.Join treats a null field as an empty string, so a missing middle name would
            // show up here as a double space and fail the comparison.
            Assert.Equal("Mr Ravi Kumar Sharma 12/04/1980", string.Join(" ", policy.Title, policy.Firstname, policy.Middlename, policy.Lastname, policy.DOB));
            Assert.Equal("ABCPS1234K", policy.Pancard);
            Assert.Equal("15/01/2027", policy.DueDate);
            Assert.Equal("12000 14160 2160", string.Join(" ", policy.PremAmt, policy.GrossAmt, policy.ServTax));
            Assert.Equal("UCO01", policy.ChanId);
            Assert.Equal("Banca SP1001 05", string.Join(" ", policy.ChanType, policy.CIFCode, policy.PolicyStatus));
        }

        [Fact]
        public void FetchProposalTakesItsCifCodeFromTheLicenceLookup()
        {
            var proposal = Json.Deserialize<Fetchproposalresponse>(new FetchProposalMapping().Fetchproposalresponse(GetEntity("proposalNumber=PR100567")));

            Assert.Equal("0", proposal.ErrCode);
            Assert.Equal("PR100567", proposal.ProposalNo);
            // The expected CIFCode is the licence lookup's value rather than a code taken from the
            // getEntity reply, unlike the policy mapping above.
            Assert.Equal("LIC-0002-4411", proposal.CIFCode);
            Assert.Equal("Ms Neha Verma 23/11/1990", string.Join(" ", proposal.Title, proposal.Firstname, proposal.Lastname, proposal.DOB));
            // This passes only if the middle name is absent or null in the mapper's JSON; an empty
            // string would fail.
            Assert.Null(proposal.Middlename);
            Assert.Equal("BXVPV5678L", proposal.PAN_Required);
            Assert.Equal("Family Care Silver", proposal.Plan_name);
            Assert.Equal("001234567890", proposal.BankAccountNo);
            Assert.Equal("2 EFT Half Yearly", string.Join(" ", proposal.PolicyTerm, proposal.PremiumPaymentTerm, proposal.Frequency));
            // The + concatenation turns a null into an empty string, just as string.Join does.
            Assert.Equal("300000 8400", proposal.BasicSumAssured + " " + proposal.Totalpremiumamount);
        }

        [Fact]
        public void ProposalHolderWithoutLastNameOrBirthDateIsStillMapped()
        {
            // The two fields are removed by exact text, which works only while the server writes
            // them with this spelling, no spaces and a following comma. If a Replace finds
            // nothing, the reply stays whole and the Null asserts below fail.
            string reply = GetEntity("proposalNumber=PR100567").Replace("\"lastName\":\"Verma\",", "").Replace("\"dateofBirth\":\"23/11/1990\",", "");
            var proposal = Json.Deserialize<Fetchproposalresponse>(new FetchProposalMapping().Fetchproposalresponse(reply));

            Assert.Equal("0 Neha LIC-0002-4411", string.Join(" ", proposal.ErrCode, proposal.Firstname, proposal.CIFCode));
            Assert.Null(proposal.Lastname);
            Assert.Null(proposal.DOB);
        }

        [Fact]
        public void ProposalReplyThatCannotBeMappedIsAnError()
        {
            // PR100890 has no relations, so the success mapping fails part way.
            var error = Json.Deserialize<ErrorResponse>(new FetchProposalMapping().Fetchproposalresponse(GetEntity("proposalNumber=PR100890")));
            // Only ErrCode and a non-empty description are checked, because the description is
            // whatever message the mapping failure produces.
            Assert.Equal("1", error.ErrCode);
            Assert.NotEmpty(error.ErrDescription);

            // NotFoundReply has no messages, and the expected description "Not Found" is its
            // responseMessage.
            error = Json.Deserialize<ErrorResponse>(new FetchProposalMapping().Fetchproposalresponse(NotFoundReply));
            Assert.Equal("1 Not Found", error.ErrCode + " " + error.ErrDescription);
        }

        [Fact]
        public void UnknownProposalGivesTheInsurersErrorDescription()
        {
            var error = Json.Deserialize<ErrorResponse>(new FetchProposalMapping().Fetchproposalresponse(GetEntity("proposalNumber=PR999999")));

            Assert.Equal("1", error.ErrCode);
            // The expected text is the messageDescription the server builds from the query key and
            // number in its 404 body.
            Assert.Equal("No entity found for proposalNumber PR999999", error.ErrDescription);
            Assert.Equal("Error", error.Remarks);
        }

        [Fact]
        public void PolicyStatusTranslatesAListedCodeAndGivesUWForAnUnlistedOne()
        {
            var status = Json.Deserialize<PolicystatusRES>(new MappingPolicyStatus().PolicyStatusResponse(GetEntity("policyNumber=2001-0004567-00")));
            Assert.Equal("0", status.ErrCode);
            Assert.Equal("IF", status.Status);
            Assert.Equal("2001-0004567-00 PR100234 15/01/2027", string.Join(" ", status.PolicyNo, status.ProposalNo, status.DueDate));

            // The expected result for this proposal is ErrCode "0" with the fallback status UW
            // rather than an error.
            status = Json.Deserialize<PolicystatusRES>(new MappingPolicyStatus().PolicyStatusResponse(GetEntity("proposalNumber=PR100890")));
            Assert.Equal("0 PR100890 UW", string.Join(" ", status.ErrCode, status.ProposalNo, status.Status));
        }

        [Fact]
        public void PolicyStatusOfAnUnknownNumberIsAnError()
        {
            var error = Json.Deserialize<ErrorResponse>(new MappingPolicyStatus().PolicyStatusResponse(GetEntity("policyNumber=2001-0000000-00")));

            Assert.Equal("1", error.ErrCode);
            Assert.Equal("No entity found for policyNumber 2001-0000000-00", error.ErrDescription);

            // Only ErrCode is checked here, not the description.
            error = Json.Deserialize<ErrorResponse>(new MappingPolicyStatus().PolicyStatusResponse(NotFoundReply));
            Assert.Equal("1", error.ErrCode);
        }

        [Fact]
        public void PaymentPostingHandsBackTheInsurersReply()
        {
            var payment = new PaymentPostingREQ { PremiumType = "R", TranId = "TXN8801", PolicyProposalNo = "2001-0004567-00", TranDate = "05032027", TranAmt = "12000.00", BankCode = "UCO", BranchCode = "0142", DebitAcNo = "014201000123", PayMode = "DA" };
            string url = Insurer + "UAT/ucobank/paymentPosting";
            string reply = string.Empty;

            // PostAPIRequest.callApi returns the body as it came, with no "200_" prefix, unlike
            // APIRequest.callApipost, which adds one.
            Assert.True(new PostAPIRequest().callApi(url, Json.Serialize(payment), ref reply));
            Assert.Equal("{\"statusCd\":\"0\",\"TranId\":\"TXN8801\",\"PolicyProposalNo\":\"2001-0004567-00\",\"TranAmt\":\"12000.00\",\"message\":\"Payment of 12000.00 posted to 2001-0004567-00\"}", reply);

            // The same payment with an unknown number makes callApi return false and overwrite
            // reply with the server's error body.
            payment.PolicyProposalNo = "PR999999";
            Assert.False(new PostAPIRequest().callApi(url, Json.Serialize(payment), ref reply));
            Assert.Equal("{\"statusCd\":\"1\",\"errorMsg\":\"No policy or proposal PR999999\"}", reply);
        }
    }
}
