using System.Linq;
using Xunit;

namespace PrileVan.Tests
{
    public class DirectoryTests
    {
        static void Model(string groups, string users, string memberships)
        {
            Db.Reset("MYSQL");
            Db.Exec("MYSQL", "INSERT INTO t_secgroup (GroupID, GroupName) VALUES " + groups, "INSERT INTO t_secuser (UserID, UserLogin, FirstName, Surname, Department) VALUES " + users,
                "INSERT INTO t_secusergroup (UserID, GroupID) VALUES " + memberships, "INSERT INTO t_secuserpermission (UserID, PermissionID) VALUES ('{UA}', 1)");
        }

        static string[] Memberships() => Db.Rows("MYSQL", "SELECT u.UserLogin, g.GroupName FROM t_secusergroup m JOIN t_secuser u ON u.UserID = m.UserID JOIN t_secgroup g ON g.GroupID = m.GroupID")
            .Select(r => r[0] + ":" + r[1]).OrderBy(m => m).ToArray();

        static void Sync(string json, string done)
        {
            using (new Service())
            {
                Bus.Publish("PrileVan_Directory", json);
                Service.Until(() => Log.Text().Contains(done), "the directory sync");
            }
        }

        [Fact]
        public void UsersAndGroupMembershipsFollowTheEntraIdList()
        {
            Model("('{GD}', 'Developers'), ('{GO}', 'Operations')",
                "('{UA}', 'ana', 'Ana', 'Alves', 'Core'), ('{UB}', 'bob', 'Bob', 'Brown', 'Ops'), ('{UC}', 'carl', 'Carl', 'Cruz', 'Core')",
                "('{UA}', '{GD}'), ('{UB}', '{GO}'), ('{UC}', '{GD}')");
            Sync("{\"EntraIdUsers\":[{\"Login\":\"ana\",\"FirstName\":\"Ana\",\"SurName\":\"Alves\",\"Department\":\"Platform\",\"Groups\":[\"Operations\"]}," +
                "{\"Login\":\"dan\",\"FirstName\":\"Dan\",\"SurName\":\"Diaz\",\"Department\":\"" + new string('D', 60) + "\",\"Groups\":[]}," +
                "{\"Login\":\"eve\",\"FirstName\":\"Eve\",\"SurName\":\"Evans\",\"Department\":\"QA\",\"Groups\":[\"Developers\",\"Ghosts\"]}]," +
                "\"UserGroupsExceptions\":[],\"GroupExceptions\":{\"Exact\":[],\"Prefix\":[],\"Suffix\":[]},\"UserExceptions\":[\"carl\"]}", "do not exist in Enterprise Architect");

            Assert.Equal(new[] { "ana", "carl", "eve" }, Db.Rows("MYSQL", "SELECT UserLogin FROM t_secuser").Select(r => (string)r[0]).OrderBy(l => l));
            Assert.Equal(new object[] { "Platform", "Alves" }, Db.Rows("MYSQL", "SELECT Department, Surname FROM t_secuser WHERE UserLogin = 'ana'")[0]);
            Assert.Equal(new object[] { "Eve", "Evans", "QA" }, Db.Rows("MYSQL", "SELECT FirstName, Surname, Department FROM t_secuser WHERE UserLogin = 'eve'")[0]);
            Assert.Equal(new[] { "ana:Operations", "carl:Developers", "eve:Developers" }, Memberships());
            Assert.Empty(Db.Rows("MYSQL", "SELECT * FROM t_secuserpermission"));
            Assert.Contains("Groups: 'Ghosts' do not exist in Enterprise Architect", Log.Text());
        }

        [Fact]
        public void ExceptionsKeepUsersInGroupsTheyNoLongerBelongTo()
        {
            Model("('{G1}', 'Exact'), ('{G2}', 'PreTeam'), ('{G3}', 'TeamSuf'), ('{G4}', 'Plain')",
                "('{U1}', 'u1', 'U', 'One', 'D'), ('{U2}', 'u2', 'U', 'Two', 'D'), ('{U3}', 'u3', 'U', 'Three', 'D')",
                string.Join(", ", from u in new[] { "{U1}", "{U2}", "{U3}" } from g in new[] { "{G1}", "{G2}", "{G3}", "{G4}" } select "('" + u + "', '" + g + "')"));
            Sync("{\"EntraIdUsers\":[" + string.Join(",", new[] { "u1", "u2", "u3" }.Select(u => "{\"Login\":\"" + u + "\",\"FirstName\":\"U\",\"SurName\":\"" + (u == "u1" ? "One" : u == "u2" ? "Two" : "Three") + "\",\"Department\":\"D\",\"Groups\":[]}")) + "]," +
                "\"UserGroupsExceptions\":[{\"Login\":\"u2\",\"Group\":\"plain\"}],\"GroupExceptions\":{\"Exact\":[\"Exact\"],\"Prefix\":[\"Pre\"],\"Suffix\":[\"Suf\"]},\"UserExceptions\":[\"u3\"]}", "Start ExistEAGroups");

            Assert.Equal(new[] { "u1:Exact", "u1:PreTeam", "u1:TeamSuf", "u2:Exact", "u2:Plain", "u2:PreTeam", "u2:TeamSuf", "u3:Exact", "u3:Plain", "u3:PreTeam", "u3:TeamSuf" }, Memberships());
        }

        [Fact]
        public void EmptyEntraIdListDeletesNoUserAndNoMembership()
        {
            Model("('{GD}', 'Developers')", "('{UA}', 'ana', 'Ana', 'Alves', 'Core'), ('{UB}', 'bob', 'Bob', 'Brown', 'Ops')", "('{UA}', '{GD}'), ('{UB}', '{GD}')");
            Sync("{\"EntraIdUsers\":[],\"UserGroupsExceptions\":[],\"GroupExceptions\":{\"Exact\":[],\"Prefix\":[],\"Suffix\":[]},\"UserExceptions\":[]}", "Start ExistEAGroups");

            Assert.Equal(new[] { "ana:Developers", "bob:Developers" }, Memberships());
        }
    }
}
