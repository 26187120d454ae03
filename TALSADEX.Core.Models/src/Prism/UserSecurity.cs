/*
 * A username and password pair, both plain string properties.
 */
namespace TALSADEX.Core.Models.Prism
{
    public class UserSecurity
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
