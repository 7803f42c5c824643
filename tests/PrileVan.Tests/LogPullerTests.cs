using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrileVan.Tests
{
    public class LogPullerTests
    {
        static void Model(string engine)
        {
            Db.Reset(engine);
            Db.Exec(engine,
                "INSERT INTO t_object (Object_ID, Object_Type, Name, Stereotype, Package_ID, ParentID, ea_guid) VALUES (1201, 'Class', 'Engine logs', 'Log Puller', 130, 0, '{L1}'), " +
                    "(1202, 'Class', 'Email logs', 'Log Puller', 130, 0, '{L2}'), (1203, 'Class', 'Module logs', 'Log Puller', 131, 0, '{L3}')",
                "INSERT INTO t_objectproperties (Object_ID, Property, Value) VALUES (1201, 'Pull log now', 'True'), (1201, 'Pull log for app', 'PrileVan engine'), " +
                    "(1202, 'Pull log now', 'True'), (1202, 'Pull log for app', 'Email Rules Automation'), (1203, 'Pull log now', 'False'), (1203, 'Pull log for app', 'Email Rules Automation')");
        }

        // the artifacts under an element: ea_guid, name, package and the zip stored in its document
        static object[][] Artifacts(string engine, int parent) => Db.Rows(engine, "SELECT o.ea_guid, o.Name, o.Package_ID, d.BinContent FROM t_object o JOIN t_document d ON d.DocID = o.ea_guid " +
            "WHERE o.Object_Type = 'Artifact' AND o.ParentID = " + parent).ToArray();

        static byte[] Stored(object[] artifact)
        {
            using (ZipArchive zip = new ZipArchive(new MemoryStream((byte[])artifact[3])))
            using (MemoryStream content = new MemoryStream())
            {
                zip.GetEntry("str.dat").Open().CopyTo(content);
                return content.ToArray();
            }
        }

        static string PullNow(string engine, int element) => (string)Db.Scalar(engine, "SELECT Value FROM t_objectproperties WHERE Property = 'Pull log now' AND Object_ID = " + element);

        [Theory]
        [MemberData(nameof(Service.Engines), MemberType = typeof(Service))]
        public void TimerStoresTheServiceLogsUnderTheElementReplacesThemAndAsksOtherModules(string engine)
        {
            Model(engine);
            Bus.Purge("PrileVan_LogPullerMessagingQueue");
            string first;
            using (new Service(engine, "LOG_PULLER_INTERVAL_IN_MIN = 0.02"))
            {
                Service.Until(() => Artifacts(engine, 1201).Length == 1 && PullNow(engine, 1201) == "false", "the first logs");
                first = (string)Artifacts(engine, 1201)[0][0];
                Db.Exec(engine, "UPDATE t_objectproperties SET Value = 'True' WHERE Property = 'Pull log now' AND Object_ID = 1201");
                Service.Until(() => Artifacts(engine, 1201).Any(a => (string)a[0] != first) && PullNow(engine, 1201) == "false", "the second logs");
            }
            object[] artifact = Artifacts(engine, 1201).Single();
            Assert.Equal(new object[] { "PrileVanLogs.zip", 130 }, artifact.Skip(1).Take(2));
            using (ZipArchive logs = new ZipArchive(new MemoryStream(Stored(artifact))))
            {
                ZipArchiveEntry log = logs.GetEntry("log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                Assert.Contains("Waiting for items to sync", new StreamReader(log.Open()).ReadToEnd());
            }
            JObject request = JObject.Parse(Bus.Read("PrileVan_LogPullerMessagingQueue").First());
            Assert.Equal(new object[] { 2, "ERA", 1202, "Log Puller" }, new object[] { (int)request["MessageType"], (string)request["ProductName"], (int)request["ObjectID"], (string)request["Stereotype"] });
            Assert.Empty(Artifacts(engine, 1202));
        }

        [Theory]
        [MemberData(nameof(Service.Engines), MemberType = typeof(Service))]
        public void ModuleLogsSentByMessageAreStoredUnderTheElement(string engine)
        {
            Model(engine);
            byte[] zip;
            using (MemoryStream stream = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("era.log").Open()))
                {
                    writer.Write("email module log");
                }
                zip = stream.ToArray();
            }
            using (new Service(engine))
            {
                Bus.Publish("PrileVan_LogPuller", "{\"ElementObjID\":1203,\"ModuleName\":\"ERA\",\"BinContent\":\"" + BitConverter.ToString(zip).Replace("-", "") + "\"}");
                Service.Until(() => Artifacts(engine, 1203).Length == 1, "the module's logs");
            }
            object[] artifact = Artifacts(engine, 1203).Single();
            Assert.Equal(new object[] { "ERALogs.zip", 131 }, artifact.Skip(1).Take(2));
            Assert.Equal(zip, Stored(artifact));
        }
    }
}
