/*
 * Plain model of five string properties, each with a public getter and setter.
 */
namespace JALVOTOR
{
    public class EncryptedRESPONSE
    {
        public string respType { get; set; }
        public string apiKey { get; set; }
        public string sessionKey { get; set; }
        public string respData { get; set; }
        public string respToken { get; set; }

    }
}
