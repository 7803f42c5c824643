using System.Net;
using PrileVan.core;
using Xunit;

namespace PrileVan.Tests
{
    public class IntegrationTests
    {
        static string Message(string name, string package) =>
            "{\"Name\":\"" + name + "\",\"Type\":\"Requirement\",\"Stereotype\":\"Profile::Device\",\"PackageGUID\":\"" + package + "\",\"Alias\":\"" + name + "-alias\",\"Status\":\"Approved\"," +
            "\"AttributesToSync\":[\"Alias\",\"Status\"],\"TagValuesKey\":[\"Serial\"],\"TagValues\":[{\"Tag\":\"Serial\",\"Value\":\"S-" + name + "\"},{\"Tag\":\"Owner\",\"Value\":\"Ana\"}]}";

        [Fact]
        public void ElementIsFoundOrCreatedThroughOslcThenSyncedAndMovedToItsMainPackage()
        {
            Db.Reset("MYSQL");
            Db.Exec("MYSQL",
                "INSERT INTO t_package (Package_ID, Name, Parent_ID, ea_guid) VALUES (110, 'Main', 0, '{MAIN}'), (111, 'Other', 0, '{OTHER}')",
                "INSERT INTO t_object (Object_ID, Object_Type, Name, Stereotype, Package_ID, ParentID, ea_guid) VALUES (901, 'Requirement', 'Pump', 'Device', 111, 5, '{PUMP}')",
                "INSERT INTO t_objectproperties (Object_ID, Property, Value) VALUES (901, 'Serial', 'S-Pump')");
            using (new Service())
            {
                Bus.Publish("PrileVan_Integration", Message("Lost", "{NO-SUCH-PACKAGE}"));
                Bus.Publish("PrileVan_Integration", Message("Pump", "{MAIN}"));
                Bus.Publish("PrileVan_Integration", Message("Valve", "{MAIN}"));
                Service.Until(() => Db.Rows("MYSQL", "SELECT 1 FROM t_objectproperties p JOIN t_object o ON o.Object_ID = p.Object_ID WHERE o.Name = 'Valve' AND p.Property = 'Owner'").Count == 1, "the created element's tags");
            }
            Assert.Equal(new object[] { "Pump-alias", "Approved", 110, 0 }, Db.Rows("MYSQL", "SELECT Alias, Status, Package_ID, ParentID FROM t_object WHERE ea_guid = '{PUMP}'")[0]);
            Assert.Equal("Ana", Db.Scalar("MYSQL", "SELECT Value FROM t_objectproperties WHERE Object_ID = 901 AND Property = 'Owner'"));
            Assert.Equal(new object[] { "Requirement", "Device", "Valve-alias", "Approved", 110, "S-Valve" }, Db.Rows("MYSQL",
                "SELECT o.Object_Type, o.Stereotype, o.Alias, o.Status, o.Package_ID, p.Value FROM t_object o JOIN t_objectproperties p ON p.Object_ID = o.Object_ID AND p.Property = 'Serial' WHERE o.Name = 'Valve'")[0]);
            Assert.Equal(2L, Db.Scalar("MYSQL", "SELECT COUNT(*) FROM t_object"));
            Assert.Contains("The element received: Lost with stereotype: Profile::Device has not a \"Main package\"", Log.Text());
        }

        [Fact]
        public void OslcSessionLogsInAtStartLogsInAgainWhenRefusedAndLogsOutAtStop()
        {
            string first, second;
            using (Service service = new Service("MYSQL", "KEEP_OSLC_SESSION_ALIVE_MIN = 0.01"))
            {
                ConfigManager cm = (ConfigManager)service.Field("cm");
                first = cm.OSLC_USER_IDENTIFIER;
                Assert.False(string.IsNullOrEmpty(first));
                Assert.Equal(HttpStatusCode.OK, Get("logout", first));
                Service.Until(() => cm.OSLC_USER_IDENTIFIER != first, "a new login");
                second = cm.OSLC_USER_IDENTIFIER;
                Assert.Equal(HttpStatusCode.OK, Get("qc", second));
            }
            Assert.Contains("OSLC logout successfully", Log.Text());
            Assert.Equal(HttpStatusCode.Unauthorized, Get("qc", second));
        }

        static HttpStatusCode Get(string call, string token)
        {
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)WebRequest.Create("http://127.0.0.1:8089/oslc/am/" + call + "/?useridentifier=" + token).GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException e)
            {
                return ((HttpWebResponse)e.Response).StatusCode;
            }
        }
    }
}
