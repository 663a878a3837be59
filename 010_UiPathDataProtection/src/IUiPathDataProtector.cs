/*
 * Contract for turning plain text into encrypted text and back again.
 */
namespace UiPath.DataProtection;

public interface IUiPathDataProtector
{
    string Protect(string plainText);
    string Unprotect(string encryptedText);
}
