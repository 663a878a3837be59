/*
 * Types the contents of a SecureString by converting it to a plain string and handing it to the
 * shared typing logic of BaseTypeInto. The conversion copies the secret into unmanaged memory and
 * builds a managed string from it. A finally block then zeroes and frees the unmanaged copy.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// UiPath.Core.Activities.TypeSecureText
    /// </summary>
    public class TypeSecureText : BaseTypeInto
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<SecureString> SecureText { get; set; }

        protected override string GetText(AsyncCodeActivityContext context)
        {
            return ConvertToUnsecureString(SecureText.Get(context));
        }

        #region Public methods

        public string ConvertToUnsecureString(SecureString securePassword)
        {
            // A null secret fails here, before any unmanaged memory is allocated.
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
        #endregion
    }
}
