using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Keeps a password in the settings as Base64 text encrypted for the current Windows user.
    /// </summary>
    public static class SecureStringManager
    {
        public static string EncryptString(SecureString input)
        {
            byte[] encrypted = ProtectedData.Protect(Encoding.Unicode.GetBytes(ToInsecureString(input)), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// An empty or unreadable value, such as one encrypted by another user, gives an empty
        /// password.
        /// </summary>
        public static SecureString DecryptString(string encryptedData)
        {
            var result = new SecureString();
            try
            {
                byte[] decrypted = ProtectedData.Unprotect(Convert.FromBase64String(encryptedData), null, DataProtectionScope.CurrentUser);
                foreach (char c in Encoding.Unicode.GetString(decrypted))
                {
                    result.AppendChar(c);
                }
            }
            catch (Exception)
            {
                result.Clear();
            }
            result.MakeReadOnly();
            return result;
        }

        public static string ToInsecureString(SecureString input)
        {
            IntPtr ptr = Marshal.SecureStringToBSTR(input);
            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }
        }
    }
}
