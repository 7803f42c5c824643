using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PrileVan.core;
using Xunit;

namespace PrileVan.Tests
{
    public class BaselineTests
    {
        // package {P} holds child package {C}, classes A and B (attributes, operations, tagged values), a connector A->B,
        // a diagram showing both, element E below A and a diagram below A
        internal static readonly string[] Model =
        {
            "INSERT INTO t_package (Package_ID, Name, Parent_ID, ea_guid, CreatedDate) VALUES (101, 'Baseline', 0, '{P}', '2026-01-02 03:04:05'), (102, 'Child', 101, '{C}', NULL)",
            "INSERT INTO t_object (Object_ID, Object_Type, Name, Package_ID, ParentID, ea_guid, PDATA1, Stereotype) VALUES (200, 'Package', 'Baseline', 1, 0, '{P}', '101', NULL), " +
                "(201, 'Package', 'Child', 101, 0, '{C}', '102', NULL), (202, 'Class', 'A', 101, 0, '{A}', NULL, 'block'), (203, 'Class', 'B', 101, 0, '{B}', NULL, NULL), (204, 'Class', 'E', 101, 202, '{E}', NULL, NULL)",
            "INSERT INTO t_attribute (ID, Object_ID, Name, Type, ea_guid) VALUES (301, 202, 'size', 'int', '{AT1}'), (302, 203, 'color', 'string', '{AT2}')",
            "INSERT INTO t_attributetag (ElementID, Property, VALUE, ea_guid) VALUES (301, 'unit', 'cm', '{ATT}')",
            "INSERT INTO t_operation (OperationID, Object_ID, Name, Type, ea_guid) VALUES (401, 202, 'grow', 'void', '{OP1}'), (402, 203, 'paint', 'void', '{OP2}')",
            "INSERT INTO t_operationparams (OperationID, Name, Type, ea_guid) VALUES (401, 'by', 'int', '{OPP}')",
            "INSERT INTO t_operationtag (ElementID, Property, VALUE, ea_guid) VALUES (401, 'pure', 'true', '{OPT}')",
            "INSERT INTO t_objectproperties (Object_ID, Property, Value, ea_guid) VALUES (202, 'Owner', 'Ana', '{TV1}'), (203, 'Owner', 'Bo', '{TV2}')",
            "INSERT INTO t_connector (Connector_ID, Connector_Type, Start_Object_ID, End_Object_ID, ea_guid) VALUES (501, 'Association', 202, 203, '{CN}')",
            "INSERT INTO t_connectortag (ElementID, Property, VALUE, ea_guid) VALUES (501, 'kind', 'strong', '{CT}')",
            "INSERT INTO t_diagram (Diagram_ID, Package_ID, ParentID, Diagram_Type, Name, ea_guid) VALUES (601, 101, 0, 'Logical', 'Main', '{D}'), (602, 101, 202, 'Logical', 'Inner', '{D2}')",
            "INSERT INTO t_diagramobjects (Diagram_ID, Object_ID, Sequence) VALUES (601, 202, 1), (601, 203, 2)",
            "INSERT INTO t_diagramlinks (DiagramID, ConnectorID, Hidden) VALUES (601, 501, 0)"
        };

        // table name -> rows of column name -> value, and the row's Extension
        static Dictionary<string, List<Dictionary<string, string>>> Tables(XDocument xml) =>
            xml.Root.Elements("Table").ToDictionary(t => (string)t.Attribute("name"), t => t.Elements("Row").Select(r =>
                r.Elements("Column").ToDictionary(c => (string)c.Attribute("name"), c => (string)c.Attribute("value") ?? c.Value)
                 .Concat(r.Elements("Extension").Attributes().Select(a => new KeyValuePair<string, string>("Extension." + a.Name, a.Value)))
                 .ToDictionary(p => p.Key, p => p.Value)).ToList());

        static bool Has(Dictionary<string, List<Dictionary<string, string>>> tables, string table, string column, string value) =>
            tables[table].Any(row => row.TryGetValue(column, out string v) && v == value);

        [Theory]
        [MemberData(nameof(Service.Engines), MemberType = typeof(Service))]
        public void PackageGuidBecomesZippedSnapshotWithItsVersion(string engine)
        {
            Db.Reset(engine);
            Db.Exec(engine, Model);
            using (new Service(engine))
            {
                Bus.Publish("PrileVan_Baseline", "{NO-SUCH-PACKAGE}");
                Bus.Publish("PrileVan_Baseline", "{P}");
                Service.Until(() => Log.Text().Contains("Snapshot created successfully for: {P}"), "the snapshot");
            }
            object[] snapshot = Db.Rows(engine, "SELECT SnapshotName, ElementID, ElementType, Notes, StrContent, SeriesID, BinContent1 FROM t_snapshot").Single();
            Assert.Equal(new object[] { "DataBaselinePackageSnapshot", "{P}", "Package", null, null }, snapshot.Take(5));
            object[] version = Db.Rows(engine, "SELECT ElementID, VersionID, ElementType, ExternalFile, Branch FROM t_version").Single();
            Assert.Equal(new object[] { "{P}", snapshot[5], "BaselinePackageSnapshot", null, null }, version);

            string text;
            using (ZipArchive zip = new ZipArchive(new MemoryStream((byte[])snapshot[6])))
            using (StreamReader reader = new StreamReader(zip.GetEntry("str.dat").Open(), Encoding.Unicode))
            {
                text = reader.ReadToEnd();
            }
            var tables = Tables(XDocument.Parse(text));
            Assert.True(Has(tables, "t_package", "ea_guid", "{P}") && Has(tables, "t_package", "ea_guid", "{C}"));
            Assert.True(Has(tables, "t_package", "CreatedDate", "2026-01-02 03:04:05"));
            Assert.True(Has(tables, "t_object", "Name", "A") && Has(tables, "t_object", "Name", "B") && Has(tables, "t_object", "Stereotype", "block"));
            Assert.True(Has(tables, "t_attribute", "Name", "size") && Has(tables, "t_attribute", "Name", "color"));
            Assert.True(Has(tables, "t_attributetag", "VALUE", "cm"));
            Assert.True(Has(tables, "t_operation", "Name", "grow") && Has(tables, "t_operation", "Name", "paint"));
            Assert.True(Has(tables, "t_operationparams", "Name", "by") && Has(tables, "t_operationtag", "VALUE", "true"));
            Assert.True(Has(tables, "t_objectproperties", "Value", "Ana") && Has(tables, "t_objectproperties", "Value", "Bo"));
            Assert.True(Has(tables, "t_connector", "ea_guid", "{CN}") && Has(tables, "t_connectortag", "VALUE", "strong"));
            Assert.True(Has(tables, "t_diagram", "Name", "Main"));
            Assert.Equal(2, tables["t_diagramobjects"].Count);
            Assert.Single(tables["t_diagramlinks"]);
        }

        [Fact]
        public void SnapshotXmlLeavesOutEmptyTablesAndPointsAtParentsByGuid()
        {
            Db.Reset("MYSQL");
            Db.Exec("MYSQL", Model);
            XDocument xml;
            using (new Service())
            using (IDbConnection connection = Db.Open("MYSQL"))
            {
                ConfigManager cm = new ConfigManager();
                DatabaseManager dbm = new DatabaseManager(cm);
                xml = new XmlManager(ref cm, new EAManager(ref cm, dbm)).GenerateSnapshotXml("{P}", connection);
            }
            var tables = Tables(xml);
            foreach (string empty in new[] { "t_objectresource", "t_objectscenarios", "t_objectconstraint", "t_objecttests", "t_objectproblems", "t_objectfiles", "t_objectrequires", "t_document", "t_taggedvalue", "t_connectorconstraint" })
            {
                Assert.False(tables.ContainsKey(empty), empty);
            }
            Assert.Equal("{A}", tables["t_object"].Single(r => r["Name"] == "E")["Extension.ParentID"]);
            Assert.Equal("{P}", tables["t_object"].Single(r => r["Name"] == "A")["Extension.Package_ID"]);
            Assert.Equal("{P}", tables["t_object"].Single(r => r["Name"] == "Baseline")["Extension.PDATA1"]);
            Assert.Equal("{P}", tables["t_diagram"].Single(r => r["Name"] == "Main")["Extension.Package_ID"]);
            Assert.Equal("{A}", tables["t_diagram"].Single(r => r["Name"] == "Inner")["Extension.ParentID"]);
        }
    }
}
