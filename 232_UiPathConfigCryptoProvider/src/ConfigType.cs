/*
 * Options classes bound from the signing-credential section. They pick a certificate from a
 * certificate store or a file, and the provider reads them once in its constructor.
 */
using Microsoft.Extensions.Primitives;
using System.Security.Cryptography.X509Certificates;

namespace UiPath.ConfigCrypto.Provider;

public class SigningCredentialSettings
{
	public SigningCredentialStores? StoreLocation { get; set; }

	public SigningCredentialFiles? FileLocation { get; set; }

	public SigningCredentialAzureKeyVaults? AzureKeyVaultLocation { get; set; }
}

public class SigningCredentialStore
{
	/// <summary>
	/// Matched against the subject distinguished name or the thumbprint, depending on `NameType`.
	/// </summary>
	public string Name { get; set; }

	public StoreLocation Location { get; set; } = StoreLocation.LocalMachine;

	/// <summary>
	/// Left unset, this is `SubjectDistinguishedName`, the enum's zero value.
	/// </summary>
	public NameType NameType { get; set; }
}

public class SigningCredentialStores
{
	/// <summary>
	/// When set, it is used instead of this object's own `Name`, `Location` and `NameType`.
	/// </summary>
	public SigningCredentialStore? SigningCredential { get; set; }

	public SigningCredentialStore[]? ValidationKeys { get; set; }

	/// <summary>
	/// Used only when `SigningCredential` is null.
	/// </summary>
	public string Name { get; set; }

	public StoreLocation Location { get; set; } = StoreLocation.LocalMachine;

	public NameType NameType { get; set; }
}

public class SigningCredentialFile
{
	/// <summary>
	/// Opened together with `Password` as a password-protected certificate file.
	/// </summary>
	public string FilePath { get; set; }

	public string Password { get; set; }
}

public class SigningCredentialFiles
{
	/// <summary>
	/// Must be set. The provider throws `ArgumentException` when a file location has none.
	/// </summary>
	public SigningCredentialFile? SigningCredential { get; set; }

	public SigningCredentialFile[]? ValidationKeys { get; set; }
}

public class SigningCredentialAzureKeyVault
{
	public string? KeyName { get; set; }
}

public class SigningCredentialAzureKeyVaults
{
	public SigningCredentialAzureKeyVault? SigningCredential { get; set; }

	public SigningCredentialAzureKeyVault[]? ValidationKeys { get; set; }

	public string? KeyName { get; set; }
}
