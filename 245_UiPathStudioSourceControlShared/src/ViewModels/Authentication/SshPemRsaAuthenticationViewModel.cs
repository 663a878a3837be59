using System.Security;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.Services.UI;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.Authentication
{
    /// <summary>
    /// Signing in with an SSH private key file (PEM, RSA) and its optional passphrase.
    /// </summary>
    public class SshPemRsaAuthenticationViewModel : BaseAuthenticationViewModel
    {
        public SshPemRsaFileLogin Model { get; } = new SshPemRsaFileLogin();

        public string PrivateKeyPath
        {
            get => Model.PrivateKeyPath;
            set
            {
                Model.PrivateKeyPath = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Error));
            }
        }

        public SecureString Passphrase
        {
            get => Model.PassPhrase;
            set
            {
                Model.PassPhrase = value;
                OnPropertyChanged();
            }
        }

        /// <summary>The passphrase typed in the dialog's password box.</summary>
        public void SetPassword(SecureString password) => Passphrase = password;

        public override ILogin Login => Model;

        public override string Error => string.IsNullOrWhiteSpace(Model.PrivateKeyPath) ? Resources.PrivateKeyRequired : null;
    }
}
