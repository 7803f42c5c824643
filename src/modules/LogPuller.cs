/*
 * Finds repository elements flagged as log pullers, collects logs for the application each one
 * names, and stores those logs as zipped Artifact documents under that element. MainLogPuller
 * reads the flagged elements through GetLogPullerElements and deletes any earlier zip of the same
 * name. It then either zips the local logs folder at once or publishes a request on the module's
 * RabbitMQ channel. Reader consumes the replies from the log puller queue, decodes their hex
 * content and stores it through the same SetElementsLogPuller path. Storing inserts a t_object
 * Artifact row and a t_document row, then sets the element's "Pull log now" property to "false".
 * Each run and each delivery opens its own database connection and closes it in a finally block.
 */
using RabbitMQ.Client;
using System;
using System.Collections.Generic;
using System.Data;
using PrileVan.core;
using PrileVan.model;
using Newtonsoft.Json;
using System.Text;
using System.Linq;
using RabbitMQ.Client.Events;
using System.IO;
using System.IO.Compression;
using static PrileVan.model.Message;

namespace PrileVan.modules
{
    /// <summary>
    /// Holds no per-run state beyond its three collaborators, so MainLogPuller and the Reader
    /// handler share only those objects and work through their own connections.
    /// </summary>
    class LogPuller
    {

        /// <summary>
        /// Source of the logger, the connection string, the installation path, product names, the
        /// queue name and routing keys used throughout.
        /// </summary>
        private ConfigManager cm;

        /// <summary>
        /// Supplies the log puller consumer and read channel used by Reader, the per-module publish
        /// channels chosen in GetModuleData, and Publish.
        /// </summary>
        private RabbitManager rbMQ;

        /// <summary>
        /// Opens and closes connections and runs the plain and parameterized statements; readers it
        /// returns are closed by the callers here.
        /// </summary>
        private DatabaseManager dbm;

        /// <summary>
        /// Receives the ConfigManager, class constructor
        /// </summary>
        /// <param name="cm"></param>
        public LogPuller(ref ConfigManager cm, DatabaseManager dbm, RabbitManager rbMQ)
        {
            // Although cm arrives by ref, only the current reference is stored, so reassigning the
            // caller's variable afterwards does not change this field.
            this.cm = cm;
            this.rbMQ = rbMQ;
            this.dbm = dbm;


        }


        /// <summary>
        /// Processes every log puller element that requests logs, zipping local logs or asking the module for them.
        /// </summary>
        public void MainLogPuller()
        {

            cm.logger.log("DEBUG", "Start MainLogPuller ");
            // The connection is opened before the try, so only failures after this point reach the
            // finally that closes it.
            IDbConnection connection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
            cm.logger.log("INFO", "MainLogPuller - Open connection");
            try
            {
                // Each element returned here carries a single tag value, the app name, which is
                // why index 0 is read below.
                List<EAElement> listElements = GetLogPullerElements(connection);
                cm.logger.log("DEBUG", "MainLogPuller " + listElements.Count.ToString() + " found elements");
                for (int i = 0; i < listElements.Count; i++)
                {

                    // An element whose app name is empty is skipped without resetting its flag, so
                    // the same element is selected again on the next run.
                    string appName = listElements[i].TagValues[0].Value;
                    string moduleName = null;
                    string moduleKey = null;
                    IModel channel = null;
                    if (!string.IsNullOrEmpty(appName))
                    {

                        // An app name that matches no case in GetModuleData yields an empty
                        // dictionary, so this indexer throws and the outer catch ends the loop for
                        // all later elements.
                        Dictionary<string, string> moduleData = GetModuleData(appName).Item1;
                        moduleName = moduleData["moduleName"];
                        moduleKey = moduleData["routingKey"];
                        channel = GetModuleData(appName).Item2;
                        // The zip name is the module name plus a fixed suffix; for a module name
                        // "Sync" it is "SyncLogs.zip", and the same name is used to find the
                        // earlier zip for deletion.
                        string logsName = moduleName + "Logs.zip";

                        // Deletion runs before either branch, so the previous zip is already gone
                        // while the new one is built or awaited from the module.
                        ProcessExistZipLogsinConfigElement(listElements[i], connection, logsName);

                        // Only the module named "PrileVan" is handled in-process; every other
                        // module is asked over RabbitMQ and answers later through Reader.
                        if (moduleName == "PrileVan")
                        {
                            // The temporary zip sits in a tmp folder beside the logs folder rather
                            // than inside it, so the archive does not try to include itself.
                            string zipLogsPath = Path.Combine(cm.INSTALLATION_PATH, "tmp", logsName);
                            string filePath = Path.Combine(cm.INSTALLATION_PATH, "logs");
                            // ZipPreparationDB returns null on failure; SetElementsLogPuller then
                            // fails inside its own catch and the flag stays set for the next run.
                            byte[] byteFileZip = ZipPreparationDB(filePath, zipLogsPath);
                            SetElementsLogPuller(listElements[i], byteFileZip, logsName, connection);
                        }
                        else
                        {

                            // Nothing is stored and the flag is not reset here; both happen when
                            // the module's reply arrives in Reader.
                            GetLogPullerConfigToSync(moduleKey, channel, moduleName, listElements[i].ObjectID);

                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // One exception stops the whole loop, so elements after the failing one wait for
                // the next run.
                cm.logger.log("ERROR", "MainLogPuller: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
            }

            finally 
            {

                connection.Close();
                cm.logger.log("INFO", "MainLogPuller - close connection");

            }

        }


        /// <summary>
        /// Attaches the delivery handler before BasicConsume starts the consumer, so no message
        /// arrives without a handler; each extra call adds another handler to the same consumer
        /// event, and every message is then handled once per handler.
        /// </summary>
        public void Reader()
        {
            // Runs once per delivered message and opens a separate connection each time,
            // independent of MainLogPuller's connection.
            rbMQ.consumerLp.Received += (object model, BasicDeliverEventArgs msj) =>
            {
                cm.logger.log("INFO", "ReaderLogPuller - Rabbit Received");
                IDbConnection connection = null;
                try
                {
                    connection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    cm.logger.log("INFO", "Reader-LogPuller - Open connection");
                    // The body is copied to an array and decoded as UTF-8 JSON into a
                    // LogPullerModel carrying the element object ID, module name and hex content.
                    byte[] body = msj.Body.ToArray();
                    LogPullerModel msjLogPuller = JsonConvert.DeserializeObject<LogPullerModel>(Encoding.UTF8.GetString(body));
                    // When the lookup fails this is null, and storing then throws inside
                    // SetElementsLogPuller, where the error is logged and swallowed.
                    EAElement element = GetEAElementByObjectId(msjLogPuller.ElementObjID, connection);
                    string moduleName = msjLogPuller.ModuleName;
                    // The hex text becomes raw bytes, two characters per byte; "1F0A" becomes the
                    // bytes 0x1F and 0x0A.
                    byte[] zipContent = FromHex(msjLogPuller.BinContent);


                      // The stored name is built the same way as in MainLogPuller, from the module
                      // name carried in the message.
                      SetElementsLogPuller(element, zipContent, moduleName + "Logs.zip", connection);

                }
                catch (Exception e)
                {
                    // With autoAck set to true the message is acknowledged on delivery, so one
                    // that fails here is only logged and is not delivered again.
                    cm.logger.log("ERROR", "Exception receiving message from Traceability queue: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]");
                }
                finally
                {
                    if (connection != null)
                    {
                        // Closing is guarded because the connection stays null when opening it
                        // threw.
                        dbm.CloseConnection(connection);
                        cm.logger.log("INFO", "LogPullerModule - close connection");
                    }

                }
            };
            // autoAck true means the broker drops each message as soon as it is handed to the
            // consumer, whatever the handler does with it.
            rbMQ.readChannelLp.BasicConsume(queue: cm.MQ_LOGPULLER_QUEUE_NAME, autoAck: true, consumer: rbMQ.consumerLp);
        }







        /// <summary>
        /// Search the configuration element for the logs
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public List<EAElement> GetLogPullerElements(IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetLogPullerElements");

            try
            {
                List<EAElement> listElements = new List<EAElement>();
                List<string> apps = new List<string>();
                List<string> guids = new List<string>();
                // The t_objectproperties table is joined twice: one row must have "Pull log now"
                // set to 'True', the other supplies the app name. An element with several "Pull
                // log for app" rows therefore appears once per app.
                string query = "SELECT o.ea_guid ,tp2.Value app " +
                    "FROM t_object o,t_objectproperties tp, t_objectproperties tp2 " +
                    "WHERE o.Object_ID = tp.Object_ID " +
                    "AND o.Object_ID = tp2.Object_ID " +
                    "AND o.Stereotype = 'Log Puller' " +
                    "AND tp.Property = 'Pull log now' " +
                    "AND tp.Value = 'True' " +
                    "AND tp2.Property = 'Pull log for app'";
                // The result holds two parallel lists under the keys "ea_guids" and "apps", where
                // position i in both comes from the same row.
                Dictionary<string, List<string>> dict = MakeDictFromDrForGetLogPuller(query, connection);
                // The dictionary is empty only when the reader was null; a query with no rows
                // still gives both keys with empty lists.
                if (dict.Count > 0)
                {

                    guids = dict["ea_guids"];
                    apps = dict["apps"];
                    for (int i = 0; i <= guids.Count - 1; i++)
                    {

                        TagValue tagValue = new TagValue();
                        tagValue.Tag = "Pull log for app";
                        // A null from GetElementByGuid makes the assignment below throw, and the
                        // catch then returns null for the whole list, not just this element.
                        EAElement element = GetElementByGuid(guids[i], connection);
                        tagValue.Value = apps[i];
                        List<TagValue> tagvalues = new List<TagValue>() { tagValue };

                        // The element's own tag values, just loaded from the database, are
                        // replaced by this single app tag.
                        element.TagValues = tagvalues;
                        listElements.Add(element);

                    }
                }
                return listElements;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetLogPullerElements-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                // A null result makes MainLogPuller's Count call throw, which its catch logs.
                return null;
            }

        }

        /// <summary>
        /// Create dictionary from dataReader
        /// </summary>
        /// <param name="query"></param>
        /// <param name="connection"></param>
        /// <returns></returns>

        private Dictionary<string, List<string>> MakeDictFromDrForGetLogPuller(string query, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start MakeDictFromDrForGetLogPuller");
            List<string> apps = new List<string>();
            List<string> guids = new List<string>();
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();

            // The reader is executed outside the try, so a failing query propagates straight to
            // GetLogPullerElements.
            IDataReader dr = dbm.ExecuteQuery(connection, query);

            try
            {

                if (dr != null)
                {
                    while (dr.Read())
                    {
                        string eaGuid = dr.GetValue(dr.GetOrdinal("ea_guid")).ToString();
                        String app = dr.GetValue(dr.GetOrdinal("app")).ToString();
                        apps.Add(app);
                        guids.Add(eaGuid);

  

                    }

                    // These key names must match the ones GetLogPullerElements reads.
                    dict.Add("ea_guids", guids);
                    dict.Add("apps", apps);

                }

                dr.Close();
                cm.logger.log("DEBUG", "MakeDictFromDrForGetLogPuller: close datareader");


            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "MakeDictFromDrForGetLogPuller: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                // The original message is logged here, but the rethrown exception carries none;
                // GetLogPullerElements catches it and returns null.
                throw new Exception();

            }

            cm.logger.log("DEBUG", "MakeListFromDrForGetLogPuller: close datareader");
            return dict;

        }

        /// <summary>
        /// Launches the query that resets the "Pull log now" value of the Config element.
        /// </summary>
        /// <param name="elementGuid"></param>
        /// <param name="connection"></param>
        public void ChangeLogPullerState(string elementGuid, IDbConnection connection)

        {
            cm.logger.log("DEBUG", " Start ChangeLogPullerState");

            // The subquery resolves the element's Object_ID from its guid, so only that element's
            // "Pull log now" row changes. "false" never equals the 'True' the selection query
            // looks for, so the element drops out of the next run.
            string query = "UPDATE t_objectproperties SET Value = @value WHERE Property = @property AND Object_ID = (SELECT Object_ID FROM t_object WHERE ea_guid = @ea_guid)";

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@value", "false");
            parameters.Add("@property", "Pull log now");
            parameters.Add("@ea_guid", elementGuid);

            dbm.ExecuteNonQueryWithParams(connection, query, parameters);
       

        }

        /// <summary>
        /// Process the zip search in the configuration element
        /// </summary>
        /// <param name="element"></param>
        /// <param name="connection"></param>

        private void ProcessExistZipLogsinConfigElement(EAElement element, IDbConnection connection, string logName)

        {

            cm.logger.log("DEBUG", "Start ProcessExistZipLogs ");

            try
            {
                // The earlier zip is found as a child object of the config element, through
                // ParentID equal to its Object_ID, with exactly this file name.
                string queryFindZip = "SELECT ea_guid From t_object WHERE ParentID = @parentID AND Name = @name";
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@parentID", element.ObjectID);
                parameters.Add("@name", logName);

                string zipFileGuid = GetZipFileFromElementConfig(queryFindZip, parameters, connection);
                if (zipFileGuid != null)
                {
                    // Nothing happens when no earlier zip exists, as on the first pull for an
                    // element.
                    DeleteZipFromConfigELement(zipFileGuid, connection);

                }



            }
            catch (Exception ex)
            {
                // Errors are swallowed so the pull still goes ahead; a zip that could not be
                // deleted stays next to the new one.
                cm.logger.log("ERROR", "ProcessExistZipLogs: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");

            }


        }

        /// <summary>
        /// Delete zip file from Element config
        /// </summary>
        /// <param name="eaGuid"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private bool DeleteZipFromConfigELement(string eaGuid, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start DeleteZipFromConfigELement ");


            bool result = false;
      
            try
            {


                // Both rows are keyed by the same guid because SetArtifactInDocument writes the
                // artifact's guid as the document's DocID.
                string queryDelElement = "DELETE FROM t_object WHERE ea_guid = @ea_guid";
                string queryDelDoc = "DELETE FROM t_document WHERE DocID = @ea_guid";
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@ea_guid", eaGuid);
                dbm.ExecuteNonQueryWithParams(connection, queryDelElement, parameters);
                // The object row is deleted first; if this second statement throws, the first has
                // already run and the method returns false.
                dbm.ExecuteNonQueryWithParams(connection, queryDelDoc, parameters);
                cm.logger.log("INFO", "DeleteZipFromConfigELement - zip file was deleted from logpuller config element with Guig: " + eaGuid);
                result = true;

            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "DeleteZipFromConfigELement: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
            }

            return result;
        }

        /// <summary>
        /// Brings the guid of the zip file
        /// </summary>
        /// <param name="query"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private string GetZipFileFromElementConfig(string query, IDbConnection connection)
        {
            // Overload without parameters; ExecuteQueryWithParams then falls back to
            // dbm.ExecuteQuery.
            return GetZipFileFromElementConfig(query, null, connection);
        }

        private string GetZipFileFromElementConfig(string query, Dictionary<string, object> parameters, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetZipFileFromElementConfig");

            IDataReader dr = ExecuteQueryWithParams(connection, query, parameters);
            string guidZipFile = null;
            try
            {

                if (dr != null)
                {
                    // Every matching row overwrites the variable, so with several matches only the
                    // guid of the last row read is returned.
                    while (dr.Read())
                    {
                        guidZipFile = dr.GetValue(dr.GetOrdinal("ea_guid")).ToString();

                    }

                }

                dr.Close();
                cm.logger.log("DEBUG", "GetZipFileFromElementConfig: close datareader");
                // Null means no matching zip, which ProcessExistZipLogsinConfigElement reads as
                // nothing to delete.
                return guidZipFile;


            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetZipFileFromElementConfig: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                return null;

            }


        }

        /// <summary>
        /// Maps an app display name to its module name, routing key and publish channel. The
        /// "PrileVan engine" case leaves the channel null, and an unmatched name returns an empty
        /// dictionary with a null channel.
        /// </summary>
        private (Dictionary<string, string>, IModel) GetModuleData(string switchData)
        {
            cm.logger.log("DEBUG", "Start GetModuleData ");

            Dictionary<string, string> dict = new Dictionary<string, string>();
            IModel channel = null;



            // The case labels must match the stored "Pull log for app" values exactly, including
            // case and spacing.
            switch (switchData)

            {
                case "PrileVan engine":
                    dict.Add("moduleName", cm.PRODUCT_NAME);
                    dict.Add("routingKey", "NoUsa");
                    break;

                case "Baseline Automation":

                    dict.Add("moduleName", cm.PRODUCT_NAME_BLAM);
                    dict.Add("routingKey", cm.MQ_LOGPULLER_BASELINE_ROUTING_KEY);
                    channel = rbMQ.publishChannelLogPullerBaseline;
                    break;

                case "Database Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCDB);
                    dict.Add("routingKey", cm.MQ_SYNCDB_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncDB;
                    break;

                case "Azure Cloud Integration":
                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCAZURECLOUD);
                    dict.Add("routingKey", cm.MQ_SYNCAZURECLOUD_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncAzureCloud;
                    break;

                case "Email Rules Automation":

                    dict.Add("moduleName", cm.PRODUCT_NAME_ERA);
                    dict.Add("routingKey", cm.MQ_LOGPULLER_MESSAGING_ROUTING_KEY);
                    channel = rbMQ.publishChannelLogPullerMessaging;
                    break;

                case "Traceability Automation":
                    dict.Add("moduleName", cm.PRODUCT_NAME_TAMA);
                    dict.Add("routingKey", cm.MQ_LOGPULLER_TRACEABILITY_ROUTING_KEY);
                    channel = rbMQ.publishChannelLogPullerTraceability;
                    break;

                case "Excel Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCEXCEL);
                    dict.Add("routingKey", cm.MQ_SYNCEXCEL_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncExcel;
                    break;

                case "Microfocus UCMDB Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCMICROFOCUS);
                    dict.Add("routingKey", cm.MQ_SYNCMICRORFOCUS_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncMicroFocus;
                    break;

                case "AWS Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCAWS);
                    dict.Add("routingKey", cm.MQ_SYNCAWS_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncAWS;
                    break;

                case "GCP Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCGCP);
                    dict.Add("routingKey", cm.MQ_SYNCGCP_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncGCP;
                    break;

                case "Oracle Cloud Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCOCI);
                    dict.Add("routingKey", cm.MQ_SYNCOCI_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncOCI;
                    break;

                case "Microsoft Graph Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCMSGRAPH);
                    dict.Add("routingKey", cm.MQ_SYNCMSGRAPH_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncMSGraph;
                    break;

                case "AD Integration":

                    dict.Add("moduleName", cm.PRODUCT_NAME_SYNCENTRAID);
                    dict.Add("routingKey", cm.MQ_SYNCENTRAID_ROUTING_KEY);
                    channel = rbMQ.publishChannelSyncEntraId;
                    break;


            }

            return (dict, channel);

        }

        /// <summary>
        /// Send  parameters to sync
        /// </summary>
        /// <param name="routingKey"></param>
        /// <param name="channel"></param>
        /// <param name="moduleName"></param>
        /// <param name="objectID"></param>
        public void GetLogPullerConfigToSync(string routingKey, IModel channel, string moduleName, int objectID)
        {
            cm.logger.log("DEBUG", "start GetLogPullerConfigToSync");

            // The request names the flag property, its expected value and the stereotype. It also
            // carries the element's ObjectID, and Reader finds the element again through the
            // ElementObjID of the reply.
            SyncParameters syncParameterModel = MakeSyncParameterModelLogPuller("Pull log now", "True", "Log Puller", moduleName, objectID);

            SendToRabbitSyncParameter(syncParameterModel, routingKey, channel);

        }

        /// <summary>
        /// Make synParameter model
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="tagValue"></param>
        /// <param name="stereotype"></param>
        /// <returns></returns>
        private SyncParameters MakeSyncParameterModelLogPuller(string tagName, string tagValue, string stereotype, string moduleName, int objectID)
        {
            cm.logger.log("DEBUG", "start MakeSyncParameterModelLogPuller");

            SyncParameters sp = new SyncParameters();
            sp.TagName = tagName;
            sp.TagValue = tagValue;
            sp.Stereotype = stereotype;
            // The message type lets the receiving module tell a log request apart from other
            // parameter messages on the same channel.
            sp.MessageType = Mode.GET_PARAMETERS_LOGPULLER;
            sp.ProductName = moduleName;
            sp.ObjectID = objectID;

            return sp;
        }

        /// <summary>
        /// Serialice the syncParameter model.
        /// </summary>
        /// <param name="syncParameter"></param>
        private void SendToRabbitSyncParameter(SyncParameters syncParameter, string routingKey, IModel channel)
        {




            // The request goes out as JSON text, and the routing key and channel decide which
            // module's queue receives it.
            string syncParameterSerialized = JsonConvert.SerializeObject(syncParameter);
            rbMQ.Publish(syncParameterSerialized, routingKey, channel);

            cm.logger.log("INFO", "SendToRabbitSyncParameter - syncParameter with stereotype: " + syncParameter.Stereotype + " was sent to Rabbit");
        }

        /// <summary>
        /// Zip the movel log files
        /// </summary>
        /// <param name="startPath"></param>
        /// <param name="zipPath"></param>
        /// <returns></returns>
        private byte[] ZipPreparationDB(string startPath, string zipPath)
        {
            cm.logger.log("DEBUG", "Start ZipPreparationDB");
            try
            {
                // ZipFile.CreateFromDirectory throws when the destination file already exists, so
                // a zip left by an earlier run is removed first.
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                    cm.logger.log("INFO", " Delete zip file from tmp");
                }

                // The whole logs directory is archived, so the size of the result grows with every
                // log file kept there.
                ZipFile.CreateFromDirectory(startPath, zipPath);
                cm.logger.log("INFO", " New Zip file created in tmp");
                // The bytes are read back from disk; the temporary file stays in tmp until the
                // next run deletes it.
                return File.ReadAllBytes(zipPath);
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "Exception-ZipPreparationDB: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                return null;
            }






        }

        /// <summary>
        /// Wraps the bytes, inserts the artifact, stores the document and only then resets the
        /// flag, so a failure at any earlier step leaves the element flagged for another attempt.
        /// An artifact row inserted before a failing document insert stays in t_object.
        /// </summary>
        public void SetElementsLogPuller(EAElement eAElement, byte[] zipFileInput, string logName, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " start SetElementsLogPuller ");


            try
            {
                // The incoming bytes, already a zip in both callers, are wrapped once more as the
                // single entry of a new archive.
                byte[] zipFileOutput = MakesZipFromZip(zipFileInput);

                string newEaGuid = CreateArtifactElementInEADB(connection, eAElement, logName);
                SetArtifactInDocument(zipFileOutput, connection, logName, newEaGuid);
                cm.logger.log("INFO", "SetElementsLogPuller - Logs elements created in element: " + eAElement.ea_guid);
                ChangeLogPullerState(eAElement.ea_guid, connection);


            }
            catch (Exception e)
            {
                // Only the message is logged, without stack trace or type, unlike the other
                // handlers.
                cm.logger.log("ERROR", "SetElementsLogPuller - Exception when setting log puller: " + e.Message);

            }


        }
        /// <summary>
        /// Inserted the artifact in the Config element in the database
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="element"></param>
        /// <param name="logName"></param>
        private string CreateArtifactElementInEADB(IDbConnection connection, EAElement element, string logName)
        {
            cm.logger.log("DEBUG", "Start CreateElementInEADB");
            // Format "D" gives 36 characters with hyphens; adding braces and upper-casing gives a
            // 38-character guid that becomes the artifact's ea_guid and the document's DocID.
            string newGuid = "{" + System.Guid.NewGuid().ToString("D").ToUpper() + "}";
            DateTime creatDate = DateTime.Now;

            // The artifact gets the config element's package and the element's Object_ID as
            // ParentID, which is how ProcessExistZipLogsinConfigElement finds it on the next pull.
            string query = "INSERT INTO t_object(Object_Type, Name,Author,Version,Package_ID,Stereotype,Complexity,Style,Backcolor,BorderWidth,Fontcolor,Bordercolor,CreatedDate,ModifiedDate,Status,Abstract,GenType,Phase,Scope,Classifier,ea_guid,ParentID) VALUES ( 'Artifact',@name,'PrileVan','1.0',@packageID" +
                ", NULL ,'1','ExtDoc=1;',-1,-1,-1,-1,@createdDate,@modifiedDate,'Proposed','0','Java','1.0','Public',0,@ea_guid,@parentID)";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@name", logName);
            parameters.Add("@packageID", element.PackageID);
            parameters.Add("@createdDate", creatDate);
            parameters.Add("@modifiedDate", creatDate);
            parameters.Add("@ea_guid", newGuid);
            parameters.Add("@parentID", element.ObjectID);
            dbm.ExecuteNonQueryWithParams(connection, query, parameters);



            cm.logger.log("DEBUG", "CreateArtifactElementInEADB: Element has been inserted in EADB");
            // The caller needs this guid to link the t_document row to the new object.
            return newGuid;
        }

        private void SetArtifactInDocument(byte[] binContent, IDbConnection connection, string logName, string newEaGuid)
        {
            cm.logger.log("DEBUG", " start SetArtifactInDocument");

            // The new artifact's guid serves as both DocID and ElementID, which lets
            // DeleteZipFromConfigELement remove the document by that guid.
            string ea_guid = newEaGuid;

            string elementId = newEaGuid;

            string elementType = ".zip";

            string docType = "ExtDoc";

            string author = "PrileVan";

            string version = "1";

            int numBytes = binContent.Length;

            int sqnNumber = 0;

            DateTime creatDate = DateTime.Now;


            // Fixed values are written as literals inside the text, while values that change per
            // call, including the binary content, go in as parameters.
            string queryInsert = "INSERT INTO t_document (DocID,DocName,ElementID,ElementType,BinContent,DocType,Author,Version,IsActive,Sequence,DocDate) VALUES (@docID,@docName,@elementID,'" + elementType +
                "',@binContent,'" + docType + "','" + author + "','" + version + "'," + numBytes.ToString() + "," + sqnNumber.ToString() + ",@docDate)";
            // This repeats the Style value already written by the insert in
            // CreateArtifactElementInEADB.
            string queryUpdate = "UPDATE t_object SET Style = 'ExtDoc=1;' WHERE ea_guid = @ea_guid";

            Dictionary<string, object> insertParameters = new Dictionary<string, object>();
            insertParameters.Add("@docID", ea_guid);
            insertParameters.Add("@docName", logName);
            insertParameters.Add("@elementID", elementId);
            insertParameters.Add("@docDate", creatDate);
            insertParameters.Add("@binContent", binContent);
            Dictionary<string, object> updateParameters = new Dictionary<string, object>();
            updateParameters.Add("@ea_guid", elementId);

            // Only the statement text is logged, never the binary content.
            cm.logger.log("DEBUG", "SetArtifactInDocument-Insert(Query): " + queryInsert);
            cm.logger.log("DEBUG", "SetArtifactInDocument-UPDATE(Query): " + queryUpdate);
            // The document is inserted before the object update, and both run on the caller's
            // connection.
            dbm.ExecuteNonQueryWithParams(connection, queryInsert, insertParameters);
            dbm.ExecuteNonQueryWithParams(connection, queryUpdate, updateParameters);
        }

        /// <summary>
        /// Creates a temporary zip file 
        /// </summary>
        /// <param name="bytesToZip"></param>
        /// <returns></returns>
        private static byte[] MakesZipFromZip(byte[] bytesToZip)
        {
            // leaveOpen is true so the memory stream survives disposal of the archive; the archive
            // must be disposed first so its closing records are written before ToArray copies the
            // bytes.
            using (var stream = new MemoryStream())
            {
                // The archive always holds exactly one entry, named "str.dat", with the input
                // bytes as its content; null input throws on Length.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var strm = archive.CreateEntry("str.dat").Open())
                    strm.Write(bytesToZip, 0, bytesToZip.Length);

                return stream.ToArray();
            }
        }



        /// <summary>
        /// Reads a text file and returns its whole content
        /// </summary>
        /// <param name="path"></param>
        private string ReadFileTxt(string path)
        {
            // Each line is prefixed with a CRLF, so the lines "a" and "b" give "\r\na\r\nb", an
            // empty file gives "", and on an error whatever was read so far is returned.
            cm.logger.log("DEBUG", "Start ReadFileTxt");
            string content = "";
            StreamReader sr = null;
            try
            {

                using (sr = new StreamReader(path))
                {

                    string line = sr.ReadLine();

                    while (line != null)
                    {
                        content += "\r\n" + line;
                        line = sr.ReadLine();


                    }

                }
                cm.logger.log("INFO", "ReadFileTxt: document ready to read");

            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "Exception read file txt: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }


            }

            return content;
        }

        /// <summary>
        /// A null dictionary falls back to the unparameterized dbm.ExecuteQuery; otherwise a
        /// command is built on the connection with one parameter per entry.
        /// </summary>
        private IDataReader ExecuteQueryWithParams(IDbConnection connection, string query, Dictionary<string, object> parameters)
        {
            if (parameters == null)
            {
                return dbm.ExecuteQuery(connection, query);
            }
            IDbCommand command = connection.CreateCommand();
            command.CommandText = query;
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                IDbDataParameter dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Key;
                // A null value becomes DBNull because providers do not accept a CLR null as a
                // parameter value.
                dbParameter.Value = parameter.Value ?? DBNull.Value;
                command.Parameters.Add(dbParameter);
            }
            // The caller owns the returned reader and must close it before running another command
            // on the same connection.
            return command.ExecuteReader();
        }

        /// <summary>
        /// Reads two hex digits per byte; an odd-length string drops its last character, so "ABC"
        /// gives the single byte 0xAB, and a non-hex pair throws FormatException.
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }

        /// <summary>
        /// Make Element for ObjectID
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public EAElement GetEAElementByObjectId(int objectID, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetEAElementByObjectId");
            try
            {

                EAElement el = new EAElement();
                // The integer ID is concatenated into the query text, so only numeric text reaches
                // the SQL here.
                string query = "SELECT o.ea_guid guid, o.Name name, o.Object_Type objectType, o.Stereotype stereotype, o.Note notes " +
                    ",o.Alias alias, o.Version version, o.Status status , o.Phase phase, o.Author author,o.Package_ID packageID " +
                    "FROM t_object o " +
                    "WHERE o.Object_ID = " + objectID;

                var dictElement = MakeDictForElementByObjID(connection, query);

                // A query that finds no row gives an empty but non-null dictionary; the first
                // indexer then throws, and the catch returns null.
                if (dictElement != null)
                {
                    el.ObjectID = objectID;
                    el.Name = dictElement["name"];
                    el.ObjectType = dictElement["objectType"];
                    el.Stereotype = dictElement["stereotype"];
                    el.Notes = dictElement["notes"];
                    el.Alias = dictElement["alias"];
                    el.Version = dictElement["version"];
                    el.Status = dictElement["status"];
                    el.Phase = dictElement["phase"];
                    el.Author = dictElement["author"];
                    // Package_ID must parse as an int; an empty value from a NULL column throws
                    // and also ends in the null result.
                    el.PackageID = int.Parse(dictElement["packageID"]);
                    el.ea_guid = dictElement["guid"];


                    // The element's full set of tag values is loaded, unlike GetLogPullerElements,
                    // which replaces them with the app tag.
                    List<TagValue> tagvalues = GetTagValuesListFromObjectID(objectID.ToString(), connection);
                    el.TagValues = tagvalues;
                    return el;
                }
                cm.logger.log("ERROR", "GetEAElementByObjectId SELECT element  query is Null");

                return null;

            }
            catch (Exception ex)
            {

                cm.logger.log("ERROR", "GetEAElementByObjectId-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                return null;
            }
        }

        /// <summary>
        /// Create dictionary from dataReader
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        private Dictionary<string, string> MakeDictForElementByObjID(IDbConnection connection, string query)
        {
            cm.logger.log("DEBUG", "Start MakeDictForElement");
            Dictionary<string, string> dict = new Dictionary<string, string>();
            try
            {

                IDataReader dr = dbm.ExecuteQuery(connection, query);
                if (dr != null)
                {

                    // The dictionary expects at most one row; a second row would throw on the
                    // duplicate Add and produce a null result.
                    while (dr.Read())
                    {
                        string guid = dr.GetValue(dr.GetOrdinal("guid")).ToString();
                        string name = dr.GetValue(dr.GetOrdinal("name")).ToString();
                        string objectType = dr.GetValue(dr.GetOrdinal("objectType")).ToString();
                        string stereotype = dr.GetValue(dr.GetOrdinal("stereotype")).ToString();
                        string notes = dr.GetValue(dr.GetOrdinal("notes")).ToString();
                        string alias = dr.GetValue(dr.GetOrdinal("alias")).ToString();
                        string version = dr.GetValue(dr.GetOrdinal("version")).ToString();
                        string status = dr.GetValue(dr.GetOrdinal("status")).ToString();
                        string phase = dr.GetValue(dr.GetOrdinal("phase")).ToString();
                        string author = dr.GetValue(dr.GetOrdinal("author")).ToString();
                        string packageID = dr.GetValue(dr.GetOrdinal("packageID")).ToString();

                        dict.Add("guid", guid);
                        dict.Add("name", name);
                        dict.Add("objectType", objectType);
                        dict.Add("stereotype", stereotype);
                        dict.Add("notes", notes);
                        dict.Add("alias", alias);
                        dict.Add("version", version);
                        dict.Add("status", status);
                        dict.Add("phase", phase);
                        dict.Add("author", author);
                        dict.Add("packageID", packageID);

                    }

                }
                dr.Close();
                cm.logger.log("DEBUG", "MakeDictForElement: Close datareader");

                return dict;

            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "MakeDictForElement-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                // Null here tells the caller the lookup failed, while an empty dictionary means no
                // row matched.
                return null;
            }
        }

        private List<TagValue> GetTagValuesListFromObjectID(string objectID, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetTagValuesListFromObjectID");
            // The ID arrives as text and is concatenated into the query; both element lookups pass
            // it through here.
            string queryTV = "SELECT op.Property name, op.Value value,op.Notes notes " +
                "FROM t_objectproperties op " +
                "WHERE op.Object_ID = " + objectID;

            IDataReader dr = dbm.ExecuteQuery(connection, queryTV);

            List<TagValue> tagValues = new List<TagValue>();
            try
            {
                if (dr != null)
                {
                    while (dr.Read())
                    {
                        TagValue tagValue = new TagValue();
                        // Column values are turned to text with ToString, so a NULL Value or Notes
                        // becomes an empty string.
                        tagValue.Tag = dr.GetValue(dr.GetOrdinal("name")).ToString();
                        tagValue.Value = dr.GetValue(dr.GetOrdinal("value")).ToString();
                        tagValue.Notes = dr.GetValue(dr.GetOrdinal("notes")).ToString();
                        tagValues.Add(tagValue);
                    }
                }

                dr.Close();
                cm.logger.log("DEBUG", "GetTagValuesListFromObjectID: close datareader");
                return tagValues;
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "GetTagValuesListFromObjectID: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                // A null list is stored as the element's TagValues without further check by both
                // element lookups.
                return null;
            }




        }


        public EAElement GetElementByGuid(string guid, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetElementByGuid");
            try
            {

                EAElement el = new EAElement();
                // The guid goes in as a parameter, so braces and hyphens in it need no escaping.
                string query = "SELECT o.Object_ID objectID, o.Name name, o.Object_Type objectType, o.Stereotype stereotype, o.Note notes " +
                    ",o.Alias alias, o.Version version, o.Status status , o.Phase phase, o.Author author,o.Package_ID packageID " +
                    "FROM t_object o WHERE o.ea_guid = @ea_guid";
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@ea_guid", guid);


                var dictElement = MakeDictForElementByGuid(connection, query, parameters);

                if (dictElement != null)
                {
                    // Object_ID is parsed from text, and the same text is passed on to load the
                    // tag values.
                    el.ObjectID = int.Parse(dictElement["objectID"]);
                    el.Name = dictElement["name"];
                    el.ObjectType = dictElement["objectType"];
                    el.Stereotype = dictElement["stereotype"];
                    el.Notes = dictElement["notes"];
                    el.Alias = dictElement["alias"];
                    el.Version = dictElement["version"];
                    el.Status = dictElement["status"];
                    el.Phase = dictElement["phase"];
                    el.Author = dictElement["author"];
                    el.PackageID = int.Parse(dictElement["packageID"]);
                    // The guid comes from the argument instead of the query, which does not select
                    // ea_guid.
                    el.ea_guid = guid;
                    List<TagValue> tagvalues = GetTagValuesListFromObjectID(dictElement["objectID"], connection);
                    el.TagValues = tagvalues;
                    return el;
                }
                cm.logger.log("ERROR", "GetElementByGuid SELECT element  query is Null");

                return null;

            }
            catch (Exception ex)
            {

                cm.logger.log("ERROR", "GetElementByGuid-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                return null;
            }
        }

        /// <summary>
        /// Create dictionary from dataReader
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        private Dictionary<string, string> MakeDictForElementByGuid(IDbConnection connection, string query)
        {
            // Overload without parameters; ExecuteQueryWithParams then runs the query through
            // dbm.ExecuteQuery.
            return MakeDictForElementByGuid(connection, query, null);
        }

        private Dictionary<string, string> MakeDictForElementByGuid(IDbConnection connection, string query, Dictionary<string, object> parameters)
        {
            cm.logger.log("DEBUG", "Start MakeDictForElement");
            Dictionary<string, string> dict = new Dictionary<string, string>();
            try
            {

                // Mirrors MakeDictForElementByObjID, but reads objectID instead of guid because
                // this query selects the element by guid.
                IDataReader dr = ExecuteQueryWithParams(connection, query, parameters);
                if (dr != null)
                {

                    while (dr.Read())
                    {
                        string objectID = dr.GetValue(dr.GetOrdinal("objectID")).ToString();
                        string name = dr.GetValue(dr.GetOrdinal("name")).ToString();
                        string objectType = dr.GetValue(dr.GetOrdinal("objectType")).ToString();
                        string stereotype = dr.GetValue(dr.GetOrdinal("stereotype")).ToString();
                        string notes = dr.GetValue(dr.GetOrdinal("notes")).ToString();
                        string alias = dr.GetValue(dr.GetOrdinal("alias")).ToString();
                        string version = dr.GetValue(dr.GetOrdinal("version")).ToString();
                        string status = dr.GetValue(dr.GetOrdinal("status")).ToString();
                        string phase = dr.GetValue(dr.GetOrdinal("phase")).ToString();
                        string author = dr.GetValue(dr.GetOrdinal("author")).ToString();
                        string packageID = dr.GetValue(dr.GetOrdinal("packageID")).ToString();

                        dict.Add("objectID", objectID);
                        dict.Add("name", name);
                        dict.Add("objectType", objectType);
                        dict.Add("stereotype", stereotype);
                        dict.Add("notes", notes);
                        dict.Add("alias", alias);
                        dict.Add("version", version);
                        dict.Add("status", status);
                        dict.Add("phase", phase);
                        dict.Add("author", author);
                        dict.Add("packageID", packageID);

                    }

                }
                dr.Close();
                cm.logger.log("DEBUG", "MakeDictForElement: Close datareader");

                // As in the object-ID version, an empty dictionary means no row matched and null
                // means the query or the read failed.
                return dict;

            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "MakeDictForElement-Exception creating the element: " + ex.Message + " | " + ex.StackTrace + " [ " + ex.GetType().ToString() + "]");
                return null;
            }
        }


    }
}
