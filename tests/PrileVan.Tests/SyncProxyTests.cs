using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrileVan.Tests
{
    public class SyncProxyTests
    {
        // active sync configurations X and Y, inactive Z; under X ports joined by connectors for two port rules;
        // an active "All users of AD group" element G with two child ports
        static readonly string[] Model =
        {
            "INSERT INTO t_object (Object_ID, Object_Type, Name, Stereotype, Package_ID, ParentID, ea_guid) VALUES " +
                "(701, 'Class', 'X', 'Sync Config', 1, 0, '{X}'), (702, 'Class', 'Y', 'Sync Config', 1, 0, '{Y}'), (703, 'Class', 'Z', 'Sync Config', 1, 0, '{Z}'), " +
                "(711, 'Port', 'id', 'Source Attr', 1, 701, '{P1}'), (712, 'Port', 'code', 'Target Attr', 1, 701, '{P2}'), " +
                "(713, 'Port', 'owner', 'Source Tag', 1, 701, '{P3}'), (714, 'Port', 'lead', 'Target Tag', 1, 701, '{P4}'), " +
                "(721, 'Class', 'Admins', 'All users of AD group', 1, 0, '{G}'), (722, 'Port', 'mail', 'User', 1, 721, '{G1}'), (723, 'Port', 'name', 'User', 1, 721, '{G2}')",
            "INSERT INTO t_objectproperties (Object_ID, Property, Value, Notes) VALUES (701, 'Active', 'True', NULL), (701, 'Url', '<memo>', 'db://x'), (701, 'LastRun', 'never', NULL), " +
                "(702, 'Active', 'True', NULL), (703, 'Active', 'False', NULL), (711, 'Column', 'ID', NULL), (721, 'Active', 'True', NULL)",
            "INSERT INTO t_connector (Connector_ID, Connector_Type, Start_Object_ID, End_Object_ID, ea_guid) VALUES (801, 'Dependency', 711, 712, '{C1}'), (802, 'Dependency', 714, 713, '{C2}')"
        };

        const string SyncDB = "{\"MessageType\":0,\"Stereotype\":\"Sync Config\",\"TagName\":\"Active\",\"TagValue\":\"True\",\"RoutingKey\":\"PrileVan_SyncDB\",\"ProductName\":\"SyncDB\"," +
            "\"PortRules\":[{\"StereotypeSource\":\"Source Attr\",\"StereotypeTarget\":\"Target Attr\"},{\"StereotypeSource\":\"Source Tag\",\"StereotypeTarget\":\"Target Tag\"}]}";

        [Theory]
        [MemberData(nameof(Service.Engines), MemberType = typeof(Service))]
        public void GetParametersSendsEachActiveConfigurationAndSetExecutionTimeWritesTheTag(string engine)
        {
            Db.Reset(engine);
            Db.Exec(engine, Model);
            Bus.Purge("PrileVan_SyncDBQueue");
            using (new Service(engine, Db.OneConnection(engine)))
            {
                Bus.Publish("PrileVan_SyncProxy", "not parameters");
                Bus.Publish("PrileVan_SyncProxy", SyncDB.Replace("Sync Config", "Nothing"));
                Bus.Publish("PrileVan_SyncProxy", SyncDB);
                Bus.Publish("PrileVan_SyncProxy", "{\"MessageType\":3,\"TagName\":\"LastRun\",\"TagValue\":\"2026-12-10 10:00\",\"ObjectID\":701}");
                Service.Until(() => "2026-12-10 10:00".Equals(Db.Scalar(engine, "SELECT Value FROM t_objectproperties WHERE Property = 'LastRun'")), "the execution time");
            }
            JObject[] sent = Bus.Read("PrileVan_SyncDBQueue").Select(JObject.Parse).OrderBy(m => (string)m["Guid"]).ToArray();
            Assert.Equal(new[] { "{X}", "{Y}" }, sent.Select(m => (string)m["Guid"]));
            JObject x = sent[0];
            Assert.Equal(1, (int)x["MessageType"]);
            Assert.Equal(701, (int)x["ObjectID"]);
            Assert.Equal("Sync Config", (string)x["Stereotype"]);
            Assert.Equal("db://x", (string)x["TagValues"]["Url"]);
            JToken attribute = x["AttributeConnections"].Single(), tag = x["TagValueConnections"].Single();
            Assert.Equal(new[] { "{P1}", "id", "ID", "{P2}", "code" }, new[] { attribute["Source"]["Guid"], attribute["Source"]["Name"], attribute["Source"]["TagValues"]["Column"], attribute["Target"]["Guid"], attribute["Target"]["Name"] }.Select(t => (string)t));
            Assert.Equal(new[] { "{P3}", "{P4}" }, new[] { (string)tag["Source"]["Guid"], (string)tag["Target"]["Guid"] });
            Assert.Empty(sent[1]["AttributeConnections"]);
            Assert.Contains("There are not active elements with stereotype: Nothing", Log.Text());
        }

        [Fact]
        public void EntraIdStereotypesSendSecurityConfigurationWithTheirPorts()
        {
            Db.Reset("MYSQL");
            Db.Exec("MYSQL", Model);
            Bus.Purge("PrileVan_SyncEntraIdQueue");
            using (new Service())
            {
                Bus.Publish("PrileVan_SyncProxy", "{\"MessageType\":0,\"Stereotype\":\"All users of AD group\",\"TagName\":\"Active\",\"TagValue\":\"True\",\"RoutingKey\":\"PrileVan_SyncEntraId\",\"ProductName\":\"SyncAD\",\"PortRules\":[{}]}");
                Service.Until(() => Log.Text().Contains("Element with name 'Admins'"), "the security configuration");
            }
            JObject sent = JObject.Parse(Bus.Read("PrileVan_SyncEntraIdQueue").Single());
            Assert.Equal(new[] { "Admins", "{G}", "True" }, new[] { (string)sent["Name"], (string)sent["Guid"], (string)sent["TagValues"]["Active"] });
            Assert.Equal(new[] { "{G1}", "{G2}" }, sent["Ports"].Select(p => (string)p["Guid"]).OrderBy(g => g));
            Assert.Null(sent["AttributeConnections"]);
        }
    }
}
