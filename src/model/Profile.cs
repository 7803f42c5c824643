/*
 * Pairs a profile name with its list of Stereotype definitions. It holds data only.
 */
using System.Collections.Generic;

namespace PrileVan.model
{
    public class Profile
    {
        public string Name { get; set; }
        public List<Stereotype> Stereotypes { get; set; }
    }
}
