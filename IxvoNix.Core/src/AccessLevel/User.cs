/*
 * Plain mutable record of a user's name, secure password and access level.
 */
using Common.Library;
using System.Security;

namespace IxvoNix.Core.AccessLevel
{
    public class User
    {
        public string Name;
        public SecureString Password;
        public ACCESS_LEVEL AccessLevel;
    }
}
