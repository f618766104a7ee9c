/*
 * Plain request model holding two strings: PremiumType and PolicyProposalNo.
 */
namespace JALVOTOR
{
    public class PolicyStatusreq
    {
        public string PremiumType { get; set; }
        public string PolicyProposalNo { get; set; }
    }
}
