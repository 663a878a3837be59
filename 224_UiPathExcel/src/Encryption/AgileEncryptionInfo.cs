/*
 * Reads, validates and writes the agile encryption header: a version, a reserved word and an XML
 * encryption descriptor that embeds one password key encryptor. Read checks the version and the
 * reserved word, then validates the XML against schemas loaded lazily from embedded resources and
 * deserializes the descriptor. It then pulls out the password key encryptor and validates and
 * deserializes it on its own. GetDefault builds an AES/SHA-512 pair from the crypto providers' own
 * sizes. Write re-embeds PasswordKeyEncryptor into the descriptor before serializing, so changes
 * to that object reach the output only through Write.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UiPath.Excel.OLE;
using UiPath.Excel.XmlSchemas;

namespace UiPath.Excel.Encryption
{
    internal class AgileEncryptionInfo : EncryptionInfo
    {
        /// <summary>
        /// Read rejects any other version and Write always emits this one, which is also the
        /// version GetDefault assigns.
        /// </summary>
        private static readonly UiPath.Excel.OLE.Version _expectedVersion = new UiPath.Excel.OLE.Version(4, 4);

        /// <summary>
        /// Read requires exactly this word after the version; Write emits this constant, not the
        /// _reserved value read in.
        /// </summary>
        private static readonly uint _expectedReserved = 0x00000040;

        /// <summary>
        /// FillXmlSchema matches this by substring against the manifest resource names, so the full
        /// resource name may carry a prefix.
        /// </summary>
        private static readonly string _encryptionDescriptorSchemaResourceName = "XmlEncryptionDescriptorSchema.xsd";

        private static readonly string _passwordKeyEncryptorSchemaResourceName = "PasswordKeyEncryptorSchema.xsd";

        private static readonly object _edsMutex = new object();

        private static readonly object _pesMutex = new object();

        private static XmlSchema _encryptionDescriptorSchema;

        private static XmlSchema _passwordKeyEncryptorSchema;

        private uint _reserved;

        /// <summary>
        /// Loads on first access; the lock makes concurrent first calls parse the schema once, and
        /// later calls find the field already set.
        /// </summary>
        private static XmlSchema EncryptionDescriptorSchema
        {
            get
            {
                lock (_edsMutex)
                {
                    FillXmlSchema(_encryptionDescriptorSchemaResourceName, ref _encryptionDescriptorSchema);
                }
                return _encryptionDescriptorSchema;
            }
        }

        private static XmlSchema PasswordKeyEncryptorSchema
        {
            get
            {
                lock (_pesMutex)
                {
                    FillXmlSchema(_passwordKeyEncryptorSchemaResourceName, ref _passwordKeyEncryptorSchema);
                }
                return _passwordKeyEncryptorSchema;
            }
        }

        public override EncryptionInfoType EncryptionInfoType => EncryptionInfoType.Agile;

        public CT_Encryption EncryptionDescriptor { get; private set; }

        /// <summary>
        /// Held as its own object; Write serializes it back into
        /// EncryptionDescriptor.KeyEncryptors, replacing any password entry there.
        /// </summary>
        public CT_PasswordKeyEncryptor PasswordKeyEncryptor { get; private set; }

        /// <summary>
        /// Private, so instances come only from Read or GetDefault.
        /// </summary>
        private AgileEncryptionInfo()
        {
        }

        public void Write(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // Must run before serializing so the XML carries the current PasswordKeyEncryptor; it
            // changes EncryptionDescriptor in place.
            UpdateKeyEncryptors();
            string outerXml = SerializeToXml(EncryptionDescriptor).OuterXml;
            // UTF-8 matches the encoding named in the declaration that SerializeToXml adds.
            byte[] bytes = Encoding.UTF8.GetBytes(outerXml);
            // Only a uint and raw bytes are written, so the writer's Unicode encoding never
            // affects the output; leaveOpen keeps the caller's stream open after the writer is
            // disposed.
            using (BinaryWriter binaryWriter = new BinaryWriter(stream, Encoding.Unicode, leaveOpen: true))
            {
                _expectedVersion.Write(binaryWriter);
                binaryWriter.Write(_expectedReserved);
                binaryWriter.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Expects the stream positioned at the version field; everything after the reserved word,
        /// up to the end of the stream, is taken as the descriptor XML.
        /// </summary>
        public static AgileEncryptionInfo Read(Stream stream)
        {
            string xmlString;
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            AgileEncryptionInfo agileEncryptionInfo = new AgileEncryptionInfo
            {
                EncryptionVersionInfo = UiPath.Excel.OLE.Version.Read(stream)
            };
            if (!agileEncryptionInfo.EncryptionVersionInfo.Equals(_expectedVersion))
            {
                throw new FileFormatException();
            }
            using (BinaryReader binaryReader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true))
            {
                agileEncryptionInfo._reserved = binaryReader.ReadUInt32();
            }
            if (agileEncryptionInfo._reserved != _expectedReserved)
            {
                throw new FileFormatException();
            }
            // Schema violations throw here, before any deserialization is attempted.
            ValidateXml(stream, out xmlString, EncryptionDescriptorSchema);
            agileEncryptionInfo.EncryptionDescriptor = DeserializeXml<CT_Encryption>(xmlString);
            // Exactly one key encryptor must use the password schema's namespace as its Uri, so
            // both zero and two such entries fail; entries with other Uris are allowed.
            if (agileEncryptionInfo.EncryptionDescriptor.KeyEncryptors.Length < 1
                || agileEncryptionInfo.EncryptionDescriptor.KeyEncryptors.Count(
                    (ke) => ke.Uri == PasswordKeyEncryptorSchema.TargetNamespace) != 1)
            {
                throw new FileFormatException();
            }
            // The password encryptor sits as raw XML in the entry's Any element, so it is
            // validated and deserialized separately, with the descriptor schema added alongside
            // the password schema.
            xmlString = agileEncryptionInfo.EncryptionDescriptor.KeyEncryptors
                .First((ke) => ke.Uri == PasswordKeyEncryptorSchema.TargetNamespace).Any.OuterXml;
            ValidateXml(xmlString, PasswordKeyEncryptorSchema, EncryptionDescriptorSchema);
            agileEncryptionInfo.PasswordKeyEncryptor = DeserializeXml<CT_PasswordKeyEncryptor>(xmlString);
            // keyData and the password encryptor must name the same hash algorithm.
            if (agileEncryptionInfo.EncryptionDescriptor.KeyData.HashAlgorithm != agileEncryptionInfo.PasswordKeyEncryptor.HashAlgorithm)
            {
                throw new FileFormatException();
            }
            return agileEncryptionInfo;
        }

        /// <summary>
        /// RijndaelManaged defaults to a 128-bit block and a 256-bit key, giving BlockSize 128 / 8
        /// = 16 and KeyBits 256, and SHA-512 gives HashSize 512 / 8 = 64. KeyEncryptors stays unset
        /// until Write fills it.
        /// </summary>
        public static AgileEncryptionInfo GetDefault()
        {
            var cipherAlgorithm = CipherAlgorithm.AES;
            var hashAlgorithm = HashAlgorithms.SHA512;
            int cipherBlockLength;
            int hashSize;
            int keyBits;
            CipherChaining cipherChaining;
            CT_Encryption encryptionDescriptor;
            CT_PasswordKeyEncryptor passwordKeyEncryptor;
            using (var cipher = cipherAlgorithm.GetEncryptionProvider())
            using (var hasher = hashAlgorithm.GetHashingProvider())
            {
                cipherBlockLength = cipher.BlockSize / 8;
                hashSize = hasher.HashSize / 8;
                keyBits = cipher.KeySize;
                // Maps the provider's default mode; only CBC and CFB map, and any other mode
                // throws NotSupportedException.
                cipherChaining = cipher.Mode.GetCipherChaining();
                passwordKeyEncryptor = new CT_PasswordKeyEncryptor
                {
                    BlockSize = (uint)cipherBlockLength,
                    CipherAlgorithm = cipherAlgorithm,
                    CipherChaining = cipherChaining,
                    HashAlgorithm = hashAlgorithm,
                    HashSize = (uint)hashSize,
                    KeyBits = (uint)keyBits,
                    SaltSize = 0x00000010,
                    SpinCount = 0x000186A0
                };
                // keyData repeats the password encryptor's parameters, which satisfies the
                // hash-algorithm check in Read, but it has no spin count.
                encryptionDescriptor = new CT_Encryption
                {
                    DataIntegrity = new CT_DataIntegrity(),
                    KeyData = new CT_KeyData
                    {
                        BlockSize = (uint)cipherBlockLength,
                        CipherAlgorithm = cipherAlgorithm,
                        CipherChaining = cipherChaining,
                        HashAlgorithm = hashAlgorithm,
                        HashSize = (uint)hashSize,
                        KeyBits = (uint)keyBits,
                        SaltSize = 0x00000010
                    }
                };
            }
            return new AgileEncryptionInfo
            {
                EncryptionDescriptor = encryptionDescriptor,
                EncryptionVersionInfo = new UiPath.Excel.OLE.Version(4, 4),
                PasswordKeyEncryptor = passwordKeyEncryptor
            };
        }

        /// <summary>
        /// Loads only while the field is null, and callers hold the matching lock; First throws if
        /// no resource name contains schemaName.
        /// </summary>
        private static void FillXmlSchema(string schemaName, ref XmlSchema schema)
        {
            if (string.IsNullOrWhiteSpace(schemaName))
            {
                throw new ArgumentNullException("schemaName");
            }
            if (schema == null)
            {
                var currentAssembly = Assembly.GetExecutingAssembly();
                var schemaResource = currentAssembly.GetManifestResourceNames().First((s) => s.Contains(schemaName));
                using (var schemaStream = currentAssembly.GetManifestResourceStream(schemaResource))
                    schema = XmlSchema.Read(schemaStream, null);
            }
        }

        private static void ValidateXml(Stream stream, out string xmlString, params XmlSchema[] schemas)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            using (StreamReader streamReader = new StreamReader(stream))
            {
                xmlString = streamReader.ReadToEnd();
            }
            ValidateXml(xmlString, schemas);
        }

        /// <summary>
        /// Empty or whitespace text throws ArgumentNullException. With a null handler, Validate
        /// throws XmlSchemaValidationException on the first schema error instead of collecting
        /// errors.
        /// </summary>
        private static void ValidateXml(string xmlString, params XmlSchema[] schemas)
        {
            if (string.IsNullOrWhiteSpace(xmlString))
            {
                throw new ArgumentNullException("xmlString");
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlString);
            foreach (XmlSchema schema in schemas)
            {
                xmlDocument.Schemas.Add(schema);
            }
            xmlDocument.Validate(null);
        }

        private static T DeserializeXml<T>(string xmlString) where T : class
        {
            T result;
            using (StringReader stringReader = new StringReader(xmlString))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                result = (T)serializer.Deserialize(stringReader);
            }
            return result;
        }

        /// <summary>
        /// The declaration is appended first so the serialized element follows it; Write uses
        /// OuterXml for the whole text, while UpdateKeyEncryptors takes only DocumentElement.
        /// </summary>
        private static XmlDocument SerializeToXml<T>(T toSerialize) where T : class
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null));
            using (XmlWriter xmlWriter = xmlDocument.CreateNavigator().AppendChild())
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(xmlWriter, toSerialize);
            }
            return xmlDocument;
        }

        /// <summary>
        /// Rebuilds KeyEncryptors so that exactly one entry uses the password schema namespace:
        /// entries with other Uris keep their order, and the fresh password entry goes last. For
        /// example, [A, P] becomes [A, P'], and [P] or a null array becomes [P'].
        /// </summary>
        private void UpdateKeyEncryptors()
        {
            CT_KeyEncryptor encryptor = new CT_KeyEncryptor
            {
                Any = SerializeToXml(PasswordKeyEncryptor).DocumentElement,
                Uri = PasswordKeyEncryptorSchema.TargetNamespace
            };
            CT_KeyEncryptor[] oldEncryptors = EncryptionDescriptor.KeyEncryptors
                ?.Where((ke) => ke.Uri != PasswordKeyEncryptorSchema.TargetNamespace).ToArray();
            if (oldEncryptors == null || oldEncryptors.Length == 0)
            {
                oldEncryptors = new CT_KeyEncryptor[]
                {
                    encryptor
                };
                EncryptionDescriptor.KeyEncryptors = oldEncryptors;
            }
            else
            {
                EncryptionDescriptor.KeyEncryptors = new CT_KeyEncryptor[oldEncryptors.Length + 1];
                Array.Copy(oldEncryptors, EncryptionDescriptor.KeyEncryptors, oldEncryptors.Length);
                EncryptionDescriptor.KeyEncryptors[oldEncryptors.Length] = encryptor;
            }
        }
    }
}
