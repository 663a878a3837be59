/*
 * Contract for creating protectors from a key name, a raw key string or a default, with a settable
 * active key name.
 */
namespace UiPath.DataProtection;

public interface IDatabaseProtectionProvider
{
    string ActiveKeyName { get; set; }
    IUiPathDataProtector CreateProtector(string keyName);
    IUiPathDataProtector CreateDefaultProtector();
    IUiPathDataProtector CreateProtectorByKey(string encryptionKey);
}
