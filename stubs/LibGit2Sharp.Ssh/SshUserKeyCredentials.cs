// Stand-in for the SSH-enabled Git library's key file credentials: libgit2's own SSH key
// credential, made from the key files' paths (the native library answers an error where it was
// built without SSH).
using System;
using System.Runtime.InteropServices;

namespace LibGit2Sharp
{
    public sealed class SshUserKeyCredentials : Credentials
    {
        // The native library that the served LibGit2Sharp package ships.
        private const string NativeLibrary = "git2-5853918";

        public string Username { get; set; }

        public string PublicKey { get; set; }

        public string PrivateKey { get; set; }

        public string Passphrase { get; set; }

        protected override int GitCredentialHandler(out IntPtr cred)
        {
            if (Username == null || PrivateKey == null)
            {
                throw new InvalidOperationException("SshUserKeyCredentials need a user name and a private key path.");
            }

            return git_credential_ssh_key_new(out cred, Username, string.IsNullOrEmpty(PublicKey) ? null : PublicKey, PrivateKey, Passphrase ?? string.Empty);
        }

        [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
        private static extern int git_credential_ssh_key_new(out IntPtr cred,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string username,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string publickey,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string privatekey,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string passphrase);
    }
}
