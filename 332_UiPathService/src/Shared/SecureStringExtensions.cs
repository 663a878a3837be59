using System.Runtime.InteropServices;
using System.Security;

namespace UiPath.Shared
{
    public static class SecureStringExtensions
    {
        public static string ToUnsecureString(this SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
