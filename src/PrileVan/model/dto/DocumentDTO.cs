/*
 * Holds one document record, with text in StrContent and raw bytes in BinContent. DocID and
 * ElementID are strings here, not ints, and IsActive, Sequence and DocDate may be null.
 */
using System;

namespace PrileVan.model.dto
{
    class DocumentDTO
    {
		public String DocID { get; set; }
		public String DocName { get; set; }
		public String Notes { get; set; }
		public String Style { get; set; }
		public String ElementID { get; set; }
		public String ElementType { get; set; }
		public String StrContent { get; set; }
		/// <summary>
		/// An array is a reference type, so the getter returns the same array instance that was
		/// assigned, and changes to it are seen through this property.
		/// </summary>
		public byte[] BinContent { get; set; }
		public String DocType { get; set; }
		public String Author { get; set; }
		public String Version { get; set; }
		public Nullable<int> IsActive { get; set; }
		public Nullable<int> Sequence { get; set; }
		public Nullable<System.DateTime> DocDate { get; set; }
	}
}
