/*
 * Holds one constraint on an object with its type, notes, status and a guid string. Weight is
 * non-nullable and reads 0.0 when unset.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectConstraintDTO
    {
		public int Object_ID { get; set; }
		public String Constraint { get; set; }
		public String ConstraintType { get; set; }
		public Double Weight { get; set; }
		public String Notes { get; set; }
		public String Status { get; set; }
		public String Object_ea_guid { get; set; }
	}
}
