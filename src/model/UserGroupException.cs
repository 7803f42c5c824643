/*
 * Pairs one login with one group name. It holds data only.
 */
namespace PrileVan.model
{
    public class UserGroupException
    {
        public string Login { get; set; }
        public string Group { get; set; }
    }
}
