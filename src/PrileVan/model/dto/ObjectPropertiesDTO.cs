/*
 * Holds one named property with its value, notes and two guid strings. Object_ID may be null,
 * while PropertyID reads 0 when unset.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectPropertiesDTO
    {
		public int PropertyID { get; set; }
		public Nullable<int> Object_ID { get; set; }
		public String Property { get; set; }
		public String Value { get; set; }
		public String Notes { get; set; }
		public String ea_guid { get; set; }
		public String parent_guid { get; set; }
	}
}
