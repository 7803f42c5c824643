/*
 * Groups three string lists, Exact, Prefix and Suffix, into one object with no logic.
 */
using System.Collections.Generic;

namespace PrileVan.model
{
    public class GroupExceptions
    {
        public List<string> Exact { get; set; }
        public List<string> Prefix { get; set; }
        public List<string> Suffix { get; set; }
    }
}
