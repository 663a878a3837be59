using System.Xml;
using System.Xml.Serialization;
using UiPath.Excel.Encryption;

namespace UiPath.Excel.XmlSchemas
{
    /// <summary>
    /// The XML encryption descriptor of an agile-encrypted package (the EncryptionInfo stream's
    /// XML): key data, data integrity and key encryptors. Serialized with XmlSerializer.
    /// </summary>
    [XmlType(Namespace = Namespaces.Encryption)]
    [XmlRoot("encryption", Namespace = Namespaces.Encryption, IsNullable = false)]
    public class CT_Encryption
    {
        [XmlElement("keyData")]
        public CT_KeyData KeyData { get; set; }

        [XmlElement("dataIntegrity")]
        public CT_DataIntegrity DataIntegrity { get; set; }

        [XmlArray("keyEncryptors")]
        [XmlArrayItem("keyEncryptor", IsNullable = false)]
        public CT_KeyEncryptor[] KeyEncryptors { get; set; }
    }

    /// <summary>
    /// How the package's data is encrypted, and the salt of the package key.
    /// </summary>
    [XmlType(Namespace = Namespaces.Encryption)]
    public class CT_KeyData : IEncryptionOptions
    {
        [XmlAttribute("saltSize")]
        public uint SaltSize { get; set; }

        [XmlAttribute("blockSize")]
        public uint BlockSize { get; set; }

        [XmlAttribute("keyBits")]
        public uint KeyBits { get; set; }

        [XmlAttribute("hashSize")]
        public uint HashSize { get; set; }

        [XmlAttribute("cipherAlgorithm")]
        public CipherAlgorithm CipherAlgorithm { get; set; }

        [XmlAttribute("cipherChaining")]
        public CipherChaining CipherChaining { get; set; }

        [XmlAttribute("hashAlgorithm")]
        public HashAlgorithms HashAlgorithm { get; set; }

        [XmlAttribute("saltValue", DataType = "base64Binary")]
        public byte[] SaltValue { get; set; }
    }

    /// <summary>
    /// The encrypted HMAC key and value that check the encrypted package was not changed.
    /// </summary>
    [XmlType(Namespace = Namespaces.Encryption)]
    public class CT_DataIntegrity
    {
        [XmlAttribute("encryptedHmacKey", DataType = "base64Binary")]
        public byte[] EncryptedHmacKey { get; set; }

        [XmlAttribute("encryptedHmacValue", DataType = "base64Binary")]
        public byte[] EncryptedHmacValue { get; set; }
    }

    /// <summary>
    /// One way to get the package key; its content is the encryptor named by the URI (the
    /// password key encryptor here).
    /// </summary>
    [XmlType(Namespace = Namespaces.Encryption)]
    public class CT_KeyEncryptor
    {
        [XmlAnyElement]
        public XmlElement Any { get; set; }

        [XmlAttribute("uri")]
        public string Uri { get; set; }
    }

    /// <summary>
    /// The password key encryptor: how the password is hashed, and the encrypted verifier and
    /// package key.
    /// </summary>
    [XmlType(Namespace = Namespaces.PasswordKeyEncryptor)]
    [XmlRoot("encryptedKey", Namespace = Namespaces.PasswordKeyEncryptor, IsNullable = false)]
    public class CT_PasswordKeyEncryptor : IEncryptionOptions
    {
        [XmlAttribute("saltSize")]
        public uint SaltSize { get; set; }

        [XmlAttribute("blockSize")]
        public uint BlockSize { get; set; }

        [XmlAttribute("keyBits")]
        public uint KeyBits { get; set; }

        [XmlAttribute("hashSize")]
        public uint HashSize { get; set; }

        [XmlAttribute("cipherAlgorithm")]
        public CipherAlgorithm CipherAlgorithm { get; set; }

        [XmlAttribute("cipherChaining")]
        public CipherChaining CipherChaining { get; set; }

        [XmlAttribute("hashAlgorithm")]
        public HashAlgorithms HashAlgorithm { get; set; }

        [XmlAttribute("saltValue", DataType = "base64Binary")]
        public byte[] SaltValue { get; set; }

        [XmlAttribute("spinCount")]
        public uint SpinCount { get; set; }

        [XmlAttribute("encryptedVerifierHashInput", DataType = "base64Binary")]
        public byte[] EncryptedVerifierHashInput { get; set; }

        [XmlAttribute("encryptedVerifierHashValue", DataType = "base64Binary")]
        public byte[] EncryptedVerifierHashValue { get; set; }

        [XmlAttribute("encryptedKeyValue", DataType = "base64Binary")]
        public byte[] EncryptedKeyValue { get; set; }
    }

    internal static class Namespaces
    {
        public const string Encryption = "http://schemas.microsoft.com/office/2006/encryption";
        public const string PasswordKeyEncryptor = "http://schemas.microsoft.com/office/2006/keyEncryptor/password";
    }
}
