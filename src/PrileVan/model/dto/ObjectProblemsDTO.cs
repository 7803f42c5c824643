/*
 * Holds one problem entry for an object: who reported and who resolved it, both dates, status,
 * version, notes, priority and severity. Either date may be left null.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectProblemsDTO
    {
		public int Object_ID { get; set; }
		public String Problem { get; set; }
		public String ProblemType { get; set; }
		public Nullable<System.DateTime> DateReported { get; set; }
		public String Status { get; set; }
		public String ProblemNotes { get; set; }
		public String ReportedBy { get; set; }
		public String ResolvedBy { get; set; }
		public Nullable<System.DateTime> DateResolved { get; set; }
		public String Version { get; set; }
		public String ResolverNotes { get; set; }
		/// <summary>
		/// Priority and Severity are free strings, and no set of allowed values is enforced.
		/// </summary>
		public String Priority { get; set; }
		public String Severity { get; set; }
		public String Object_ea_guid { get; set; }
	}
}
