using System;

namespace PrileVan.model.dto
{
	class DiagramDTO
	{
		public int Diagram_ID { get; set; }
		public Nullable<int> Package_ID { get; set; }
		public Nullable<int> ParentID { get; set; }
		public String ParentGuid { get; set; }
		public String Diagram_Type { get; set; }
		public String Name { get; set; }
		public String Version { get; set; }
		public String Author { get; set; }
		public Nullable<int> ShowDetails { get; set; }
		public String Notes { get; set; }
		public String Stereotype { get; set; }
		public int AttPub { get; set; }
		public int AttPri { get; set; }
		public int AttPro { get; set; }
		public String Orientation { get; set; }
		public Nullable<int> cx { get; set; }
		public Nullable<int> cy { get; set; }
		public Nullable<int> Scale { get; set; }
		public Nullable<System.DateTime> CreatedDate { get; set; }
		public Nullable<System.DateTime> ModifiedDate { get; set; }
		public String HTMLPath { get; set; }
		public int ShowForeign { get; set; }
		public int ShowBorder { get; set; }
		public int ShowPackageContents { get; set; }
		public String PDATA { get; set; }
		public int Locked { get; set; }
		public String ea_guid { get; set; }
		public Nullable<int> TPos { get; set; }
		public String Swimlanes { get; set; }
		public String StyleEx { get; set; }
	}
}
