/*
 * Describes one stereotype by name, an ObjectType string, two tag grouping strings and its list of
 * TagValue entries.
 */
using System.Collections.Generic;

namespace PrileVan.model
{
    public class Stereotype
    {
        public string Name { get; set; }
        public string ObjectType { get; set; }
        public string TagGroupings { get; set; }
        public string TagGroups { get; set; }
        public List<TagValue> TagValues { get; set; }
    }
}
