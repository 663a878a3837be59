using System;
using System.Runtime.InteropServices;
using System.Security;

namespace UiPath.Studio.Shared.Extensions
{
    public static class SecureStringExtensions
    {
        /// <summary>The plain text of the secure string.</summary>
        public static string Decrypt(this SecureString secureString)
        {
            if (secureString == null)
            {
                return null;
            }

            var pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>Appends each character of the text; a null text appends nothing.</summary>
        public static void AppendString(this SecureString secureString, string text)
        {
            foreach (var c in text ?? string.Empty)
            {
                secureString.AppendChar(c);
            }
        }
    }
}
