/*
 * Categories carried in DataProtectionException.ErrorType; UnknownError is zero and is the value
 * used when no category is given.
 */
namespace UiPath.DataProtection
{
    public enum DataProtectionError
    {
        UnknownError = 0,
        KeyNotFound,
        InvalidKeyFormat,
        KeyRetrieveError,
        KeyStoreError,
        OperationNotSupported
    }
}
