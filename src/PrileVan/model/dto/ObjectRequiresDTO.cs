/*
 * Holds one requirement on an object, with its type, status, stability, difficulty and priority as
 * strings. ReqID is a plain int, while Object_ID and LastUpdate may be null.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectRequiresDTO
    {
		public int ReqID { get; set; }
		public Nullable<int> Object_ID { get; set; }
		public String Requirement { get; set; }
		public String ReqType { get; set; }
		public String Status { get; set; }
		public String Notes { get; set; }
		public String Stability { get; set; }
		public String Difficulty { get; set; }
		public String Priority { get; set; }
		public Nullable<System.DateTime> LastUpdate { get; set; }
		public String Object_ea_guid { get; set; }
	}
}
