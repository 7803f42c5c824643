using System;

namespace PrileVan.model.dto
{
	class AttributeDTO
	{
		public Nullable<int> Object_ID { get; set; }
		public String Name { get; set; }
		public String Scope { get; set; }
		public String Stereotype { get; set; }
		public String Containment { get; set; }
		public Nullable<int> IsStatic { get; set; }
		public Nullable<int> IsCollection { get; set; }
		public Nullable<int> IsOrdered { get; set; }
		public Nullable<int> AllowDuplicates { get; set; }
		public String LowerBound { get; set; }
		public String UpperBound { get; set; }
		public String Container { get; set; }
		public String Notes { get; set; }
		public String Derived { get; set; }
		public int ID { get; set; }
		public Nullable<int> Pos { get; set; }
		public String GenOption { get; set; }
		public Nullable<int> Length { get; set; }
		public Nullable<int> Precision { get; set; }
		public Nullable<int> Scale { get; set; }
		public Nullable<int> Const { get; set; }
		public String Style { get; set; }
		public String Classifier { get; set; }
		public String Default { get; set; }
		public String Type { get; set; }
		public String ea_guid { get; set; }
		public String StyleEx { get; set; }
		public String parent_guid { get; set; }
	}
}
