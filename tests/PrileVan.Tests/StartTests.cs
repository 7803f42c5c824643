using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using PrileVan.core;
using RabbitMQ.Client;
using Xunit;

namespace PrileVan.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartDeclaresTheExchangeAndBindsEveryQueueAndStopClosesTheConnection()
        {
            IConnection connection;
            using (Service service = new Service())
            {
                Assert.EndsWith("Waiting for items to sync", Log.Text().Trim());
                Assert.Contains("PrileVanExchange\tdirect", Service.Run("rabbitmqctl", "-q list_exchanges name type"));
                string bindings = Service.Run("rabbitmqctl", "-q list_bindings source_name destination_name routing_key");
                MatchCollection declared = Regex.Matches(Log.Text(), @"CHANNEL initialized for queue: (\S+) and routingKey: (\S+)");
                Assert.Equal(19, declared.Count);
                foreach (Match queue in declared)
                {
                    Assert.Contains("PrileVanExchange\t" + queue.Groups[1].Value + "\t" + queue.Groups[2].Value + "\n", bindings);
                }
                RabbitManager rabbit = (RabbitManager)service.Field("rbMQ");
                connection = (IConnection)typeof(RabbitManager).GetField("connection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rabbit);
                Assert.True(connection.IsOpen);
            }
            Assert.False(connection.IsOpen);
        }

        [Fact]
        public void TimersReloadTheSettingsAndDeleteOldLogs()
        {
            string old = Path.Combine(Service.Dir, "logs", "old.log");
            using (Service service = new Service())
            {
                File.WriteAllText(Path.Combine(Service.Dir, "arquehub.config"), File.ReadAllText(Path.Combine(Service.Dir, "arquehub.config")).Replace("NAME_FROM = PrileVan Engine", "NAME_FROM = Reloaded"));
                File.WriteAllText(old, "old");
                File.SetCreationTime(old, System.DateTime.Now.AddDays(-31));
                File.SetLastWriteTime(old, System.DateTime.Now.AddDays(-31));
                foreach (string timer in new[] { "TimerManager", "TimerLog" })
                {
                    typeof(PrileVanService).GetMethod(timer, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service.Running, new object[] { null, null });
                }
                Assert.Equal("Reloaded", ((ConfigManager)service.Field("cm")).NAME_FROM);
                Assert.False(File.Exists(old));
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(Service.Dir, "logs")));
            }
        }
    }
}
