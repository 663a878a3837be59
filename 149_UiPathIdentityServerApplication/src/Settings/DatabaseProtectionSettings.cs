using System.Collections.Generic;

namespace UiPath.IdentityServer.Application.Settings
{
    /// <summary>
    /// The database encryption keys of the app settings: the name of the key that new data is
    /// encrypted with, and the Base64 keys by their logical names. `EncryptionKey2021` is the key
    /// that the config files carry under that name; further keys go into EncryptionKeys.
    /// </summary>
    public class DatabaseProtectionSettings
    {
        public string ActiveEncryptionKeyName { get; set; }

        public Dictionary<string, string> EncryptionKeys { get; set; }

        public string EncryptionKey2021 { get; set; }
    }
}
