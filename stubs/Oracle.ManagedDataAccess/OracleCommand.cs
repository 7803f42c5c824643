// Stand-in for Oracle's client: an OracleCommand that runs its text and parameters as an NpgsqlCommand.
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : IDbCommand
    {
        private readonly NpgsqlCommand npgsql;
        private OracleConnection connection;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            npgsql = new NpgsqlCommand(commandText, connection?.Npgsql);
            this.connection = connection;
        }

        // Npgsql binds parameters by name whatever this says
        public bool BindByName { get; set; }
        public string CommandText { get => npgsql.CommandText; set => npgsql.CommandText = value; }
        public int CommandTimeout { get => npgsql.CommandTimeout; set => npgsql.CommandTimeout = value; }
        public CommandType CommandType { get => npgsql.CommandType; set => npgsql.CommandType = value; }
        public IDbConnection Connection
        {
            get => connection;
            set { connection = (OracleConnection)value; npgsql.Connection = connection?.Npgsql; }
        }
        public NpgsqlParameterCollection Parameters => npgsql.Parameters;
        IDataParameterCollection IDbCommand.Parameters => npgsql.Parameters;
        public IDbTransaction Transaction { get => npgsql.Transaction; set => npgsql.Transaction = (NpgsqlTransaction)value; }
        public UpdateRowSource UpdatedRowSource { get => npgsql.UpdatedRowSource; set => npgsql.UpdatedRowSource = value; }
        public void Cancel() => npgsql.Cancel();
        public IDbDataParameter CreateParameter() => new OracleParameter();
        public int ExecuteNonQuery() => npgsql.ExecuteNonQuery();
        public OracleDataReader ExecuteReader() => new OracleDataReader(npgsql.ExecuteReader());
        IDataReader IDbCommand.ExecuteReader() => ExecuteReader();
        public IDataReader ExecuteReader(CommandBehavior behavior) => new OracleDataReader(npgsql.ExecuteReader(behavior));
        public object ExecuteScalar() => npgsql.ExecuteScalar();
        public void Prepare() => npgsql.Prepare();
        public void Dispose() => npgsql.Dispose();
    }
}
