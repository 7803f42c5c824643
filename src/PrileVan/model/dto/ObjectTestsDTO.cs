/*
 * Holds one test on an object: its type, input, acceptance criteria, status, results and who ran
 * and checked it. TestClass is a plain int, while DateRun may be null.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectTestsDTO
    {
		public int Object_ID { get; set; }
		public String Test { get; set; }
		public int TestClass { get; set; }
		public String TestType { get; set; }
		public String Notes { get; set; }
		public String InputData { get; set; }
		public String AcceptanceCriteria { get; set; }
		public String Status { get; set; }
		public Nullable<System.DateTime> DateRun { get; set; }
		public String Results { get; set; }
		public String RunBy { get; set; }
		public String CheckBy { get; set; }
		public String Object_ea_guid { get; set; }
	}
}
