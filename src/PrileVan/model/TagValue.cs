/*
 * Holds one named tag together with its value and notes; all three strings stay null until set.
 */
using System;

namespace PrileVan.model
{
	public class TagValue
	{
		public String Tag { get; set; }
		public String Value { get; set; }
		public String Notes { get; set; }
	}
}
