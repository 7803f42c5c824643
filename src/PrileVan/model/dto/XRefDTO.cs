/*
 * Holds one cross-reference record entirely as strings, from id, name and type through Client,
 * Supplier and Link. Nothing here parses or checks any of them.
 */
using System;

namespace PrileVan.model.dto
{
    class XRefDTO
    {
		public String XrefID { get; set; }
		public String Name { get; set; }
		public String Type { get; set; }
		public String Visibility { get; set; }
		public String Namespace { get; set; }
		public String Requirement { get; set; }
		public String Constraint { get; set; }
		public String Behavior { get; set; }
		public String Partition { get; set; }
		public String Description { get; set; }
		public String Client { get; set; }
		public String Supplier { get; set; }
		public String Link { get; set; }
	}
}
