/*
 * Reads a credential asset through BaseAssetActivity and splits it into a plain username and a
 * SecureString password. An asset whose ValueType is not Credential makes the activity fail.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Net.Http;
using System.Security;

using Newtonsoft.Json;

namespace UiPath.Core.Activities
{
    public class GetRobotCredential : BaseAssetActivity
    {
        [Category("Output")]
        public OutArgument<string> Username { get; set; }

        [Category("Output")]
        public OutArgument<SecureString> Password { get; set; }

        protected override void SetOutputArguments(AsyncCodeActivityContext context, RobotAssetModel asset)
        {
            if (asset.ValueType != AssetValueType.Credential)
            {
                throw new Exception("Invalid asset type. For normal assets use Get Asset activity");
            }

            Username.Set(context, asset.CredentialUsername);
            var finalPwd = new SecureString();
            var pwd = asset.CredentialPassword;
            // The password is copied one character at a time because SecureString has no
            // constructor that takes a string.
            for (int i = 0; i < pwd.Length; i++)
            {
                char c = pwd[i];
                finalPwd.AppendChar(c);
            }

            Password.Set(context, finalPwd);
        }
    }
}
