/*
 * Handles authentication for LibGit2Sharp remote operations through Studio dialogs. Execute runs
 * an action in a loop, and during the action LibGit2Sharp calls CredentialsProvider and
 * CertificateCheck. The credentials handler takes, in turn, logins queued by PushLogin, a single
 * read of stored credentials, and then a login dialog. Its first call returns null when neither of
 * the first two sources has a login. An authentication failure makes Execute run the action again.
 * Cancelling any prompt sets IsCanceled, which stops the retries and lets callers ignore the
 * resulting error, and Save persists the last login used.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Windows;
using LibGit2Sharp;
using LibGit2Sharp.Core;
using LibGit2Sharp.Handlers;
using UiPath.Studio.App.Credentials;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.Plugin.Git.Services.Core;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.UI;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class UiAuthenticationSession : IAuthenticationSession
    {
        /// <summary>
        /// Logins handed in by PushLogin; each credentials request takes one of them before trying
        /// stored credentials or the dialog.
        /// </summary>
        private readonly Queue<ILogin> _pendingLogins = new Queue<ILogin>();
        private readonly IAcceptCertificateUiService _acceptCertificateUiService;
        private readonly IAccessForbiddenHintService _accessForbiddenHintService;
        private readonly ICredentialsManagerService _credentialsManagerService;
        private readonly ISourceControlDialogService _dialogService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ISshKeyService _sshKeyService;
        private readonly IUrlService _urlService;
        /// <summary>
        /// Each credentials request sets this and _currentUrl. GetAccessForbiddenHint uses them to
        /// look up a hint, and the basic-auth value stays null for SSH logins.
        /// </summary>
        private NetworkCredential _currentBasicAuth;
        private string _currentUrl;
        /// <summary>
        /// Once the user accepts one invalid certificate, later invalid certificates in this
        /// session pass without a prompt.
        /// </summary>
        private bool _isUrlIdentityAccepted;
        /// <summary>
        /// The most recent login tried, with its URL. It prefills the dialog, is requeued on an SSH
        /// retry, and is what Save persists.
        /// </summary>
        private (string url, ILogin login) _lastLogin;
        private string _lastLoginFailureFriendlyMessage;

        private const string AuthenticationDocLink = "https://docs.example/studio/lang-{0}/v20{1}/docs/managing-projects-git#authentication-failed";
        private const int SshRemoteErrorCode = -20;

        /// <summary>
        /// Cleared by the first stored-credentials lookup or the first dequeued login, so the store
        /// is read at most once per session.
        /// </summary>
        private bool _canQueryCredentialsManager = true;
        /// <summary>
        /// True only until the first credentials request. That request never opens the dialog, and
        /// every later request falls through to it.
        /// </summary>
        private bool _attemptDefaultCredentials = true;

        public CertificateCheckHandler CertificateCheck => OnCertificateCheck;

        public CredentialsHandler CredentialsProvider => OnCredentialsHandler;

        public bool IsCanceled { get; private set; }

        public UiAuthenticationSession(
            IDispatcherService dispatcherService,
            ISourceControlDialogService dialogService,
            IMessageBoxService messageBoxService,
            IAcceptCertificateUiService acceptCertificateUiService,
            ICredentialsManagerService credentialsManagerService,
            IAccessForbiddenHintService accessForbiddenHintService,
            ISshKeyService sshKeyService,
            IUrlService urlService)
        {
            _dispatcherService = dispatcherService;
            _dialogService = dialogService;
            _messageBoxService = messageBoxService;
            _acceptCertificateUiService = acceptCertificateUiService;
            _credentialsManagerService = credentialsManagerService;
            _accessForbiddenHintService = accessForbiddenHintService;
            _sshKeyService = sshKeyService;
            _urlService = urlService;

            _acceptCertificateUiService.Title = Resources.GIT;
        }

        /// <summary>
        /// Loops until the action returns. The filter lets non-authentication errors, and any error
        /// after cancellation, propagate unchanged. A forbidden response with a known hint is
        /// rethrown as a RecoverableException. An SSH remote error shows a message box, and
        /// choosing Cancel there ends the loop. Otherwise the friendly message is kept for the next
        /// dialog and the action runs again.
        /// </summary>
        public T Execute<T>(IAuthenticationSession.ExecuteArgs<T> args)
        {
            while (true)
            {
                try
                {
                    return args.Action();
                }
                catch (LibGit2SharpException ex) when (!IsCanceled && IsAuthenticationException(ex, args.RemoteOperation, out var friendlyMessage))
                {
                    var accessForbiddenHint = GetAccessForbiddenHint(ex, args.RemoteOperation);
                    if (accessForbiddenHint != null)
                    {
                        throw new RecoverableException(accessForbiddenHint, Resources.GIT, ex);
                    }
                    if (CancelOnRemoteSshError(ex))
                    {
                        break;
                    }
                    _lastLoginFailureFriendlyMessage = friendlyMessage;
                }
            }

            // Reached only through the Cancel break; clears the message so a later dialog does not
            // show it, then returns default(T).
            _lastLoginFailureFriendlyMessage = null;
            return default(T);
        }

        public void PushLogin(ILogin login)
        {
            _pendingLogins.Enqueue(login);
        }

        /// <summary>
        /// Both parts are null when no login was tried. Basic logins go to the credentials manager
        /// and SSH key logins to the SSH key service; other login types are not saved.
        /// </summary>
        public void Save()
        {
            var (url, login) = _lastLogin;
            if (url is null && login is null)
            {
                return;
            }

            if (_lastLogin.login is IUserPasswordLogin basicLogin)
            {
                _credentialsManagerService.Save(_lastLogin.url, basicLogin);
            }
            else if (_lastLogin.login is ISshKeyFileLogin sshLogin)
            {
                _sshKeyService.SaveCredentials(_lastLogin.url, sshLogin);
            }
        }

        /// <summary>
        /// True for any exception once the session is cancelled, or for a UserCancelledException.
        /// </summary>
        public bool ShouldIgnoreException(Exception ex)
        {
            return IsCanceled || ex is UserCancelledException;
        }

        /// <summary>
        /// Only forbidden responses are wrapped. The service hint is preferred; when it is blank,
        /// the generic authentication-failed text with its help link is used. Anything else yields
        /// null.
        /// </summary>
        public RecoverableException WrapExceptionIfRecognized(LibGit2SharpException ex, RemoteOperation operation)
        {
            if (IsAccessForbiddenException(ex))
            {
                var hint = GetAccessForbiddenHint(ex, operation);
                if (string.IsNullOrWhiteSpace(hint))
                {
                    hint = GetAuthenticationFailedMessage();
                }

                return new RecoverableException(hint, Resources.GIT, ex);
            }

            return null;
        }

        /// <summary>
        /// Resolves the help URL from the format constant, formats it as a markdown-style link with
        /// a localized caption, and inserts that link into the localized message.
        /// </summary>
        private string GetAuthenticationFailedMessage()
        {
            var docUrl = _urlService.GetHelpUrl(AuthenticationDocLink);

            var formattedDocLink = $"[{Resources.GitAuthenticationFailed_DocLinkCaption}]({docUrl})";
            return string.Format(Resources.GitAuthenticationFailed, formattedDocLink);
        }

        /// <summary>
        /// Treats any message containing the text 403 as forbidden.
        /// </summary>
        private static bool IsAccessForbiddenException(LibGit2SharpException ex)
        {
            return ex.Message.Contains((403).ToString());
        }

        /// <summary>
        /// Shows the error with Retry, Change SSH key and Cancel. Retry (true) requeues the last
        /// login so the next request reuses it. Change SSH key (false) leaves the queue empty, so
        /// the request falls through to the dialog. Cancel (null) makes this return true.
        /// </summary>
        private bool CancelOnRemoteSshError(LibGit2SharpException ex)
        {
            if (!IsSshRemoteError(ex))
            {
                return false;
            }

            var result = _messageBoxService
                .Error(ex.Message, SourceControl.Shared.LocalizationResources.Resources.AuthenticationFailed)
                .WithUrisAsLinks()
                .WithCopyToClipboardCommand()
                .WithButtonSet(MessageBoxButton.YesNoCancel,
                    new MessageBoxButtonCaptions
                    {
                        Yes = UiPath.Studio.App.Desktop.LocalizationResources.strings.Retry,
                        No = Resources.ChangeSshKey
                    }
                ).Show();

            if (result == true && _lastLogin.login != null)
            {
                PushLogin(_lastLogin.login);
            }

            return result == null;
        }

        /// <summary>
        /// Requires both a forbidden message and a URL already seen by the credentials handler;
        /// otherwise it returns null.
        /// </summary>
        private string GetAccessForbiddenHint(LibGit2SharpException ex, RemoteOperation operation)
        {
            return IsAccessForbiddenException(ex) && _currentUrl != null ? _accessForbiddenHintService.TryGetHint(_currentUrl, _currentBasicAuth, operation) : null;
        }

        private bool IsSshRemoteError(LibGit2SharpException ex)
        {
            return ex.GitErrorCategory == GitErrorCategory.Ssh && (int)ex.GitErrorCode == SshRemoteErrorCode;
        }

        /// <summary>
        /// Tries a queued login first, then stored credentials (read at most once), then the
        /// dialog, which is skipped on the very first request. The URL and any username/password
        /// are recorded for forbidden hints.
        /// </summary>
        internal Credentials OnCredentialsHandler(string url, string usernameFromUrl, SupportedCredentialTypes types)
        {
            Credentials credentials = null;
            if (TryDequeueCredentials(url, out var c))
            {
                credentials = c;
            }
            else if (TryGetStoredCredentials(url, out var stored))
            {
                credentials = stored;
            }
            else if (!_attemptDefaultCredentials)
            {
                credentials = ShowLoginPrompt(url);
            }

            _attemptDefaultCredentials = false;

            _currentBasicAuth = null;
            _currentUrl = url;
            if (credentials is SecureUsernamePasswordCredentials usernamePassword)
            {
                _currentBasicAuth = new NetworkCredential(usernamePassword.Username, usernamePassword.Password);
            }

            return credentials;
        }

        private static bool UseSsh(string url)
        {
            return SshUriUtils.IsSshUri(url);
        }

        /// <summary>
        /// A missing password becomes an empty SecureString and a missing passphrase an empty
        /// string. The SSH user comes from the URL or defaults to git. Other login types yield
        /// null.
        /// </summary>
        private Credentials CreateLibGitCredentials(string url, ILogin login)
        {
            if (login is IUserPasswordLogin basicLogin)
            {
                return new SecureUsernamePasswordCredentials
                {
                    Username = basicLogin.User, Password = basicLogin.Password ?? new SecureString()
                };
            }

            if (login is ISshKeyFileLogin sshLogin)
            {
                return new SshUserKeyCredentials
                {
                    Passphrase = sshLogin.PassPhrase?.Decrypt() ?? string.Empty,
                    PrivateKey = sshLogin.PrivateKeyPath ?? string.Empty,
                    PublicKey = GetPublicKey(sshLogin),
                    Username = SshUriUtils.GetSshUser(url) ?? "git"
                };
            }

            return null;
        }

        /// <summary>
        /// Reuses the last login so the dialog is prefilled. Otherwise it chooses an empty SSH key
        /// login or username/password login according to the URL scheme.
        /// </summary>
        private ILogin GetPromptInitialLogin(string url)
        {
            var login = _lastLogin.login;

            if (login == null)
            {
                if (UseSsh(url))
                {
                    login = new SshPemRsaFileLogin();
                }
                else
                {
                    login = new UserPasswordLogin();
                }
            }

            return login;
        }

        /// <summary>
        /// An empty or null path becomes null, so no public key is passed.
        /// </summary>
        private string GetPublicKey(ISshKeyFileLogin sshAuth)
        {
            if (string.IsNullOrEmpty(sshAuth.PublicKeyPath))
            {
                return null;
            }

            return sshAuth.PublicKeyPath;
        }

        /// <summary>
        /// Every SSH-category error counts. A network error counts when its message contains a
        /// space followed by 401 or 403. Such errors also get a friendly message: write access
        /// denied for Push, read access denied for other operations.
        /// </summary>
        private bool IsAuthenticationException(LibGit2SharpException exception, RemoteOperation operation, out string friendlyMessage)
        {
            friendlyMessage = null;

            if (exception.GitErrorCategory == GitErrorCategory.Ssh)
            {
                return true;
            }

            if (exception.GitErrorCategory == GitErrorCategory.Net && (exception.Message.Contains(" " + (int)System.Net.HttpStatusCode.Unauthorized) || exception.Message.Contains(" " + (int)System.Net.HttpStatusCode.Forbidden)))
            {
                var isPush = operation == RemoteOperation.Push;
                friendlyMessage = string.Format(SourceControl.Shared.LocalizationResources.Resources.AccessDeniedErrorFormat,
                    isPush
                        ? SourceControl.Shared.LocalizationResources.Resources.AccessDeniedWrite
                        : SourceControl.Shared.LocalizationResources.Resources.AccessDeniedRead);
                return true;
            }

            return false;
        }

        private ILogin LoadStoredCredentials(string url)
        {
            return UseSsh(url) ? _sshKeyService.LoadCredentials(url) : _credentialsManagerService.Load(url);
        }

        /// <summary>
        /// A valid certificate, or an earlier acceptance, passes at once. Otherwise the prompt runs
        /// through the dispatcher and its answer is remembered.
        /// </summary>
        private bool OnCertificateCheck(Certificate certificate, bool valid, string host)
        {
            var result = valid || _isUrlIdentityAccepted;
            if (!result)
            {
                _dispatcherService.Invoke(() => result = PromptAcceptCertificate(certificate, host), true);
                _isUrlIdentityAccepted = result;
            }

            return result;
        }

        /// <summary>
        /// Certificate types other than X509 and SSH are rejected. Any rejection marks the session
        /// cancelled, so Execute stops retrying.
        /// </summary>
        private bool PromptAcceptCertificate(Certificate certificate, string host)
        {
            bool result = false;
            if (certificate is CertificateX509 x509)
            {
                result = PromptAcceptX509Certificate(x509);
            }
            else if (certificate is CertificateSsh ssh)
            {
                result = PromptAcceptSsh(ssh, host);
            }

            if (!result)
            {
                IsCanceled = true;
            }

            return result;
        }

        private bool PromptAcceptSsh(CertificateSsh ssh, string host)
        {
            // Uses the MD5 hash when the certificate has one, otherwise SHA1.
            var hash = ssh.HasMD5 ? ssh.HashMD5 : ssh.HashSHA1;
            var hashName = ssh.HasMD5 ? "MD5" : "SHA1";
            return _acceptCertificateUiService.PromptAcceptSshCertificate(new SshCertificateInfo
            {
                Hash = hash,
                HashName = hashName,
                Host = host
            });
        }

        private bool PromptAcceptX509Certificate(CertificateX509 certificate)
        {
            var cert = new X509CertificateInfo
            {
                Name = certificate.Certificate.Subject,
                Issuer = certificate.Certificate.Issuer,
                Fingerprint = certificate.Certificate.GetCertHashString(),
                ExpirationDate = certificate.Certificate.GetExpirationDateString()
            };
            return _acceptCertificateUiService.PromptAcceptX509Certificate(cert);
        }

        /// <summary>
        /// The status line shows the last failure's friendly message. If there is none, it shows
        /// the generic failure text when a login was already tried, and nothing on a first prompt.
        /// Closing without OK (false or null) cancels the session.
        /// </summary>
        private Credentials ShowLoginPrompt(string url)
        {
            ICredentialsDialogResult result = null;
            var status = _lastLoginFailureFriendlyMessage ?? (_lastLogin.login == null ? null : GetAuthenticationFailedMessage());
            var login = GetPromptInitialLogin(url);
            var options = new CredentialsDialogOptions
            {
                Status = status,
                Login = login
            };

            _dispatcherService.Invoke(() =>
                result = _dialogService.ShowCredentialsDialog(options), true);

            if (result?.DialogResult != true)
            {
                IsCanceled = true;
                return null;
            }

            // Only a confirmed login becomes the last login.
            _lastLogin = (url, result.Login);
            return CreateLibGitCredentials(url, result.Login);
        }

        /// <summary>
        /// Taking a queued login also disables the stored-credentials lookup. Returns false when
        /// the queue is empty or the login type produces no credentials.
        /// </summary>
        private bool TryDequeueCredentials(string url, out Credentials credentials)
        {
            credentials = null;
            if (_pendingLogins.Count > 0)
            {
                var login = _pendingLogins.Dequeue();
                credentials = CreateLibGitCredentials(url, login);
                _lastLogin = (url, login);
                _canQueryCredentialsManager = false;
            }

            return credentials != null;
        }

        /// <summary>
        /// The flag is cleared before loading, so even a miss prevents a second lookup. SSH URLs
        /// are read from the SSH key service and others from the credentials manager.
        /// </summary>
        private bool TryGetStoredCredentials(string url, out Credentials credentials)
        {
            credentials = null;
            if (!_canQueryCredentialsManager)
            {
                return false;
            }

            _canQueryCredentialsManager = false;
            var login = LoadStoredCredentials(url);
            if (login != null)
            {
                _lastLogin = (url, login);
                credentials = CreateLibGitCredentials(url, login);
                return true;
            }

            return false;
        }
    }
}
