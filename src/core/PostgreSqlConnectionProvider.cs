/*
 * Implements IDatabaseConnection for PostgreSQL through Npgsql. CreateConnection hands back an
 * already opened connection, and the caller passes that same object into the query and non-query
 * methods and finally into CloseConnection. When a step inside a method's try block fails, the
 * method logs the exception at ERROR level. The statement methods also log the query text through
 * LogTruncatedQuery. The method then rethrows a new Exception that keeps the original as its inner
 * exception. The members are explicit interface implementations, so they are reached through an
 * IDatabaseConnection reference, not through the concrete class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace PrileVan.core
{
    class PostgreSqlConnectionProvider : IDatabaseConnection
    {
        /// <summary>
        /// Set once by the constructor and used by every method for DEBUG and ERROR entries.
        /// </summary>
        private Logger logger;

        public PostgreSqlConnectionProvider(Logger logger)
        {
            this.logger = logger;
        }

        IDbConnection IDatabaseConnection.CreateConnection(string connectionString)
        {
            try
            {
                NpgsqlConnection connection = new NpgsqlConnection(connectionString);
                // The connection is opened before it is returned, so callers can run commands on
                // it at once.
                connection.Open();
                logger.log("DEBUG", "PostgreSqlConnectionProvider Connection to EA - PostgreSQL open");
                return connection;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "PostgreSqlConnectionProvider-Exception Can not open connection:" + ex);
                throw new Exception("Error opening PostgreSQL connection", ex);
            }
        }

        void IDatabaseConnection.CloseConnection(IDbConnection connection)
        {
            try
            {
                // A null or already closed connection is skipped without logging, so a second call
                // on the same connection does nothing; only a Close that throws reaches the catch.
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                    logger.log("DEBUG", "PostgreSqlConnectionProvider to PostgreSQL close");
                }
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "PostgreSqlConnectionProvider-Exception Can not close connection:" + ex);
                throw new Exception("Error closing PostgreSQL connection", ex);
            }
        }

        IDataReader IDatabaseConnection.ExecuteQuery(string query, IDbConnection connection)
        {
            // The as cast yields null rather than throwing when the connection is not an
            // NpgsqlConnection.
            NpgsqlConnection npgsqlConnection = connection as NpgsqlConnection;
            // This query gets a 60-second timeout, while ExecuteNonQuery below keeps the command's
            // default timeout.
            NpgsqlCommand command = new NpgsqlCommand(query, npgsqlConnection) { CommandTimeout = 60 };

            try
            {
                // The reader is returned open and still tied to the connection, so the caller is
                // responsible for disposing it.
                NpgsqlDataReader reader = command.ExecuteReader();
                logger.log("DEBUG", "PostgreSqlConnectionProvider Query database successful");
                return reader;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "PostgreSqlConnectionProvider-Exception Can not execute the query :" + ex);
                LogTruncatedQuery(query);
                throw new Exception("Error executing PostgreSQL query", ex);
            }
        }

        void IDatabaseConnection.ExecuteNonQuery(string query, IDbConnection connection)
        {
            NpgsqlConnection npgsqlConnection = connection as NpgsqlConnection;

            // The using block disposes the command whether the statement succeeds or the rethrow
            // below leaves the block.
            using (var command = new NpgsqlCommand(query, npgsqlConnection))
            {
                try
                {
                    command.ExecuteNonQuery();
                    logger.log("DEBUG", "PostgreSqlConnectionProvider Database update successful");
                }
                catch (Exception ex)
                {
                    logger.log("ERROR", "PostgreSqlConnectionProvider-Exception Can not ExecuteNonQuery in the database :" + ex);
                    LogTruncatedQuery(query);
                    throw new Exception("Error in PostgreSQL NonQuery", ex);
                }
            }
        }
        void IDatabaseConnection.ExecuteNonQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            try
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    // Iterating a null dictionary throws here inside the try, so it is reported as
                    // a failed parameterized NonQuery. Keys must match the placeholders in the
                    // query text.
                    foreach (var param in parameters)
                    {
                        IDbDataParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Key;
                        // The ?? DBNull.Value is needed because ADO.NET treats a null Value as an
                        // unset parameter rather than SQL NULL.
                        dbParam.Value = param.Value ?? DBNull.Value;
                        command.Parameters.Add(dbParam);
                    }
                    command.ExecuteNonQuery();
                    logger.log("DEBUG", "PostgreSqlConnectionProvider ExecuteNonQueryWithParams successful");
                }
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "PostgreSqlConnectionProvider-Exception Can not ExecuteNonQueryWithParams :" + ex);
                LogTruncatedQuery(query);
                throw new Exception("Error in PostgreSQL parameterized NonQuery", ex);
            }
        }

        IDataReader IDatabaseConnection.ExecuteQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            try
            {
                // Unlike ExecuteNonQueryWithParams, this command is not in a using block and the
                // reader is returned open, so closing it is up to the caller.
                IDbCommand command = connection.CreateCommand();
                command.CommandText = query;
                command.CommandTimeout = 60;

                foreach (var param in parameters)
                {
                    IDbDataParameter dbParam = command.CreateParameter();
                    dbParam.ParameterName = param.Key;
                    dbParam.Value = param.Value ?? DBNull.Value;
                    command.Parameters.Add(dbParam);
                }

                IDataReader reader = command.ExecuteReader();
                logger.log("DEBUG", "PostgreSqlConnectionProvider Query with parameters successful");
                return reader;
            }
            catch (Exception ex)
            {
                logger.log("ERROR", "PostgreSqlConnectionProvider-Exception Can not execute parameterized query: " + ex);
                LogTruncatedQuery(query);
                throw new Exception("Error in PostgreSQL parameterized Query", ex);
            }
        }
        /// <summary>
        /// Logs the query at ERROR level and keeps only the first 3000 characters when it is
        /// longer. For example, a 4500-character query logs characters 0 to 2999, while a query of
        /// exactly 3000 is logged whole because the test is strictly greater than. A null query
        /// throws NullReferenceException here, from inside the caller's catch block.
        /// </summary>
        private void LogTruncatedQuery(string query)
        {
            if (query.Length > 3000)
            {
                logger.log("ERROR", "Query was truncated in 3000 characters:" + query.Substring(0, 3000));
            }
            else
            {
                logger.log("ERROR", "Query is:" + query);
            }
        }
    }
}
