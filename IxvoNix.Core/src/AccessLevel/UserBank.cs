/*
 * Builds an in-memory user list at construction by decrypting names and passwords from a built-in
 * table with AESThenHMAC.SimpleDecrypt. It then answers lookups by name and picks the least
 * privileged user as the default. Only the constructor writes the private list, so it stays fixed
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Library;

namespace IxvoNix.Core.AccessLevel
{
    public class UserBank
    {
        private List<User> Users;

        // Placeholder key
        private readonly byte[] AESKey = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        // Placeholder key
        private readonly byte[] HMACKey = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        /// <summary>
        /// Each row holds an encrypted name, an encrypted password, and the numeric ACCESS_LEVEL
        /// value written as a string.
        /// </summary>
        private readonly string[,] encUsers = new string[,]
        {
            {"9jODspZIqySH4OC0ukq6AwPBl6MBAmN5P33gNY8QN86bbeNNzMQMw9qEEtrZZ1NKdxwGvPE6BP3GwKOv0JajCg==", "", "0" },
            {"8fG/Rs0WwlZ0YI+2F8DaWK9V9F6HmLHDpX0FLulOE5cvEw8w1zwd+tPwtzjTP4HoXhHMq3xAitfgkrCAP8lQSA==" , "whJwV7795xfeo890Td/FJR/NKUXooTsYpsPTUIjUijaLMn8mao8E36OcvEd/N9qMwAZgq0vuYi6tQfvjC03q8g==", "20" },
            {"4S1GmCtYdIwwaLd6hprA2RQqvSX5RZF4uIOaDFnU8BSo2B+UhABeFS8e8DIsLqb5kypcYaxuWOi1PPFcALBqUA==" , "OfnOZZdvqG5VXZHHiRXgtMOY+7FhfPcKK8LP4wRQiu9MfCtVPpkcNfDi1YeLuNg1gIWOdbwAlBDF8NEU3oftSg==", "15" },
        };

        public UserBank()
        {
            Users = new List<User>();

            // Length on a two-dimensional array counts every cell, so 9 cells divided by 3 columns
            // gives 3 rows.
            for (int a = 0; a < encUsers.Length / 3; ++a)
            {
                // Enum.Parse accepts the numeric string, so "20" becomes SERVICE and "15" becomes
                // ADMIN.
                Users.Add(new User()
                {
                    AccessLevel = (ACCESS_LEVEL)System.Enum.Parse(typeof(ACCESS_LEVEL), encUsers[a, 2]),
                    Name = AESThenHMAC.SimpleDecrypt(encUsers[a, 0], AESKey, HMACKey),
                    Password = AESThenHMAC.SimpleDecrypt(encUsers[a, 1], AESKey, HMACKey).ToSecureString()
                });
            }
        }

        public User Get(string userName)
        {
            // Matches names case-insensitively, returns the first match on duplicates, and returns
            // null when no user matches.
            return Users.FirstOrDefault(user => string.Compare(user.Name, userName, true) == 0);
        }

        public User GetDefault()
        {
            // Sorts ascending by enum value, so the row with level "0" (OBSERVER) comes before 15
            // and 20. It returns null only if the list is empty.
            return (Users.OrderBy(user => user.AccessLevel)).FirstOrDefault();
        }
    }
}
