using Xunit;

namespace PrileVan.Tests
{
    public class TraceabilityTests
    {
        // S (ReqId R1) in package 122; T (ReqId R2) in 120 with child 1005 and a diagram; M in 120 with child 1004 and a diagram
        static readonly string[] Model =
        {
            "INSERT INTO t_package (Package_ID, Name, Parent_ID, ea_guid) VALUES (120, 'Work', 0, '{W}'), (121, 'Folder', 0, '{F}'), (122, 'Source', 0, '{SP}')",
            "INSERT INTO t_object (Object_ID, Object_Type, Name, Stereotype, Package_ID, ParentID, ea_guid) VALUES (1001, 'Class', 'S', 'Req', 122, 0, '{S}'), (1002, 'Class', 'T', 'Req', 120, 0, '{T}'), " +
                "(1003, 'Class', 'M', NULL, 120, 7, '{M}'), (1004, 'Class', 'M child', NULL, 120, 1003, '{MC}'), (1005, 'Class', 'T child', NULL, 120, 1002, '{TC}')",
            "INSERT INTO t_objectproperties (Object_ID, Property, Value) VALUES (1001, 'ReqId', 'R1'), (1002, 'ReqId', 'R2')",
            "INSERT INTO t_diagram (Diagram_ID, Package_ID, ParentID, Name, ea_guid) VALUES (1101, 120, 1003, 'M diagram', '{MD}'), (1102, 120, 1002, 'T diagram', '{TD}')"
        };

        static string Connector(string tags) =>
            "{\"CreateConnector\":true,\"SourceTagKey\":{\"Tag\":\"ReqId\",\"Value\":\"R1\"},\"TargetTagKey\":{\"Tag\":\"ReqId\",\"Value\":\"R2\"},\"SourceObjectType\":\"Class\",\"SourceStereotype\":\"Req\"," +
            "\"TypeConnector\":\"Dependency\",\"StereotypeConnector\":\"trace\",\"DirectionConnector\":\"Source -> Destination\",\"NameConnector\":\"traces\",\"AliasConnector\":\"tr\",\"NotesConnector\":\"why\"," +
            "\"TagValuesConnector\":[" + tags + "]}";

        [Fact]
        public void CreatesConnectorMovesChildAndMovesElementToFolderWithItsChildrenAndDiagrams()
        {
            Db.Reset("MYSQL");
            Db.Exec("MYSQL", Model);
            using (new Service())
            {
                Bus.Publish("PrileVan_Traceability", Connector("{\"Tag\":\"weight\",\"Value\":\"1\"}"));
                Bus.Publish("PrileVan_Traceability", "{\"MoveChild\":true,\"SourceTagKey\":{\"Tag\":\"ReqId\",\"Value\":\"R9\"},\"TargetTagKey\":{\"Tag\":\"ReqId\",\"Value\":\"R2\"}}");
                Bus.Publish("PrileVan_Traceability", "{\"MoveChild\":true,\"SourceTagKey\":{\"Tag\":\"ReqId\",\"Value\":\"R1\"},\"TargetTagKey\":{\"Tag\":\"ReqId\",\"Value\":\"R2\"}}");
                Bus.Publish("PrileVan_Traceability", "{\"MoveElementToFolder\":true,\"SourceObjectId\":1003,\"TargetObjectId\":121}");
                Service.Until(() => 121.Equals(Db.Scalar("MYSQL", "SELECT Package_ID FROM t_diagram WHERE Diagram_ID = 1101")), "the moves");
            }
            Assert.Equal(new object[] { 1001, 1002, "Dependency", "trace", "Source -> Destination", "traces", "alias=tr", "why" },
                Db.Rows("MYSQL", "SELECT Start_Object_ID, End_Object_ID, Connector_Type, Stereotype, Direction, Name, StyleEx, Notes FROM t_connector")[0]);
            Assert.Equal(" 1", Db.Scalar("MYSQL", "SELECT t.VALUE FROM t_connectortag t JOIN t_connector c ON c.Connector_ID = t.ElementID WHERE t.Property = 'weight'"));
            Assert.Equal(new object[] { 1001, 122 }, Db.Rows("MYSQL", "SELECT ParentID, Package_ID FROM t_object WHERE Object_ID = 1002")[0]);
            Assert.Equal(122, Db.Scalar("MYSQL", "SELECT Package_ID FROM t_object WHERE Object_ID = 1005"));
            Assert.Equal(122, Db.Scalar("MYSQL", "SELECT Package_ID FROM t_diagram WHERE Diagram_ID = 1102"));
            Assert.Equal(new object[] { 0, 121 }, Db.Rows("MYSQL", "SELECT ParentID, Package_ID FROM t_object WHERE Object_ID = 1003")[0]);
            Assert.Equal(121, Db.Scalar("MYSQL", "SELECT Package_ID FROM t_object WHERE Object_ID = 1004"));
        }

        [Theory]
        [MemberData(nameof(Service.Engines), MemberType = typeof(Service))]
        public void ExistingConnectorIsNotDuplicatedAndItsExistingTagIsUpdated(string engine)
        {
            Db.Reset(engine);
            Db.Exec(engine, Model);
            using (new Service(engine))
            {
                Bus.Publish("PrileVan_Traceability", Connector("{\"Tag\":\"weight\",\"Value\":\"1\"}"));
                Service.Until(() => " 1".Equals(Db.Scalar(engine, "SELECT VALUE FROM t_connectortag WHERE Property = 'weight'")), "the new connector's tag");
                Bus.Publish("PrileVan_Traceability", Connector("{\"Tag\":\"weight\",\"Value\":\"2\"},{\"Tag\":\"color\",\"Value\":\"red\"}"));
                Service.Until(() => Db.Rows(engine, "SELECT 1 FROM t_connectortag WHERE Property = 'color'").Count == 1, "the second message");
            }
            Assert.Equal(1L, Db.Scalar(engine, "SELECT COUNT(*) FROM t_connector"));
            Assert.Equal(new object[] { "2", "red" }, new[] { Db.Scalar(engine, "SELECT VALUE FROM t_connectortag WHERE Property = 'weight'"), Db.Scalar(engine, "SELECT VALUE FROM t_connectortag WHERE Property = 'color'") });
            Assert.Equal(2L, Db.Scalar(engine, "SELECT COUNT(*) FROM t_connectortag"));
        }
    }
}
