/*
 * Runs a Windows service that builds its configuration, messaging, database and integration
 * components in a fixed order at start, starts their readers, and keeps up to four periodic timers
 * for log cleanup, configuration reload, log pulling and session refresh. Logger writes
 * level-filtered lines to one file per day, and the service reaches it through cm.logger.
 * ProjectInstaller registers the service to run as LocalSystem with automatic start. Around
 * install and uninstall it creates working folders, moves licensing files and parks the config
 * file in the parent directory so it outlives an uninstall. Program.Main hands the service to the
 * service control manager, and IDatabaseConnection declares database operations that take an
 * already created connection.
 */
using PrileVan.modules;
using RabbitMQ.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Timers;


namespace PrileVan.core
{
    /// <summary>
    /// Appends timestamped, version-tagged lines to a per-day file and prunes old files. Its
    /// settings are string references copied once at construction, so assigning new values to the
    /// source later does not change an existing Logger.
    /// </summary>
    public class Logger
    {
        string logFolder, DELETE_OLDER_THAN_DAYS, VERSION, LOGGER_LEVEL;

        /// <summary>
        /// MessageLoggerlevel runs after all four fields are set because it reads them. logFolder
        /// is joined to the file name by plain concatenation, so it must end with a path separator.
        /// </summary>
        public Logger(string logFolder, string DELETE_OLDER_THAN_DAYS, string VERSION, string LOGGER_LEVEL)
        {
            this.logFolder = logFolder;
            this.DELETE_OLDER_THAN_DAYS = DELETE_OLDER_THAN_DAYS;
            this.VERSION = VERSION;
            this.LOGGER_LEVEL = LOGGER_LEVEL;
            MessageLoggerlevel();
        }

        public void log(string logType, string textToLog, int counter = 0)
        {
            try
            {
                // The name is built from today's date, so the first write after midnight starts a
                // new file, for example logs\log-yyyy-MM-dd.log with the current date filled in.
                string path = logFolder + "log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                // ERROR writes only ERROR entries, INFO writes ERROR and INFO, and DEBUG writes
                // every type. OFF or any other level writes nothing. For example, a DEBUG entry
                // under level INFO matches no branch and is dropped.
                if ((LOGGER_LEVEL == "ERROR" && logType == "ERROR") || (LOGGER_LEVEL == "INFO" && (logType == "ERROR" || logType == "INFO") || LOGGER_LEVEL == "DEBUG"))
                {
                    // Append mode creates the file if it is missing; the using block disposes the
                    // writer even if WriteLine throws.
                    using (StreamWriter writer = new StreamWriter(path, true))
                    {
                        writer.WriteLine("V." + VERSION + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + "[" + logType + "]: " + textToLog);
                        writer.Close();
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException, such as the file being held by another writer, is retried
                // immediately by recursion. After ten extra attempts the line is dropped silently,
                // and exceptions other than IOException propagate to the caller.
                if (counter < 10)
                {
                    log(logType, textToLog, counter + 1);
                }
            }
        }

        public void deleteOlder()
        {
            // Delete older logs than X days
            foreach (var file in Directory.GetFiles(logFolder))
            {
                FileInfo fi = new FileInfo(file);
                // Every file in the folder is checked by creation time, not only log files. With
                // "7", anything created more than seven days before now is deleted. A non-numeric
                // value makes Int32.Parse throw on the first file, and the exception reaches the
                // caller.
                if (fi.CreationTime < DateTime.Now.AddDays(-Int32.Parse(DELETE_OLDER_THAN_DAYS)))
                {
                    fi.Delete();
                }
            }
        }

        void MessageLoggerlevel()
        {
            string path = logFolder + "log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            // An unrecognized level gets one error line written directly, bypassing the filter in
            // log, since no level branch would match it. OFF is accepted and silences all later
            // output.
            if (LOGGER_LEVEL != "ERROR" && LOGGER_LEVEL != "INFO" && LOGGER_LEVEL != "DEBUG" && LOGGER_LEVEL != "OFF")
            {
                using (StreamWriter writer = new StreamWriter(path, true))
                {
                    writer.WriteLine("V." + VERSION + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + " [ERROR]: The attribute \"LOGGER_LEVEL\" in the .config is not valid");
                    writer.Close();
                }
            }
        }

    }

    /// <summary>
    /// RunInstaller(true) lets the platform install tools discover this class and run its
    /// installers.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller PrileVanServiceInstaller;
        private ServiceInstaller PrileVanInstaller;
        /// <summary>
        /// The leading backslash lets this be appended to directory paths that have no trailing
        /// separator.
        /// </summary>
        private readonly string configName = @"\arquehub.config";
        private readonly string exeName = "PrileVan.exe";

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The folders are created before the licensing files are moved because File.Move needs the
        /// destination directory to exist. The config restore runs last and uses the copy saved by
        /// BeforeUninstall, if there is one.
        /// </summary>
        private void PrileVanServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            //Create directories
            CreateFolder("licensing");
            CreateFolder("tmp");
            CreateFolder("logs");

            //Move licensing
            MoveLicensingFiles();

            //Move config file to Service Directory preserving the configs of previous versions
            CopyConfigFilesFromRootToApp();
        }

        private void PrileVanServiceInstaller_AfterUninstall(object sender, InstallEventArgs e)
        {
            DeleteFilesUninstall();
        }

        /// <summary>
        /// Runs before AfterUninstall deletes the installation directory, so the config copy is
        /// made while the file still exists.
        /// </summary>
        private void PrileVanServiceInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            CopyConfigFilesFromAppToRoot();
        }

        /// <summary>
        /// The saved copy in the parent directory is only consumed when present and is deleted
        /// afterwards, so a later install does not pick it up again. A first install has no copy,
        /// and nothing happens.
        /// </summary>
        private void CopyConfigFilesFromRootToApp()
        {
            string pathToCopy = InstallationRootPath() + configName;
            if (File.Exists(pathToCopy))
            {
                string pathToPaste = InstallationPath() + configName;
                ConfigManager.CopyData(pathToCopy, pathToPaste);
                File.Delete(pathToCopy);
            }
        }

        /// <summary>
        /// Overwrite is true, so a copy left from an earlier uninstall is replaced by the current
        /// config.
        /// </summary>
        private void CopyConfigFilesFromAppToRoot()
        {
            string pathToCopy = InstallationRootPath() + configName;
            string pathToPaste = InstallationPath() + configName;
            if (File.Exists(pathToPaste))
            {
                File.Copy(pathToPaste, pathToCopy, true);
            }
        }
        private void MoveLicensingFiles()
        {
            MoveFileToSection("licensing.config", "licensing");
            MoveFileToSection("Licensing.exe", "licensing");
            MoveFileToSection("Licensing.exe.config", "licensing");
        }

        /// <summary>
        /// File.Move throws if the source is missing or the destination file already exists.
        /// Running the after-install steps a second time against the same directory therefore fails
        /// at the first licensing file.
        /// </summary>
        private void MoveFileToSection(string fileName, string folder)
        {
            var SourcePath = InstallationPath();
            var destinationDirectory = InstallationPath() + "\\" + folder;
            string sourceFile = Path.Combine(SourcePath, fileName);
            string destinationFile = Path.Combine(destinationDirectory, fileName);
            File.Move(sourceFile, destinationFile);
        }

        /// <summary>
        /// File.Copy without the overwrite flag throws when the destination file already exists.
        /// </summary>
        private void CopyFileToSection(string fileName, string folder)
        {
            var SourcePath = InstallationPath();
            var destinationDirectory = InstallationPath() + "\\" + folder;
            string sourceFile = Path.Combine(SourcePath, fileName);
            string destinationFile = Path.Combine(destinationDirectory, fileName);
            File.Copy(sourceFile, destinationFile);
        }

        /// <summary>
        /// Every file except the one whose name equals exeName exactly (case-sensitive) is removed,
        /// and each subdirectory, including licensing, tmp and logs, is deleted with all its
        /// contents.
        /// </summary>
        private void DeleteFilesUninstall()
        {
            DirectoryInfo path = new DirectoryInfo(InstallationPath());

            //Deletes the directory and its content
            foreach (FileInfo file in path.EnumerateFiles())
            {
                if (file.Name != exeName)
                {
                    file.Delete();
                }
            }
            foreach (DirectoryInfo subDirectory in path.EnumerateDirectories())
            {
                //Recursive deletion into the subfolders
                subDirectory.Delete(true);
            }
        }

        /// <summary>
        /// The installer passes the assembly's full path; cutting at the last backslash gives its
        /// folder, for example C:\A\B\PrileVan.exe becomes C:\A\B. A path without a backslash makes
        /// Substring throw.
        /// </summary>
        private string InstallationPath()
        {
            string path = Context.Parameters["assemblyPath"];
            return path.Substring(0, path.LastIndexOf('\\'));
        }

        /// <summary>
        /// Cuts one more level from the installation folder, so C:\A\B becomes C:\A, where the
        /// config is parked across an uninstall.
        /// </summary>
        private string InstallationRootPath()
        {
            string path = InstallationPath();
            return path.Substring(0, path.LastIndexOf('\\'));
        }

        private void CreateFolder(string folderName)
        {
            string folderPath = InstallationPath() + "\\" + folderName;
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
        }

        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// LocalSystem needs no credentials, hence the null username and password. The install and
        /// uninstall handlers are attached to the ServiceInstaller, PrileVanInstaller, even though
        /// their names mention PrileVanServiceInstaller.
        /// </summary>
        private void InitializeComponent()
        {
            PrileVanServiceInstaller = new ServiceProcessInstaller();
            PrileVanInstaller = new ServiceInstaller();
            PrileVanServiceInstaller.Account = ServiceAccount.LocalSystem;
            PrileVanServiceInstaller.Password = null;
            PrileVanServiceInstaller.Username = null;
            PrileVanServiceInstaller.AfterInstall += new InstallEventHandler(serviceInstaller1_AfterInstall);
            PrileVanInstaller.Description = "PrileVan Engine for Enterprise Architect by Melrevan";
            PrileVanInstaller.DisplayName = "PrileVan Engine";
            PrileVanInstaller.ServiceName = "PrileVan Engine";
            PrileVanInstaller.StartType = ServiceStartMode.Automatic;
            PrileVanInstaller.AfterInstall += new InstallEventHandler(PrileVanServiceInstaller_AfterInstall);
            PrileVanInstaller.AfterUninstall += new InstallEventHandler(PrileVanServiceInstaller_AfterUninstall);
            PrileVanInstaller.BeforeUninstall += new InstallEventHandler(PrileVanServiceInstaller_BeforeUninstall);
            Installers.AddRange(new Installer[] { PrileVanServiceInstaller, PrileVanInstaller });
            AfterInstall += new InstallEventHandler(ProjectInstaller_AfterInstall);
        }
    }

    /// <summary>
    /// Owns one instance of each component, wires them together in OnStart, and drives periodic
    /// work through the timers below.
    /// </summary>
    public class PrileVanService : ServiceBase
    {
        private ConfigManager cm;
        private EAManager ea;
        private DatabaseManager dbm;
        private IntegrationModule integrationModule;
        private LogPuller logPuller;
        private BaselineAutomation blam;
        private EmailRulesAutomation era;
        private TraceabilityAutomation tama;
        private EntraIDAutomation entraIDAutomation;
        private IntegrationProxy proxy;
        /// <summary>
        /// Each timer handler stops its own timer while it works and starts it again when the work
        /// returns, so runs never overlap and the next interval counts from the end of the previous
        /// run.
        /// </summary>
        private System.Timers.Timer timerLogs;
        private System.Timers.Timer timerLogPuller;
        private System.Timers.Timer timerConfigManager;
        private System.Timers.Timer timerOSLCReset;
        private RabbitManager rbMQ;
        private OSLCManager oSLCm;
        private IContainer components;

        public PrileVanService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the same start-up as the service control manager would, so the service can be
        /// exercised from a normal process.
        /// </summary>
        public void OnDebug()
        {
            OnStart(null);
        }

        /// <summary>
        /// Rereads the configuration every 180 minutes by building a fresh ConfigManager and
        /// copying its values onto the existing cm object rather than replacing it. Any component
        /// holding that same object sees the new values. Timer intervals already set in OnStart are
        /// not recomputed.
        /// </summary>
        private void TimerManager(object sender, ElapsedEventArgs a)
        {
            cm.logger.log("DEBUG", "TimerManagerElapsed:start", 0);
            timerConfigManager.Stop();
            var result = new ConfigManager();
            cm.EA_AUTH_TYPE = result.EA_AUTH_TYPE;
            cm.EA_EAP_FILE = result.EA_EAP_FILE;
            cm.EA_USERNAME = result.EA_USERNAME;
            cm.EA_PASSWORD = result.EA_PASSWORD;
            cm.EA_API_ENDPOINT = result.EA_API_ENDPOINT;
            cm.KEEP_OSLC_SESSION_ALIVE_MIN = result.KEEP_OSLC_SESSION_ALIVE_MIN;
            cm.DB_SQL_ENGINE = result.DB_SQL_ENGINE;
            cm.DB_CONNECTION_STRING = result.DB_CONNECTION_STRING;
            cm.DELETE_OLDER_THAN_DAYS = result.DELETE_OLDER_THAN_DAYS;
            cm.LOGGER_LEVEL = result.LOGGER_LEVEL;
            cm.LOG_PULLER_INTERVAL_IN_MIN = result.LOG_PULLER_INTERVAL_IN_MIN;
            cm.MQ_AUTH_TYPE = result.MQ_AUTH_TYPE;
            cm.MQ_USERNAME = result.MQ_USERNAME;
            cm.MQ_PASSWORD = result.MQ_PASSWORD;
            cm.MQ_VIRTUALHOST = result.MQ_VIRTUALHOST;
            cm.MQ_HOSTNAME = result.MQ_HOSTNAME;
            cm.MQ_PORT = result.MQ_PORT;
            cm.MQ_EXCHANGE_NAME = result.MQ_EXCHANGE_NAME;
            cm.MQ_INTEGRATION_QUEUE_NAME = result.MQ_INTEGRATION_QUEUE_NAME;
            cm.MQ_SYNCPROXY_QUEUE_NAME = result.MQ_SYNCPROXY_QUEUE_NAME;
            cm.MQ_SYNCDB_QUEUE_NAME = result.MQ_SYNCDB_QUEUE_NAME;
            cm.MQ_SYNCAZURECLOUD_QUEUE_NAME = result.MQ_SYNCAZURECLOUD_QUEUE_NAME;
            cm.MQ_SYNCMICRORFOCUS_QUEUE_NAME = result.MQ_SYNCMICRORFOCUS_QUEUE_NAME;
            cm.MQ_SYNCEXCEL_QUEUE_NAME = result.MQ_SYNCEXCEL_QUEUE_NAME;
            cm.MQ_SYNCGCP_QUEUE_NAME = result.MQ_SYNCGCP_QUEUE_NAME;
            cm.MQ_SYNCAWS_QUEUE_NAME = result.MQ_SYNCAWS_QUEUE_NAME;
            cm.MQ_SYNCOCI_QUEUE_NAME = result.MQ_SYNCOCI_QUEUE_NAME;
            cm.MQ_SYNCMSGRAPH_QUEUE_NAME = result.MQ_SYNCMSGRAPH_QUEUE_NAME;
            cm.MQ_SYNCENTRAID_QUEUE_NAME = result.MQ_SYNCENTRAID_QUEUE_NAME;
            cm.MQ_LOGPULLER_QUEUE_NAME = result.MQ_LOGPULLER_QUEUE_NAME;
            cm.MQ_MESSAGING_QUEUE_NAME = result.MQ_MESSAGING_QUEUE_NAME;
            cm.MQ_BASELINE_QUEUE_NAME = result.MQ_BASELINE_QUEUE_NAME;
            cm.MQ_TRACEABILITY_QUEUE_NAME = result.MQ_TRACEABILITY_QUEUE_NAME;
            cm.MQ_DIRECTORY_QUEUE_NAME = result.MQ_DIRECTORY_QUEUE_NAME;
            cm.MQ_LOGPULLER_MESSAGING_QUEUE_NAME = result.MQ_LOGPULLER_MESSAGING_QUEUE_NAME;
            cm.MQ_LOGPULLER_BASELINE_QUEUE_NAME = result.MQ_LOGPULLER_BASELINE_QUEUE_NAME;
            cm.MQ_LOGPULLER_TRACEABILITY_QUEUE_NAME = result.MQ_LOGPULLER_TRACEABILITY_QUEUE_NAME;
            cm.MQ_INTEGRATION_ROUTING_KEY = result.MQ_INTEGRATION_ROUTING_KEY;
            cm.MQ_SYNCPROXY_ROUTING_KEY = result.MQ_SYNCPROXY_ROUTING_KEY;
            cm.MQ_SYNCDB_ROUTING_KEY = result.MQ_SYNCDB_ROUTING_KEY;
            cm.MQ_SYNCAZURECLOUD_ROUTING_KEY = result.MQ_SYNCAZURECLOUD_ROUTING_KEY;
            cm.MQ_SYNCMICRORFOCUS_ROUTING_KEY = result.MQ_SYNCMICRORFOCUS_ROUTING_KEY;
            cm.MQ_SYNCEXCEL_ROUTING_KEY = result.MQ_SYNCEXCEL_ROUTING_KEY;
            cm.MQ_SYNCGCP_ROUTING_KEY = result.MQ_SYNCGCP_ROUTING_KEY;
            cm.MQ_SYNCAWS_ROUTING_KEY = result.MQ_SYNCAWS_ROUTING_KEY;
            cm.MQ_SYNCOCI_ROUTING_KEY = result.MQ_SYNCOCI_ROUTING_KEY;
            cm.MQ_SYNCMSGRAPH_ROUTING_KEY = result.MQ_SYNCMSGRAPH_ROUTING_KEY;
            cm.MQ_SYNCENTRAID_ROUTING_KEY = result.MQ_SYNCENTRAID_ROUTING_KEY;
            cm.MQ_LOGPULLER_ROUTING_KEY = result.MQ_LOGPULLER_ROUTING_KEY;
            cm.MQ_MESSAGING_ROUTING_KEY = result.MQ_MESSAGING_ROUTING_KEY;
            cm.MQ_BASELINE_ROUTING_KEY = result.MQ_BASELINE_ROUTING_KEY;
            cm.MQ_TRACEABILITY_ROUTING_KEY = result.MQ_TRACEABILITY_ROUTING_KEY;
            cm.MQ_DIRECTORY_ROUTING_KEY = result.MQ_DIRECTORY_ROUTING_KEY;
            cm.MQ_LOGPULLER_MESSAGING_ROUTING_KEY = result.MQ_LOGPULLER_MESSAGING_ROUTING_KEY;
            cm.MQ_LOGPULLER_BASELINE_ROUTING_KEY = result.MQ_LOGPULLER_BASELINE_ROUTING_KEY;
            cm.MQ_LOGPULLER_TRACEABILITY_ROUTING_KEY = result.MQ_LOGPULLER_TRACEABILITY_ROUTING_KEY;
            cm.EMAIL_AUTH_TYPE = result.EMAIL_AUTH_TYPE;
            cm.EMAIL_HOST = result.EMAIL_HOST;
            cm.EMAIL_PORT = result.EMAIL_PORT;
            cm.ENABLE_SSL = result.ENABLE_SSL;
            cm.EMAIL_FROM = result.EMAIL_FROM;
            cm.NAME_FROM = result.NAME_FROM;
            cm.EMAIL_USERNAME = result.EMAIL_USERNAME;
            cm.EMAIL_PASSWORD = result.EMAIL_PASSWORD;

            timerConfigManager.Start();
        }

        /// <summary>
        /// Fires every 24 hours. Any exception from deleteOlder, such as an unparsable day count,
        /// is logged and the timer is still restarted.
        /// </summary>
        private void TimerLog(object sender, ElapsedEventArgs e)
        {
            cm.logger.log("DEBUG", "Timer Log Elapsed");
            timerLogs.Stop();
            try
            {
                cm.logger.deleteOlder();
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "When log timer elapsed: " + ex.Message + " | " + ex.StackTrace);
            }
            timerLogs.Start();
        }

        /// <summary>
        /// Errors from a pull are logged rather than thrown, so the timer always restarts and the
        /// next pull is attempted.
        /// </summary>
        private void TimerLogPuller(object sender, ElapsedEventArgs e)
        {
            cm.logger.log("DEBUG", "Timer LogPuller elapsed");
            timerLogPuller.Stop();
            try
            {
                logPuller.MainLogPuller();
            }
            catch (Exception ex)
            {
                cm.logger.log("ERROR", "TimerLogPuller: When timer LogPuller elapsed: " + ex.Message + " | " + ex.StackTrace);
            }

            timerLogPuller.Start();
        }

        /// <summary>
        /// Only wired when an API endpoint is configured, so oSLCm is set whenever this runs.
        /// </summary>
        private void TimerOSLCReset(object sender, ElapsedEventArgs e)
        {
            cm.logger.log("DEBUG", "TimerOSLCReset");
            timerOSLCReset.Stop();
            oSLCm.KeepSessionAliveAndLogin();
            timerOSLCReset.Start();
        }

        /// <summary>
        /// Construction order follows dependencies: cm first because every other component receives
        /// it, then rbMQ and dbm, then ea, which takes dbm, then the modules that take some of
        /// these.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            //Config manager fisrt; parse only. 
            cm = new ConfigManager();
            cm.logger.log("INFO", "OnStart Service loading the configuration");
            cm.logger.log("INFO", "ConfigManager Singleton created");
            //RabbitMQ mannager, to be called by the others if they need to send a message. Done in this way due dependency injection did not work. 
            rbMQ = new RabbitManager(ref cm);
            cm.logger.log("INFO", "RabbitManager Singleton created");
            //Database manager. Call after the CM.
            dbm = new DatabaseManager(cm);
            cm.logger.log("INFO", "DatabaseManager Singleton created");
            //Once DB defined, it is time to define EA manager. 
            ea = new EAManager(ref cm, dbm);
            cm.logger.log("INFO", "EAManager Singleton created");
            //Initialization of the GIA module
            blam = new BaselineAutomation(ref cm, ea, dbm, rbMQ);
            cm.logger.log("INFO", "Baseline automation Singleton created");
            proxy = new IntegrationProxy(ref cm, rbMQ, dbm);
            cm.logger.log("INFO", "Integration proxy Singleton created");
            //Initialization of the LogPuller module
            logPuller = new LogPuller(ref cm, dbm, rbMQ);
            cm.logger.log("INFO", "LogPuller Singleton created");
            tama = new TraceabilityAutomation(ref cm, dbm, rbMQ);
            cm.logger.log("INFO", "Traceability automation Singleton created");
            entraIDAutomation = new EntraIDAutomation(ref cm, dbm, rbMQ, ea);
            cm.logger.log("INFO", "EntraID automation Singleton created");

            // With an empty endpoint oSLCm stays null, and IntegrationModule and
            // EmailRulesAutomation receive that null. The session timer below is skipped for the
            // same reason.
            if (!string.IsNullOrEmpty(cm.EA_API_ENDPOINT))
            {
                //OSLC client initialization
                oSLCm = new OSLCManager(ref cm, dbm, ea);
                cm.logger.log("INFO", "OSLCManager Singleton created");
                oSLCm.KeepSessionAliveAndLogin();
            }

            //Integration module, it is last since it collects from OSLC. We would like to do the GIA with the prev. version of the model if new now. 
            integrationModule = new IntegrationModule(ref cm, ea, dbm, rbMQ, oSLCm);
            cm.logger.log("INFO", "IntegrationModule Singleton created");

            //Initialization Email rules module
            if (!string.IsNullOrEmpty(cm.EMAIL_AUTH_TYPE) && !string.IsNullOrEmpty(cm.EMAIL_HOST) && !string.IsNullOrEmpty(cm.EMAIL_PORT) && !string.IsNullOrEmpty(cm.ENABLE_SSL))
            {
                // Host, port, auth type and SSL must all be non-empty. After that, RELAY needs no
                // credentials, and any other auth type needs both username and password. For
                // example, RELAY with an empty username still creates the module, while a
                // non-RELAY type with an empty password logs the hint instead.
                if (cm.EMAIL_AUTH_TYPE.Equals("RELAY") || (!string.IsNullOrEmpty(cm.EMAIL_USERNAME) && !string.IsNullOrEmpty(cm.EMAIL_PASSWORD)))
                {
                    era = new EmailRulesAutomation(ref cm, ea, dbm, rbMQ, oSLCm);
                    era.Reader();
                    cm.logger.log("DEBUG", "Email Rules automation Singleton created");
                    
                }
                else
                {
                    cm.logger.log("INFO", "If using EMAIL AUTOMATION RULES, complete 'EMAIL attributes' in prilevan.config to sent email: AUTH_TYPE, USERNAME, PASSWORD");
                }
            }
            else
            {
                cm.logger.log("INFO", "If using EMAIL AUTOMATION RULES, complete 'EMAIL attributes' in prilevan.config to sent email: HOST, PORT, AUTH_TYPE or SSL");
            }

            //Log management
            //Delete logs older than X, it is in miliseconds. 
            timerLogs = new System.Timers.Timer(TimeSpan.FromHours(24).TotalMilliseconds);
            timerLogs.Elapsed += new ElapsedEventHandler(TimerLog);
            timerLogs.Start();

            //In case of changes in the config file
            timerConfigManager = new System.Timers.Timer(TimeSpan.FromMinutes(180).TotalMilliseconds);
            timerConfigManager.Elapsed += new ElapsedEventHandler(TimerManager);
            timerConfigManager.Start();

            //Log pulling
            timerLogPuller = new System.Timers.Timer(TimeSpan.FromMinutes(Convert.ToDouble(cm.LOG_PULLER_INTERVAL_IN_MIN)).TotalMilliseconds);
            // The interval string is converted to minutes, for example "15" gives 900000 ms. A
            // null string converts to 0, and a zero interval makes the Timer constructor throw,
            // which stops OnStart here.
            timerLogPuller.Elapsed += new ElapsedEventHandler(TimerLogPuller);
            timerLogPuller.Start();
            // Execute log pulling reader in the daemon to avoid have to wait for the lapse time
            logPuller.Reader();

            if (!string.IsNullOrEmpty(cm.EA_API_ENDPOINT))
            {
                //Resetting the session and login agains
                timerOSLCReset = new System.Timers.Timer(TimeSpan.FromMinutes(Convert.ToDouble(cm.KEEP_OSLC_SESSION_ALIVE_MIN)).TotalMilliseconds);
                // The interval comes from KEEP_OSLC_SESSION_ALIVE_MIN and is converted the same
                // way as the log-puller interval.
                timerOSLCReset.Elapsed += new ElapsedEventHandler(TimerOSLCReset);
                timerOSLCReset.Start();
            }

            //Trigger the Integration module reader method to listen for new items. 
            integrationModule.Reader();

            // The module readers start only after every timer is running, so all periodic work is
            // scheduled before messages begin to be consumed.
            blam.Reader();

            tama.Reader();

            proxy.Reader();

            entraIDAutomation.Reader(); 

            //Service started message
            cm.logger.log("INFO", "Waiting for items to sync");
        }

        /// <summary>
        /// Closes the Rabbit connection first, then the OSLC session only if one was created, then
        /// stops the log, config and log-puller timers.
        /// </summary>
        protected override void OnStop()
        {
            cm.logger.log("INFO", "OnStop Start");

            //Close properly Rabbit connection
            rbMQ.CloseRabbitConnection();

            //Close properly OSLC connection
            if (oSLCm != null)
            {
                oSLCm.CloseOSLCSession();
            }

            //Stop timer logs
            timerLogs.Stop();

            //Stop timer manager
            timerConfigManager.Stop();

            timerLogPuller.Stop();

            cm.logger.log("INFO", "Service Stopped");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }

    }

    /// <summary>
    /// ServiceBase.Run blocks and gives control to the service control manager, which then calls
    /// OnStart and OnStop.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new PrileVanService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}

namespace PrileVan.core
{
    /// <summary>
    /// Each execution method takes the connection as an argument, so one connection from
    /// CreateConnection can serve several queries before CloseConnection. The WithParams variants
    /// take parameter values keyed by name.
    /// </summary>
    interface IDatabaseConnection
    {
        IDbConnection CreateConnection(string ConnectionString);
        void CloseConnection(IDbConnection connection);
        IDataReader ExecuteQuery(string query, IDbConnection connection);
        void ExecuteNonQuery(string query, IDbConnection connection);
        void ExecuteNonQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection);
        IDataReader ExecuteQueryWithParams(string query, Dictionary<string, object> parameters, IDbConnection connection);
    }
}
