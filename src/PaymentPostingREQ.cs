/*
 * Plain request model of nine string properties; amounts and dates are strings, so their format is
 * set by whoever fills them.
 */
namespace JALVOTOR
{
    public class PaymentPostingREQ
    {
        public string PremiumType { get; set; }
        public string TranId { get; set; }
        public string PolicyProposalNo { get; set; }
        public string TranDate { get; set; }
        public string TranAmt { get; set; }
        public string BankCode { get; set; }
        public string BranchCode { get; set; }
        public string DebitAcNo { get; set; }
        public string PayMode { get; set; }
    }
}
