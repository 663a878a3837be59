namespace UiPath.Studio.Governance.Services.FileSignatureVerifier
{
    /// <summary>
    /// Signs data and checks a signature with a named key.
    /// </summary>
    public interface IFileSignatureChecker
    {
        string HashAndSignBytes(byte[] dataToSign, string rsaKeyStorageName);

        bool VerifySignedHash(byte[] dataToVerify, string signedData, string rsaKeyStorageName);
    }
}
