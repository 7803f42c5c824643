/*
 * Implements IDatabaseConnection for SQL Server with System.Data.SqlClient, in the same shape as
 * the PostgreSQL provider. CreateConnection returns an open connection that the other methods
 * reuse, and CloseConnection closes it. Failures inside the try blocks are logged with the
 * exception, and the statement methods also log the query text, capped at 3000 characters. The
 * methods then throw a new Exception with no message or inner exception, so the log holds the
 * details. ExecuteNonQueryWithParams also assigns SqlDbType.Image to byte arrays and to two named
 * parameters.
 */
using System.Data;
using System.Data.SqlClient;
using System;
using System.Collections.Generic;

namespace PrileVan.core
{
    class SqlConnectionProvider : IDatabaseConnection
    {
        private Logger logger;

        public SqlConnectionProvider(Logger logger)
        {
            this.logger = logger;
        }
        IDbConnection IDatabaseConnection.CreateConnection(string connectionString)
        {
            // The SqlConnection is built outside the try, so a malformed connection string throws
            // from the constructor straight to the caller without being logged.
            SqlConnection connection = new SqlConnection(connectionString);

            try
            {
                connection.Open();
                logger.log("DEBUG", "SqlConnectionProviderConnection Connection to EA - SQL Server open");
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SqlConnectionProviderConnection-Exception  Can not open connection:" + e);
                throw new Exception();
            }
            return connection;
        }

        void IDatabaseConnection.CloseConnection(IDbConnection connection)
        {
            try
            {
                // There is no null or state check here. Close on an already closed SqlConnection
                // does nothing, but a null connection throws NullReferenceException inside the try
                // and is logged and rethrown.
                connection.Close();
                logger.log("DEBUG", "SqlConnectionProviderConnection to SQL Server close");

            }
            catch (Exception e)
            {
                logger.log("ERROR", "SqlConnectionProvider-Exception  Can not close connection:" + e);
                throw new Exception();
            }
        }
        IDataReader IDatabaseConnection.ExecuteQuery(string query, IDbConnection connection)
        {
            // The as cast yields null for a connection of another type, and the command then fails
            // at ExecuteReader inside the try.
            SqlConnection sqlConnection = connection as SqlConnection;
            SqlCommand command = new SqlCommand(query, sqlConnection);
            command.CommandTimeout = 60;//1 minuto de limite máximo, porque puede quedarse pillado
            try
            {
                // The reader stays open on the connection. By default SqlClient allows one open
                // reader per connection, so callers must close it before running the next command
                // on that connection.
                SqlDataReader reader = command.ExecuteReader();
                logger.log("DEBUG", "SqlConnectionProvider Query database successful");
                return reader;
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SqlConnectionProvider-Exception Can not execute the query :" + e);
                // Same rule as LogTruncatedQuery in the PostgreSQL provider, written inline here
                // and in each statement method: only queries longer than 3000 characters are cut.
                if (query.Length > 3000)
                {
                    logger.log("ERROR", "Query was truncated in 3000 characteres:" + query.Substring(0, 3000));
                }
                else
                {
                    logger.log("ERROR", "Query is:" + query);
                }
                throw new Exception();
            }

        }

        void IDatabaseConnection.ExecuteNonQuery(string query, IDbConnection connection)
        {
            SqlConnection sqlConnection = connection as SqlConnection;
            // No CommandTimeout is set, so SqlCommand's default of 30 seconds applies instead of
            // the 60 used by the query methods.
            SqlCommand command = new SqlCommand(query, sqlConnection);
            try
            {
                command.ExecuteNonQuery();
                command.Dispose();
                logger.log("DEBUG", "SqlConnectionProvider Database update successful");
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SqlConnectionProvider-Exception  Can not ExecuteNonQuery in the database :" + e);
                if (query.Length > 3000)
                {
                    logger.log("ERROR", "Query was truncated in 3000 characteres:" + query.Substring(0, 3000));
                }
                else
                {
                    logger.log("ERROR", "Query is:" + query);
                }
                throw new Exception();
            }
        }
        void IDatabaseConnection.ExecuteNonQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            try
            {
                // The direct cast throws InvalidCastException for a connection of another type,
                // which is caught and logged below; the using block disposes the command on both
                // paths.
                using (SqlCommand command = new SqlCommand(query, (SqlConnection)connection))
                {
                    foreach (var param in parameters)
                    {
                        SqlParameter sqlParam = new SqlParameter();
                        sqlParam.ParameterName = param.Key;

                        // Keys are compared ignoring case, so @BinContent1 also matches. These two
                        // keys are typed Image even when their value is null, so a NULL sent for
                        // them still goes out as a binary type rather than one inferred from
                        // DBNull.
                        if (param.Key.Equals("@binContent1", StringComparison.OrdinalIgnoreCase)
                         || param.Key.Equals("@binContent2", StringComparison.OrdinalIgnoreCase))
                        {
                            sqlParam.SqlDbType = SqlDbType.Image;
                            sqlParam.Value = param.Value ?? DBNull.Value;
                        }
                        else
                        {
                            // Any other byte[] value is also sent as Image. A null value fails the
                            // as test and falls through to DBNull below.
                            byte[] imageBytes = param.Value as byte[];
                            if (imageBytes != null)
                            {
                                sqlParam.SqlDbType = SqlDbType.Image;
                                sqlParam.Value = imageBytes;
                            }
                            else
                            {
                                sqlParam.Value = param.Value ?? DBNull.Value;
                            }
                        }

                        command.Parameters.Add(sqlParam);
                    }
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SqlConnectionProvider-Exception  Can not ExecuteNonQueryWithParans in the database :" + e);
                if (query.Length > 3000)
                {
                    logger.log("ERROR", "Query was truncated in 3000 characteres:" + query.Substring(0, 3000));
                }
                else
                {
                    logger.log("ERROR", "Query is:" + query);
                }
                throw new Exception();
            }
        }
        IDataReader IDatabaseConnection.ExecuteQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            SqlConnection sqlConnection = connection as SqlConnection;
            SqlCommand command = new SqlCommand(query, sqlConnection);
            command.CommandTimeout = 60;

            try
            {
                // Here each parameter's type is left to SqlParameter inference from its value;
                // only ExecuteNonQueryWithParams forces Image for binary data.
                foreach (var param in parameters)
                {
                    SqlParameter sqlParam = new SqlParameter();
                    sqlParam.ParameterName = param.Key;
                    sqlParam.Value = param.Value ?? DBNull.Value;
                    command.Parameters.Add(sqlParam);
                }

                // The command is left undisposed and the reader is returned open, so closing the
                // reader is up to the caller.
                SqlDataReader reader = command.ExecuteReader();
                logger.log("DEBUG", "SqlConnectionProvider Query with parameters successful");
                return reader;
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SqlConnectionProvider-Exception Can not execute the parameterized query: " + e);
                if (query.Length > 3000)
                {
                    logger.log("ERROR", "Query was truncated at 3000 characters: " + query.Substring(0, 3000));
                }
                else
                {
                    logger.log("ERROR", "Query is: " + query);
                }
                throw new Exception();
            }
        }
    }
}
