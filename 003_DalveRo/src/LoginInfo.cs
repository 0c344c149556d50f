/*
 * Holds the user name, password and optional extra value of a login. All three are set once in the
 * constructor and are read-only afterwards.
 */
namespace DalveRo
{
    /// <summary>
    /// The credentials of the last successful login.
    /// </summary>
    public class LoginInfo
    {
        public LoginInfo(string username, string password, string optional)
        {
            this.Username = username;
            this.Password = password;
            this.Optional = optional;
        }

        public string Username { get; private set; }
        public string Password { get; private set; }
        public string Optional { get; private set; }
    }
}
