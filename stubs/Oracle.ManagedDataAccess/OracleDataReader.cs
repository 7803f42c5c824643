// Stand-in for Oracle's client: an OracleDataReader reads the rows of the Npgsql reader it holds.
using System;
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleDataReader : IDataReader
    {
        private readonly NpgsqlDataReader npgsql;

        internal OracleDataReader(NpgsqlDataReader npgsql)
        {
            this.npgsql = npgsql;
        }

        public object this[int i] => npgsql[i];
        public object this[string name] => npgsql[name];
        public int Depth => npgsql.Depth;
        public bool IsClosed => npgsql.IsClosed;
        public int RecordsAffected => npgsql.RecordsAffected;
        public int FieldCount => npgsql.FieldCount;
        public void Close() => npgsql.Close();
        public void Dispose() => npgsql.Dispose();
        public DataTable GetSchemaTable() => npgsql.GetSchemaTable();
        public bool NextResult() => npgsql.NextResult();
        public bool Read() => npgsql.Read();
        public bool GetBoolean(int i) => npgsql.GetBoolean(i);
        public byte GetByte(int i) => npgsql.GetByte(i);
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => npgsql.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        public char GetChar(int i) => npgsql.GetChar(i);
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => npgsql.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        public IDataReader GetData(int i) => npgsql.GetData(i);
        public string GetDataTypeName(int i) => npgsql.GetDataTypeName(i);
        public DateTime GetDateTime(int i) => npgsql.GetDateTime(i);
        public decimal GetDecimal(int i) => npgsql.GetDecimal(i);
        public double GetDouble(int i) => npgsql.GetDouble(i);
        public Type GetFieldType(int i) => npgsql.GetFieldType(i);
        public float GetFloat(int i) => npgsql.GetFloat(i);
        public Guid GetGuid(int i) => npgsql.GetGuid(i);
        public short GetInt16(int i) => npgsql.GetInt16(i);
        public int GetInt32(int i) => npgsql.GetInt32(i);
        public long GetInt64(int i) => npgsql.GetInt64(i);
        public string GetName(int i) => npgsql.GetName(i);
        public int GetOrdinal(string name) => npgsql.GetOrdinal(name);
        public string GetString(int i) => npgsql.GetString(i);
        public object GetValue(int i) => npgsql.GetValue(i);
        public int GetValues(object[] values) => npgsql.GetValues(values);
        public bool IsDBNull(int i) => npgsql.IsDBNull(i);
    }
}
