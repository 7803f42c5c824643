/*
 * Holds one file reference for an object. FileSize and FileDate are kept as strings, so no parsing
 * or unit is applied here.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectFilesDTO
    {
		public int Object_ID { get; set; }
		public String FileName { get; set; }
		public String Type { get; set; }
		public String Note { get; set; }
		public String FileSize { get; set; }
		public String FileDate { get; set; }
		public String Object_ea_guid { get; set; }
	}
}
