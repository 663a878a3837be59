/*
 * Packs a user's consent tokens into one string of the form "encryptedUser:encryptedJson" and
 * reads the parts back. The user name and the full serialized token are encrypted separately, with
 * different flags. Either part can be recovered alone, and the split always happens at the first
 * ':'.
 */
using Newtonsoft.Json;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.RobotJS.Shared;

public static class ConsentTokenHelpers
{
    private const char Separator = ':';

    public static string EncryptUserConsentToken(UserConsentToken consentToken)
    {
        var encryptedUser = CryptographyUtility.Encrypt(consentToken.UserName, true);
        var encryptedToken = CryptographyUtility.Encrypt(JsonConvert.SerializeObject(consentToken), false);

        // The reading methods split at the first ':', so the encrypted user part must not contain
        // that character.
        return $"{encryptedUser}{Separator}{encryptedToken}";
    }

    /// <summary>
    /// Returns null when the input is empty, has no ':' or decrypts to an empty string. The user
    /// part is skipped, and the name comes from the JSON.
    /// </summary>
    public static UserConsentToken DecryptUserConsentToken(string tokenString)
    {
        if (string.IsNullOrEmpty(tokenString))
        {
            return null;
        }

        var separatorPosition = tokenString.IndexOf(Separator);
        if(separatorPosition < 0)
        {
            return null;
        }

        var json = CryptographyUtility.Decrypt(tokenString.Substring(separatorPosition + 1), false);
        if(string.IsNullOrEmpty(json))
        {
            return null;
        }

        return JsonConvert.DeserializeObject<UserConsentToken>(json);
    }

    public static string ExtractUserName(string tokenString)
    {
        if (string.IsNullOrEmpty(tokenString))
        {
            return null;
        }

        var separatorPosition = tokenString.IndexOf(Separator);
        if (separatorPosition < 0)
        {
            return null;
        }

        // Only the part before the first ':' is decrypted here, so the token JSON is never read.
        return CryptographyUtility.Decrypt(tokenString.Substring(0, separatorPosition), true);
    }
}
