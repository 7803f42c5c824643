using System;
using System.Collections.Generic;
using System.IO;

namespace PrileVan.core
{
    public class ConfigManager
    {
        //Installation path
        public string INSTALLATION_PATH;
        public string tmpPath ;
        public string ConfigFile ;

        //Logger reference
        public Logger logger ;

        //Product Name and Version --updated for version 5.0.0
        public string PRODUCT_NAME = "PrileVan";
        public string VERSION = "5.0.1";

        //Product Service Name
        public string PRODUCT_NAME_ERA = "ERA";
        public string PRODUCT_NAME_BLAM = "BLAM";
        public string PRODUCT_NAME_TAMA = "TAMA";
        public string PRODUCT_NAME_SYNCDB = "SyncDB";
        public string PRODUCT_NAME_SYNCAZURECLOUD = "SyncAzureCloud";
        public string PRODUCT_NAME_SYNCMICROFOCUS = "SyncMicroFocus";
        public string PRODUCT_NAME_SYNCEXCEL = "SyncExcel";
        public string PRODUCT_NAME_SYNCAWS = "SyncAWS";
        public string PRODUCT_NAME_SYNCGCP = "SyncGCP";
        public string PRODUCT_NAME_SYNCOCI = "SyncOCI";
        public string PRODUCT_NAME_SYNCMSGRAPH = "SyncMSGraph";
        public string PRODUCT_NAME_SYNCENTRAID = "SyncAD";

        //Default log when logger is down
        private string defaultLogFile = "PrileVanLog.txt";

        //PrileVan Timestamp format
        public string DEFAULT_TIMESTAMP_FORMAT = "dd/MM/yyyy HH:mm:ss";

        //Config file params

        //EA Properties Section
        public string EA_AUTH_TYPE;
        public string EA_EAP_FILE;
        public string EA_USERNAME;
        public string EA_PASSWORD;
        public string EA_API_ENDPOINT;

        //OSLC Server auto-login token Keepalive timer
        public string KEEP_OSLC_SESSION_ALIVE_MIN;

        //DB Section
        public string DB_SQL_ENGINE;
        public string DB_CONNECTION_STRING;

        //Logger Section
        public string DELETE_OLDER_THAN_DAYS;
        public string LOGGER_LEVEL;

        //LogPuller Section
        public string LOG_PULLER_INTERVAL_IN_MIN;

        //MQ Section
        public string MQ_AUTH_TYPE;
        public string MQ_USERNAME;
        public string MQ_PASSWORD;
        public string MQ_VIRTUALHOST;
        public string MQ_HOSTNAME;
        public string MQ_PORT ;
    

        //Exchange and Queue names --updated for version 5.0.0
        public string MQ_EXCHANGE_NAME = "PrileVanExchange";

        public string MQ_INTEGRATION_QUEUE_NAME = "PrileVan_IntegrationQueue";
        public string MQ_SYNCPROXY_QUEUE_NAME = "PrileVan_SyncProxyQueue";
        public string MQ_SYNCDB_QUEUE_NAME = "PrileVan_SyncDBQueue";
        public string MQ_SYNCAZURECLOUD_QUEUE_NAME = "PrileVan_SyncAzureCloudQueue";
        public string MQ_SYNCMICRORFOCUS_QUEUE_NAME = "PrileVan_SyncMicroFocusQueue";
        public string MQ_SYNCEXCEL_QUEUE_NAME = "PrileVan_SyncExcelQueue";
        public string MQ_SYNCGCP_QUEUE_NAME = "PrileVan_SyncGCPQueue";
        public string MQ_SYNCAWS_QUEUE_NAME = "PrileVan_SyncAWSQueue";
        public string MQ_SYNCOCI_QUEUE_NAME = "PrileVan_SyncOCIQueue";
        public string MQ_SYNCMSGRAPH_QUEUE_NAME = "PrileVan_SyncMSGraphQueue";
        public string MQ_SYNCENTRAID_QUEUE_NAME = "PrileVan_SyncEntraIdQueue";

        public string MQ_LOGPULLER_QUEUE_NAME = "PrileVan_LogPullerQueue";

        public string MQ_MESSAGING_QUEUE_NAME = "PrileVan_MessagingQueue";
        public string MQ_BASELINE_QUEUE_NAME = "PrileVan_BaselineQueue";
        public string MQ_TRACEABILITY_QUEUE_NAME = "PrileVan_TraceabilityQueue";
        public string MQ_DIRECTORY_QUEUE_NAME = "PrileVan_DirectoryQueue";

        public string MQ_LOGPULLER_MESSAGING_QUEUE_NAME = "PrileVan_LogPullerMessagingQueue";
        public string MQ_LOGPULLER_BASELINE_QUEUE_NAME = "PrileVan_LogPullerBaselineQueue";
        public string MQ_LOGPULLER_TRACEABILITY_QUEUE_NAME = "PrileVan_LogPullerTraceabilityQueue";
        

        // RoutingKeys --updated for version 5.0.0
        public string MQ_INTEGRATION_ROUTING_KEY ="PrileVan_Integration";
        public string MQ_SYNCPROXY_ROUTING_KEY = "PrileVan_SyncProxy";
        public string MQ_SYNCDB_ROUTING_KEY = "PrileVan_SyncDB";
        public string MQ_SYNCAZURECLOUD_ROUTING_KEY = "PrileVan_SyncAzureCloud";
        public string MQ_SYNCMICRORFOCUS_ROUTING_KEY = "PrileVan_SyncMicroFocus";
        public string MQ_SYNCEXCEL_ROUTING_KEY = "PrileVan_SyncExcel";
        public string MQ_SYNCGCP_ROUTING_KEY = "PrileVan_SyncGCP";
        public string MQ_SYNCAWS_ROUTING_KEY = "PrileVan_SyncAWS";
        public string MQ_SYNCOCI_ROUTING_KEY = "PrileVan_SyncOCI";
        public string MQ_SYNCMSGRAPH_ROUTING_KEY = "PrileVan_SyncMSGraph";
        public string MQ_SYNCENTRAID_ROUTING_KEY = "PrileVan_SyncEntraId";

        public string MQ_LOGPULLER_ROUTING_KEY = "PrileVan_LogPuller";


        public string MQ_MESSAGING_ROUTING_KEY = "PrileVan_Messaging";
        public string MQ_BASELINE_ROUTING_KEY = "PrileVan_Baseline";
        public string MQ_TRACEABILITY_ROUTING_KEY = "PrileVan_Traceability";
        public string MQ_DIRECTORY_ROUTING_KEY = "PrileVan_Directory";

        public string MQ_LOGPULLER_MESSAGING_ROUTING_KEY = "PrileVan_LogPullerMessaging";
        public string MQ_LOGPULLER_BASELINE_ROUTING_KEY = "PrileVan_LogPullerBaseline";
        public string MQ_LOGPULLER_TRACEABILITY_ROUTING_KEY = "PrileVan_LogPullerTraceability";
        

        //Email Server section
        public string EMAIL_AUTH_TYPE;
        public string EMAIL_HOST;
        public string EMAIL_PORT;
        public string ENABLE_SSL;
        public string EMAIL_FROM ;
        public string NAME_FROM ;
        public string EMAIL_USERNAME ;
        public string EMAIL_PASSWORD ;

        //OSLC Section
        public string OSLC_USER_IDENTIFIER;

        public ConfigManager()
        {
            // first we open the default unlocked log in case we have an early error
            defaultLogFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), defaultLogFile);
            INSTALLATION_PATH = System.AppDomain.CurrentDomain.BaseDirectory;
            ConfigFile = Path.Combine(INSTALLATION_PATH, "arquehub.config");
            tmpPath = Path.Combine(INSTALLATION_PATH, "tmp") + Path.DirectorySeparatorChar;

            OpenConfigFile();
            logger = new Logger(Path.Combine(INSTALLATION_PATH, "logs") + Path.DirectorySeparatorChar, DELETE_OLDER_THAN_DAYS, VERSION, LOGGER_LEVEL);
            logger.log("DEBUG", "ConfigManager initialized successfully", 0);

        }

       

        private void OpenConfigFile()
        {
            string line;

            try
            {
   
                StreamReader file = new StreamReader(ConfigFile);
      
                while ((line = file.ReadLine()) != null)
                {
                    line = line.Trim();
                    // do a variable parser
                    // colect all data in the structure with data
                    ProcessLine(line);

                }

                file.Close();
            }
            catch (Exception e)
            {
                if (logger != null)
                {
                    logger.log("ERROR", "When opening configuration file: " + e.Message + " | " + e.StackTrace, 0);
                }
                else
                {
                    DefaultLog("When opening configuration file: " + e.Message + " | " + e.StackTrace);
                }
            }

        }

        private void ProcessLine(string line)
        {
            
            // skip empty or comment lines
            if(!line.Equals("") && !line.StartsWith("#"))
            {
                string[] tokens = line.Split(new[] { '=' }, 2);
                string key = tokens[0].Trim();
                string value = tokens[1].Trim();
                

                // put a switch with the variables needed to be configured in
                switch(key)
                {
                    //Tool Auth Type
                    case "EA_AUTH_TYPE":
                        EA_AUTH_TYPE = value;
                        break;

                    //EA EAP File - this is for host file provided by Web server
                    case "EA_EAP_FILE":
                        EA_EAP_FILE = value;
                        break;

                    //EA username
                    case "EA_USERNAME":
                        EA_USERNAME = value;
                        break;

                    //EA password
                    case "EA_PASSWORD":
                        EA_PASSWORD = value;
                        break;

                    //EA API endpoint --removed http://computername/egaapi/login( used in version V4)
                    //now contains only EA API token url --updated in version 5.0.0
                    case "EA_API_ENDPOINT":
                        EA_API_ENDPOINT = value;
                        break;

                    // OSLC Keep Session alive
                    case "KEEP_OSLC_SESSION_ALIVE_MIN":
                        KEEP_OSLC_SESSION_ALIVE_MIN = value;
                        break;

                    //SQL engine used by Server - choice between 4 options
                    case "DB_SQL_ENGINE":
                        DB_SQL_ENGINE = value;
                        break;

                    //Connection string must follow normal convention by SQL engine type
                    case "DB_CONNECTION_STRING":
                        DB_CONNECTION_STRING = value;
                        break;

                    //Days to delete logfiles
                    case "DELETE_OLDER_THAN_DAYS":
                        DELETE_OLDER_THAN_DAYS = value;
                        break;

                    //set the logger level
                    case "LOGGER_LEVEL":
                        LOGGER_LEVEL = value;
                        break;

                    //set the decimal interval for LogPuller scanner (0,5 equals 30s  | 1 equals 1 min | default is 1 min)
                    case "LOG_PULLER_INTERVAL_IN_MIN":
                        LOG_PULLER_INTERVAL_IN_MIN= value;
                        break;

                    // RabbitMQ Auth Type (PLAIN for now)
                    case "MQ_AUTH_TYPE":
                        MQ_AUTH_TYPE = value;
                        break;

                    // RabbitMQ username
                    case "MQ_USERNAME":
                        MQ_USERNAME = value;
                        break;

                    // RabbitMQ password
                    case "MQ_PASSWORD":
                        MQ_PASSWORD = value;
                        break;

                    // RabbitMQ virtual host
                    case "MQ_VIRTUALHOST":
                        MQ_VIRTUALHOST = value;
                        break;

                    // RabbitMQ hostname
                    case "MQ_HOSTNAME":
                        MQ_HOSTNAME = value;
                        break;

                     // RabbitMQ port --changed in version V4
                    case "MQ_PORT":
                        MQ_PORT = value;
                        break;

                    // RabbitMQ exchange name (string)
                    case "MQ_EXCHANGE_NAME":
                        MQ_EXCHANGE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_INTEGRATION_QUEUE_NAME" :
                        MQ_INTEGRATION_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCPROXY_QUEUE_NAME":
                        MQ_SYNCPROXY_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCDB_QUEUE_NAME":
                        MQ_SYNCDB_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCAZURECLOUD_QUEUE_NAME":
                        MQ_SYNCAZURECLOUD_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCMICRORFOCUS_QUEUE_NAME":
                        MQ_SYNCMICRORFOCUS_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCEXCEL_QUEUE_NAME":
                        MQ_SYNCEXCEL_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCGCP_QUEUE_NAME":
                        MQ_SYNCGCP_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCAWS_QUEUE_NAME":
                        MQ_SYNCAWS_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCOCI_QUEUE_NAME":
                        MQ_SYNCOCI_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCMSGRAPH_QUEUE_NAME":
                        MQ_SYNCMSGRAPH_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_SYNCENTRAID_QUEUE_NAME":
                        MQ_SYNCENTRAID_QUEUE_NAME = value;
                        break;


                    // RabbitMQ queue name (string)
                    case "MQ_LOGPULLER_QUEUE_NAME":
                        MQ_LOGPULLER_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_MESSAGING_QUEUE_NAME":
                        MQ_MESSAGING_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_BASELINE_QUEUE_NAME":
                        MQ_BASELINE_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_TRACEABILITY_QUEUE_NAME":
                        MQ_TRACEABILITY_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_DIRECTORY_QUEUE_NAME":
                        MQ_DIRECTORY_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_LOGPULLER_MESSAGING_QUEUE_NAME":
                        MQ_LOGPULLER_MESSAGING_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_LOGPULLER_BASELINE_QUEUE_NAME":
                        MQ_LOGPULLER_BASELINE_QUEUE_NAME = value;
                        break;

                    // RabbitMQ queue name (string)
                    case "MQ_LOGPULLER_TRACEABILITY_QUEUE_NAME":
                        MQ_LOGPULLER_TRACEABILITY_QUEUE_NAME = value;
                        break;


                    // RabbitMQ routing key (string)
                    case "MQ_INTEGRATION_ROUTING_KEY":
                        MQ_INTEGRATION_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCPROXY_ROUTING_KEY":
                        MQ_SYNCPROXY_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCDB_ROUTING_KEY":
                        MQ_SYNCDB_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCAZURECLOUD_ROUTING_KEY":
                        MQ_SYNCAZURECLOUD_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCMICRORFOCUS_ROUTING_KEY":
                        MQ_SYNCMICRORFOCUS_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCEXCEL_ROUTING_KEY":
                        MQ_SYNCEXCEL_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCGCP_ROUTING_KEY":
                        MQ_SYNCGCP_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCAWS_ROUTING_KEY":
                        MQ_SYNCAWS_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCOCI_ROUTING_KEY":
                        MQ_SYNCOCI_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCMSGRAPH_ROUTING_KEY":
                        MQ_SYNCMSGRAPH_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_SYNCENTRAID_ROUTING_KEY":
                        MQ_SYNCENTRAID_ROUTING_KEY = value;
                        break;


                    // RabbitMQ routing key (string)
                    case "MQ_LOGPULLER_ROUTING_KEY":
                        MQ_LOGPULLER_ROUTING_KEY = value;
                        break;
                    case "MQ_MESSAGING_ROUTING_KEY":
                        MQ_MESSAGING_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_BASELINE_ROUTING_KEY":
                        MQ_BASELINE_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_TRACEABILITY_ROUTING_KEY":
                        MQ_TRACEABILITY_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_DIRECTORY_ROUTING_KEY":
                        MQ_DIRECTORY_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_LOGPULLER_MESSAGING_ROUTING_KEY":
                        MQ_LOGPULLER_MESSAGING_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_LOGPULLER_BASELINE_ROUTING_KEY":
                        MQ_LOGPULLER_BASELINE_ROUTING_KEY = value;
                        break;

                    // RabbitMQ routing key (string)
                    case "MQ_LOGPULLER_TRACEABILITY_ROUTING_KEY":
                        MQ_LOGPULLER_TRACEABILITY_ROUTING_KEY = value;
                        break;

                    //Email server authentication type
                    case "EMAIL_AUTH_TYPE":
                        EMAIL_AUTH_TYPE = value;
                        break;

                    //Email server hostname
                    case "EMAIL_HOST":
                        EMAIL_HOST = value;
                        break;

                    //Email server enable ssl
                    case "ENABLE_SSL":
                        ENABLE_SSL = value;
                        break;

                    //Email server port --changed in version V4
                    case "EMAIL_PORT":
                        EMAIL_PORT= value;
                        break;

                    //Email server username
                    case "EMAIL_USERNAME":
                        EMAIL_USERNAME = value;
                        break;

                    //Email server password
                    case "EMAIL_PASSWORD":
                        EMAIL_PASSWORD = value;
                        break;

                    //Email server from address
                    case "EMAIL_FROM":
                        EMAIL_FROM = value;
                        break;

                    //Email server from name
                    case "NAME_FROM":
                        NAME_FROM = value;
                        break;
                }
            }
        }

        public void DefaultLog(string textToLog)
        {
            using (StreamWriter writer = new StreamWriter(defaultLogFile, true))
            {
                writer.WriteLine($"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ")}" + "[ERROR]: " + textToLog);
            }

        }

        // generic params
        // /file file that contains a single line of paramater for client authentication
        public string OpenFileOneLine(string file)
        {
            string result="";

            try
            {
                StreamReader eafile = new StreamReader(file);
                result = eafile.ReadLine();
                eafile.Close();
            }
            catch (Exception e)
            {
                 logger.log("ERROR", "When opening configuration file: " + e.Message + " | " + e.StackTrace, 0);
            }
            

            return result;
        }

        // function to map V4 to V5 installation
        public static void CopyData(string oldConfigFilePath, string newConfigFilePath)
        {
            // Ler todas as propriedades do arquivo B para um dicionário
            string[] oldConfigFileLines = File.ReadAllLines(oldConfigFilePath);
            Dictionary<string, string> oldValues = new Dictionary<string, string>();

            // Guardar comentários ou linhas em branco
            List<string> comments = new List<string>();

            foreach (string oldline in oldConfigFileLines)
            {
                if (oldline.Equals("") || oldline.StartsWith("#"))
                {
                    continue;
                }

                string[] tokens = oldline.Split(new[] { '=' }, 2);
                string key = tokens[0].Trim();
                string value = tokens[1].Trim();

                oldValues.Add(key, value);
            }

            string[] newConfigFileLines = File.ReadAllLines(newConfigFilePath);

            // Iterar sobre o arquivo A e substituir os valores conforme necessário
            foreach (string newline in newConfigFileLines)
            {
                string line = newline.Trim();

                // Saltar linhas de comentário e guardar para escrita final
                if (line.Equals("") || line.StartsWith("#"))
                {
                    comments.Add(line);
                    continue;
                }

                string property = line.Split(new[] { '=' }, 2)[0];
                property = property.Trim();

                // Se a propriedade existir no arquivo B, substituir o valor
                if (oldValues.ContainsKey(property))
                {
                    comments.Add($"{property} = {oldValues[property]}");
                }
                else
                {
                    // Caso a propriedade não exista, manter a linha original
                    comments.Add(line);
                }
            }

            // Escrever o arquivo A atualizado
            File.WriteAllLines(newConfigFilePath, comments);
        }


        /// <summary>
        /// Gets the Profile and Stereotype from a String (used to extract the values from OSLC Traceability)
        /// </summary>
        /// <param name="profileStereotype">contain the profile:: and the stereotype</param>
        /// <returns>An array profile stereotype</returns>
        public string[] GetProfileAndStereotype(string profileStereotype)
        {
            string[] toReturn = new string[3];

            if (!String.IsNullOrEmpty(profileStereotype))
            {
                if (profileStereotype.Contains("::"))
                {
                    toReturn = profileStereotype.Split(':');
                }
                else
                {
                    toReturn[2] = profileStereotype;
                }
                
            }
            
            return toReturn;

        }

    }
}
