namespace IxvoNix.Core.AccessLevel
{
    /// <summary>
    /// Stand-in for the authenticated decryption of the built-in users in <see cref="UserBank"/>.
    /// This build carries no decoder: every message decrypts to nothing (null), so those users
    /// have no name and cannot log in.
    /// </summary>
    public static class AESThenHMAC
    {
        /// <summary>
        /// Returns null for every message; nothing is decoded.
        /// </summary>
        public static string SimpleDecrypt(string encryptedMessage, byte[] cryptKey, byte[] authKey, int nonSecretPayloadLength = 0)
        {
            return null;
        }
    }
}
