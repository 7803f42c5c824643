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
    }
}
