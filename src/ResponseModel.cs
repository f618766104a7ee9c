/*
 * String-only response models: the error shape FetchProposalMapping serializes, and a wider flat
 * record.
 */
namespace JALVOTOR
{
    /// <summary>
    /// The mapping's else branch and inner catch always set ErrCode to "1", while the fallback sets
    /// it only when responseCode is non-empty. Remarks is filled only from a fallback message's
    /// messageType.
    /// </summary>
    public class ErrorResponse
    {

        public string ErrCode { get; set; }
        public string ErrDescription { get; set; }
        public string Remarks { get; set; }
    }
    public class Response1
    {

        public string ErrCode { get; set; }
        public string PolNo { get; set; }
        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public string Lastname { get; set; }
        public string DOB { get; set; }
        public string ChanType { get; set; }
        public string CIFCode { get; set; }
        public string ChanId { get; set; }
        public string ProdCode { get; set; }
        public string DueDate { get; set; }
        public string PremAmt { get; set; }
        public string GrossAmt { get; set; }
        public string IntAmt { get; set; }
        public string ServTax { get; set; }
        public string SSB { get; set; }
        public string Frequency { get; set; }
        public string PolicyStatus { get; set; }
        public string Pancard { get; set; }
        public string ProductName { get; set; }
        public string ProposalNo { get; set; }
    }
}
