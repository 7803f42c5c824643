/*
 * Defines three row-shaped data classes. EAElement holds an object record's integer ID, naming and
 * status strings, owning PackageID, ea_guid and TagValue list. EAPackage holds a package's ID,
 * name, notes and GUID. EADiagram keeps only a diagram's ID and GUID.
 */
using System;
using System.Collections.Generic;

namespace PrileVan.model
{
    public class EAElement
    {
        public int ObjectID { get; set; }
        public string Name { get; set; }
        public string ObjectType { get; set; }
        public string Stereotype { get; set; }
        public string Notes { get; set; }
        public string Alias { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
        public string Phase { get; set; }
        public string Author { get; set; }
        public int PackageID { get; set; }
        public string ea_guid { get; set; }

        public List<TagValue> TagValues { get; set; }
    }

    class EAPackage
    {
        public int Package_ID { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string ea_guid { get; set; }
    }
    class EADiagram
    {
        public int DiagramID { get; set; }
        public string EA_guid { get; set; }

    }
}
