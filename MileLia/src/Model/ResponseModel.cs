/*
 * RootObjectResponse is the outer object; User, Details and ErrorDetail are reached only through
 * it, and Details groups error descriptions by field, here only email.
 */
using System.Collections.Generic;

namespace MileLia.Model
{
    /// <summary>
    /// Reply of the help-desk user calls (sign-up, users/me): the user, or the service's error.
    /// </summary>
    public class ResponseModel
    {
        public class RootObjectResponse
        {
            public User user { get; set; }
            public string description { get; set; }
            public Details details { get; set; }
        }

        public class User
        {
            public long id { get; set; }
            public string name { get; set; }
            public string email { get; set; }
            /// <summary>
            /// Nullable, so when left unset it stays null rather than 0.
            /// </summary>
            public long? organization_id { get; set; }
        }

        public class Details
        {
            /// <summary>
            /// A list, so one field can carry several error descriptions.
            /// </summary>
            public List<ErrorDetail> email { get; set; }
        }

        public class ErrorDetail
        {
            public string description { get; set; }
        }
    }
}
