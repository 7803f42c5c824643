/*
 * Carries one email message's sender name and address, subject, HTML body, To, Cc and Bcc address
 * lists, and a list of GUID strings. It holds data only.
 */
using System.Collections.Generic;

namespace PrileVan.model
{
    public class EmailMessage
    {
        public string FromName { get; set; }
        public string FromEmail { get; set; }
        public string Subject { get; set; }
        public string HtmlMsg { get; set; }
        public List<string> ToList { get; set; }
        public List<string> CcList { get; set; }
        public List<string> BccList { get; set; }
        public List<string> GuidDiagrams { get; set; }

    }
}
