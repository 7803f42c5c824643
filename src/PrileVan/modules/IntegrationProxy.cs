/*
 * Consumes RabbitMQ requests from the sync proxy queue and answers them from the modelling
 * database tables t_object, t_objectproperties and t_connector. Reader decodes each JSON message
 * into SyncParameters and branches on its MessageType. GET_PARAMETERS looks up the matching object
 * ids, builds one SyncConfiguration or SecurityConfiguration per id, and publishes each as JSON
 * with the caller's routing key. SET_EXECUTION_TIME writes one property value back. One database
 * connection is opened per message and passed through every helper, which all run their queries on
 * it before it is closed.
 */
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using PrileVan.core;
using PrileVan.model;
using System.ServiceProcess;
using System.Linq;
using System.Timers;
using System.ComponentModel.Design;
using System.Data.SqlTypes;

namespace PrileVan.modules
{
    /// <summary>
    /// Holds the shared config, broker and database managers; every method uses them and keeps no
    /// other per-message state.
    /// </summary>
    class IntegrationProxy
    {
        /// <summary>
        /// Supplies the logger and the database connection string and queue name that Reader uses.
        /// </summary>
        ConfigManager cm;
        RabbitManager rbMQ;
        DatabaseManager dbm;
        // Update stereotypes names when a new product is created, and entra id security config is required
        private static readonly HashSet<string> _entraIdElementsConfigStereotypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "All users of AD group", "Ignore EA group", "Ignore EA user", "Ignore EA user group" };

        /// <summary>
        /// The ConfigManager arrives by ref but only the reference is stored, so later reassignment
        /// of the caller's variable is not seen here.
        /// </summary>
        public IntegrationProxy(ref ConfigManager cm, RabbitManager rbMQ, DatabaseManager dbm)
        {
            this.cm = cm;
            this.rbMQ = rbMQ;
            this.dbm = dbm;
        }

        #region SyncProxy
        /// <summary>
        /// The Received handler is attached before BasicConsume so no delivery can arrive without a
        /// handler.
        /// </summary>
        public void Reader()
        {
            rbMQ.consumerSyncProxy.Received += (model, msj) =>
            {
                cm.logger.log("INFO", "SQLConnection Module Or IntegrationProxy - Rabbit Received", 0);
                byte[] body = msj.Body.ToArray();
                IDbConnection connection = null;
                try
                {
                    string message = Encoding.UTF8.GetString(body);
                    connection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                    
                    // Deserializar el JSON recibido
                    SyncParameters modelElement = JsonConvert.DeserializeObject<SyncParameters>(message);
                    
                    // Any other MessageType falls through both branches and only opens and closes
                    // the connection.
                    if (modelElement.MessageType == Message.Mode.GET_PARAMETERS)
                    {
                       // Generar lista de todos los objectids para el stereotype en cuestión
                        cm.logger.log("DEBUG", "SyncProxyReader - MessageType:0", 0);
                        // An empty list means no Class element with this stereotype carries the
                        // given tag value, so nothing is published.
                        List<int> objectIdList = GetActiveGuids(modelElement, connection);

                        if (objectIdList.Count > 0)
                        {
                            // Stereotypes in the case-insensitive set are sent as
                            // SecurityConfiguration with their child ports read directly, and all
                            // others as SyncConfiguration with port-to-port connections.
                            if (!_entraIdElementsConfigStereotypes.Contains(modelElement.Stereotype))
								SendElementsToRabbit(objectIdList, modelElement, connection, modelElement);
							else
								SendEntraIdElementsToRabbit(objectIdList, modelElement, connection, modelElement);
						}
						else
						{
							cm.logger.log("INFO", "There are not active elements with stereotype: " + modelElement.Stereotype, 0);
						}
					}
					else if (modelElement.MessageType == Message.Mode.SET_EXECUTION_TIME) // Para guardar el tiempo que tarda el HubModule en ejecutarse
					{
						cm.logger.log("DEBUG", "SyncProxyReader - MessageType:2", 0);
						// Only rows that already exist for this property and object are changed;
						// if none match, nothing is inserted.
						string sql = "UPDATE t_objectproperties SET Value = @tagValue WHERE Property = @tagName AND Object_ID = @objectId";
						Dictionary<string, object> parameters = new Dictionary<string, object>
						{
							{ "@tagValue", modelElement.TagValue},
							{ "@tagName", modelElement.TagName},
							{ "@objectId", modelElement.ObjectID}
						};
						dbm.ExecuteNonQueryWithParams(connection, sql, parameters);
						cm.logger.log("INFO", "Update: " + modelElement.TagName + " = " + modelElement.TagValue+", for element wit objectID: "+ modelElement.ObjectID.ToString(), 0);
					}
					// The success path closes through the manager, and the catch below closes
					// directly, so the connection is released either way.
					dbm.CloseConnection(connection);
                }
                catch (Exception e)
                {
                    cm.logger.log("ERROR", "SyncProxyReader-Exception receiving message from Integration queue: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
                    // The null check covers a failure thrown before GetDatabaseConnection
                    // returned.
                    connection?.Close();
                }
            };

            // The second argument turns on automatic acknowledgement, so a message counts as
            // handled on delivery even if processing later throws.
            rbMQ.readChannelSyncProxy.BasicConsume(cm.MQ_SYNCPROXY_QUEUE_NAME, true, rbMQ.consumerSyncProxy);
        }

        /// <summary>
        /// Returns the Object_ID of each Class element whose stereotype matches and that has a
        /// property row equal to the requested tag name and value. For example, stereotype S, tag
        /// State and value On returns the ids of S classes tagged State=On.
        /// </summary>
        private List<int> GetActiveGuids(SyncParameters modelElement, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "GetActiveGuids start ", 0);

            //Obtener parámetros del mensaje recibido
            string stereotype = modelElement.Stereotype;
            string tagName = modelElement.TagName;
            string tagValue = modelElement.TagValue;

			//Obtener el Object_ID (primary key) para un stereotype concreto que es "Active" (tag=Value) y es de tipo "Class"
            string query = "SELECT e.Object_ID FROM t_object e,t_objectproperties tv1 WHERE e.Stereotype = @stereotype AND e.Object_Type = 'Class' AND tv1.Object_ID = e.Object_ID AND tv1.Property = @tagName AND tv1.Value = @tagValue";
            // Null message fields are sent as empty strings, which then match only rows whose
            // stored value is empty.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@stereotype", stereotype ?? "" },
                { "@tagName", tagName ?? "" },
                { "@tagValue", tagValue ?? "" }
            };

			IDataReader reader = dbm.ExecuteQueryWithParams(connection, query, parameters);
            List<int> objectIdList = new List<int>();
            // A null reader yields an empty list, which the caller treats the same as no match.
            if (reader != null)
            {
                while (reader.Read())
                {
                    objectIdList.Add(reader.GetInt32(0));
                }
                reader.Close();
                cm.logger.log("DEBUG", "Data reader as closed", 0);
                cm.logger.log("INFO", "GetActiveGuids: " + objectIdList.Count.ToString() + " elements with stereotype:" + stereotype + " were found", 0);
            }
            return objectIdList;
        }

        /// <summary>
        /// Publishes one SyncConfiguration per object id. A single instance is refilled on each
        /// pass and serialized before the next pass, so each message carries only its own element's
        /// data. An exception stops the loop, and ids after the failing one are not sent.
        /// </summary>
        private void SendElementsToRabbit(List<int> objectIdList, SyncParameters modelElement, IDbConnection connection, SyncParameters paramElement)
        {
            cm.logger.log("DEBUG", "SendElementsToRabbit start ", 0);
            SyncConfiguration syncConfigurationElement = new SyncConfiguration();

            string routingKey = paramElement.RoutingKey;
            string queue = paramElement.QueueName;
            string productResult = paramElement.ProductName;
            
            try
            {
                // The query, the tag values and both connection lists are rebuilt for each
                // element, so no results carry over between messages.
                foreach (int objectId in objectIdList)   // Enviar cada elemento en un mensaje diferente
                {
					// Llenamos lista de attributeConnections y tagValueConnections (una por cada PortRule)
					List<SyncConfiguration.Connection> attributeConnections = new List<SyncConfiguration.Connection>();
					List<SyncConfiguration.Connection> tagValueConnections = new List<SyncConfiguration.Connection>();
					// Produces "SELECT o.ea_guid FROM t_object o WHERE o.Object_ID =<id>", so
					// parentGuid is the element's own guid.
					List<string> columns = new List<string>() { "ea_guid" }; //Esto no soporta obtener todos los valores del modelElement

					string query = MakeDynamicQuery(columns, objectId);
					string parentGuid = GetParentGuid(query, connection);

					// Comprobamos si existen valores del objeto en t_objectproperties y los añadimos a la lista tagValues
					Dictionary<string, string> tagValues = GetObjectTagValues(objectId, dbm, connection);
					string stereotype = modelElement.Stereotype;
					// With no port rules both connection lists stay empty rather than null.
					if (modelElement.PortRules.Count>0)
					{
						string sourceType = "Port";
						string targetType = "Port";
						// Rule 0 builds attributeConnections and rule 1 builds
						// tagValueConnections. With only one rule, index 1 throws inside
						// MakeConnectionElements, which logs and returns null, so
						// TagValueConnections is then null.
						attributeConnections = MakeConnectionElements(modelElement, sourceType, targetType, objectId, connection, 0);
						tagValueConnections = MakeConnectionElements(modelElement, sourceType, targetType, objectId, connection, 1);
					} 
					else 
					{
						cm.logger.log("DEBUG", "There are not PortRules for element with stereotype: " + modelElement.Stereotype + ". No connection elements will be sent", 0);
					}
									
					syncConfigurationElement.Guid = parentGuid;
					syncConfigurationElement.ObjectID = objectId;
					syncConfigurationElement.Stereotype = stereotype;
					syncConfigurationElement.TagValues = tagValues;
					syncConfigurationElement.AttributeConnections = attributeConnections;
					syncConfigurationElement.TagValueConnections = tagValueConnections;
					syncConfigurationElement.MessageType = Message.Mode.GET_PARAMETERS_RESULT;
                    // Enviar a la cola de retorno
                    IModel channel = rbMQ.MakeRabbitPublishChannel(productResult);
                    // A new publish channel is requested from the manager for each element, keyed
                    // by the product name in the request.
                    SendToRabbitSyncConfigutationElement(syncConfigurationElement, routingKey, channel, queue);

				}
            }
			catch (Exception e)
			{
				cm.logger.log("ERROR", "SendElementsToRabbit-Exception: " + e, 0);
			}
		}
		/// <summary>
		/// Publishes one SecurityConfiguration per object id, reusing a single instance in the same
		/// way as SendElementsToRabbit. Name and guid come from the element's own t_object row.
		/// </summary>
		private void SendEntraIdElementsToRabbit(List<int> objectIdList, SyncParameters modelElement, IDbConnection connection, SyncParameters paramElement)
        {
            cm.logger.log("DEBUG", "SendEntraIdElementsToRabbit start ", 0);
            SecurityConfiguration securityConfigurationElement = new SecurityConfiguration();

            string routingKey = paramElement.RoutingKey;
            string queue = paramElement.QueueName;
            string productResult = paramElement.ProductName;
            
            try
            {
                foreach (int objectId in objectIdList)   // Enviar cada elemento en un mensaje diferente
                {
                    // Both values stay empty strings when no row is found or the lookup throws.
                    var (nameFromParent, guidFromParent) = GetParentNameAndGuid(objectId, connection);
                    Dictionary<string, string> tagValues = GetObjectTagValues(objectId, dbm, connection);
                    
                    string stereotype = modelElement.Stereotype;

					List<Port> ports = new List<Port>();
					if (modelElement.PortRules.Count>0)
					{
						// Port rules only gate this lookup; their contents are not read, and every
						// direct child of the element becomes a port.
						ports = GetPortsFromAllUsersOfADGroupConfigElement(objectId, connection);
					} 
					else 
					{
						cm.logger.log("DEBUG", "There are not PortRules for element with stereotype: " + modelElement.Stereotype, 0);
					}
                    
                    // If the port lookup failed, Ports is null here rather than an empty list.
                    securityConfigurationElement.Name = nameFromParent;
                    securityConfigurationElement.Guid = guidFromParent;
                    securityConfigurationElement.ObjectID = objectId;
                    securityConfigurationElement.Stereotype = stereotype;
                    securityConfigurationElement.TagValues = tagValues;
                    securityConfigurationElement.Ports = ports;
                    securityConfigurationElement.MessageType = Message.Mode.GET_PARAMETERS_RESULT;
                    // Enviar a la cola de retorno
                    IModel channel = rbMQ.MakeRabbitPublishChannel(productResult);
                    SendToRabbitSecurityConfigurationElement(securityConfigurationElement, routingKey, channel, queue);
                }
            }
            catch (Exception e)
			{
				cm.logger.log("ERROR", "SendEntraIdElementsToRabbit-Exception: " + e, 0);
			}
		}

        /// <summary>
        /// Serializes the whole configuration to JSON and publishes it on the given channel. The
        /// queue argument is not passed on, so routing depends only on the routing key.
        /// </summary>
        private void SendToRabbitSyncConfigutationElement(SyncConfiguration syncConfiguration, string routingKey, IModel channel, string queue)
		{
			string message = JsonConvert.SerializeObject(syncConfiguration);
			rbMQ.Publish(message, routingKey, channel);
			cm.logger.log("INFO", "Element with stereotype: " + syncConfiguration.Stereotype + " was sent", 0);
		}

        /// <summary>
        /// Serializes the security configuration and publishes it the same way, logging name,
        /// stereotype and guid for tracing.
        /// </summary>
        private void SendToRabbitSecurityConfigurationElement(SecurityConfiguration securityConfiguration, string routingKey, IModel channel, string queue)
        {
            string message = JsonConvert.SerializeObject(securityConfiguration);
            rbMQ.Publish(message, routingKey, channel);
            cm.logger.log("INFO", "Element with name '" + securityConfiguration.Name + "' - stereotype: '" + securityConfiguration.Stereotype + "' - and guid : '" + securityConfiguration.Guid + "' was sent", 0);
        }

        /// <summary>
        /// Builds one Connection per related child pair found under the parent, using the port rule
        /// at indexChild for the source and target stereotypes. On any exception it returns null
        /// instead of a partial list.
        /// </summary>
        private List<SyncConfiguration.Connection> MakeConnectionElements(SyncParameters modelElement, string sourceType, string targetType, int objId, IDbConnection connection, int indexChild)
		{
			cm.logger.log("DEBUG", "MakeConnectionElements start ", 0);
			List<SyncConfiguration.Connection> connections = new List<SyncConfiguration.Connection>();

			try
			{
				// Needs PortRules to hold an entry at indexChild; a shorter list throws and is
				// handled by the catch below.
				string sourceStereotype = modelElement.PortRules[indexChild].StereotypeSource;
				string targetStereotype = modelElement.PortRules[indexChild].StereotypeTarget;
				string parentStereotype = modelElement.Stereotype;
				//Get objecsIds of source target elements for a element(group) with given stereotypes and relation 
				List<List<int>> objIdChildren = GetObjIdsRelationChildren(sourceStereotype, targetStereotype, parentStereotype, sourceType, targetType, objId, connection);
				// Ahora por cada elemento tenemos que crear una conexión con source y target como port
				
				foreach (List<int> objIdPair in objIdChildren)
				{
					// Each pair is ordered as source first and target second, matching the column
					// order of GetObjIdsRelationChildren.
					int objIdSource = objIdPair[0];
					Port portSource = MakePortElement(objIdSource, connection, sourceStereotype);
					int objIdTarget = objIdPair[1];
					Port portTarget = MakePortElement(objIdTarget,connection, targetStereotype);
					// Creamos conexion con los ports de target y source
					SyncConfiguration.Connection portConnection = new SyncConfiguration.Connection { Source = portSource, Target = portTarget };
					connections.Add(portConnection);
				}
				// A parent with no connected child pairs gives an empty list.
				return connections;
			} 
			catch (Exception e)
			{
				cm.logger.log("ERROR", "MakePortElement-Exception :" + e, 0);
				return null;
			}
		}

		/// <summary>
		/// Reads every t_object row whose ParentID is the given element, with no stereotype filter,
		/// and maps each to a Port. Tag values are not loaded for these ports. Returns null if the
		/// query throws.
		/// </summary>
		private List<Port> GetPortsFromAllUsersOfADGroupConfigElement(int parentObjID, IDbConnection connection)
        {
            cm.logger.log("DEBUG", "GetPortsFromAllUsersOfADGroupConfigElement start ", 0);

			try
			{
				// The parent id is bound as a parameter, so only direct children are read and
				// grandchildren are not.
				string sql = "SELECT Name, Stereotype, Object_ID, ea_guid FROM t_object WHERE ParentID = @parentId";
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "@parentId", parentObjID}
                };
                
                List<Port> ports = new List<Port>();
                
                // The using block disposes the reader even when the mapping below throws.
                using (IDataReader reader = dbm.ExecuteQueryWithParams(connection, sql, parameters))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // A null Name, Stereotype or ea_guid becomes null through the as cast,
                            // and a null Object_ID becomes 0.
                            Port port = new Port
                            {
                                Name = reader["Name"] as string,
                                ObjectID = reader["Object_ID"] == DBNull.Value ? 0 : Convert.ToInt32(reader["Object_ID"]),
                                Stereotype = reader["Stereotype"] as string,
                                Guid = reader["ea_guid"] as string,
                            };
                            ports.Add(port);
                        }
                        cm.logger.log("DEBUG", "Data reader as closed", 0);
           			}
                }
                
                cm.logger.log("DEBUG", $"Get {ports.Count} ports for element with object_ID =  {parentObjID} ", 0);
				return ports;
			}
			catch (Exception e)
			{
				cm.logger.log("ERROR", "GetPortsFromAllUsersOfADGroupConfigElement-Exception :" + e, 0);
				return null;
			}
		}

		/// <summary>
		/// Loads a child element as a Port with its name, guid and every tag value, and sets the
		/// stereotype passed in. Returns null if the lookup throws.
		/// </summary>
		private Port  MakePortElement(int ObjectId, IDbConnection connection, string stereotype)
		{
			cm.logger.log("DEBUG", "MakePortElement start ", 0);

			try
			{
				// The single entry holds two columns and produces "SELECT o.Name, ea_guid FROM
				// t_object o WHERE o.Object_ID =<id>"; the unprefixed ea_guid resolves because
				// only t_object is queried.
				List<string> columns = new List<string>() { "Name, ea_guid" }; //Esto no soporta obtener todos los valores del modelElement
				Port port = new Port();
			
				string query = MakeDynamicQuery(columns, ObjectId);
				List<string> childValues = GetChildValues(query, connection);
				Dictionary<string, string> tagValues = GetObjectTagValues(ObjectId, dbm, connection);
				
				// Expects the two values of one row in the order Name then guid. If no row exists
				// the list is empty, indexing throws and the method returns null.
				port.Name = childValues [0];
				port.Guid = childValues [1];
				port.ObjectID = ObjectId;
				port.Stereotype = stereotype;
				port.TagValues = tagValues;

				return port;

			} catch (Exception e)
			{
				cm.logger.log("ERROR", "MakePortElement-Exception :" + e, 0);
				return null;
			}
		}

		/// <summary>
		/// Returns columns 0 and 1 of each row in turn, so one row gives [Name, guid] and two rows
		/// give four entries. A null column makes GetString throw, and the values collected before
		/// that point are returned.
		/// </summary>
		private List<string> GetChildValues(string query, IDbConnection connection)
		{
			cm.logger.log("DEBUG", "GetChildValues start ", 0);
			List<string> children = new List<string>();

			try
			{
				IDataReader reader = dbm.ExecuteQuery(connection, query);
				if (reader != null)
				{
					while (reader.Read())
					{
						// Both columns are read as strings, so the query must select text columns
						// in these two positions.
						children.Add(reader.GetString(0));
						children.Add(reader.GetString(1));
					}
				}

				if (!reader.IsClosed)
				{
					reader.Close();
				}
			} 
			catch (Exception ex)
			{
				cm.logger.log("ERROR", "GetChildValues exception: " + ex.StackTrace, 0);
			}
			// An empty list means no row matched or the read failed before the first row.
			return children;
		}

		/// <summary>
		/// Returns the first column of the last row read, or an empty string when no row matched or
		/// the read failed.
		/// </summary>
		private string GetParentGuid(string query, IDbConnection connection)
		{
			cm.logger.log("DEBUG", "GetParentGuid start ", 0);
			string Guid = "";

			try
			{
				IDataReader reader = dbm.ExecuteQuery(connection, query);
				if (reader != null)
				{
					// Object_ID is unique, so normally at most one row is read here.
					while (reader.Read())
					{
						Guid = reader.GetString(0);
						cm.logger.log("DEBUG", "GetParentGuid Guid is: " + Guid, 0);
					}
				}

				if (!reader.IsClosed)
				{
					reader.Close();
				}
			} 
			catch (Exception ex)
			{
				cm.logger.log("ERROR", "GetParentGuid exception: " + ex.StackTrace, 0);
			}
			// Callers cannot tell a missing element from a failed read, because both give an empty
			// string.
			return Guid;
		}
        
        /// <summary>
        /// Reads Name and ea_guid for one Object_ID and returns them as a tuple. Both stay empty
        /// strings when nothing matches or the query throws.
        /// </summary>
        private (string name, string guid) GetParentNameAndGuid(int objId, IDbConnection connection)
        {
			cm.logger.log("DEBUG", "GetParentNameAndGuid start ", 0);
            string name = "";
            string guid = "";
			
            string sql = "SELECT Name, ea_guid FROM t_object WHERE Object_ID = @objID";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "@objID", objId }
            };
			
			try
			{
				IDataReader reader = dbm.ExecuteQueryWithParams(connection, sql, parameters);
				if (reader != null)
				{
					while (reader.Read())
					{
						// A database null comes back as DBNull, which the as cast turns into null
						// rather than an empty string.
						name = reader["Name"] as string;
						guid = reader["ea_guid"] as string;
						cm.logger.log("DEBUG", $": The name:{name} and ea_guid {guid} of the element with object_ID: {objId} were obtained", 0);
					}
				}

				if (!reader.IsClosed)
				{
					reader.Close();
				}
			} 
			catch (Exception ex)
			{
				cm.logger.log("ERROR", "GetParentNameAndGuid exception: " + ex.StackTrace, 0);
			}
			return (name, guid);
		}

		/// <summary>
		/// Joins the given column texts into a SELECT on t_object for one Object_ID, putting "o."
		/// before each entry. For example {"ea_guid"} and 42 give "SELECT o.ea_guid FROM t_object o
		/// WHERE o.Object_ID =42".
		/// </summary>
		private string MakeDynamicQuery(List<string> columnValues, int objID)
		{
			cm.logger.log("DEBUG", "MakeDynamicQuery start", 0);

			string selection = "SELECT ";
			foreach (string st in columnValues)
			{
				selection = selection + "o." + st + ", ";
			}
			// Removes the trailing ", " left by the loop.
			selection = selection.Substring(0, selection.Length - 2);
			// The id is an int, so its text holds only digits and an optional minus sign.
			selection = selection + " FROM t_object o WHERE o.Object_ID =" + objID.ToString();
			return selection;
		}

		/// <summary>
		/// Maps each property name of the object to its value and reads all of an element's tags in
		/// one query. Uses the dbm argument rather than the field.
		/// </summary>
		private Dictionary<string, string> GetObjectTagValues(int ObjectID, DatabaseManager dbm, IDbConnection con)
		{
			cm.logger.log("DEBUG", "GetObjectTagValues start ", 0);
			Dictionary<string, string> objectTagValues = new Dictionary<string, string>();
			try
			{
				// The Notes column is read as well, because long values are kept there instead of
				// in Value.
				string otvQuery = "SELECT Property,Value,Notes FROM t_objectproperties WHERE Object_ID = " + ObjectID.ToString();
				IDataReader otvReader = dbm.ExecuteQuery(con, otvQuery);
				if (otvReader != null)
				{
					while (otvReader.Read())
					{
						string tagName = otvReader.GetString(0);
						string tagValue = otvReader.IsDBNull(1) ? null : otvReader.GetString(1);
						string tagValueMemo = otvReader.IsDBNull(2) ? null : otvReader.GetString(2);
						cm.logger.log("DEBUG", "getObjectTagValues[" + ObjectID.ToString() + "]: [" + tagName + "]=" + tagValue + "-" + tagValueMemo, 0);
						// A Value of "<memo>" means the real text is in Notes. A repeated property
						// name makes Add throw, and the dictionary built so far is returned.
						if (tagValue != null && tagValue.Equals("<memo>"))
						{ objectTagValues.Add(tagName, tagValueMemo); }
						else { objectTagValues.Add(tagName, tagValue); }
					}
				}

				if (!otvReader.IsClosed)
				{
					otvReader.Close();
				}
			}
			catch (Exception ex)
			{
				cm.logger.log("ERROR", "getObjectTagValues exception: " + ex.StackTrace, 0);
			}
			return objectTagValues;
		}

		/// <summary>
		/// Returns [sourceId, targetId] pairs of children of parentObjID that match the source and
		/// target stereotype and type and are linked by a connector in either direction. The parent
		/// must also carry parentStereotype.
		/// </summary>
		private List<List<int>> GetObjIdsRelationChildren(string sourceStereotype, string targetStereotype, string parentStereotype, string sourceType, string targetType, int parentObjID, IDbConnection connection)
		{
			cm.logger.log("DEBUG", "GetObjIdsRelationChildren start ", 0);

			//Get children of a parent element given the stereotypes, relation between object types, parent id
			string query = "SELECT o.Object_ID, o2.Object_ID FROM t_object o,t_object o2, t_object o3, t_connector c WHERE o.Stereotype = @sourceStereotype AND o2.Stereotype = @targetStereotype AND o3.Stereotype = @parentStereotype AND o.Object_Type = @sourceType AND o2.Object_Type = @targetType AND o3.Object_ID = o.ParentID AND o3.Object_ID = o2.ParentID AND o3.Object_ID = " + parentObjID.ToString() + " AND((c.Start_Object_ID = o.Object_ID AND c.End_Object_ID = o2.Object_ID) OR (c.Start_Object_ID = o2.Object_ID AND c.End_Object_ID = o.Object_ID)) ";
			// Stereotypes and types are bound as parameters, while the integer parent id is
			// written into the SQL text.
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "@sourceStereotype", sourceStereotype ?? "" },
				{ "@targetStereotype", targetStereotype ?? "" },
				{ "@parentStereotype", parentStereotype ?? "" },
				{ "@sourceType", sourceType ?? "" },
				{ "@targetType", targetType ?? "" }
			};
			
			// Each matching connector yields its own row, so two connectors between the same ports
			// give two identical pairs.
			IDataReader reader = dbm.ExecuteQueryWithParams(connection, query, parameters);
			List<List<int>> objIdPairs = new List<List<int>>();
			
			if (reader != null)
			{
				while (reader.Read())
				{
					// A fresh two-element list is built per row; index 0 holds the source id and
					// index 1 the target id.
					List<int> objIdPair = new List<int>();
					objIdPair.Add(reader.GetInt32(0));
					objIdPair.Add(reader.GetInt32(1));
					objIdPairs.Add(objIdPair);
				}
				reader.Close();
				cm.logger.log("DEBUG", "Data reader as closed", 0);
				cm.logger.log("INFO", "GetActiveGuids: " + objIdPairs.Count.ToString() + " tag values found for relation between " + sourceType + " and " + targetStereotype + "for parent element:" + parentStereotype, 0);
			}
			return objIdPairs;
		}
		#endregion
	}
}
