/*
 * Request body for a new user, with name, email and verified flag under a user property.
 */
namespace MileLia.Model
{
    public class UserRegistration
    {
        public UserRegistration() { }
        public class RootObject
        {
            public NewUser user { get; set; }
        }

        public class NewUser
        {
            public string name { get; set; }
            public string email { get; set; }
            public bool verified { get; set; }
        }
    }
}
