namespace UiPath.ConfigCrypto.Provider;

/// <summary>
/// A pass-through provider that returns its inputs unchanged, registered when no signing
/// credentials are configured.
/// </summary>
public class NullConfigCryptoProvider : IConfigCryptoProvider
{
	public string SymmetricEncrypt(string plainText)
	{
		return plainText;
	}

	public string SymmetricDecrypt(string cipherText)
	{
		return cipherText;
	}

	public object ChangeConfiguration(dynamic configObj, bool isEncrypt)
	{
		return configObj;
	}
}
