/*
 * Config value encryption, decryption and encryption-marker updates.
 */
namespace UiPath.ConfigCrypto.Provider;

public interface IConfigCryptoProvider
{
	string SymmetricEncrypt(string plainText);
	string SymmetricDecrypt(string cipherText);
	
	object ChangeConfiguration(dynamic configObj, bool isEncrypt);
}
