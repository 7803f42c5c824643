using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySql.Data.MySqlClient;
using Npgsql;
using PrileVan.core;
using RabbitMQ.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrileVan.Tests
{
    // The real service, started in-process as the program starts it, with the shipped settings and some overrides
    internal sealed class Service : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Shipped = File.ReadAllText(Path.Combine(Dir, "arquehub.config"));
        public static readonly string Root = Path.Combine(Dir, "..", "..", "..", "..", "..");
        public static readonly TheoryData<string> Engines = new TheoryData<string> { "MYSQL", "POSTGRESQL", "ORACLE" };
        public readonly string Engine;
        public readonly PrileVanService Running = new PrileVanService();

        public Service(string engine = "MYSQL", params string[] settings)
        {
            Engine = engine;
            Directory.CreateDirectory(Path.Combine(Dir, "logs"));
            Directory.CreateDirectory(Path.Combine(Dir, "tmp"));
            string config = Shipped;
            List<string> all = new List<string> { "DB_SQL_ENGINE = " + engine, "DB_CONNECTION_STRING = " + Db.ConnectionString(engine), "LOGGER_LEVEL = DEBUG" };
            foreach (string setting in all.Concat(settings))
            {
                string key = setting.Split('=')[0].Trim();
                config = Regex.Replace(config, "(?m)^" + key + " =.*$", setting);
            }
            File.WriteAllText(Path.Combine(Dir, "arquehub.config"), config);
            Log.Mark();
            Running.OnDebug();
        }

        public object Field(string name) => typeof(PrileVanService).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Running);

        public void Dispose()
        {
            typeof(PrileVanService).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Running, null);
            File.WriteAllText(Path.Combine(Dir, "arquehub.config"), Shipped);
        }

        public static string Run(string program, string arguments)
        {
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        public static void Until(Func<bool> done, string what, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(200);
            }
        }
    }

    // The service's log of today, from the last start on
    internal static class Log
    {
        static long start;
        static string File => Path.Combine(Service.Dir, "logs", "log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
        public static void Mark() => start = System.IO.File.Exists(File) ? new FileInfo(File).Length : 0;
        public static string Text()
        {
            using (FileStream stream = new FileStream(File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(start, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }

    // RabbitMQ as the other products see it
    internal static class Bus
    {
        static readonly IConnection connection = new ConnectionFactory { HostName = "127.0.0.1" }.CreateConnection();
        static readonly IModel channel = connection.CreateModel();

        public static void Publish(string routingKey, string json) =>
            channel.BasicPublish("PrileVanExchange", routingKey, null, Encoding.UTF8.GetBytes(json));

        // on a fresh broker the service has not declared the queue yet: there is nothing to purge, and the shared channel stays open
        public static void Purge(string queue)
        {
            using (IModel model = connection.CreateModel())
            {
                try
                {
                    model.QueuePurge(queue);
                }
                catch (RabbitMQ.Client.Exceptions.OperationInterruptedException)
                {
                }
            }
        }

        public static List<string> Read(string queue)
        {
            List<string> messages = new List<string>();
            for (BasicGetResult result; (result = channel.BasicGet(queue, true)) != null;)
            {
                messages.Add(Encoding.UTF8.GetString(result.Body.ToArray()));
            }
            return messages;
        }

        public static IModel Channel => channel;
    }

    // The EA repository of each engine (ORACLE runs on the PostgreSQL database through the stand-in)
    internal static class Db
    {
        public static string ConnectionString(string engine) => engine == "MYSQL"
            ? "Server=127.0.0.1;Port=3306;Database=ea;Uid=ea;Pwd=ea;SslMode=None"
            : "Host=127.0.0.1;Port=5432;Database=ea;Username=ea;Password=ea";

        // the service's setting for a pool of one connection: a message that fails must give its connection back for the next ones to run
        public static string OneConnection(string engine) => "DB_CONNECTION_STRING = " + ConnectionString(engine) + ";Maximum Pool Size=1";

        public static IDbConnection Open(string engine)
        {
            IDbConnection connection = engine == "MYSQL" ? (IDbConnection)new MySqlConnection(ConnectionString(engine)) : new NpgsqlConnection(ConnectionString(engine));
            connection.Open();
            return connection;
        }

        public static void Exec(string engine, params string[] sql)
        {
            using (IDbConnection connection = Open(engine))
            {
                foreach (string statement in sql)
                {
                    IDbCommand command = connection.CreateCommand();
                    command.CommandText = statement;
                    command.ExecuteNonQuery();
                }
            }
        }

        public static List<object[]> Rows(string engine, string sql)
        {
            List<object[]> rows = new List<object[]>();
            using (IDbConnection connection = Open(engine))
            {
                IDbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                }
            }
            return rows;
        }

        public static object Scalar(string engine, string sql) => Rows(engine, sql).FirstOrDefault()?[0];

        // empties every table of the shipped schema
        public static void Reset(string engine)
        {
            string schema = System.IO.File.ReadAllText(Path.Combine(Service.Root, "db", "mysql", "schema.sql"));
            Exec(engine, Regex.Matches(schema, @"CREATE TABLE (\w+)").Cast<Match>().Select(m => "DELETE FROM " + m.Groups[1].Value).ToArray());
        }
    }
}
