/*
 * Implements the IDatabaseConnection operations for Oracle using the managed Oracle client;
 * failures are logged with the query and thrown again. Unlike the MySQL provider, CloseConnection
 * does nothing for a null or already closed connection. ExecuteNonQuery disposes its command,
 * waits 30 seconds, and rethrows the original exception. ExecuteNonQueryWithParams rewrites '@' to
 * ':' in the SQL and in parameter names, binds by name, and picks Blob or Date types from key
 * names and value types. The other failures are rethrown as a bare Exception after logging, with
 * the query cut to 3000 characters.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;

namespace PrileVan.core
{
    class OracleConnectionProvider : IDatabaseConnection
    {
        /// <summary>
        /// Shared by every method; set once in the constructor.
        /// </summary>
        private Logger logger;
        public OracleConnectionProvider(Logger logger)
        {
            this.logger = logger;
        }
        /// <summary>
        /// Returns the connection already open; an open failure is logged and rethrown without
        /// details.
        /// </summary>
        IDbConnection IDatabaseConnection.CreateConnection(string connectionString)
        {
            try
            {
                OracleConnection connection = new OracleConnection(connectionString);
                connection.Open();
                logger.log("DEBUG", "OracleConnectionProvider Connection to Oracle Database open");
                return connection;
            }
            catch (Exception e)
            {
                logger.log("ERROR", "OracleConnectionProvider-Exception Can not open connection: " + e);
                throw new Exception();
            }
        }

        void IDatabaseConnection.CloseConnection(IDbConnection connection)
        {
            try
            {
                // A null or already closed connection is a silent no-op, so calling this twice
                // does not throw.
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                    logger.log("DEBUG", "OracleConnectionProvider connection closed");
                }
            }
            catch (Exception e)
            {
                logger.log("ERROR", "OracleConnectionProvider-Exception Can not close connection: " + e);
                throw new Exception();
            }
        }

        IDataReader IDatabaseConnection.ExecuteQuery(string query, IDbConnection connection)
        {

            // The as cast gives null instead of throwing for a connection from another provider.
            OracleConnection oracleConnection = connection as OracleConnection;

            OracleCommand cmd = new OracleCommand(query, oracleConnection);
            cmd.CommandTimeout = 60 ;

            try
            {
                // The reader is returned open, and the caller must close it before closing the
                // connection.
                OracleDataReader resultReader = cmd.ExecuteReader();

                logger.log("DEBUG", "OracleConnectionProvider Query database successful");
                return resultReader;

            }
            catch (Exception e)
            {
                logger.log("ERROR", "OracleConnectionProvider-Exception Can not execute the query: " + e);
                if (query.Length > 3000)
                {
                    logger.log("ERROR", "Query was truncated in 3000 characters: " + query.Substring(0, 3000));
                }
                else
                {
                    logger.log("ERROR", "Query is: " + query);
                }
                throw new Exception();
            }

        }



        void IDatabaseConnection.ExecuteNonQuery(string query, IDbConnection connection)
        {
            
            OracleConnection oracleConnection = connection as OracleConnection;

            // The using block disposes the command whether the statement succeeds or throws.
            using (OracleCommand cmd = new OracleCommand(query, oracleConnection))
            {
                // Thirty seconds here, half the limit used by the query methods.
                cmd.CommandTimeout = 30;

                try
                {
                    cmd.ExecuteNonQuery();
                    logger.log("DEBUG", "OracleConnectionProvider Database update successful");
                }
                catch (Exception e)
                {
                    logger.log("ERROR", "OracleConnectionProvider-Exception Can not ExecuteNonQuery in the database: " + e);
                    logger.log("ERROR", "Query is: " + query);
                    // A bare throw keeps the original exception and stack trace. This is the only
                    // method here that does, and it logs the full query without cutting it.
                    throw;
                }
            }
        }


        void IDatabaseConnection.ExecuteNonQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            try
            {
                // The cast to OracleCommand is needed for BindByName and the Oracle types. A
                // connection from another provider throws InvalidCastException, which is logged
                // and rethrown.
                using (OracleCommand command = (OracleCommand)connection.CreateCommand())
                {
                    // Replace all SQL Server-style '@' with Oracle ':'
                    command.CommandText = query.Replace("@", ":");
                    // Named binding matches ":Name" markers to parameter names; without it the
                    // Oracle client binds by position in the order parameters are added. The
                    // replace above covers the whole text, so an '@' inside a string literal also
                    // becomes ':'.
                    command.BindByName = true;


                    foreach (var param in parameters)
                    {
                        var oracleParam = new OracleParameter();
                        //  Remove '@' and ':' from parameter name
                        string cleanKey = param.Key.Replace("@", "").Replace(":", "");
                        // For example "@Name" becomes "Name", which matches the rewritten ":Name"
                        // in the SQL.
                        oracleParam.ParameterName = cleanKey;

                        // The Blob check comes first, so a key containing "binContent" (any case)
                        // or a byte[] value stays a Blob even if its name also contains "Date".
                        if (param.Key.IndexOf("binContent", StringComparison.OrdinalIgnoreCase) >= 0 || param.Value is byte[])
                        {
                            oracleParam.OracleDbType = OracleDbType.Blob;
                            oracleParam.Value = param.Value ?? DBNull.Value;
                        }
                        else if (param.Value is DateTime ||
                            param.Key.IndexOf("Date", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                             // Date is chosen for a DateTime value or for any key containing
                             // "date" in any case, so both "@CreatedDate" and "@Mandate" are bound
                             // as dates.
                             oracleParam.OracleDbType = OracleDbType.Date;

                            // Convert string to DateTime if applicable
                            if (param.Value is string dateString)
                            {
                                // TryParse uses the current culture, so the same date string can
                                // parse on one machine and become NULL on another.
                                if (DateTime.TryParse(dateString, out DateTime parsedDate))
                                {
                                    oracleParam.Value = parsedDate;
                                }
                                else
                                {
                                    // fallback: assign DBNull
                                    oracleParam.Value = DBNull.Value;
                                }
                            }
                            else
                            {
                                // DateTime values pass through unchanged; null becomes DBNull and
                                // is stored as NULL.
                                oracleParam.Value = param.Value ?? DBNull.Value;
                            }
                        }
                        else
                        {
                             // All other values are bound with no explicit Oracle type; null
                             // becomes DBNull.
                             oracleParam.Value = param.Value ?? DBNull.Value;
                        }


                        command.Parameters.Add(oracleParam);
                    }

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                logger.log("ERROR", "OracleConnectionProvider-Exception Can not ExecuteNonQueryWithParams in the database: " + e);
                if (query.Length > 3000)
                {
                    logger.log("ERROR", "Query was truncated in 3000 characters: " + query.Substring(0, 3000));
                }
                else
                {
                    logger.log("ERROR", "Query is: " + query);
                }
                throw new Exception();
            }
        }



        /// <summary>
        /// Unlike the non-query variant, the query text and parameter names are used exactly as
        /// given, so callers must already write Oracle ':' markers and matching names. The command
        /// is not disposed here, and the reader is returned open for the caller to close.
        /// </summary>
        IDataReader IDatabaseConnection.ExecuteQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            try
            {
                OracleCommand command = (OracleCommand)connection.CreateCommand();
                command.CommandText = query;
                command.CommandTimeout = 60;
                // Enable named binding for parameter usage
                command.BindByName = true;

                foreach (var param in parameters)
                {
                    var oracleParam = new OracleParameter();
                    oracleParam.ParameterName = param.Key;

                    // Null becomes DBNull.Value so a null value binds as NULL instead of being
                    // left unset.
                    oracleParam.Value = param.Value ?? DBNull.Value;

                    command.Parameters.Add(oracleParam);
                }

                OracleDataReader resultReader = command.ExecuteReader();
                logger.log("DEBUG", "OracleConnectionProvider Query with parameters successful");
                return resultReader;
            }
            catch (Exception e)
            {
                logger.log("ERROR", "OracleConnectionProvider-Exception Can not execute the parameterized query: " + e);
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
