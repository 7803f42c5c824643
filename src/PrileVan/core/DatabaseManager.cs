/*
 * Wraps one engine-specific IDatabaseConnection, chosen once when constructed from ConfigManager's
 * DB_SQL_ENGINE, and forwards every call to it. Callers first get a connection from here, pass it
 * to the query and non-query methods, then hand it back to CloseConnection on this same manager.
 */
using MySql.Data.MySqlClient;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;

namespace PrileVan.core
{
    internal class DatabaseManager
    {

        private readonly IDatabaseConnection connImpl;
        private readonly ConfigManager cm;
        
        public DatabaseManager(ConfigManager cm)
        {
            this.cm = cm;
            // The factory returns null for an unrecognised DB_SQL_ENGINE value, so the engine must
            // be set in the config file before this manager is built.
            connImpl = DatabaseConnectionFactory.CreateDatabaseImplementation(cm.DB_SQL_ENGINE, cm.logger);

        }

        public IDbConnection GetDatabaseConnection(string connectionString )
        {
            return connImpl.CreateConnection(connectionString);
        }

        public void CloseConnection(IDbConnection connection)
        {
            connImpl.CloseConnection(connection);
        }

        //Generic method to run some query
        public IDataReader ExecuteQuery(IDbConnection connection, string sql)
        {
            // Argument order flips here: the provider takes the SQL first and the connection last.
            return connImpl.ExecuteQuery(sql, connection);
        }

        //Generic method to run some non query
        public void ExecuteNonQueryMethods(IDbConnection connection, string sql)
        {
            connImpl.ExecuteNonQuery(sql, connection);
        }

        //Generic method to run some query with params
        public void ExecuteNonQueryWithParams(IDbConnection connection, string sql, Dictionary<string, object> parameters)
        {
            connImpl.ExecuteNonQueryWithParams(sql, parameters, connection);

        }

        //Generic method to run some query with params
        public IDataReader ExecuteQueryWithParams(IDbConnection connection, string sql, Dictionary<string, object> parameters)
        {
            return connImpl.ExecuteQueryWithParams(sql, parameters, connection);
        }
    }
}
