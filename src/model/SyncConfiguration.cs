/*
 * A Message subtype that identifies one object by GUID, object ID and stereotype. It also carries
 * a string tag map and two lists of Connection pairs.
 */
using System;
using System.Collections.Generic;

namespace PrileVan.model
{
    
    public class SyncConfiguration: Message
    {
        public string Guid { get; set; }
        public int ObjectID { get; set; }
        public string Stereotype { get; set; }

        public Dictionary<string, string> TagValues { get; set; }

        public List<Connection> AttributeConnections { get; set; }

        public List<Connection> TagValueConnections { get; set; }
        /// <summary>
        /// Links a source Port to a target Port. Both the attribute and the tag-value connection
        /// lists use this type.
        /// </summary>
        public class Connection
        {
            public Port Source { get; set; }
            public Port Target { get; set; }

        }

    }
}
