/*
 * Bundles a list of EntraIdUser records with three exception lists: per-user group exceptions,
 * GroupExceptions name patterns and excluded user strings.
 */
using System.Collections.Generic;

namespace PrileVan.model
{
    class EntraIDElement
    {
        public List<EntraIdUser> EntraIdUsers { get; set; }
        public List<UserGroupException> UserGroupsExceptions { get; set; }
        public GroupExceptions GroupExceptions { get; set; }
        public List<string> UserExceptions { get; set; }
    }
}
