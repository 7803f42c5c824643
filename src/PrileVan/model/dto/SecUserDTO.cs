using System;

namespace PrileVan.model.dto
{
	class SecUserDTO
	{
		public String UserID { get; set; }
		public String UserLogin { get; set; }
		public String FirstName { get; set; }
		public String Surname { get; set; }
		public String Department { get; set; }
		public String Password { get; set; }
	}
}
