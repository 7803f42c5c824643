/*
 * Describes one link between a source and a target object. Three boolean flags start false, the
 * two object ids read 0 until set, and each end also carries a tag key, type and stereotype. The
 * connector fields give its alias, direction, name, notes, stereotype, type and tag list. Nothing
 * here validates or ties these values together.
 */
using System;
using System.Collections.Generic;

namespace PrileVan.model
{
	public class TraceabilityElement
	{
		public bool CreateConnector { get; set; }
		public bool MoveChild { get; set; }
		public bool MoveElementToFolder { get; set; }

		public int SourceObjectId { get; set; }
		public int TargetObjectId { get; set; }

		public TagValue SourceTagKey { get; set; }
		public TagValue TargetTagKey { get; set; }

		public string AliasConnector { get; set; }
		public string DirectionConnector { get; set; }
		public string NameConnector { get; set; }
		public string NotesConnector { get; set; }
		public string StereotypeConnector { get; set; }
		public string TypeConnector { get; set; }
		/// <summary>
		/// This list is not initialised, so a caller must assign a list before adding tags to it.
		/// </summary>
		public List<TagValue> TagValuesConnector { get; set; }

		public String SourceObjectType { get; set; }
		public String TargetObjectType { get; set; }

		public String SourceStereotype { get; set; }
		public String TargetStereotype { get; set; }
	}
}
