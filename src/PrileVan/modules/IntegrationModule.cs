/*
 * Takes element messages from the integration RabbitMQ queue and applies each one to the EA model.
 * Reader attaches the handler and then starts consuming with auto-acknowledge. For each message it
 * looks up matching elements and the target package by its root GUID and path. If the package is
 * not found, it only logs the problem. Otherwise it creates an element through OSLC when there is
 * no match, then syncs attributes and tags on each matched element and moves it into the target
 * package if it is elsewhere.
 */
using PrileVan.core;
using PrileVan.model;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace PrileVan.modules
{
	class IntegrationModule
	{
		private readonly ConfigManager cm;
		private readonly EAManager ea;
		private readonly RabbitManager rbMQ;
		private readonly DatabaseManager dbm;
		private readonly OSLCManager oSLCm;
		public IntegrationModule(ref ConfigManager cm, EAManager ea, DatabaseManager dbm, RabbitManager rbMQ, OSLCManager oSLCm)
		{
			this.cm = cm;
			this.ea = ea;
			this.rbMQ = rbMQ;
			this.dbm = dbm;
			this.oSLCm = oSLCm;
		}

		public void Reader()
		{
			rbMQ.consumerInt.Received += (model, msj) =>
			{
				byte[] body = msj.Body.ToArray();
				IDbConnection connection = null;
				try
				{
					string messageBody = Encoding.UTF8.GetString(body);
					connection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);

					cm.logger.log("INFO", "IntegrationModule - open connection", 0);
					Element elementFromMsg = JsonConvert.DeserializeObject<Element>(messageBody);
					cm.logger.log("INFO", "Object Received: " + elementFromMsg.Name + " ,stereotype: " + elementFromMsg.Stereotype, 0);
					// Several matches are allowed, and each one is synced in the loop below.
					List<EAElement> getEaElements = ea.GetElementByIntegrationData(elementFromMsg, connection);
					EAPackage package = ea.GetPackageByRootAndPath(elementFromMsg.PackageGUID, elementFromMsg.PackageURL, connection);

					if (package != null)
					{
						// CreateElement returns null on failure, and that null is still added to
						// the list; only the move step below checks for null.
						if (getEaElements.Count == 0)
						{
							//Element not found in database->create an element
							EAElement EAElement = CreateElement(package, elementFromMsg, connection);
							getEaElements.Add(EAElement);
						}

						foreach (EAElement eaElement in getEaElements)
						{
							//Syncronize all the elements received, even if they are repeated->Update attributes and tags
							ea.SyncronizeElement(eaElement, elementFromMsg, elementFromMsg.AttributesToSync, elementFromMsg.TagValues, connection);

							//Move them to the main package if needed
							if (eaElement != null && eaElement.PackageID != package.Package_ID)
							{
								ea.MoveElementToPackage(eaElement, package, connection);
							}
						}
						connection.Close();
						cm.logger.log("INFO", "IntegrationModule - close connection", 0);
					}
					else
					{
						cm.logger.log("ERROR", "The element received: " + elementFromMsg.Name + " with stereotype: " + elementFromMsg.Stereotype + " has not a \"Main package\"", 0);
						connection.Close();
						cm.logger.log("INFO", "IntegrationModule - close connection", 0);

					}
				}
				catch (Exception e)
				{
					cm.logger.log("ERROR", "Exception receiving message from Integration queue: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
					connection?.Close();
				}
			};
			// The second argument, true, turns on auto-acknowledge, so a message whose processing
			// throws is not redelivered.
			rbMQ.readChannelInt.BasicConsume(cm.MQ_INTEGRATION_QUEUE_NAME, true, rbMQ.consumerInt); //Start listening ISM->Module queue.
		}

		/// <summary>
		/// Returns null when the package or the element is null, or when the OSLC insert throws;
		/// the exception is logged, not rethrown.
		/// </summary>
		private EAElement CreateElement(EAPackage package, Element element, IDbConnection connection)
		{
			cm.logger.log("DEBUG", "Start CreateElement", 0);
			EAElement newEAElement = null;
			try
			{
				if (package != null && element != null)
				{
					newEAElement = oSLCm.InsertElementWithOSLC(package, element, connection);
				}
			}
			catch (Exception e)
			{
				cm.logger.log("ERROR", "CreateElement - Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
			}
			return newEAElement;
		}
	}
}
