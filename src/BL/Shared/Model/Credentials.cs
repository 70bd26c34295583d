/*
 * Holds a login's username, its password as a char array and a remember-me flag; UserService turns
 * the password into a string for basic authentication.
 */
namespace CaldeZo.GarnoVan.BL.Shared.Model
{
    public class Credentials
    {
        public string Username { get; set; }

        public char[] Password { get; set; }

        public bool RememberMe { get; set; }

        public Credentials(string username, char[] password, bool rememberMe)
        {
            Username = username;
            Password = password;
            RememberMe = rememberMe;
        }

        public Credentials() { }
    }
}
