/*
 * Holds one tagged value in which even PropertyID and ElementID are strings, unlike the int ids of
 * the other records.
 */
using System;

namespace PrileVan.model.dto
{
    class TaggedValueDTO
    {
		public String PropertyID { get; set; }
		public String ElementID { get; set; }
		public String BaseClass { get; set; }
		public String TagValue { get; set; }
		public String Notes { get; set; }
	}
}
