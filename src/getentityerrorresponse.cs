/*
 * Fallback shape for a reply whose normal form cannot be read; FetchProposalMapping takes its code
 * and per-message text from here.
 */
using System;
using System.Collections.Generic;

namespace JALVOTOR
{
    public class Message1
    {
        internal object Version;
        public string messageCode { get; set; }
        public string messageType { get; set; }
        public string messageDescription { get; set; }
    }
    public class Response3
    {
        public string responseCode { get; set; }
        public object responseMessage { get; set; }
        public List<Message1> messages { get; set; }
    }
    /// <summary>
    /// entityDetail is untyped, so any value there parses without error.
    /// </summary>
    public class getentityerrorres
    {
        public object entityDetail { get; set; }
        public Response3 response { get; set; }
    }
}
