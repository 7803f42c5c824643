/*
 * Holds one constraint text with its type and notes, linked to a connector both by ConnectorID and
 * by a guid string.
 */
using System;

namespace PrileVan.model.dto
{
    class ConnectorConstraintDTO
    {
		public int ConnectorID { get; set; }
		public String Constraint { get; set; }
		public String ConstraintType { get; set; }
		public String Notes { get; set; }
		public String Connector_ea_guid { get; set; }
	}
}
