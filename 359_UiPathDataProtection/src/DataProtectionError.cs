namespace UiPath.DataProtection
{
    /// <summary>
    /// Defines the data protection errors.
    /// </summary>
    public enum DataProtectionError
    {
        /// <summary>
        /// Zero is the default, used when no specific cause is given.
        /// </summary>
        UnknownError = 0,
        KeyNotFound,
        InvalidKeyFormat,
        KeyRetrieveError,
        KeyStoreError,
        OperationNotSupported
    }
}
