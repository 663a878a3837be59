/*
 * Data protection failure kinds; UnknownError is zero, the default.
 */
namespace UiPath.TestManagementHub.Common.Security.DataProtection;

public enum DataProtectionError
{
    UnknownError,
    KeyNotFound,
    InvalidKeyFormat,
    KeyRetrieveError,
    KeyStoreError,
    OperationNotSupported
}
