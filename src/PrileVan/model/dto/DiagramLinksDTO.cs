/*
 * Places one connector on one diagram. Both ids may be null, while Hidden and Instance_ID are
 * plain ints that read 0 when unset. Geometry, style and path stay raw strings.
 */
using System;

namespace PrileVan.model.dto
{
    class DiagramLinksDTO
    {
		public Nullable<int> DiagramID { get; set; }
		public Nullable<int> ConnectorID { get; set; }
		public String Geometry { get; set; }
		public String Style { get; set; }
		public int Hidden { get; set; }
		public String Path { get; set; }
		public int Instance_ID { get; set; }
		public String Diagram_ea_guid { get; set; }
		public String Connector_ea_guid { get; set; }
	}
}
