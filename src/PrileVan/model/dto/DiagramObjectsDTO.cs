/*
 * Places one object on one diagram using a rectangle of four nullable edges, a nullable sequence
 * and a style string. Only Instance_ID is non-nullable.
 */
using System;

namespace PrileVan.model.dto
{
    class DiagramObjectsDTO
    {
		public Nullable<int> Diagram_ID { get; set; }
		public Nullable<int> Object_ID { get; set; }
		/// <summary>
		/// Each edge is independent, and nothing here checks how left relates to right or top to
		/// bottom.
		/// </summary>
		public Nullable<int> RectTop { get; set; }
		public Nullable<int> RectLeft { get; set; }
		public Nullable<int> RectRight { get; set; }
		public Nullable<int> RectBottom { get; set; }
		public Nullable<int> Sequence { get; set; }
		public String ObjectStyle { get; set; }
		public int Instance_ID { get; set; }
	}
}
