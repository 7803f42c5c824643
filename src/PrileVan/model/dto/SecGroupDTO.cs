/*
 * Holds one group's id, name and description, all as strings.
 */
using System;

namespace PrileVan.model.dto
{
    class SecGroupDTO
    {
		public String GroupID { get; set; }
		public String GroupName { get; set; }
		public String Description { get; set; }
	}
}
