/*
 * Implements the IDatabaseConnection operations for MySQL: it opens and closes connections and
 * runs plain or parameterized queries and non-queries on a connection the caller passes in. On
 * success each method writes a DEBUG log line. On failure it logs the exception, logs the query
 * text (only its first 3000 characters when longer), and then throws a new Exception with no
 * message or inner exception. The caller owns the connection: CreateConnection hands it back
 * already open, and it is closed only through CloseConnection.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using System.Data.Common;
using System.Collections.Generic;

namespace PrileVan.core
{
    class MySqlConnectionProvider : IDatabaseConnection
    {

        /// <summary>
        /// Shared by every method for both DEBUG and ERROR lines; it is set once in the
        /// constructor.
        /// </summary>
        private Logger logger;
        public MySqlConnectionProvider(Logger logger)
        {
            this.logger = logger;
        }


        /// <summary>
        /// Explicit interface implementation, so it can only be called through an
        /// IDatabaseConnection reference. The connection is opened before it is returned, so
        /// callers get a usable connection or an exception.
        /// </summary>
        IDbConnection IDatabaseConnection.CreateConnection(string connectionString)
        {
            try
            {
                MySqlConnection connection = new MySqlConnection(connectionString);
                connection.Open();
                logger.log("DEBUG", "MySqlConnectionProvider Connection to EA - " + "SQL Server" + " open");
                return connection;
            }
            catch (Exception e)
            {
                logger.log("ERROR","MySqlConnectionProvider-Exception "+" Can not open connection:" + e);
                // The thrown exception carries no details; the cause is recorded only in the ERROR
                // log line just above.
                throw new Exception();
            }
          
        }

        void IDatabaseConnection.CloseConnection(IDbConnection connection)
        {
            try
            {
                connection.Close();
                logger.log("DEBUG", "MySqlConnectionProvider " + "to" + " SQL Server" + " close");
            }
            catch (Exception e)
            {
                logger.log("ERROR","MySqlConnectionProvider-Exception "+" Can not close connection:" + e);
                throw new Exception();
            }
        }

        IDataReader IDatabaseConnection.ExecuteQuery(string query, IDbConnection connection)
        {
      
            // The as cast gives null instead of throwing when the connection comes from another
            // provider.
            MySqlConnection mysqlConnection = connection as MySqlConnection;

            MySqlCommand cmd = new MySqlCommand(query, mysqlConnection);
            // CommandTimeout is in seconds, so the reader call waits up to one minute.
            cmd.CommandTimeout = 60 ;

            try
            {
                // The reader is returned unread and still open, and the caller must close it. The
                // command object is left for the reader to use.
                MySqlDataReader resultReader = cmd.ExecuteReader();

                logger.log("DEBUG", "MySqlConnectionProvider Query database successful");
                return resultReader;

            }
            catch (Exception e)
            {
                logger.log("ERROR", "MySqlConnectionProvider-Exception Can not execute the query :" + e);
                // For a 5000-character query only characters 0 to 2999 are logged; a query of
                // exactly 3000 characters goes through the else branch and is logged whole.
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

            MySqlConnection mysqlConnection = connection as MySqlConnection ;

            MySqlCommand cmd = new MySqlCommand(query, mysqlConnection);

            try
            {
                cmd.ExecuteNonQuery();
                // Dispose runs only when the statement succeeds.
                cmd.Dispose();

                logger.log("DEBUG", "MySqlConnectionProvider Database update successful");
           
            }
            catch (Exception e)
            {
                logger.log("ERROR","SqlConnectionProvider-Exception "+" Can not ExecuteNonQuery in the database :" + e);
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


        /// <summary>
        /// Builds parameters through the provider-neutral IDbCommand API and passes each value as
        /// given, so a null value is not turned into DBNull here. An empty dictionary runs the
        /// statement with no parameters. A null dictionary makes the foreach fail, and that failure
        /// is logged and rethrown like any other.
        /// </summary>
        void IDatabaseConnection.ExecuteNonQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            try
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;

                    foreach (var param in parameters)
                    {
                        IDbDataParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Key;
                        dbParam.Value = param.Value;
                        command.Parameters.Add(dbParam);
                    }

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                logger.log("ERROR", "SqlConnectionProvider-Exception " + " Can not ExecuteNonQueryWithParans in the database :" + e);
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



        /// <summary>
        /// Same flow as ExecuteNonQueryWithParams but returns a reader, and it maps null values to
        /// DBNull.Value before binding.
        /// </summary>
        IDataReader IDatabaseConnection.ExecuteQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            try
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    // One-minute limit, the same as ExecuteQuery.
                    command.CommandTimeout = 60;

                    foreach (var param in parameters)
                    {
                        IDbDataParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = param.Key;
                        dbParam.Value = param.Value ?? DBNull.Value;
                        command.Parameters.Add(dbParam);
                    }

                    IDataReader resultReader = command.ExecuteReader();
                    logger.log("DEBUG", "MySqlConnectionProvider Query with parameters successful");
                    return resultReader;
                }
            }
            catch (Exception e)
            {
                logger.log("ERROR", "MySqlConnectionProvider-Exception Can not execute the parameterized query: " + e);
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
