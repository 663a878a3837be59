/*
 * Username and password pair carried in memory on UiAssetValue.Credential.
 */
namespace UiPath.Core.Model.Assets
{
    public class UiEncryptedCredential
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
