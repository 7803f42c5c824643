/*
 * Pairs an integer element object ID with a module name and a string content field. It holds data
 * only.
 */
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;

namespace PrileVan.model
{
    public class LogPullerModel
    {
        public int ElementObjID { get; set; }
        public string ModuleName { get; set; }
        public string BinContent { get; set; }
    }

}
