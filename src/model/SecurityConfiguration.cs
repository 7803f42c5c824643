/*
 * A Message subtype that describes one object by name, GUID, object ID, stereotype and a string
 * tag map, together with its list of Port objects.
 */
using System;
using System.Collections.Generic;

namespace PrileVan.model
{
    
    public class SecurityConfiguration: Message
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public int ObjectID { get; set; }
        public string Stereotype { get; set; }
        public Dictionary<string, string> TagValues { get; set; }
        public List<Port> Ports { get; set; }
    }               
}
