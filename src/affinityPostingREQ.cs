/*
 * Plain request shape for a premium posting: nine string properties and no logic, so amounts,
 * dates and codes travel as unchecked text.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace JALVOTOR.SYNOROClass.AffinityRequest
{
    public class affinityPostingREQ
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
