/*
 * Wraps a single password string as its only property.
 */
namespace MileLia.Model
{
    public class UserPassword
    {
        public string password { get; set; }
    }
}
