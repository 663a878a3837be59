/*
 * Builds and stores TFS connection credentials. CreateCredentials first loads any cached
 * credentials for the resolved collection URI without prompting. It then replaces them with
 * explicit credentials for the known login types. StoreCredentials writes to the credentials
 * cache, with the login type mapped to a cache kind.
 */
using System;
using System.Net;
using System.Security;
using Microsoft.TeamFoundation.Common.Internal;
using Microsoft.VisualStudio.Services.Client;
using Microsoft.VisualStudio.Services.Common;
using UiPath.Studio.Plugin.Tfs.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Services
{
    public class TfsCredentialsService : ITfsCredentialsService
    {
        private readonly ITfsInitializer _tfsInitializer;

        public TfsCredentialsService(ITfsInitializer tfsInitializer)
        {
            _tfsInitializer = tfsInitializer;
        }

        public VssCredentials CreateCredentials(string collectionUri, string userName, SecureString password, LoginType credentialsType)
        {
            // The cached credentials are returned only for login types that the switch below does
            // not handle; the result may be null.
            var credentials = LoadCachedCredentials(collectionUri, false, CredentialPromptType.DoNotPrompt);
            switch (credentialsType)
            {
                case LoginType.OtherCredentials:
                case LoginType.PAT:
                    // PAT and other credentials send the user name and secret as basic
                    // credentials, beside an empty Windows credential.
                    credentials = new VssClientCredentials(new WindowsCredential(new NetworkCredential()), new VssBasicCredential(new NetworkCredential(userName, password)));
                    break;
                case LoginType.NTLM:
                    // NTLM authenticates with a Windows credential built from the supplied user.
                    credentials = new VssClientCredentials(new WindowsCredential(GetNetworkCredentials(userName, password)));
                    break;
            }

            return credentials;
        }

        public void StoreCredentials(Uri uri, string userName, SecureString password, LoginType type, bool nonInteractive)
        {
            // Throws NotSupportedException for login types with no cache mapping.
            new CredentialsCacheManager().StoreCredentials(uri, userName, password, type.ToTfsCredentialsType(), true);
        }

        internal NetworkCredential GetNetworkCredentials(string userName, SecureString password)
        {
            if (string.IsNullOrEmpty(userName))
            {
                // An empty user name falls back to the process's default credentials, and the
                // password is not used.
                return CredentialCache.DefaultNetworkCredentials;
            }

            // The user name is completed and then split into separate user and domain parts, and
            // the NetworkCredential takes both.
            UserNameUtil.Parse(UserNameUtil.Complete(userName), out userName, out var domain);
            return new NetworkCredential(userName, password, domain);
        }

        internal VssCredentials LoadCachedCredentials(string collectionUri, bool requireExactMatch, CredentialPromptType credentialPromptType)
        {
            // The collection name is resolved to a fully qualified URI before the cache lookup.
            return VssClientCredentials.LoadCachedCredentials(_tfsInitializer.GetFullyQualifiedUriForName(collectionUri), requireExactMatch, credentialPromptType);
        }
    }
}
