// Stand-in for Oracle's client: an OracleParameter is an Npgsql parameter whose Oracle type picks the PostgreSQL one.
using Npgsql;
using NpgsqlTypes;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType { Blob, Date }

    public sealed class OracleParameter : NpgsqlParameter
    {
        private OracleDbType oracleDbType;

        public OracleDbType OracleDbType
        {
            get => oracleDbType;
            set
            {
                oracleDbType = value;
                NpgsqlDbType = value == OracleDbType.Blob ? NpgsqlDbType.Bytea : NpgsqlDbType.Timestamp;
            }
        }
    }
}
