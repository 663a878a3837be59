/*
 * Two internal kinds of encryption info; Agile, the first member, is the default value.
 */
namespace UiPath.Excel.Encryption;

internal enum EncryptionInfoType
{
    Agile,
    Standard
}
