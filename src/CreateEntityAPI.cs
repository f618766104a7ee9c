/*
 * Data shapes that JavaScriptSerializer fills from an entity reply in the mapping classes.
 * Response2 is the root: it holds a response status block and an entityDetail. Under entityDetail,
 * entityDetails carries the policy fields, relations, members and payment cycles, while
 * premiumDetails carries named amounts. All classes are property bags with no logic, and most
 * leaves are name/value string pairs that the mappers scan by name. Properties absent from the
 * JSON stay null, and the mappers walk several of these lists without null checks, so an absent
 * list ends in their catch paths.
 */
using System.Collections.Generic;

namespace JALVOTOR
{
    /// <summary>
    /// One address-and-contact record, used both under a party and under the proposer address. The
    /// object-typed phone numbers and extra emails take whatever JSON value arrives, including
    /// null.
    /// </summary>
    public class ContactDetail
    {
        public string typeOfContact { get; set; }
        public string effectiveDate { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string addressLine3 { get; set; }
        public string pinCode { get; set; }
        public string districtCode { get; set; }
        public string cityCode { get; set; }
        public string stateCode { get; set; }
        public string countryCode { get; set; }
        public object telephoneNumber { get; set; }
        public string mobileNumber { get; set; }
        public object faxNumber { get; set; }
        public object whatsappNumber { get; set; }
        public string email1 { get; set; }
        public object email2 { get; set; }
        public object email3 { get; set; }
    }

    /// <summary>
    /// Holds nothing but a list of its own type named document, so documents can nest to any depth
    /// with no name or value at any level.
    /// </summary>
    public class Document
    {
        public List<Document> document { get; set; }
    }

    /// <summary>
    /// A flat name/value pair with no nesting, unlike Document.
    /// </summary>
    public class Document2
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Middle layer under Response2.entityDetail. Policy data sits in entityDetails and premium
    /// amounts sit in the separate premiumDetails branch beside it, so the mappers reach them by
    /// different paths.
    /// </summary>
    public class EntityDetail
    {
        public EntityDetails entityDetails { get; set; }
        public PremiumDetails premiumDetails { get; set; }
        public object paymentCycles { get; set; }
    }

    /// <summary>
    /// Root of the premium amounts. The fetch mapper reads only its premiumDetails list, scanning
    /// it for Net Premium, Gross Premium and Tax Amount, and ignores this level's own name and
    /// value.
    /// </summary>
    public class PremiumDetails
    {
        public string name { get; set; }
        public string value { get; set; }
        public List<PremiumDetail> premiumDetails { get; set; }
    }

    /// <summary>
    /// Main policy record. Scalars such as policyNumber and policyStatus are copied directly, while
    /// lists such as relations, basicdetailAttribute and collectionDetail are searched by role or
    /// name.
    /// </summary>
    public class EntityDetails
{
    public object flag { get; set; }
    public string productCode { get; set; }
    public string productName { get; set; }
    public object userCode { get; set; }
    public string policyBranch { get; set; }
    public string policyTermUnit { get; set; }
    public string policyInceptionDate { get; set; }
    public object premiumDepositMode { get; set; }
    /// <summary>
    /// Compared as a string with fixed codes such as "03", so a value without the leading zero
    /// matches none of them.
    /// </summary>
    public string policyStatus { get; set; }
    public object policySubStatus { get; set; }
    public string premiumFrequency { get; set; }
    public string proposalNumber { get; set; }
    public string policyNumber { get; set; }
    public string policyExpiryDate { get; set; }
    public string policyTerm { get; set; }
    public object baseCurrencyRate { get; set; }
    public object baseCurrency { get; set; }
    public object premiumCurrencyRate { get; set; }
    public object premiumCurrency { get; set; }
    public object entityType { get; set; }
    public object suppressFlag { get; set; }
    public ProposerAddress proposerAddress { get; set; }
    /// <summary>
    /// Entries are matched by exact name, and each one may also carry multisetAttribute sets that
    /// are searched for a PAN number.
    /// </summary>
    public List<BasicdetailAttribute> basicdetailAttribute { get; set; }
    public List<object> paymentInfo { get; set; }
    /// <summary>
    /// Each relation pairs a role with a party, and the fetch mapper reads only the ones whose role
    /// is "POLICY-HOL".
    /// </summary>
    public List<Relation> relations { get; set; }
    public List<Member> members { get; set; }
    public List<Document> documents { get; set; }
    public List<Requirement> requirements { get; set; }
    /// <summary>
    /// Three levels deep: each entry holds payment cycles, and each cycle holds name/value details
    /// where "Payment due date" is looked up.
    /// </summary>
    public List<PolicyPaymentCycleDetail> policyPaymentCycleDetails { get; set; }
    public object notes { get; set; }
    public List<object> endorsementDetails { get; set; }
    public List<CollectionDetail> collectionDetail { get; set; }
    public object roleCode { get; set; }



    public object groupPolicyNumber { get; set; }
    public object categoryNumber { get; set; }
    public object groupPolicyHolderName { get; set; }
    public object groupPolicyholderCode { get; set; }
    public object hrGridType { get; set; }
    public object groupPolicyStartDate { get; set; }
    public object groupPolicyEndDate { get; set; }
    public object colPayment { get; set; }
    public string strCompany { get; set; }
    public string strCountry { get; set; }
    public string strLOB { get; set; }
    public string strState { get; set; }
    public string strProduct { get; set; }
    public string strProductId { get; set; }
    public string strProductName { get; set; }
    public string strBranchCode { get; set; }
    public object internalRequestRef { get; set; }
    public string issueFlag { get; set; }
    public string registeredPlanName { get; set; }
    public string issueQuoteFlag { get; set; }
    public string issueQuoteConfirmFlag { get; set; }
    public object externalRequestKey { get; set; }
}
    /// <summary>
    /// One covered member. Premium, loading and discount figures are typed as strings, and the
    /// person is described by a nested Party.
    /// </summary>
    public class Member
{
    public object deleteIndicator { get; set; }
    public string inceptionDate { get; set; }
    public string grosspremium { get; set; }
    public string netpremium { get; set; }
    public string loading { get; set; }
    public string discount { get; set; }
    public string expiryDate { get; set; }
    public Party party { get; set; }
    public List<MemberDetail> memberDetails { get; set; }
    public List<Questionnaire> questionnaire { get; set; }
    public object additionalQuestionnaire { get; set; }      
    public List<Benefit> benefits { get; set; }
    public List<Requirement> requirement { get; set; }
    public List<object> medicalDetails { get; set; }
    public List<object> medicalDigitization { get; set; }
    public UpsellDetails upsellDetails { get; set; }
    public object upsellPropensityDetails { get; set; }    
}

    public class MemberDetail
    {
        public string name { get; set; }
        public string value { get; set; }
        public object multisetAttribute { get; set; }
    }

    /// <summary>
    /// Person or organisation record shared by relations and members. The fetch mapper copies the
    /// holder's names and dateofBirth as plain strings, without parsing the date.
    /// </summary>
    public class Party
{
    public string indvOrOrg { get; set; }
    public string partyCode { get; set; }
    public string initial { get; set; }
    public string firstName { get; set; }
    public string middleName { get; set; }
    public string lastName { get; set; }
    public object otherName { get; set; }
    public string businessName { get; set; }
    public string dateofBirth { get; set; }
    public object citizenshipId { get; set; }
    public string sex { get; set; }
    public string nationality { get; set; }
    public string occupation { get; set; }
    public object parentPartyCode { get; set; }
    public string effectiveDate { get; set; }
    public object company { get; set; }
    public string fullName { get; set; }
    public string partyStatus { get; set; }
    public List<ContactDetail> contactDetails { get; set; }
    public List<PartyDetail> partyDetails { get; set; }
}
    

    /// <summary>
    /// Wraps a single Attributes name/value pair rather than a list of them.
    /// </summary>
    public class PartyDetail
    {
        public Attributes attributes { get; set; }
        public object multiSetAttribute { get; set; }
    }

    public class Attributes
    {
        public string attributeName { get; set; }
        public string attributeValue { get; set; }
    }

    public class PaymentCycle
    {
        public List<PaymentCycleDetail> paymentCycleDetails { get; set; }
    }

    public class PaymentCycleDetail
    {
        public string name { get; set; }
        public string value { get; set; }
    }


    /// <summary>
    /// Pairs payment-level attributes with the list of cycles; only the cycles are read when
    /// looking for a due date.
    /// </summary>
    public class PolicyPaymentCycleDetail
    {
        public PolicyPaymentDetail policyPaymentDetail { get; set; }
        public List<PaymentCycle> paymentCycle { get; set; }
    }

    public class PolicyPaymentDetail
    {
        public List<Attribute> attributes { get; set; }
    }

    /// <summary>
    /// Recursive name/value node whose premiumDetails may hold children of the same type, though
    /// the fetch mapper scans only the first level.
    /// </summary>
    public class PremiumDetail
    {
        public string name { get; set; }
        public string value { get; set; }
        public List<PremiumDetail> premiumDetails { get; set; }
    }

    public class ProposerAddress
    {
        public List<ContactDetail> contactDetails { get; set; }
    }


    public class Questionnaire
    {
        public string code { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// role is compared case-sensitively with fixed strings such as "POLICY-HOL".
    /// </summary>
    public class Relation
    {
        public string role { get; set; }
        public Party party { get; set; }
        public List<RelationAttribute> relationAttribute { get; set; }
    }

    public class RelationAttribute
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Same shape as Requirement2: a list of rows, each with columns and child rows.
    /// </summary>
    public class Requirement
    {
        public List<Row> rows { get; set; }
    }

    public class Requirement2
    {
        public List<Row> rows { get; set; }
    }

    /// <summary>
    /// Status block of a success reply; a non-empty responseCode is what makes the mappers set
    /// ErrCode "0". Here messages is a single object, while error replies are read through
    /// getentityerrorres instead.
    /// </summary>
    public class Response
    {
        public string responseCode { get; set; }
        public string responseMessage { get; set; }
        public Messages messages { get; set; }
    }

    public class Messages
    {
        public string messageCode { get; set; }
        public string messageType { get; set; }
        public string messageDescription { get; set; }
    }

    /// <summary>
    /// Root type that both mappers deserialize the raw reply into. If the JSON leaves entityDetail
    /// or response null, their first field access throws.
    /// </summary>
    public class Response2
    {
        public EntityDetail entityDetail { get; set; }
        public Response response { get; set; }
    }

    public class Row
    {
        public List<Column> columns { get; set; }
        public List<ChildRow> childRows { get; set; }
    }

    public class UpsellDetails
    {
        public string upsellSumInsured { get; set; }
        public string upsellNetPremium { get; set; }
        public string upsellGrossPremium { get; set; }
    }

}
