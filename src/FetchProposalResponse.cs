/*
 * Plain string models for the proposal mapping result and the licence lookup reply, filled or read
 * by property name.
 */
namespace JALVOTOR
{
    /// <summary>
    /// Serialized as the success JSON in FetchProposalMapping. PREMIUM_PAYER_NAME and
    /// PAYER_RELATION_WITH_PROP are never set there, so they come out null, as does any field whose
    /// source was empty.
    /// </summary>
    public class Fetchproposalresponse
    {
        public string ErrCode { get; set; }
        public string CIFCode { get; set; }
        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public string Lastname { get; set; }
        public string Plan_name { get; set; }
        public string BasicSumAssured { get; set; }
        public string Totalpremiumamount { get; set; }
        public string PAN_Required { get; set; }
        public string ProposalNo { get; set; }
        public string DOB { get; set; }
        public string PolicyTerm { get; set; }
        public string PremiumPaymentTerm { get; set; }
        public string Frequency { get; set; }
        public string BankAccountNo { get; set; }
        public string PREMIUM_PAYER_NAME { get; set; }
        public string PAYER_RELATION_WITH_PROP { get; set; }
    }
    /// <summary>
    /// The mapping reads only LicenceNumber from the lookup reply and calls ToString on it, so its
    /// absence makes the mapping fail.
    /// </summary>
    public class licence
    {
        public string LicenceNumber { get; set; }
    }
    /// <summary>
    /// Has the same properties, in the same order, as Fetchproposalresponse.
    /// </summary>
    public class FetchproposalRES
    {
        public string ErrCode { get; set; }
        public string CIFCode { get; set; }
        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public string Lastname { get; set; }
        public string Plan_name { get; set; }
        public string BasicSumAssured { get; set; }
        public string Totalpremiumamount { get; set; }
        public string PAN_Required { get; set; }
        public string ProposalNo { get; set; }
        public string DOB { get; set; }
        public string PolicyTerm { get; set; }
        public string PremiumPaymentTerm { get; set; }
        public string Frequency { get; set; }
        public string BankAccountNo { get; set; }
        public string PREMIUM_PAYER_NAME { get; set; }
        public string PAYER_RELATION_WITH_PROP { get; set; }
    }
}
