using PrileVan.model;
using System;
using System.Collections.Generic;

namespace PrileVan.model
{
	/*
	 * Classe para transmitir parâmetros de sincronização via Broker. Por exemplo: Stereotype = SwComponent | Tag = ASIL | value = D;
	 */
	public class SyncParameters : Message
	{
		public String Stereotype { get; set; }
		public String TagName { get; set; }
		public String TagValue { get; set; }
		public String RoutingKey { get; set; }
		public int ObjectID { get; set; }
		public String QueueName { get; set; }
		public String ProductName { get; set; }
		public List<PortRule> PortRules { get; set; }

		public class PortRule
		{
			public String StereotypeSource { get; set; }
			public String StereotypeTarget { get; set; }
		}
	}
}
