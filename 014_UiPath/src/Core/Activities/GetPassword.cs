/*
 * Stores a password encrypted with Windows DPAPI and returns the plaintext when run. Setting
 * Password protects the UTF-8 bytes under the current user's scope and stores the Base64 result in
 * ProtectedPassword, the property that gets serialized. Execute reverses both steps, so decryption
 * is tied to the user account that set the password.
 */
using System;
using System.Linq.Expressions;
using System.Security;
using System.Security.Cryptography;
using System.Activities;
using System.Activities.ExpressionParser;
using System.ComponentModel;
using System.Text;
using System.Xaml;
using UiPath.Core.Workflow;
using UiPath.Core;


namespace UiPath.Core.Activities
{
    public class GetPassword : CodeActivity<string>, IModelItemOutOfSyncPropertyValueProvider
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Password
        {
            // Returns the protected Base64 text, not the plaintext.
            get => ProtectedPassword;
            set => ProtectedPassword = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
        }
        [Browsable(false)]
        public string ProtectedPassword { get; set; }

        protected override string Execute(CodeActivityContext context)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(ProtectedPassword), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Gives the designer the current value of Password, which is the protected text. Any other
        /// property name returns null.
        /// </summary>
        public ModelItemOutOfSyncPropertyValue GetOutOfSyncPropertyValue(string propertyName)
        {
            if (propertyName == nameof(Password))
            {
                return new ModelItemOutOfSyncPropertyValue() { Value = Password };
            }
            return null;
        }
    }
}
