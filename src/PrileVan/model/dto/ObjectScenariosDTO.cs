/*
 * Holds one scenario on an object with a free-form XMLContent string, two guid strings and an
 * EValue that reads 0.0 when unset.
 */
using System;

namespace PrileVan.model.dto
{
    class ObjectScenariosDTO
    {
		public int Object_ID { get; set; }
		public String Scenario { get; set; }
		public String ScenarioType { get; set; }
		public Double EValue { get; set; }
		public String Notes { get; set; }
		public String XMLContent { get; set; }
		public String ea_guid { get; set; }
		public String Object_ea_guid { get; set; }
	}
}
