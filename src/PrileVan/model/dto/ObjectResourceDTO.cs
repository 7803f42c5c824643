/*
 * Holds one resource assignment on an object: role, time, notes, progress, dates, hours and
 * history. Every number and date except Object_ID is nullable, so unset values stay null.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectResourceDTO
    {
		public int Object_ID { get; set; }
		public String Resource { get; set; }
		public String Role { get; set; }
		public Nullable<double> Time { get; set; }
		public String Notes { get; set; }
		/// <summary>
		/// Nothing here bounds PercentComplete to the range 0 to 100.
		/// </summary>
		public Nullable<int> PercentComplete { get; set; }
		public Nullable<System.DateTime> DateStart { get; set; }
		public Nullable<System.DateTime> DateEnd { get; set; }
		public String History { get; set; }
		public Nullable<int> ExpectedHours { get; set; }
		public Nullable<int> ActualHours { get; set; }
		public String parent_guid { get; set; }
	}
}
