// Stand-in for Oracle's client: an OracleConnection that opens an Npgsql connection with the same connection string.
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : IDbConnection
    {
        internal readonly NpgsqlConnection Npgsql;

        public OracleConnection(string connectionString)
        {
            Npgsql = new NpgsqlConnection(connectionString);
        }

        public string ConnectionString { get => Npgsql.ConnectionString; set => Npgsql.ConnectionString = value; }
        public int ConnectionTimeout => Npgsql.ConnectionTimeout;
        public string Database => Npgsql.Database;
        public ConnectionState State => Npgsql.State;
        public IDbTransaction BeginTransaction() => Npgsql.BeginTransaction();
        public IDbTransaction BeginTransaction(IsolationLevel il) => Npgsql.BeginTransaction(il);
        public void ChangeDatabase(string databaseName) => Npgsql.ChangeDatabase(databaseName);
        public void Open() => Npgsql.Open();
        public void Close() => Npgsql.Close();
        public IDbCommand CreateCommand() => new OracleCommand(null, this);
        public void Dispose() => Npgsql.Dispose();
    }
}
