namespace UiPath.ConfigCrypto.Provider;

/// <summary>
/// Selects how a certificate store entry's name is matched.
/// </summary>
public enum NameType
{
	SubjectDistinguishedName = 0,
	Thumbprint = 1,
}
