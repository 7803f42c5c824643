/*
 * Holds one operation of an object: name, scope, return type, stereotype, notes, behaviour, code
 * and flags. Object_ID, Pos and Const may be null. Pure and the three Is flags are ints that read
 * 0 when unset.
 */
using System;

namespace PrileVan.model.dto
{
	class OperationDTO
	{
		public int OperationID { get; set; }
		public Nullable<int> Object_ID { get; set; }
		public String Name { get; set; }
		public String Scope { get; set; }
		public String Type { get; set; }
		public String ReturnArray { get; set; }
		public String Stereotype { get; set; }
		/// <summary>
		/// IsStatic, Abstract and Synchronized are strings, while Pure, IsRoot, IsLeaf and IsQuery
		/// are ints, so no single flag representation can be assumed.
		/// </summary>
		public String IsStatic { get; set; }
		public String Concurrency { get; set; }
		public String Notes { get; set; }
		public String Behaviour { get; set; }
		public String Abstract { get; set; }
		public String GenOption { get; set; }
		public String Synchronized { get; set; }
		public Nullable<int> Pos { get; set; }
		public Nullable<int> Const { get; set; }
		public String Style { get; set; }
		public int Pure { get; set; }
		public String Throws { get; set; }
		public String Classifier { get; set; }
		public String Code { get; set; }
		public int IsRoot { get; set; }
		public int IsLeaf { get; set; }
		public int IsQuery { get; set; }
		public String StateFlags { get; set; }
		public String ea_guid { get; set; }
		public String StyleEx { get; set; }
		public String parent_guid { get; set; }
	}
}
