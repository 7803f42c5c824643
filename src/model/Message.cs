/*
 * Base class carrying a MessageType chosen from the four Mode values. SecurityConfiguration and
 * SyncConfiguration derive from it.
 */
using Newtonsoft.Json.Linq;

namespace PrileVan.model
{
    public class Message
    {
        public Mode MessageType { get; set; }

        public enum Mode { GET_PARAMETERS, GET_PARAMETERS_RESULT, GET_PARAMETERS_LOGPULLER, SET_EXECUTION_TIME };


    }
}
