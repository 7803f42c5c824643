/*
 * Pairs a name with its list of Profile objects. It holds data only.
 */
using System.Collections.Generic;

namespace PrileVan.model
{
    public class MDG
    {
        public string Name { get; set; }
        public List<Profile> Profiles { get; set; }

    }
}
