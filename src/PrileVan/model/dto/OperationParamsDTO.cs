/*
 * Holds one parameter of an operation, matched by OperationID and operation_guid, with name, type,
 * default, kind and position. Unlike in the operation record, Const here is a non-nullable int.
 */
using System;

namespace PrileVan.model.dto
{
    class OperationParamsDTO
    {
		public int OperationID { get; set; }
		public String Name { get; set; }
		public String Type { get; set; }
		public String Default { get; set; }
		public String Notes { get; set; }
		public Nullable<int> Pos { get; set; }
		public int Const { get; set; }
		public String Style { get; set; }
		public String Kind { get; set; }
		public String Classifier { get; set; }
		public String ea_guid { get; set; }
		public String StyleEx { get; set; }
		public String operation_guid { get; set; }
	}
}
