/*
 * Holds one tag record with its property name, value, notes and two guid strings. ElementID is the
 * only nullable id, so an unset PropertyID reads 0.
 */
using System;

namespace PrileVan.model.dto
{
    class AttributeTagDTO
    {
		public int PropertyID { get; set; }
		public Nullable<int> ElementID { get; set; }
		public String Property { get; set; }
		public String VALUE { get; set; }
		public String NOTES { get; set; }
		public String ea_guid { get; set; }
		public String attribute_guid { get; set; }
	}
}
