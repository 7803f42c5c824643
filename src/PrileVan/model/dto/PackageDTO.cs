/*
 * Holds one package record: id, name, parent, dates, notes, paths, namespace, versioning and batch
 * settings. Parent_ID may be null, and the parent is also given as a guid string that nothing here
 * keeps in step with it.
 */
using System;

namespace PrileVan.model.dto
{
    class PackageDTO
    {
		public int Package_ID { get; set; }
		public String Name { get; set; }
		public Nullable<int> Parent_ID { get; set; }
		public String Parent_guid { get; set; }
		public Nullable<System.DateTime> CreatedDate { get; set; }
		public Nullable<System.DateTime> ModifiedDate { get; set; }
		public String Notes { get; set; }
		public String ea_guid { get; set; }
		public String XMLPath { get; set; }
		/// <summary>
		/// IsControlled, Protected, UseDTD and LogXML are ints, not bools, and read 0 when unset.
		/// </summary>
		public int IsControlled { get; set; }
		public Nullable<System.DateTime> LastLoadDate { get; set; }
		public Nullable<System.DateTime> LastSaveDate { get; set; }
		public String Version { get; set; }
		public int Protected { get; set; }
		public String PkgOwner { get; set; }
		public String UMLVersion { get; set; }
		public int UseDTD { get; set; }
		public int LogXML { get; set; }
		public String CodePath { get; set; }
		public String Namespace { get; set; }
		public Nullable<int> TPos { get; set; }
		public String PackageFlags { get; set; }
		public Nullable<int> BatchSave { get; set; }
		public Nullable<int> BatchLoad { get; set; }
	}
}
