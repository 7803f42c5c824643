using System.Diagnostics;
using System.IO;
using System.Net;
using PrileVan.core;
using Xunit;

namespace PrileVan.Tests
{
    public class IntegrationTests
    {
        static string Message(string name, string package, string path = null) =>
            "{\"Name\":\"" + name + "\",\"Type\":\"Requirement\",\"Stereotype\":\"Profile::Device\",\"PackageGUID\":\"" + package + "\"," + (path == null ? "" : "\"PackageURL\":[\"" + path + "\"],") + "\"Alias\":\"" + name + "-alias\",\"Status\":\"Approved\"," +
            "\"AttributesToSync\":[\"Alias\",\"Status\"],\"TagValuesKey\":[\"Serial\"],\"TagValues\":[{\"Tag\":\"Serial\",\"Value\":\"S-" + name + "\"},{\"Tag\":\"Owner\",\"Value\":\"Ana\"}]}";

        // MYSQL uses the stand-in that run.sh starts on the shipped settings; the others get one on their repository
        [Theory]
        [MemberData(nameof(Service.Engines), MemberType = typeof(Service))]
        public void ElementIsFoundOrCreatedThroughOslcThenSyncedAndMovedToItsMainPackage(string engine)
        {
            Db.Reset(engine);
            Db.Exec(engine,
                "INSERT INTO t_package (Package_ID, Name, Parent_ID, ea_guid) VALUES (110, 'Main', 0, '{MAIN}'), (111, 'Other', 0, '{OTHER}')",
                "INSERT INTO t_object (Object_ID, Object_Type, Name, Stereotype, Package_ID, ParentID, ea_guid) VALUES (901, 'Requirement', 'Pump', 'Device', 111, 5, '{PUMP}')",
                "INSERT INTO t_objectproperties (Object_ID, Property, Value) VALUES (901, 'Serial', 'S-Pump')");
            string port = engine == "MYSQL" ? "8089" : "8090";
            Process standIn = engine == "MYSQL" ? null : Process.Start("mono", "\"" + Path.Combine(Service.Root, "stubs", "OslcServer", "bin", "Debug", "net48", "OslcServer.exe") +
                "\" 8090 admin admin " + engine + " \"" + Db.ConnectionString(engine) + "\"");
            try
            {
                Service.Until(() => Get(port, "qc", "") == HttpStatusCode.Unauthorized, "the OSLC stand-in");
                using (new Service(engine, "EA_API_ENDPOINT = http://127.0.0.1:" + port, Db.OneConnection(engine)))
                {
                    Bus.Publish("PrileVan_Integration", "not an element");
                    Bus.Publish("PrileVan_Integration", Message("Lost", "{NO-SUCH-PACKAGE}"));
                    Bus.Publish("PrileVan_Integration", Message("Pump", "{MAIN}", ""));
                    Bus.Publish("PrileVan_Integration", Message("Valve & Seat", "{MAIN}"));
                    Bus.Publish("PrileVan_Integration", Message("Gauge", "{MAIN}", "Gauges"));
                    Service.Until(() => Db.Rows(engine, "SELECT 1 FROM t_objectproperties p JOIN t_object o ON o.Object_ID = p.Object_ID WHERE o.Name = 'Gauge' AND p.Property = 'Owner'").Count == 1, "the created elements' tags");
                }
            }
            finally
            {
                standIn?.Kill();
            }
            Assert.Equal(new object[] { "Pump-alias", "Approved", 110, 0 }, Db.Rows(engine, "SELECT Alias, Status, Package_ID, ParentID FROM t_object WHERE ea_guid = '{PUMP}'")[0]);
            Assert.Equal(new object[] { "Ana", null }, Db.Rows(engine, "SELECT Value, Notes FROM t_objectproperties WHERE Object_ID = 901 AND Property = 'Owner'")[0]);
            Assert.Equal(new object[] { "Requirement", "Device", "Valve & Seat-alias", "Approved", 110, "S-Valve & Seat" }, Db.Rows(engine,
                "SELECT o.Object_Type, o.Stereotype, o.Alias, o.Status, o.Package_ID, p.Value FROM t_object o JOIN t_objectproperties p ON p.Object_ID = o.Object_ID AND p.Property = 'Serial' WHERE o.Name = 'Valve & Seat'")[0]);
            Assert.Equal(110, Db.Scalar(engine, "SELECT Package_ID FROM t_object WHERE Object_Type = 'Package' AND Name = 'Gauges'"));
            Assert.Equal(4L, Db.Scalar(engine, "SELECT COUNT(*) FROM t_object"));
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
                Assert.Equal(HttpStatusCode.OK, Get("8089", "logout", first));
                Service.Until(() => cm.OSLC_USER_IDENTIFIER != first, "a new login");
                second = cm.OSLC_USER_IDENTIFIER;
                Assert.Equal(HttpStatusCode.OK, Get("8089", "qc", second));
            }
            Assert.Contains("OSLC logout successfully", Log.Text());
            Assert.Equal(HttpStatusCode.Unauthorized, Get("8089", "qc", second));
        }

        static HttpStatusCode Get(string port, string call, string token)
        {
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)WebRequest.Create("http://127.0.0.1:" + port + "/oslc/am/" + call + "/?useridentifier=" + token).GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException e)
            {
                return ((HttpWebResponse)e.Response)?.StatusCode ?? 0;
            }
        }
    }
}
