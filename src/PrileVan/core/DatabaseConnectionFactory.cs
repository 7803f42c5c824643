/*
 * Chooses a database provider from the SQL engine name held in the config, handing the logger to
 * whichever provider it builds.
 */
using MySql.Data.MySqlClient;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace PrileVan.core
{
    internal class DatabaseConnectionFactory
    {
        public static IDatabaseConnection CreateDatabaseImplementation(string SqlEngine, Logger logger)
        {
            if (SqlEngine == "SQLSERVER") 
            {
                return new SqlConnectionProvider(logger);
            }
            else if (SqlEngine == "MYSQL")
            {
                return new MySqlConnectionProvider(logger);
            }
            else if (SqlEngine == "POSTGRESQL")
            {
                return new PostgreSqlConnectionProvider(logger);
            }
            else if (SqlEngine == "ORACLE")
            {
                return new OracleConnectionProvider(logger);
            }

            // The checks are exact, case-sensitive string comparisons, so any other name,
            // including lowercase or null, returns null.
            return null;
        }
    }
}
