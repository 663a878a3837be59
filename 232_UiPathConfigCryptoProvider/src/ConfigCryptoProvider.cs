/*
 * Encrypts and decrypts configuration values with AES, and wraps the AES key with a certificate's
 * RSA key. The constructor loads the certificate at once and throws if it cannot be found.
 * Encryption makes one random key per instance and reuses it. `ChangeConfiguration` then stores
 * that key, RSA-encrypted, with the certificate thumbprint under `ConfigEncryptionSettings`.
 * Decryption instead unwraps the key from the configured `EncryptedKey` on each call, so it needs
 * a document written by an encrypting instance.
 */
using IdentityModel;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace UiPath.ConfigCrypto.Provider;

public class ConfigCryptoProvider : IConfigCryptoProvider
{
    private readonly ILogger _logger;
    private readonly SigningCredentialSettings? _signingCredential;
    private readonly X509Certificate2 _certificate;
    private readonly string? _encryptedKey;
    /// <summary>
    /// Created lazily by the first `SymmetricEncrypt` or `ChangeConfiguration`, then kept for the
    /// instance's lifetime.
    /// </summary>
    private byte[]? _generatedKey;
    /// <summary>
    /// Holds the configured thumbprint until the certificate loads, then the loaded certificate's
    /// thumbprint.
    /// </summary>
    private string? _thumbprint;

    public ConfigCryptoProvider(ILogger<ConfigCryptoProvider> logger, IOptions<SigningCredentialSettings> signingCredentialSettings, IOptions<ConfigEncryptionSettings> configEncryptionSettings)
    {
        _logger = logger;
        _signingCredential = signingCredentialSettings?.Value;
        _encryptedKey = configEncryptionSettings?.Value?.EncryptedKey;
        // Must be read before the certificate loads, because the lookups compare candidates
        // against it.
        _thumbprint = configEncryptionSettings?.Value?.Thumbprint;
		_certificate = LoadCertInAppSettings();
	}

    private X509Certificate2 LoadCertInAppSettings()
    {
        var certificate = GetSigningCredential(_signingCredential!);
		if (certificate == null)
		{
			throw new InvalidOperationException("Could not load cert");
		}
		// Later written into the encrypted document, so a reader selects this exact certificate.
		_thumbprint = certificate.Thumbprint;
		_logger.LogInformation("Successfully load cert, thumbprint");
		return certificate;
	}

    /// <summary>
    /// A store location wins over a file location. With neither set, the method throws.
    /// </summary>
    private X509Certificate2 GetSigningCredential(SigningCredentialSettings settings)
    {
        if (settings.StoreLocation != null)
        {
            return GetCertFromStoreCertificate(settings.StoreLocation)!;
		}
        if (settings.FileLocation != null)
        {
            return GetCertFromFileCertificate(settings.FileLocation)!;
        }
        throw new InvalidOperationException("Signing credentials settings is invalid.");
	}

    private X509Certificate2 GetCertFromStoreCertificate(SigningCredentialStores storeLocation)
    {
		var signingCredential = storeLocation.SigningCredential;
        // A nested `SigningCredential` replaces the store's own name, location and name type.
        var certsFilterByArgs = signingCredential != null ? FindCertificate(signingCredential.Name, signingCredential.Location, signingCredential.NameType) :
            FindCertificate(storeLocation.Name, storeLocation.Location, storeLocation.NameType);

        _logger.LogInformation("Found {num} certs from cert store", certsFilterByArgs.Count());

        // With no configured thumbprint, the first match is taken. A null from no matches makes
        // `LoadCertInAppSettings` throw.
        if (string.IsNullOrWhiteSpace(_thumbprint))
        {
            return certsFilterByArgs.FirstOrDefault()!;
        }

		var cert = certsFilterByArgs.FirstOrDefault(x => x.Thumbprint.Equals(_thumbprint, StringComparison.OrdinalIgnoreCase));

		if (cert == null)
		{
			throw new InvalidOperationException("Could not load cert with thumbprint:" + _thumbprint);
		}

		return cert;
	}

    private X509Certificate2 GetCertFromFileCertificate(SigningCredentialFiles settings)
    {
		var signingCredential = settings.SigningCredential;
        if (signingCredential == null)
        {
            throw new ArgumentException("Signing credential is missing.");
		}

        _logger.LogInformation("Loading cert from {filename}", signingCredential.FilePath);

		// Loads a password-protected certificate file, and rejects it when a configured thumbprint
		// differs, ignoring case.
		var certificate = new X509Certificate2(signingCredential.FilePath, signingCredential.Password);

		if (certificate.Thumbprint is not null && !string.IsNullOrWhiteSpace(_thumbprint) && !certificate.Thumbprint.Equals(_thumbprint, StringComparison.OrdinalIgnoreCase))
		{
			throw new InvalidOperationException("Could not load cert with thumbprint:" + _thumbprint);
		}

		return certificate;
	}

	/// <summary>
	/// Searches the personal ("My") store. Any location other than `LocalMachine` searches
	/// `CurrentUser`.
	/// </summary>
	private IEnumerable<X509Certificate2> FindCertificate(string name, StoreLocation location, NameType nameType)
    {
		IEnumerable<X509Certificate2>? cert = null;

		if (location == StoreLocation.LocalMachine)
		{
			if (nameType == NameType.SubjectDistinguishedName)
			{
				cert = IdentityModel.X509.LocalMachine.My.SubjectDistinguishedName.Find(name);
			}
			else if (nameType == NameType.Thumbprint)
			{
				cert = IdentityModel.X509.LocalMachine.My.Thumbprint.Find(name);
			}
		}
		else
		{
			if (nameType == NameType.SubjectDistinguishedName)
			{
				cert = IdentityModel.X509.CurrentUser.My.SubjectDistinguishedName.Find(name);
			}
			else if (nameType == NameType.Thumbprint)
			{
				cert = IdentityModel.X509.CurrentUser.My.Thumbprint.Find(name);
			}
		}

		return cert!;
	}

	/// <summary>
	/// Turns the stored key back into AES key bytes. Example: 32 random bytes become a 44-character
	/// Base64 string, which is RSA-encrypted and Base64-encoded again. This method reverses those
	/// steps to get the 32 bytes back.
	/// </summary>
	private byte[] GetEncryptKey()
    {
        var decryptKey = DecryptKey();
        // Catches a key that decrypts to an empty or blank string.
        if (string.IsNullOrWhiteSpace(decryptKey))
        { 
            throw new InvalidOperationException("Failed to decrypt ConfigEncryptionSettings.EncryptedKey in appsettings file because it doesn't exist.");
        }
        return Convert.FromBase64String(decryptKey);
    }

    private string DecryptKey()
    {
        var encryptedBytes = Convert.FromBase64String(_encryptedKey!);
		using var rsa = _certificate.GetRSAPrivateKey() ?? throw new InvalidOperationException("Failed to get RSA private key");
        // Needs the certificate's private key and the same OAEP-SHA1 padding that `EncryptKey`
        // uses.
        var rsaBytes = rsa.Decrypt(encryptedBytes, RSAEncryptionPadding.OaepSHA1);
		return Encoding.UTF8.GetString(rsaBytes);
	}

	private string EncryptKey(string clearString)
    {
		var rawBytes = Encoding.UTF8.GetBytes(clearString);
		using var rsa = _certificate.GetRSAPublicKey() ?? throw new InvalidOperationException("Failed to get RSA public key");
		var rsaBytes = rsa.Encrypt(rawBytes, RSAEncryptionPadding.OaepSHA1);
		return Convert.ToBase64String(rsaBytes);
	}

	/// <summary>
	/// 32 bytes gives a 256-bit AES key.
	/// </summary>
	byte[] GenerateEncryptKey()
    {
        var randBytes = new byte[32];
        RandomNumberGenerator.Fill(randBytes);
        return randBytes;
    }

    public string SymmetricEncrypt(string plainText)
    {
		// Null and empty both map to an empty string, which `SymmetricDecrypt` maps back to empty.
		if (string.IsNullOrEmpty(plainText))
		{
			return string.Empty;
		}

        if (_generatedKey == null)
        {
            _generatedKey = GenerateEncryptKey();
        }

        // set iv as 0 byte array
        var iv = new byte[16];
        // `Aes.Create` defaults to CBC mode with PKCS7 padding. Example: "hello" is 5 bytes,
        // padded to one 16-byte block, and becomes 24 Base64 characters.
        using var aes = Aes.Create();
        aes.Key = _generatedKey;
        aes.IV = iv;

        var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

        using var ms = new MemoryStream();
        using var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
        // Disposing the writer flushes it and closes the crypto stream, which writes the final
        // padded block. The array must be read after this block ends or it is incomplete.
        using (var sw = new StreamWriter(cs))
            sw.Write(plainText);
        var bytes = ms.ToArray();
        return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Empty input returns empty. Otherwise the input must be Base64 made under the key held in
    /// `ConfigEncryptionSettings`, not this instance's generated key.
    /// </summary>
    public string SymmetricDecrypt(string cipherText)
    {
        if (string.IsNullOrEmpty(cipherText)) 
        {
            return string.Empty;
		}
		var iv = new byte[16];
        var cipher = Convert.FromBase64String(cipherText);

        // The key is unwrapped again with RSA on every call.
        var symmetricKey = GetEncryptKey();

        using var aes = Aes.Create();
        aes.Key = symmetricKey;
        aes.IV = iv;

        var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

        using var ms = new MemoryStream(cipher);
        using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
        using var sr = new StreamReader(cs);
        var plaintText = sr.ReadToEnd();

        return plaintText;
    }

    /// <summary>
    /// `configObj` is used as a `JObject`: it is indexed by name for encryption and `Property` is
    /// called on it for decryption.
    /// </summary>
    public object ChangeConfiguration(dynamic configObj, bool isEncrypt)
    {
        if (isEncrypt)
        {
            // The key of this instance's SymmetricEncrypt calls; with no value encrypted a key is
            // still made, so the document is marked encrypted as with values.
            var keyString = Convert.ToBase64String(_generatedKey ??= GenerateEncryptKey());
            var encryptString = EncryptKey(keyString);

            configObj["ConfigEncryptionSettings"] = JToken.FromObject(new ConfigEncryptionSettings
            {
                Thumbprint = _thumbprint,
                EncryptedKey = encryptString
            });
        }
        else
        {
            // `JObject.Property` gives null when the section is absent, so the section must exist
            // here.
            configObj.Property("ConfigEncryptionSettings").Remove();
        }

        return configObj;
    }
}
