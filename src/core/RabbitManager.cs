/*
 * Opens one RabbitMQ connection from values read off cm and gives each queue its own channel
 * (IModel). There are seven read channels, each with an EventingBasicConsumer, plus publish
 * channels for the sync products, three log-puller queues and a general channel. The constructor
 * blocks, retrying until a connection exists. It then declares the shared direct exchange and each
 * queue and binds each queue to its routing key through RabbitConfigChannel. Callers choose a
 * publish channel with MakeRabbitPublishChannel and send text through Publish, which always
 * targets the same exchange name. CloseRabbitConnection closes the single connection that every
 * channel depends on.
 */
using System;
using System.Text;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using RabbitMQ.Client.Exceptions;
using System.Security.Authentication;
using System.Data.SqlClient;
using System.Data;
using System.Security.Policy;

namespace PrileVan.core
{
    public class RabbitManager
    {
        private readonly ConfigManager cm;
        /// <summary>
        /// The one connection shared by all channels; closing it in CloseRabbitConnection also ends
        /// every channel created from it.
        /// </summary>
        private readonly IConnection connection;
        //Queues
        public IModel readChannelLp;
        /// <summary>
        /// Each queue has its own channel; in this client an IModel is not meant to be shared
        /// between threads.
        /// </summary>
        public IModel readChannelInt;
        public IModel readChannelBlam;
        public IModel readChannelEra;
        public IModel readChannelTama;
        public IModel readChannelSyncProxy;
        public IModel readChannelDirectory;
        public IModel publishChannelSyncDB;
        public IModel publishChannelSyncAzureCloud;
        public IModel publishChannelSyncMicroFocus;
        public IModel publishChannelSyncExcel;
        public IModel publishChannelSyncAWS;
        public IModel publishChannelSyncGCP;
        public IModel publishChannelSyncOCI;
        public IModel publishChannelSyncMSGraph;
        public IModel publishChannelSyncEntraId;
        public IModel publishChannelLogPuller;
        public IModel publishChannelLogPullerTraceability;
        public IModel publishChannelLogPullerMessaging;
        public IModel publishChannelLogPullerBaseline;
        public IModel publishChannel;


        //ConsumersChannel
        //Queues
        public EventingBasicConsumer consumerLp;
        /// <summary>
        /// Each consumer is tied in the constructor to the read channel with the same suffix. It is
        /// created there, but this class never registers it with BasicConsume.
        /// </summary>
        public EventingBasicConsumer consumerInt;
        public EventingBasicConsumer consumerBlam;
        public EventingBasicConsumer consumerEra;
        public EventingBasicConsumer consumerTama;
        public EventingBasicConsumer consumerSyncProxy;
        public EventingBasicConsumer consumerDirectory;


        /// <summary>
        /// The ref only passes the caller's variable. The object it points at is stored in the
        /// readonly field, so a later reassignment of the caller's variable is not seen here.
        /// </summary>
        public RabbitManager(ref ConfigManager cm)
        {
            this.cm = cm;
            cm.logger.log("INFO", "Open Rabbit Connection");
            // RabbitConfigConnection returns null only for BrokerUnreachableException, so this
            // loop keeps retrying while the broker cannot be reached. Any other error is rethrown
            // and ends the constructor without a connection.
            while (connection is null)
            {
                connection = RabbitConfigConnection();
            }

            // All channels come from the same connection, so they are created only after the loop
            // above has produced one.
            readChannelLp = connection.CreateModel();
            readChannelInt = connection.CreateModel();
            readChannelBlam = connection.CreateModel();
            readChannelEra = connection.CreateModel();
            readChannelTama = connection.CreateModel();
            readChannelSyncProxy = connection.CreateModel();
            readChannelDirectory = connection.CreateModel();
            publishChannelSyncDB = connection.CreateModel();
            publishChannelSyncAzureCloud = connection.CreateModel();
            publishChannelSyncMicroFocus = connection.CreateModel();
            publishChannelSyncExcel = connection.CreateModel();
            publishChannelSyncGCP = connection.CreateModel();
            publishChannelSyncAWS = connection.CreateModel();
            publishChannelSyncOCI = connection.CreateModel();
            publishChannelSyncMSGraph = connection.CreateModel();
            publishChannelSyncEntraId = connection.CreateModel();            
            publishChannelLogPullerTraceability = connection.CreateModel();
            publishChannelLogPullerMessaging = connection.CreateModel();
            publishChannelLogPullerBaseline = connection.CreateModel();
            publishChannel = connection.CreateModel();

            // Each call pairs one channel with one queue and routing key taken from cm, all on the
            // same exchange name. Because the exchange is direct, a message reaches a queue only
            // when its routing key equals the key bound here.
            RabbitConfigChannel(readChannelLp,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_LOGPULLER_QUEUE_NAME,
                                cm.MQ_LOGPULLER_ROUTING_KEY);
            RabbitConfigChannel(readChannelInt,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_INTEGRATION_QUEUE_NAME,
                                cm.MQ_INTEGRATION_ROUTING_KEY);
            RabbitConfigChannel(readChannelBlam,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_BASELINE_QUEUE_NAME,
                                cm.MQ_BASELINE_ROUTING_KEY);
            RabbitConfigChannel(readChannelEra,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_MESSAGING_QUEUE_NAME,
                                cm.MQ_MESSAGING_ROUTING_KEY);
            RabbitConfigChannel(readChannelTama,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_TRACEABILITY_QUEUE_NAME,
                                cm.MQ_TRACEABILITY_ROUTING_KEY);
            RabbitConfigChannel(readChannelSyncProxy,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCPROXY_QUEUE_NAME,
                                cm.MQ_SYNCPROXY_ROUTING_KEY);
            RabbitConfigChannel(readChannelDirectory,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_DIRECTORY_QUEUE_NAME,
                                cm.MQ_DIRECTORY_ROUTING_KEY);
            // Publish channels also declare and bind their target queues. A message published
            // before any consumer attaches therefore lands in the queue instead of being dropped
            // as unroutable by the exchange.
            RabbitConfigChannel(publishChannelSyncDB,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCDB_QUEUE_NAME,
                                cm.MQ_SYNCDB_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncAzureCloud,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCAZURECLOUD_QUEUE_NAME,
                                cm.MQ_SYNCAZURECLOUD_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncMicroFocus,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCMICRORFOCUS_QUEUE_NAME,
                                cm.MQ_SYNCMICRORFOCUS_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncExcel,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCEXCEL_QUEUE_NAME,
                                cm.MQ_SYNCEXCEL_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncGCP,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCGCP_QUEUE_NAME,
                                cm.MQ_SYNCGCP_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncAWS,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCAWS_QUEUE_NAME,
                                cm.MQ_SYNCAWS_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncOCI,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCOCI_QUEUE_NAME,
                                cm.MQ_SYNCOCI_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncMSGraph,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCMSGRAPH_QUEUE_NAME,
                                cm.MQ_SYNCMSGRAPH_ROUTING_KEY);
            RabbitConfigChannel(publishChannelSyncEntraId,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_SYNCENTRAID_QUEUE_NAME,
                                cm.MQ_SYNCENTRAID_ROUTING_KEY);            
            RabbitConfigChannel(publishChannelLogPullerTraceability,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_LOGPULLER_TRACEABILITY_QUEUE_NAME,
                                cm.MQ_LOGPULLER_TRACEABILITY_ROUTING_KEY);
            RabbitConfigChannel(publishChannelLogPullerMessaging,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_LOGPULLER_MESSAGING_QUEUE_NAME,
                                cm.MQ_LOGPULLER_MESSAGING_ROUTING_KEY);
            RabbitConfigChannel(publishChannelLogPullerBaseline,
                                cm.MQ_EXCHANGE_NAME,
                                cm.MQ_LOGPULLER_BASELINE_QUEUE_NAME,
                                cm.MQ_LOGPULLER_BASELINE_ROUTING_KEY);

            // Consumers are created only after their channels are configured, so each wraps a
            // channel whose queue already exists.
            consumerLp = new EventingBasicConsumer(readChannelLp);
            consumerInt = new EventingBasicConsumer(readChannelInt);
            consumerBlam = new EventingBasicConsumer(readChannelBlam);
            consumerEra = new EventingBasicConsumer(readChannelEra);
            consumerTama = new EventingBasicConsumer(readChannelTama);
            consumerSyncProxy = new EventingBasicConsumer(readChannelSyncProxy);
            consumerDirectory = new EventingBasicConsumer(readChannelDirectory);


        }
        /// <summary>
        /// Builds a ConnectionFactory according to MQ_AUTH_TYPE and returns the opened connection.
        /// It returns null when the broker is unreachable, so the constructor loop can try again.
        /// </summary>
        private IConnection RabbitConfigConnection()
        {
            cm.logger.log("DEBUG", "RabbitConfigConnection start");
            try
            {
                //Conection with Rabbit
                ConnectionFactory factory = new ConnectionFactory();
                if (cm.MQ_AUTH_TYPE == "LOCAL")
                {
                    // LOCAL mode sets user, password, virtual host, host and port separately.
                    // int.Parse throws FormatException on a non-numeric port, which lands in the
                    // general catch and so is not retried.
                    factory.UserName = cm.MQ_USERNAME;
                    factory.Password = cm.MQ_PASSWORD;
                    factory.VirtualHost = cm.MQ_VIRTUALHOST;
                    factory.HostName = cm.MQ_HOSTNAME;
                    factory.Port = int.Parse(cm.MQ_PORT);
                }
                else if (cm.MQ_AUTH_TYPE == "REMOTE")
                {
                    // REMOTE mode builds an amqps URI, which means a TLS connection. The user name
                    // and password are percent-escaped because characters such as @ or : in them
                    // would otherwise break the URI.
                    factory.Uri = new Uri("amqps://" + Uri.EscapeDataString(cm.MQ_USERNAME) + ":" + Uri.EscapeDataString(cm.MQ_PASSWORD) + "@" + cm.MQ_HOSTNAME + ":" + cm.MQ_PORT + "/");
                }
                
                // The comparisons above are exact and case-sensitive, so any other MQ_AUTH_TYPE
                // value, including a lowercase one, reaches CreateConnection with the factory left
                // at its defaults.
                IConnection conn = factory.CreateConnection();
                cm.logger.log("DEBUG", "RabbitMQ CONNECTION initialized");
                return conn;
            }
            catch (BrokerUnreachableException e)
            {
                // Only an unreachable broker is treated as retryable; returning null feeds the
                // while loop in the constructor.
                cm.logger.log("ERROR", "RabbitMQ connection BrokerUnreachableException: " + e);
                return null;
            }
            catch (Exception e)
            {
                // Other errors, such as a non-numeric port or an invalid URI, are logged with
                // their details. They are then rethrown as a new Exception that has no message or
                // inner exception, so the log entry is where the cause appears.
                cm.logger.log("ERROR", "RabbitMQ connection config : " + e);
                throw new Exception();
            }
        }
        //Crea un canal de comunicaciones con Rabbitmq que tenga los parametros definidos en todos los productos, proxy y ea. 
        private void RabbitConfigChannel(IModel channel, string exchangeName, string queueName, string routingKey)
        {
            cm.logger.log("DEBUG", "RabbitConfigChannel start");
            try
            {
                // Declarations with matching settings can be repeated by every run and process
                // using the same names. Declaring an existing queue with different settings, such
                // as durable true, makes the broker close the channel, and the catch below
                // rethrows.
                channel.ExchangeDeclare(exchange: exchangeName,
                                        type: "direct");

                channel.QueueDeclare(queue: queueName,
                        durable: false,//vuelvo a la antigua versión por temas de estabilidad y riesgo de consumir ram del servidor rabbit.
                        exclusive: false,
                        autoDelete: false,
                        arguments: null);

                // Adds exactly one binding per call, linking the queue to the exchange under
                // routingKey.
                channel.QueueBind(queue: queueName,
                                  exchange: exchangeName,
                                  routingKey: routingKey);

                cm.logger.log("INFO", "RabbitMQ CHANNEL initialized for queue: " + queueName + " and routingKey: " + routingKey);
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "RabbitMQ channel config : " + e);
                throw new Exception();
            }
        }
        public void Publish(string message, string routingKey, IModel channel)
        {
            // The text is sent as UTF-8 bytes. Null basic properties mean the message is
            // non-persistent, and the routing key, not the channel, decides which bound queue
            // receives it.
            var body = Encoding.UTF8.GetBytes(message);
            channel.BasicPublish(exchange: cm.MQ_EXCHANGE_NAME,
                                 routingKey: routingKey,
                                 basicProperties: null,
                                 body: body);

        }
        /// <summary>
        /// Maps a product name to its prebuilt publish channel by exact, case-sensitive comparison
        /// with the names on cm. A name matching none of them returns null, and if two configured
        /// names are equal the first branch wins.
        /// </summary>
        public IModel MakeRabbitPublishChannel(string productName)
        {
            IModel publishChannel = null;
            if (productName == cm.PRODUCT_NAME_SYNCDB)
            {
                publishChannel = publishChannelSyncDB;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCAZURECLOUD)
            {
                publishChannel = publishChannelSyncAzureCloud;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCMICROFOCUS)
            {
                publishChannel = publishChannelSyncMicroFocus;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCEXCEL)
            {
                publishChannel = publishChannelSyncExcel;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCAWS)
            {
                publishChannel = publishChannelSyncAWS;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCGCP)
            {
                publishChannel = publishChannelSyncGCP;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCOCI)
            {
                publishChannel = publishChannelSyncOCI;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCMSGRAPH)
            {
                publishChannel = publishChannelSyncMSGraph;
            }
            else if (productName == cm.PRODUCT_NAME_SYNCENTRAID)
            {
                publishChannel = publishChannelSyncEntraId;
            }
            return publishChannel;
        }
        public void CloseRabbitConnection()
        {
            // Errors while closing are logged and swallowed, unlike the setup methods, which
            // rethrow, so the caller's shutdown continues even if the connection is already gone.
            try
            {
                connection.Close();
                cm.logger.log("INFO", "RabbitMQ connection Close");
            }
            catch (Exception e)
            {
                cm.logger.log("ERROR", "RabbitMQ close reader: " + e);
            }
        }
    }
}
