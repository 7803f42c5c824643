using PrileVan.core;
using PrileVan.model;
using RabbitMQ.Client;
using System;
using System.Data;
using System.Text;

namespace PrileVan.modules
{
    internal class BaselineAutomation
    {
        private readonly ConfigManager cm;
        private readonly RabbitManager rbMQ;
        private readonly EAManager ea;
        private readonly DatabaseManager dbm;

        public BaselineAutomation(ref ConfigManager cm, EAManager ea, DatabaseManager dbm, RabbitManager rbMQ)
        {
            this.cm = cm;
            this.ea = ea;
            this.rbMQ = rbMQ;
            this.dbm = dbm;
        }

        public void Reader()
        {
            rbMQ.consumerBlam.Received += (model, msj) =>
            {
                IDbConnection eaConection = dbm.GetDatabaseConnection(cm.DB_CONNECTION_STRING);
                cm.logger.log("INFO", "BaselineAutomation - Open connection");
                byte[] body = msj.Body.ToArray();
                cm.logger.log("DEBUG", "Rabbitmq Baseline received");
                String receivedMessage = Encoding.UTF8.GetString(body);
                ea.GeneratePackageSnapshot(receivedMessage, eaConection);

            };
            rbMQ.readChannelBlam.BasicConsume(queue: cm.MQ_BASELINE_QUEUE_NAME, autoAck: true, consumer: rbMQ.consumerBlam);

        }
    }
}
