using System.IO;
using System.Linq;
using Xunit;

namespace PrileVan.Tests
{
    public class EmailTests
    {
        static string Mailbox(string user) => File.Exists("/var/mail/" + user) ? File.ReadAllText("/var/mail/" + user) : "";

        [Fact]
        public void EmailGoesOutBySmtpWithTheDiagramAttachedAndTheDefaultSenderName()
        {
            string[] users = { "to1", "to2", "cc1", "bcc1" };
            string subject = "Weekly rules " + System.Guid.NewGuid().ToString("N");
            Db.Reset("MYSQL");
            Db.Exec("MYSQL", "INSERT INTO t_document (DocID, DocName, ElementID, ElementType, DocType) VALUES ('{IMG}', 'Main', '{DIAG}', 'Diagram', 'DiagramImage')");
            // the HTML body as it goes out: UTF-8 with its preamble, in base64
            string html = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetPreamble().Concat(System.Text.Encoding.UTF8.GetBytes("<p>Hello <b>team</b></p>")).ToArray());
            using (new Service("MYSQL", Db.OneConnection("MYSQL")))
            {
                Bus.Publish("PrileVan_Messaging", "{\"Subject\":\"No diagram list\",\"HtmlMsg\":\"-\",\"ToList\":[\"to1@localhost\"],\"CcList\":[],\"BccList\":[]}");
                Bus.Publish("PrileVan_Messaging", "{\"Subject\":\"" + subject + "\",\"HtmlMsg\":\"<p>Hello <b>team</b></p>\",\"ToList\":[\"to1@localhost\",\"\",\"to2@localhost\"]," +
                    "\"CcList\":[\"cc1@localhost\"],\"BccList\":[\"bcc1@localhost\"],\"GuidDiagrams\":[\"{DIAG}\"]}");
                Service.Until(() => users.All(u => Mailbox(u).Contains(subject)), "the mail in every mailbox", 60);
            }
            foreach (string user in users)
            {
                string mail = Mailbox(user).Substring(Mailbox(user).LastIndexOf("\nFrom ") + 1);
                Assert.Contains("From: \"PrileVan Engine\" <prilevan@localhost>", mail);
                Assert.Contains("content-type: text/html; charset=utf-8\ncontent-transfer-encoding: base64\n\n" + html, mail);
                Assert.Contains("content-type: image/png; name={DIAG}.png\ncontent-transfer-encoding: base64\ncontent-disposition: attachment; filename={DIAG}.png\n\niVBORw0KGgo", mail);
            }
        }
    }
}
