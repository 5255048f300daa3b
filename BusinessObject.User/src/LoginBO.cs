/*
 * Holds a username and password as plain strings, with no validation.
 */
namespace BusinessObject.User
{
    public class LoginBO
    {

        public string username { get; set; }
        public string password { get; set; }
    }
}
