namespace JALVOTOR.SYNOROClass
{
    /// <summary>
    /// Decrypted payload of a policy fetch.
    /// </summary>
    public class fetchpolreq
    {
        public string PolicyNo { get; set; }
    }
    /// <summary>
    /// Decrypted payload of a proposal fetch.
    /// </summary>
    public class FetchProposalReq
    {
        public string ProposalNo { get; set; }
    }
}
