/*
 * Mirrors one object record with every column as a property: identity, placement in package,
 * parent and diagram, appearance, generation settings and state flags. Most numeric columns are
 * Nullable<int>, so a missing value stays null. Object_ID and the four Is flags are plain ints
 * that read 0 when unset. Several links appear twice, as a nullable int id and as a guid string,
 * for example ParentID beside Parent_guid and Classifier beside Classifier_guid. Nothing here
 * keeps each pair in step.
 */
using System;

namespace PrileVan.model.dto
{
	class ObjectDTO
	{
		public int Object_ID { get; set; }
		public String Object_Type { get; set; }
		public Nullable<int> Diagram_ID { get; set; }
		public String Name { get; set; }
		public String Alias { get; set; }
		public String Author { get; set; }
		public String Version { get; set; }
		public String Note { get; set; }
		public Nullable<int> Package_ID { get; set; }
		public String Stereotype { get; set; }
		public Nullable<int> NType { get; set; }
		public String Complexity { get; set; }
		public Nullable<int> Effort { get; set; }
		public String Style { get; set; }
		public Nullable<int> Backcolor { get; set; }
		public Nullable<int> BorderStyle { get; set; }
		public Nullable<int> BorderWidth { get; set; }
		public Nullable<int> Fontcolor { get; set; }
		public Nullable<int> Bordercolor { get; set; }
		/// <summary>
		/// Both dates are nullable, so a missing date stays null instead of becoming
		/// DateTime.MinValue.
		/// </summary>
		public Nullable<System.DateTime> CreatedDate { get; set; }
		public Nullable<System.DateTime> ModifiedDate { get; set; }
		public String Status { get; set; }
		public String Abstract { get; set; }
		public Nullable<int> Tagged { get; set; }
		/// <summary>
		/// The five PDATA columns are untyped strings, and this class gives them no fixed meaning.
		/// </summary>
		public String PDATA1 { get; set; }
		public String PDATA2 { get; set; }
		public String PDATA3 { get; set; }
		public String PDATA4 { get; set; }
		public String PDATA5 { get; set; }
		public String Concurrency { get; set; }
		public String Visibility { get; set; }
		public String Persistence { get; set; }
		public String Cardinality { get; set; }
		public String GenType { get; set; }
		public String GenFile { get; set; }
		public String Header1 { get; set; }
		public String Header2 { get; set; }
		public String Phase { get; set; }
		public String Scope { get; set; }
		public String GenOption { get; set; }
		public String GenLinks { get; set; }
		public Nullable<int> Classifier { get; set; }
		public String ea_guid { get; set; }
		public Nullable<int> ParentID { get; set; }
		public String Parent_guid { get; set; }
		public String RunState { get; set; }
		public String Classifier_guid { get; set; }
		public Nullable<int> TPos { get; set; }
		/// <summary>
		/// These four flags are ints, not bools, so any int can be stored; nothing limits them to 0
		/// or 1.
		/// </summary>
		public int IsRoot { get; set; }
		public int IsLeaf { get; set; }
		public int IsSpec { get; set; }
		public int IsActive { get; set; }
		public String StateFlags { get; set; }
		public String PackageFlags { get; set; }
		public String Multiplicity { get; set; }
		public String StyleEx { get; set; }
		public String EventFlags { get; set; }
		public String ActionFlags { get; set; }
	}
}
