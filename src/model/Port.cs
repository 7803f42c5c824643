/*
 * Describes one port by name, GUID string, integer object ID and stereotype, plus a
 * string-to-string TagValues map.
 */
using System;
using System.Collections.Generic;

namespace PrileVan.model
{
  
    public class Port
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public int ObjectID { get; set; }
        public string Stereotype { get; set; }
        public Dictionary<string, string> TagValues { get; set; }
    }
}
