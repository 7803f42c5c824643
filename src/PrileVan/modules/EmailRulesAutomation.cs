/*
 * Takes email requests from a RabbitMQ queue, turns each JSON message into an HTML email and sends
 * it over SMTP. The constructor builds one SMTP client from configuration, and Reader must then be
 * called to attach the message handler and start consuming. For each message the handler fills in
 * default sender fields and clears the temp folder. When an OSLC manager is present, it gets a
 * file path for each diagram GUID, and SendEmail attaches those files. A database connection is
 * opened for each message and closed on both the success and the error path.
 */
using PrileVan.core;
using PrileVan.model;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace PrileVan.modules
{
	class EmailRulesAutomation
	{
		private readonly ConfigManager cm;
		private readonly EAManager ea;
		private readonly RabbitManager rbMQ;
		private SmtpClient smtpClient;
		private readonly DatabaseManager dbm;
		private readonly OSLCManager oSLCManager;

		public EmailRulesAutomation(ref ConfigManager cm, EAManager ea, DatabaseManager dbm, RabbitManager rbMQ, OSLCManager oSLCManager)
		{
			this.cm = cm;
			this.ea = ea;
			this.rbMQ = rbMQ;
			this.dbm = dbm;
			this.oSLCManager = oSLCManager;

			// The client is built once here and reused for every later send.
			EmailerClient(); //start smtpClient
		}

		public void Reader()
		{
			// Auto-acknowledge is on, so an exception logged by this handler drops the message
			// with no redelivery.
			rbMQ.consumerEra.Received += (model, msj) =>
			{
				IDbConnection connection = null;
				try
				{
					byte[] body = msj.Body.ToArray();
					cm.logger.log("DEBUG", "Rabbitmq EmailRules received: ", 0);

					string messageBody = Encoding.UTF8.GetString(body);
					cm.logger.log("DEBUG", "Email Message Object: " + messageBody, 0);
					EmailMessage newEmail = JsonConvert.DeserializeObject<EmailMessage>(messageBody);
					connection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);

					// Only null takes the configured default; an empty string is kept as it is.
					if (newEmail.FromEmail == null)
					{
						newEmail.FromEmail = cm.EMAIL_FROM;
					}
					if (newEmail.FromName == null)
					{
						newEmail.FromName = cm.NAME_FROM;
					}

					//Delete previous temporal files
					DeleteTmp();

					//Get the filenames of the images include in the email
					List<string> listFileNames = null;
					// Without an OSLC manager listFileNames stays null, and SendEmail then adds no
					// attachments.
					if (oSLCManager != null)
					{
						listFileNames = SaveDiagramList(newEmail.GuidDiagrams, connection);
					}

					//SEND EMAIL
					SendEmail(newEmail.FromEmail, newEmail.FromName, newEmail.ToList, newEmail.CcList, newEmail.BccList, newEmail.Subject, newEmail.HtmlMsg, listFileNames);

					connection.Close();
					cm.logger.log("DEBUG", "EmailRulesAutomation: close connection", 0);
				}
				catch (Exception e)
				{
					cm.logger.log("ERROR", "EmailRulesAutomation-Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
					connection?.Close();
				}
			};
			// The second argument, true, turns on auto-acknowledge.
			rbMQ.readChannelEra.BasicConsume(cm.MQ_MESSAGING_QUEUE_NAME, true, rbMQ.consumerEra); //Start listening ISM->Module queue.
		}

		private void EmailerClient()
		{
			smtpClient = new SmtpClient
			{
				Host = cm.EMAIL_HOST,
				Port = Convert.ToInt32(cm.EMAIL_PORT)
			};
			// Only the exact string "true" turns on SSL; "True" or "TRUE" leaves it off.
			if (cm.ENABLE_SSL.Equals("true"))
			{
				smtpClient.EnableSsl = true;
			}
			// Any other auth type sets no credentials on the client.
			if (cm.EMAIL_AUTH_TYPE.Equals("USERNAME"))
			{
				smtpClient.Credentials = new NetworkCredential(cm.EMAIL_USERNAME, cm.EMAIL_PASSWORD);
			}
		}

		/// <summary>
		/// All errors are caught and logged here, so the caller never learns that a send failed. A
		/// null TO, CC or BCC list throws in its foreach, and no email is sent.
		/// </summary>
		private void SendEmail(string fromEmail, string fromName, List<string> TO, List<string> CC, List<string> BCC, string SUBJECT, string htmlContent, List<string> attachmentFileNames)
		{
			MailMessage message = new MailMessage();
			try
			{
				foreach (string elem in TO)
				{
					if (!string.IsNullOrEmpty(elem))                           // Do not waste the server process
						message.To.Add(elem);
				}

				foreach (string elem in CC)
				{
					if (!string.IsNullOrEmpty(elem))                           // Do not waste the server process
						message.CC.Add(elem);
				}
				foreach (string elem in BCC)
				{
					if (!string.IsNullOrEmpty(elem))                           // Do not waste the server process
						message.Bcc.Add(elem);
				}

				message.Subject = SUBJECT;
				message.SubjectEncoding = Encoding.UTF8;
				message.Body = htmlContent;
				message.BodyEncoding = Encoding.UTF8;
				message.IsBodyHtml = true;
				string attachments = "";
				if (attachmentFileNames != null)
				{
					foreach (string elem in attachmentFileNames)
					{
						// A null or missing path is logged and skipped; the email is still sent
						// with the files that do exist.
						if (elem != null && File.Exists(elem))
						{
							message.Attachments.Add(new Attachment(elem));
							// With paths a and b this builds ";a;b", which is used only in the log
							// line.
							attachments += ";" + elem;
						}
						else
						{
							cm.logger.log("ERROR", "Not possible to attach file: " + elem, 0);
						}
					}
				}

				message.From = new MailAddress(fromEmail, fromName);
				smtpClient.Send(message);
				cm.logger.log("INFO", "Sent email: TO=" + message.To.ToString() + " CC=" + message.CC.ToString() + " BCC=" + message.Bcc.ToString() + " FROMNAME=" + fromName + " FROMEMAIL= " + fromEmail + " ATTACHMENTS.Count=" + message.Attachments.Count.ToString() + " ATTACHMENTS=" + attachments + " SUBJECT=" + message.Subject, 0);
			}
			catch (Exception e)
			{
				cm.logger.log("ERROR", "Exception creating the element: " + e.Message + " | " + e.StackTrace + " [ " + e.GetType().ToString() + "]", 0);
			}
			finally
			{
				// Disposing the message also disposes its attachments, which releases their file
				// streams.
				message.Dispose();
			}
		}

		/// <summary>
		/// Returns one entry per GUID, in the same order; a null guidList throws, the handler
		/// catches it, and no email is sent.
		/// </summary>
		private List<string> SaveDiagramList(List<String> guidList, IDbConnection connection)
		{
			List<string> fileNames = new List<string>();

			foreach (string diagramGuid in guidList)
			{
				fileNames.Add(oSLCManager.GetImageFromDiagramImage(diagramGuid, connection));
			}

			return fileNames;
		}

		public void DeleteTmp()
		{
			try
			{
				// Forces a collection and runs pending finalizers before deleting, so unreachable
				// objects that still hold these files are finalized first.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				string[] filePaths = Directory.GetFiles(cm.tmpPath);
				foreach (string file in filePaths)
				{
					cm.logger.log("INFO", "Deleting file: " + file, 0);
					// One failed delete ends the loop, and the remaining files are left until the
					// next call.
					File.Delete(file);
				}
			}
			catch (Exception e)
			{
				cm.logger.log("ERROR", "When deleting temp attachments: " + e.Message + " | " + e.StackTrace, 0);
			}
		}
	}
}
