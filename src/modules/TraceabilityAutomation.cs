/*
 * Consumes JSON TraceabilityElement messages from a RabbitMQ queue and applies each one to the
 * repository tables. A message can create or update a connector, make one element the child of
 * another, or move an element into a folder. Reader attaches a handler that obtains a connection
 * per message, deserializes the body and runs the first flagged action. Elements are addressed
 * either by object ID or, when the ID is 0, by a tag key/value pair that can be narrowed by object
 * type and stereotype. Moves cascade through UpdateElementsRecursively, which rewrites Package_ID
 * on descendant objects and their diagrams. Errors are logged and do not leave the handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using PrileVan.core;
using PrileVan.model;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;

namespace PrileVan.modules
{
    class TraceabilityAutomation
    {
        /// <summary>
        /// These are shared collaborators. The config manager supplies the logger, the connection
        /// string and the queue name; the database manager runs every query; the Rabbit manager
        /// owns the consumer and the read channel.
        /// </summary>
        private ConfigManager cm;
        private RabbitManager rbMQ;
        private DatabaseManager dbm;

        /// <summary>
        /// cm is passed by ref, but only its current value is stored, so reassigning the caller's
        /// variable later does not affect this instance.
        /// </summary>
        public TraceabilityAutomation(ref ConfigManager cm, DatabaseManager dbm, RabbitManager rbMQ)
        {
            this.cm = cm;
            this.dbm = dbm;
            this.rbMQ = rbMQ;
        }

        public void Reader()
        {
            rbMQ.consumerTama.Received += (model, msj) =>
            {
                cm.logger.log("INFO", "TraceabilityModule - open connection", 0);
                // Starts as null so the finally block closes only a connection that was actually
                // obtained.
                IDbConnection connection = null;
                try
                {
                    // The connection is obtained before the body is parsed, so even a malformed
                    // message opens and then closes a connection.
                    connection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);

                    byte[] body = msj.Body.ToArray();
                    cm.logger.log("DEBUG", "Rabbitmq Traceability-element received", 0);

                    // The body is decoded as UTF-8. A JSON literal null deserializes to null, the
                    // flag test below then throws, and the catch block logs it.
                    TraceabilityElement traceabilityElement =
                        JsonConvert.DeserializeObject<TraceabilityElement>(Encoding.UTF8.GetString(body));

                    // Only the first true flag, checked in this order, is acted on. A message with
                    // none of the three set is parsed and dropped after the connection is closed.
                    if (traceabilityElement.CreateConnector == true )
                    {
                        ConnectorProcess(traceabilityElement, connection);
                    }

                    else if (traceabilityElement.MoveChild == true)
                    {
                        MoveChildProcess(traceabilityElement, connection);
                    }

                    else if (traceabilityElement.MoveElementToFolder == true)
                    {
                        // Here SourceObjectId is the element to move and TargetObjectId is the
                        // destination Package_ID. No tag lookup is done on this path, so both must
                        // arrive as real IDs.
                        int elementId = traceabilityElement.SourceObjectId;
                        int folderId = traceabilityElement.TargetObjectId;
                        string mySQLQuery =
                            "UPDATE t_object SET Package_ID = " + folderId + ", ParentID = 0  WHERE Object_ID = " +
                            elementId;

                        // This sets only the element's own package and resets its ParentID to 0.
                        // UpdateElementsRecursively below moves its descendants and diagrams, so
                        // both steps are needed.
                        dbm.ExecuteNonQueryMethods(connection, mySQLQuery);

                        this.cm.logger.log("INFO", String.Format("TraceabilityModule: element with object_ID:{0} was moved to folder with Package_ID:{1}", elementId, folderId), 0);

                        // Descendants keep their ParentID links, so the cascade only rewrites
                        // their Package_ID to follow the element into the folder.
                        UpdateElementsRecursively(connection, this.dbm, elementId, folderId);
                    }
                }
                catch (Exception e)
                {
                    // Catches anything from parsing or from the branch helpers that they did not
                    // handle themselves, so the exception does not propagate out of the event
                    // handler.
                    cm.logger.log("ERROR", "Exception receiving message from Traceability queue: " + e.Message + " | " + e.StackTrace +  " [ " + e.GetType().ToString() + "]", 0);
                }
                finally
                {
                    if (connection != null)
                    {
                        dbm.CloseConnection(connection);
                        cm.logger.log("INFO", "TraceabilityModule - close connection", 0);
                    }
                }

            };
            // The second argument is autoAck = true, so the broker treats each delivery as
            // acknowledged and a message whose processing fails is logged, not redelivered. The
            // handler is attached above, before this call starts deliveries.
            rbMQ.readChannelTama.BasicConsume(cm.MQ_TRACEABILITY_QUEUE_NAME, true, rbMQ.consumerTama);
        }

        /// <summary>
        /// Resolves the source and target IDs, checks for an existing matching connector, and then
        /// creates it or updates its tags. Example: SourceObjectId 0 with SourceTagKey {Tag "Code",
        /// Value "A1"} and no type or stereotype runs GetObjIdFromTags. If two objects carry that
        /// tag, the last row read wins.
        /// </summary>
        private void ConnectorProcess(TraceabilityElement traceElement, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start ConnectorProcess", 0);
            try
            {
                // Lookup happens only for ID 0 with a tag key; a non-zero ID is used as given. The
                // resolved ID is stored back on traceElement because ConnectorExist and
                // MakeConnectorElement read SourceObjectId and TargetObjectId from it.
                if (traceElement.SourceObjectId == 0 && traceElement.SourceTagKey != null)
                {
                    //Get the objects Object_Id from tag_key and tag_value to create connector
                    if (string.IsNullOrEmpty(traceElement.SourceObjectType) && string.IsNullOrEmpty(traceElement.SourceStereotype))
                    {
                        int sourceObjectId = GetObjIdFromTags(traceElement.SourceTagKey, connection);
                        traceElement.SourceObjectId = sourceObjectId;
                    }
                    else
                    {
                        int sourceObjectId = GetObjIdFromTagsAndType(traceElement.SourceTagKey, traceElement.SourceObjectType, traceElement.SourceStereotype, connection);
                        traceElement.SourceObjectId = sourceObjectId;
                    }
                }
                

                // The target is resolved by the same rules as the source and written back to
                // TargetObjectId.
                if (traceElement.TargetObjectId == 0 && traceElement.TargetTagKey != null)
                {
                    if (string.IsNullOrEmpty(traceElement.TargetObjectType) && string.IsNullOrEmpty(traceElement.TargetStereotype))
                    {
                        int targetObjectId = GetObjIdFromTags(traceElement.TargetTagKey, connection);
                        traceElement.TargetObjectId = targetObjectId;
                    }
                    else
                    {
                        int targetObjectId = GetObjIdFromTagsAndType(traceElement.TargetTagKey, traceElement.TargetObjectType, traceElement.TargetStereotype, connection);
                        traceElement.TargetObjectId = targetObjectId;
                    }
                }

                // Existence is checked before the ID guard below, but its result is only used when
                // both IDs are positive.
                int connectorObjID = ConnectorExist(traceElement, connection);
                
                // A lookup that found nothing leaves an ID at 0, so no connector is created or
                // updated and only an INFO line is logged.
                if (traceElement.SourceObjectId > 0 && traceElement.TargetObjectId > 0 )
                {
                    ProcessForConnectors(connectorObjID, traceElement, connection);
                }
                else
                {
                    cm.logger.log("INFO","ConnectorProcess: SourceObjectId or TargetObjectId not found. Connector not created",0);
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR","ConnectorProcess-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]",0);
            }
        }

        /// <summary>
        /// Makes the target element a child of the source. It sets the target's ParentID to the
        /// source ID and its Package_ID to the source's package, then cascades. Unlike
        /// ConnectorProcess, resolved IDs go into locals and the message object is not modified.
        /// </summary>
        private void MoveChildProcess(TraceabilityElement traceElement, IDbConnection connection)
        {

            cm.logger.log("DEBUG", "Start MoveChildProcess", 0);
            try
            {
                int packageId = 0;
                int sourceObjectId = 0;
                int targetObjectId = 0;

                // Uses the same resolution rules as ConnectorProcess, but also fetches the
                // source's package, because the target is moved into it.
                if (traceElement.SourceObjectId == 0 && traceElement.SourceTagKey != null)
                {

                    if (string.IsNullOrEmpty(traceElement.SourceObjectType) && string.IsNullOrEmpty(traceElement.SourceStereotype))
                    {
                        sourceObjectId = GetObjIdFromTags(traceElement.SourceTagKey, connection);
                    }
                    else
                    {
                        sourceObjectId = GetObjIdFromTagsAndType(traceElement.SourceTagKey, traceElement.SourceObjectType, traceElement.SourceStereotype, connection);
                    }
                    // The package comes from the source element, since its child must share it. If
                    // the source lookup found nothing, sourceObjectId is 0 and the guard below
                    // stops the move before that package is used.
                    packageId = GetPackageIdFromObjId(sourceObjectId, connection);

                }
                else if (traceElement.SourceObjectId > 0)
                {
                    sourceObjectId = traceElement.SourceObjectId;
                    packageId = GetPackageIdFromObjId(traceElement.SourceObjectId, connection);
                }


                // Resolves the target the same way; a negative TargetObjectId also leaves it at 0.
                if (traceElement.TargetObjectId == 0 && traceElement.TargetTagKey != null)
                {
                    if (string.IsNullOrEmpty(traceElement.TargetObjectType) && string.IsNullOrEmpty(traceElement.TargetStereotype))
                    {
                        targetObjectId = GetObjIdFromTags(traceElement.TargetTagKey, connection);

                    }
                    else
                    {
                        targetObjectId = GetObjIdFromTagsAndType(traceElement.TargetTagKey, traceElement.TargetObjectType, traceElement.TargetStereotype, connection);
                    }
                }
                else if (traceElement.TargetObjectId > 0)
                {
                    targetObjectId = traceElement.TargetObjectId;
                }

                if (sourceObjectId == 0 || targetObjectId == 0)
                {
                    cm.logger.log("INFO", "MoveChildProcess: SourceObjectId or TargetObjectId not found. Element not moved", 0);
                    return;
                }

                string query = @"
                        UPDATE t_object 
                        SET ParentID = @SourceID ,
                            Package_ID = @package_ID 
                        WHERE Object_ID = @targetID";

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "@sourceID", sourceObjectId },
                    { "@Package_ID", packageId },
                    { "@TargetID", targetObjectId }
                };


                dbm.ExecuteNonQueryWithParams(connection, query, parameters);

                cm.logger.log("INFO", String.Format("TraceabilityModule: element with object_ID:{0} was moved to folder with Package_ID:{1}", sourceObjectId, packageId), 0);
                // Cascading from the source also reaches the target, because the target's ParentID
                // now points at the source. The source's existing children and all their
                // descendants are set to the same packageId.
                UpdateElementsRecursively(connection, this.dbm, sourceObjectId, packageId);

            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "MoveChildProcess-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);

            }
        }

        /// <summary>
        /// Walks depth-first down the ParentID tree below elementID. It collects the direct child
        /// IDs, closes the reader, moves this element's diagrams, then sets each child's Package_ID
        /// and recurses into it. elementID's own Package_ID is left to the caller. Example: element
        /// 10 with children 11 and 12, where 11 has child 13, gives updates on 11, then 13, then
        /// 12.
        /// </summary>
        private void UpdateElementsRecursively(IDbConnection connection, DatabaseManager dbm, int elementID, int packageID)
        {
            cm.logger.log("DEBUG", "start UpdateElementsRecursively", 0);
            // Finds direct children only; deeper levels are reached through the recursive call in
            // the loop.
            string sqlText = "SELECT Object_ID objectID FROM t_object WHERE ParentID = " + elementID;
            IDataReader reader = dbm.ExecuteQuery(connection, sqlText);
            List<int> objectIDs = new List<int>();

            try
            {

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        // The (int) cast unboxes, so the provider must return this column as
                        // Int32.
                        int objectID = (int)reader.GetValue(reader.GetOrdinal("objectID"));
                        objectIDs.Add(objectID);
                    }
                }
                // The IDs are buffered and the reader is closed first, so no reader is left open
                // while updates and nested queries run on the same connection.
                reader.Close();
                // Diagrams are handled for the element at every level, so diagrams under the root
                // and under each descendant all move.
                UpdateDiagramspackage(connection, dbm, elementID, packageID);

                cm.logger.log("INFO", "UpdateElementsRecursively: get " + objectIDs.Count + " children´s objectID´s. ElementID : " + elementID + ". packageID: " + packageID , 0);
                cm.logger.log("DEBUG", "UpdateElementsRecursively: Close datareader to get children´s objectID´s", 0);

                if (objectIDs != null)
                {
                    foreach (int id in objectIDs)
                    {
                        // Each child is updated before recursing, so a parent's row changes before
                        // its children's rows.
                        string query = "UPDATE t_object SET Package_ID = " + packageID + " WHERE Object_ID = " + id;
                        dbm.ExecuteNonQueryMethods(connection, query);

                        cm.logger.log("INFO", "UpdateElementsRecursively: element was moved", 0);
                        UpdateElementsRecursively(connection, dbm, id, packageID);
                    }
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "UpdateElementsRecursively-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
            }
        }

        /// <summary>
        /// Moves diagrams whose ParentID is elementID into packageID. It does not recurse;
        /// UpdateElementsRecursively calls it once for each element it visits.
        /// </summary>
        private void UpdateDiagramspackage(IDbConnection connection, DatabaseManager dbm, int elementID, int packageID)
        {
            cm.logger.log("DEBUG", "start UpdateDiagramsRecursively", 0);
            string sqlText = "SELECT Diagram_ID diagramID FROM t_diagram WHERE ParentID = " + elementID;
            IDataReader reader = dbm.ExecuteQuery(connection, sqlText);
            List<int> diagramIDs = new List<int>();

            try
            {

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        int diagramID = (int)reader.GetValue(reader.GetOrdinal("diagramID"));
                        diagramIDs.Add(diagramID);
                    }
                }
                // The diagram IDs are buffered and the reader is closed before any update runs on
                // the shared connection.
                reader.Close();
                cm.logger.log("INFO", "UpdateDiagramsRecursively: get " + diagramIDs.Count + " children´s diagramID´s. elementID: " + elementID + ". packageID: " + packageID , 0);
                cm.logger.log("DEBUG", "UpdateDiagramsRecursively: Close datareader to get children´s diagramID´s", 0);

                if (diagramIDs != null)
                {
                    foreach (int id in diagramIDs)
                    {
                        string query = "UPDATE t_diagram SET Package_ID = " + packageID + " WHERE Diagram_ID = " + id;
                        dbm.ExecuteNonQueryMethods(connection, query);
                        cm.logger.log("INFO", "UpdateDiagramsRecursively: diagram moved", 0);

                    }
                }
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "UpdateDiagramsRecursively-Exception creating the diagram: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]" , 0);
            }
        }
    

        /// <summary>
        /// A connectorObjID of 0 means no match was found, so a connector is inserted and every
        /// TagValuesConnector entry is added as a new tag. Otherwise each entry is updated or
        /// inserted on the existing connector by property name. A null TagValuesConnector makes the
        /// foreach throw, after the insert in the new-connector case.
        /// </summary>
        private void ProcessForConnectors(int connectorObjID, TraceabilityElement traceabilityElement, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start ProcessForConnectors", 0);
            //If connector_ObjID equals 0 create connector else update tag values
            if (connectorObjID == 0)
            {
                // The returned GUID is the only handle on the new row; each tag insert looks the
                // connector ID up by it.
                string newGuid = this.MakeConnectorElement(connection, traceabilityElement);

                // Tags are inserted one row at a time, and each insert repeats the GUID-to-ID
                // lookup.
                foreach (TagValue tagVal in traceabilityElement.TagValuesConnector)
                {
                    MakeTagValueForConnector(connection, tagVal, newGuid);
                }

                 this.cm.logger.log("INFO", "TraceabilityModule: Connector created", 0);
            }

            else
            {
                foreach (TagValue tagVal in traceabilityElement.TagValuesConnector)
                {
                    UpdateTagValuesFromConnector(connection, connectorObjID, tagVal);
                }
                this.cm.logger.log("INFO", "TraceabilityModule: Connector not created", 0);
            }
        }

        /// <summary>
        /// Builds the INSERT from a fixed column list with constant defaults, then appends the
        /// StyleEx, Name, Notes and Stereotype columns only when the message supplies them. Column
        /// and value lists grow in step. Source and target IDs are concatenated as integers while
        /// text fields are bound as parameters. The GUID is stored in braces but returned without
        /// them.
        /// </summary>
        private string MakeConnectorElement(IDbConnection connection, TraceabilityElement traceabilityElement)
        {
            cm.logger.log("DEBUG", "Start MakeConnectorElement", 0);
            // Format "D" gives the 36-character hyphenated form, which is uppercased here and
            // wrapped in braces when stored.
            string newGuid = Guid.NewGuid().ToString("D").ToUpper();
            string columnSQL = "INSERT INTO t_connector(SourceAccess,DestAccess,SourceContainment,DestContainment,VirtualInheritance,LineColor, " +
                     "PDATA5,DestIsNavigable, SourceChangeable,DestChangeable,SourceTS,DestTS,Target2,SourceStyle,DestStyle, Direction, "+
                     "Connector_Type, Start_Object_ID, End_Object_ID, ea_guid";
        
            string valueSQL = "VALUES('Public','Public','Unspecified','Unspecified','0',-1,'SX=0;SY=0;EX=0;EY=0;',1,'none','none','instance','instance'," +
                              "0,'Union=0;Derived=0;AllowDuplicates=0;Owned=0;Navigable=Non-Navigable;','Union=0;Derived=0;AllowDuplicates=0;" +
                              "Owned=0;Navigable=Navigable;',@Direction,@ConnectorType," + traceabilityElement.SourceObjectId + "," +
                              traceabilityElement.TargetObjectId + ",'{" + newGuid + "}'";

            // A null direction or type is sent as an empty string, the same substitution
            // ConnectorExist uses when it looks connectors up.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@Direction", traceabilityElement.DirectionConnector ?? "" },
                { "@ConnectorType", traceabilityElement.TypeConnector ?? "" }
            };
                    
            // Example: AliasConnector "R1" adds the column StyleEx with the value "alias=R1".
            if (traceabilityElement.AliasConnector != null)
            {
                columnSQL += ",StyleEx";
                valueSQL += ",@StyleEx";
                parameters.Add("@StyleEx", "alias=" + traceabilityElement.AliasConnector);
            }

            if (traceabilityElement.NameConnector != null)
            {
                columnSQL += ",Name";
                valueSQL += ",@Name";
                parameters.Add("@Name", traceabilityElement.NameConnector);
            }

            if (traceabilityElement.NotesConnector != null)
            {
                columnSQL += ",Notes";
                valueSQL += ",@Notes";
                parameters.Add("@Notes", traceabilityElement.NotesConnector);
            }

            if (traceabilityElement.StereotypeConnector != null)
            {
                columnSQL += ",Stereotype";
                valueSQL += ",@Stereotype";
                parameters.Add("@Stereotype", traceabilityElement.StereotypeConnector);
            }

            // Closes both parenthesised lists; each optional column appended above added its value
            // at the same position.
            string mySQLQuery = columnSQL + ")" + valueSQL + ")";

            // Parameters carry only the text values; the numeric IDs and the GUID are already part
            // of the SQL string.
            dbm.ExecuteNonQueryWithParams(connection, mySQLQuery, parameters);

            cm.logger.log("DEBUG", "Start MakeConnectorElement: Connector created", 0);
            return newGuid;
        }

        /// <summary>
        /// Updates or inserts by property name. If the connector already has a tag named
        /// tagValue.Tag, its value is overwritten; otherwise a new tag row is inserted. Unlike
        /// MakeTagValueForConnector, the value is stored as given, without a leading space.
        /// </summary>
        private void UpdateTagValuesFromConnector(IDbConnection connection, int connectorObjID, TagValue tagValue)
        {
            cm.logger.log("DEBUG", "Start UpdateTaValuesFromConnector", 0);
            bool existTag = ExistTagInConnector(connectorObjID,tagValue.Tag,connection);
            string query = "";
            string type;
            Dictionary<string, object> parameters = new Dictionary<string, object> { };

            if (existTag)
            {
                query = "UPDATE t_connectortag SET Value = @value WHERE Property = @property AND ElementID = @connectorID";
                parameters = new Dictionary<string, object>
                {
                    { "@value", tagValue.Value },
                    { "@property", tagValue.Tag },
                    { "@connectorID", connectorObjID }
                };
                type = "update";
            }
            else
            {
                // Each new tag row gets a fresh uppercase GUID in braces, the same format used for
                // connectors.
                query = "INSERT INTO t_connectortag(ElementID,Property, VALUE, ea_guid) VALUES(@elementID, @property, @value,@ea_guid)";
                parameters = new Dictionary<string, object>
                {
                    { "@elementID", connectorObjID },
                    { "@property", tagValue.Tag },
                    { "@value", tagValue.Value },
                    { "@ea_guid", "{" + Guid.NewGuid().ToString("D").ToUpper() + "}" }
                };
                type = "created";
            }
        

            dbm.ExecuteNonQueryWithParams(connection, query, parameters);
            cm.logger.log("INFO", "UpdateTaValuesFromConnector: TagValue Connector " + type, 0);
        }

        /// <summary>
        /// Looks up the connector's numeric ID by GUID on every call, then inserts one tag row. The
        /// value is stored with a leading space, so "X" becomes " X" and null becomes " ". If
        /// GetConnectorID returns "" because no connector matched, int.Parse throws.
        /// </summary>
        private void MakeTagValueForConnector(IDbConnection connection, TagValue tagValue, string newGuid)
        {
            cm.logger.log("DEBUG", "Start MakeTagValueForConnector", 0);
            string connectorID = GetConnectorID(connection, newGuid);

            string mySQLQuery = "INSERT INTO t_connectortag(ElementID,Property, VALUE, ea_guid) VALUES(@elementID, @property, @value, @ea_guid)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@elementID", int.Parse(connectorID) },
                { "@property", tagValue.Tag ?? "" },
                { "@value", " " + tagValue.Value },
                { "@ea_guid", "{" + Guid.NewGuid().ToString("D").ToUpper() + "}" }
            };
            dbm.ExecuteNonQueryWithParams(connection, mySQLQuery, parameters);
            cm.logger.log("INFO", "MakeTagValueForConnector: tag value -> " + tagValue.Tag + " with value: " + tagValue.Value + " was created", 0);

        }

        /// <summary>
        /// Returns true when the connector has at least one tag row with that property. Errors are
        /// logged and rethrown as a new Exception, which ConnectorProcess's catch logs.
        /// </summary>
        private bool ExistTagInConnector( int connectorObjID, string tagName, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start ExistTagInConnector", 0);
            // The join against t_connector also requires the connector row itself to exist, not
            // just a tag row carrying that ElementID.
            string sqlText = "SELECT tct.ElementID FROM t_connector tc, t_connectortag tct" +
                             " WHERE tc.Connector_ID = tct.ElementID" +
                             " AND tc.Connector_ID =" + connectorObjID +" AND tct.Property = @property";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@property", tagName ?? "" }
            };
            IDataReader reader = dbm.ExecuteQueryWithParams(connection, sqlText, parameters);
            bool existTag = false;
            try
            {
                if (reader != null)
                {
                    // A single Read answers the question, since only existence matters, not the
                    // count.
                    existTag = reader.Read();
                }
                reader.Close();
                cm.logger.log("DEBUG", "ExistTagInConnector: close datareader", 0);

                return existTag;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "ExistTagInConnector: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
                throw new Exception();
            }
        }

        /// <summary>
        /// Finds an object of the given type and stereotype that carries the tag as an exact
        /// property/value pair. Returns 0 when none match. Null tag, value, type or stereotype are
        /// bound unchanged, unlike GetObjIdFromTags, which substitutes empty strings.
        /// </summary>
        private int GetObjIdFromTagsAndType(TagValue tagVal, string objectType, string stereotype, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetObjIdFromTagsAndType", 0);
            int objectID = 0;
            string query = @"
                                    SELECT ot.Object_ID
                                    FROM t_object ot
                                    JOIN t_objectproperties op ON ot.Object_ID = op.Object_ID
                                    WHERE ot.Object_Type = @Object_Type
                                    AND ot.Stereotype = @Stereotype
                                    AND op.property = @Property
                                    AND op.value = @Value";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"@Object_Type", objectType },
                {"@Stereotype", stereotype},
                {"@Property", tagVal.Tag},
                {"@Value", tagVal.Value }


            };
            IDataReader reader = dbm.ExecuteQueryWithParams(connection, query, parameters);

            try
            {

                if (reader != null)
                {

                    while (reader.Read())
                    {
                        // The loop overwrites on each row, so with several matches the ID from the
                        // last row read is returned, and the query sets no order.
                        objectID = reader.GetInt32(0);
                        cm.logger.log("INFO", "GetObjIdFromTagsAndType: Found element with object_Type:" + objectType + " - stereotype: " + stereotype + " and  id: "
                               + tagVal.Tag + ":" + tagVal.Value, 0);

                    }
                }

                // 0 is the not-found result that ConnectorProcess and MoveChildProcess test for.
                if (objectID == 0)
                {
                    cm.logger.log("INFO", "GetObjIdFromTagsAndType:The element with object_Type:" + objectType + " - stereotype: " + stereotype + "" +
                        " and  id: " + tagVal.Tag + ":" + tagVal.Value + " was not found", 0);
                }
                reader.Close();
                cm.logger.log("INFO", "GetObjIdFromTagsAndType: close datareader", 0);
                return objectID;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GetObjIdFromTagsAndType: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
                throw new Exception();
            }

        }

        /// <summary>
        /// Finds any object, of any type, whose properties include the exact tag key and value.
        /// Returns 0 when nothing matches; with several matches the last row read wins.
        /// </summary>
        private int GetObjIdFromTags(TagValue tagVal, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start GetObjIdFromTags", 0);
            string tagKey = tagVal.Tag;
            string tagValue = tagVal.Value;
            int objectID = 0;
  
            string sqlText = "SELECT o.Object_ID as objID FROM t_object o, t_objectproperties op1 WHERE o.Object_ID = op1.Object_ID AND op1.Property = @Property AND op1.Value = @Value";

            // A null key or value becomes an empty string, so the query searches for an empty
            // property or value instead of binding null.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"@Property", tagKey ?? ""},
                {"@Value", tagValue ?? ""}
            };

            IDataReader reader = dbm.ExecuteQueryWithParams(connection, sqlText, parameters);

            try
            {

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        objectID = reader.GetInt32(0);
                        cm.logger.log("INFO", "GetObjIdFromTags: Found element with id: " + tagKey + ":" + tagValue, 0);
                    }
                }

                if (objectID == 0)
                {
                    cm.logger.log("INFO", "GetObjIdFromTags: The element with id: " + tagKey + ":" + tagValue + " was not found", 0);
                }
                reader.Close();
                cm.logger.log("DEBUG", "GetObjIdFromTags: close datareader", 0);

                return objectID;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GetObjIdFromTags: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
                throw new Exception();
            }
        }

        /// <summary>
        /// Returns the Connector_ID, as a string, of the connector stored with this GUID. Returns
        /// "" when no row matches or the read fails, because unlike the other lookups the error is
        /// logged and not rethrown.
        /// </summary>
        private string GetConnectorID(IDbConnection connection, string guid)
        {
            cm.logger.log("DEBUG", "Start GetConnectorID", 0);
            // Stored GUIDs carry braces, so the bare GUID from MakeConnectorElement is wrapped to
            // match.
            string sqlText = "SELECT tc.Connector_ID connectorID FROM t_connector tc WHERE tc.ea_guid = @guid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@guid", "{" + guid + "}" }
            };
            IDataReader reader = dbm.ExecuteQueryWithParams(connection, sqlText, parameters);
            string connectorID = "";

            try
            {

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        // The ID is converted to a string whatever numeric type the provider
                        // returns; MakeTagValueForConnector parses it back with int.Parse.
                        connectorID = reader.GetValue(reader.GetOrdinal("connectorID")).ToString();
                    }
                }
                reader.Close();
                cm.logger.log("DEBUG", "GetConnectorID: close datareader", 0);

            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GetConnectorID: " + e.Message + " | " + e.StackTrace +  " [ " + e.GetType().ToString() + "]" , 0);
            }
            return connectorID;
        }

        /// <summary>
        /// Returns the Package_ID of the object, or 0 when no row matches. The (int) unbox requires
        /// the column to come back as Int32.
        /// </summary>
        private int GetPackageIdFromObjId(int objectId, IDbConnection connection)
        {
            cm.logger.log("DEBUG", " Start GetPackageIdFromObjId", 0);
            string sqlText = "SELECT tp.Package_ID packageID FROM t_object tp WHERE tp.Object_ID =" + objectId;
            int packageId = 0;
            IDataReader reader = dbm.ExecuteQuery(connection, sqlText);

            try
            {

                if (reader != null)
                {
                    while (reader.Read())
                    {
                        packageId = (int)reader.GetValue(reader.GetOrdinal("packageID"));
                    }
                }
                reader.Close();
                cm.logger.log("DEBUG", "GetPackageIdFromObjId: close datareader", 0);
                return packageId;
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "GetPackageIdFromObjId: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
                throw new Exception();
            }
        }


        /// <summary>
        /// Matches an existing connector on type, direction and exact start and end IDs. Stereotype
        /// is compared only when the message has one, so without it a connector of any stereotype
        /// between the same objects matches. Returns the last matching Connector_ID, or 0.
        /// </summary>
        private int ConnectorExist(TraceabilityElement traceElement,IDbConnection connection)
        {
            cm.logger.log("DEBUG", "Start ConnectorExist-TAMA", 0);
            string sqlText = "SELECT tc.Connector_ID as ConnectorId FROM t_connector tc WHERE tc.Connector_Type = @ConnectorType" +
                             " AND tc.Direction = @Direction" +
                                   " AND tc.Start_Object_ID =" + traceElement.SourceObjectId + " AND tc.End_Object_ID =" + traceElement.TargetObjectId
                                   + (traceElement.StereotypeConnector != null ? " AND tc.Stereotype = @Stereotype" : "");

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@ConnectorType", traceElement.TypeConnector ?? "" },
                { "@Direction", traceElement.DirectionConnector ?? "" }
            };
            // The parameter is added only when the clause above references it, which keeps the SQL
            // and the parameter set in step.
            if (traceElement.StereotypeConnector != null)
            {
                parameters.Add("@Stereotype", traceElement.StereotypeConnector);
            }


            IDataReader reader = dbm.ExecuteQueryWithParams(connection, sqlText, parameters);
            int connectorID = 0;

            try
            {

                if (reader != null)
                {

                    while (reader.Read())
                    {
                        connectorID = reader.GetInt32(0);
                        cm.logger.log("INFO", "ConnectorExist: Connector with type:" + traceElement.TypeConnector + ", Stereotype:" +
                          traceElement.StereotypeConnector + " and directrion:" + traceElement.DirectionConnector + " found", 0);

                    }
                    // Still 0 here means the reader returned no rows.
                    if (connectorID == 0)
                    {
                        cm.logger.log("INFO", "ConnectorExist: Connector with type:" + traceElement.TypeConnector + ", Stereotype:" +
                          traceElement.StereotypeConnector + " and directrion:" + traceElement.DirectionConnector + " not found", 0);

                    }

                    reader.Close();
                    cm.logger.log("DEBUG", "ConnectorExist: close datareader", 0);

                    return connectorID;
                }
                else
                {
                    cm.logger.log("INFO", "ConnectorExist: Connector with type:" + traceElement.TypeConnector + ", Stereotype:" +
                         traceElement.StereotypeConnector + " and directrion:" + traceElement.DirectionConnector + " not found", 0);

                    reader.Close();
                    cm.logger.log("DEBUG", "ConnectorExist: close datareader", 0);
                    return connectorID;
                }


            }

            catch (Exception e)
            {
                // Closes the reader, then logs and rethrows a new Exception for ConnectorProcess's
                // catch to log.
                reader.Close();
                cm.logger.log("DEBUG", "ConnectorExist: close datareader", 0);
                cm.logger.log("ERROR", "ConnectorExist: " + e.Message + " | " + e.StackTrace +  " [ " + e.GetType().ToString() + "]", 0);
                throw new Exception();
            }

        }
    }

}
