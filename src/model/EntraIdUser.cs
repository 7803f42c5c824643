/*
 * Holds one user's first name, surname, login, department and the group strings listed for that
 * user. It holds data only.
 */
using System.Collections.Generic;

namespace PrileVan.model
{
    public class EntraIdUser
    {
      public string FirstName { get; set; }
      public string SurName { get; set; }
      public string Login { get; set; }
      public string Department { get; set; }
      public List<string> Groups { get; set; }
    }
}
