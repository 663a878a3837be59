/*
 * Password-encrypts a package stream into an OLE compound file and decrypts such files back to
 * plain bytes. EncryptFile builds the compound file at a temporary path: a DataSpaces storage tree
 * written by Ole32 helpers, then an EncryptedPackage stream filled by EncryptPackage and an
 * EncryptionInfo stream written from the info object it returns. DecryptFile opens the compound
 * file, parses EncryptionInfo through a factory, and DecryptPackage checks the password and an
 * HMAC before decrypting segment by segment. Both directions derive keys the same way: a salted,
 * repeatedly hashed password, combined with fixed block keys. Random salts, keys and HMAC keys all
 * come from the one static generator.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.Excel.Encryption;

public static class OfficeCryptography
{
    /// <summary>
    /// Encrypts the bytes of stream from its current position to its end, so callers must position
    /// it first. The result is built as a temporary compound file and copied to outputStream only
    /// after every storage and stream in it has been disposed.
    /// </summary>
    public static void EncryptFile(Stream stream, string password, Stream outputStream)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (outputStream is null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        // A GUID file name in the system temp directory keeps concurrent calls from sharing a
        // working file.
        var tempFilePath = Path.GetTempPath() + Guid.NewGuid().ToString();
        using (var file = OLE.Ole32.CreateFile(tempFilePath))
        {
            // The leading "\x0006" character is part of the storage name and must stay exactly as
            // written, here and for the Primary stream below.
            using (var dataSpacesStorage = file.CreateStorage("\x0006" + "DataSpaces"))
            {
                using (var versionStream = dataSpacesStorage.CreateStream("Version"))
                {
                    OLE.Ole32.WriteDataSpaceVersionInfo(versionStream);
                }

                using (var dataSpaceMapStream = dataSpacesStorage.CreateStream("DataSpaceMap"))
                {
                    OLE.Ole32.WriteDataSpaceMap(dataSpaceMapStream);
                }

                using (var dataSpaceInfoStorage = dataSpacesStorage.CreateStorage("DataSpaceInfo"))
                {
                    using (var aesEncryptionStream = dataSpaceInfoStorage.CreateStream(OLE.OleConstants.StrongEncryptionDataSpaceName.Data))
                    {
                        OLE.Ole32.WriteDataSpaceDefinition(aesEncryptionStream);
                    }
                }

                using (var transformInfoStorage = dataSpacesStorage.CreateStorage("TransformInfo"))
                {
                    using (var aesEncryptionTransformStorage = transformInfoStorage.CreateStorage(OLE.OleConstants.StrongEncryptionTransformName.Data))
                    {
                        using (var primaryStream = aesEncryptionTransformStorage.CreateStream("\x0006" + "Primary"))
                        {
                            OLE.Ole32.WriteTransformInfo(primaryStream);
                        }
                    }
                }

                AgileEncryptionInfo encryptionInfo;
                // EncryptionInfo is created before EncryptedPackage but written after it, because
                // EncryptPackage fills in salts, verifier fields and data integrity only while
                // encrypting.
                using (var encryptionInfoStream = file.CreateStream(_encryptionInfoStreamName))
                {
                    using (var encryptedPackageStream = file.CreateStream(_encryptedPackageStreamName))
                    {
                        encryptionInfo = EncryptPackage(stream, password, encryptedPackageStream);
                    }

                    encryptionInfo.Write(encryptionInfoStream);
                }

            }
        }

        // Reading the temp file happens outside the outer using block, so the compound file is
        // already closed and flushed when it is copied.
        using (var fromStream = File.OpenRead(tempFilePath))
        {
            fromStream.CopyTo(outputStream);
        }

        File.Delete(tempFilePath);
    }

    /// <summary>
    /// Decrypts a compound file into outputStream, throwing FileFormatException if the path is not
    /// a storage file. With openAsReadOnly the file is opened transacted and share-deny-none and
    /// its streams direct and exclusive; otherwise file and streams share one read-write, exclusive
    /// mode.
    /// </summary>
    public static void DecryptFile(string filePath, string password, Stream outputStream, bool openAsReadOnly = false)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentNullException(nameof(filePath));
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (outputStream is null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        if (!OLE.Ole32.IsStorageFile(filePath))
        {
            throw new FileFormatException();
        }

        OLE.STGM access;
        if (openAsReadOnly)
        {
            access = OLE.STGM.Transacted | OLE.STGM.ShareDenyNone;
        }
        else
        {
            access = OLE.STGM.Direct | OLE.STGM.ReadWrite | OLE.STGM.ShareExclusive;
        }

        var streamAccess = openAsReadOnly ? OLE.STGM.Direct | OLE.STGM.ShareExclusive : access;
        using (var file = OLE.Ole32.OpenFile(filePath, access))
        {
            EncryptionInfo encryptionInfo;
            using (var encryptionInfoStream = file.OpenStream(_encryptionInfoStreamName, streamAccess))
            {
                // The factory decides the concrete info type from the stream contents;
                // DecryptPackage then dispatches on that type.
                encryptionInfo = EncryptionInfoFactory.GetEncryptionInfo(encryptionInfoStream);

                using (var encryptedPackageStream = file.OpenStream(_encryptedPackageStreamName, streamAccess))
                {
                    DecryptPackage(encryptedPackageStream, encryptionInfo, password, outputStream);
                }
            }
        }
    }

    /// <summary>
    /// The answer rests only on the storage-file check; the EncryptionInfo and EncryptedPackage
    /// streams are not looked for.
    /// </summary>
    public static bool IsEncrypted(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentNullException(nameof(filePath));
        }

        return OLE.Ole32.IsStorageFile(filePath);
    }

    /// <summary>
    /// Fills a default agile info with fresh random salts, a random secret key and a random
    /// verifier, writes the length-prefixed encrypted segments to outputStream, then records the
    /// HMAC and the password-wrapped verifier and key. outputStream must be seekable, because it is
    /// rewound for the HMAC.
    /// </summary>
    private static AgileEncryptionInfo EncryptPackage(Stream stream, string password, Stream outputStream)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (outputStream is null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        var encryptionInfo = AgileEncryptionInfo.GetDefault();
        var passwordKeyEncryptor = encryptionInfo.PasswordKeyEncryptor;
        var keyData = encryptionInfo.EncryptionDescriptor.KeyData;

        // Random verifier input of salt size; its hash becomes the verifier value, and both are
        // later encrypted under password-derived keys so that decryption can test a password
        // without touching the package.
        var hashedVerifierStream = new byte[passwordKeyEncryptor.SaltSize];
        // The package key is KeyBits / 8 bytes, e.g. 256 bits gives a 32-byte key.
        var secretKey = new byte[keyData.KeyBits / 8];

        passwordKeyEncryptor.SaltValue = new byte[passwordKeyEncryptor.SaltSize];
        rng.GetBytes(passwordKeyEncryptor.SaltValue);
        keyData.SaltValue = new byte[keyData.SaltSize];
        rng.GetBytes(keyData.SaltValue);

        rng.GetBytes(hashedVerifierStream);
        rng.GetBytes(secretKey);

        byte[] hashedVerifier;
        using (var hashingAlgo = EncryptionExtensions.GetHashingProvider(passwordKeyEncryptor.HashAlgorithm))
        {
            hashedVerifier = hashingAlgo.ComputeHash(hashedVerifierStream);
        }

        // This must run after the encryptor salt is set above, because the derivation hashes
        // SaltValue first.
        var keyEncryptionKey = GetEncryptionKeyStub(passwordKeyEncryptor, password, passwordKeyEncryptor.SpinCount);

        var fullEncryptionKey = GetFullEncryptionKey(passwordKeyEncryptor, keyEncryptionKey, _keyValueBlockKey);
        using (var binaryWriter = new BinaryWriter(outputStream, Encoding.Unicode, true))
        {
            // An 8-byte count of the plaintext bytes precedes the segments; decryption uses it to
            // drop padding from the last segment. leaveOpen is true so disposing the writer keeps
            // outputStream open.
            binaryWriter.Write((ulong)(stream.Length - stream.Position));
        }


        var blockKey = 0U;
        while (stream.Position < stream.Length)
        {
            // Each segment is at most 4096 bytes; for 10000 remaining bytes the loop reads 4096,
            // 4096 and 1808.
            var rawData = new byte[stream.Length - stream.Position > _encryptedDataSegmentSize ? _encryptedDataSegmentSize : stream.Length - stream.Position];
            stream.Read(rawData, 0, rawData.Length);

            // Every segment gets its own IV, hashed from the key salt and the BitConverter bytes
            // of the segment index, so the same index must be used when decrypting.
            var initializationVector = GetInitializationVector(keyData, keyData.SaltValue, BitConverter.GetBytes(blockKey));

            var encryptedPackageSegment = EncryptData(keyData, rawData, secretKey, initializationVector);
            outputStream.Write(encryptedPackageSegment, 0, encryptedPackageSegment.Length);

            blockKey++;
        }

        // Rewinding makes the HMAC cover the length prefix plus every encrypted segment, the same
        // bytes ValidateDataIntegrity hashes.
        outputStream.Seek(0, SeekOrigin.Begin);
        encryptionInfo.EncryptionDescriptor.DataIntegrity = GenerateDataIntegrity(outputStream, keyData, secretKey);
        passwordKeyEncryptor.EncryptedVerifierHashInput = EncryptEncryptionKey(passwordKeyEncryptor, hashedVerifierStream, keyEncryptionKey, _verifierHashInputBlockKey);
        passwordKeyEncryptor.EncryptedVerifierHashValue = EncryptEncryptionKey(passwordKeyEncryptor, hashedVerifier, keyEncryptionKey, _verifierHashValueBlockKey);
        // The package key is wrapped with the encryptor salt as IV and a key derived from the
        // password stub and the key-value block key; DecryptPackage unwraps it with the same block
        // key.
        passwordKeyEncryptor.EncryptedKeyValue = EncryptData(passwordKeyEncryptor, secretKey, fullEncryptionKey, passwordKeyEncryptor.SaltValue);

        return encryptionInfo;

    }

    /// <summary>
    /// Only the agile info type is handled; any other type raises NotSupportedException.
    /// </summary>
    private static void DecryptPackage(Stream stream, EncryptionInfo encryptionInfo, string password, Stream outputStream)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (encryptionInfo is null)
        {
            throw new ArgumentNullException(nameof(encryptionInfo));
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (outputStream is null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        switch (encryptionInfo.EncryptionInfoType)
        {
            case EncryptionInfoType.Agile:
                DecryptPackage(stream, encryptionInfo as AgileEncryptionInfo, password, outputStream);
                break;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Steps run in a fixed order: derive the password stub, check it against the verifier, unwrap
    /// the package key, check the HMAC, then decrypt. A wrong password raises ArgumentException and
    /// a failed HMAC raises FileFormatException.
    /// </summary>
    private static void DecryptPackage(Stream stream, AgileEncryptionInfo encryptionInfo, string password, Stream outputStream)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (encryptionInfo is null)
        {
            throw new ArgumentNullException(nameof(encryptionInfo));
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentNullException(nameof(password));
        }

        if (outputStream is null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        var passwordKeyEncryptor = encryptionInfo.PasswordKeyEncryptor;
        var keyData = encryptionInfo.EncryptionDescriptor.KeyData;
        var keyEncryptionKey = GetEncryptionKeyStub(passwordKeyEncryptor, password, passwordKeyEncryptor.SpinCount);

        if (!ValidatePassword(passwordKeyEncryptor, keyEncryptionKey))
        {
            throw new ArgumentException(Properties.UiPath_Excel.IncorrectPassword);
        }

        var key = DecryptEncryptionKey(passwordKeyEncryptor, passwordKeyEncryptor.EncryptedKeyValue, keyEncryptionKey, _keyValueBlockKey);

        // The HMAC check reads the stream to its end, so the stream is rewound afterwards before
        // reading the length prefix.
        if (!ValidateDataIntegrity(stream, encryptionInfo.EncryptionDescriptor.DataIntegrity, keyData, key))
        {
            throw new FileFormatException();
        }

        stream.Seek(0, SeekOrigin.Begin);
        ulong outputLength;
        using (var binaryReader = new BinaryReader(stream, Encoding.UTF8, true))
        {
            // This length, not the stream length, bounds the output; bytes beyond it in the last
            // segment are padding.
            outputLength = binaryReader.ReadUInt64();
        }

        var blockKey = 0U;
        ulong processedBytes = 0;
        while (stream.Position < stream.Length)
        {
            // Tracing a 10000-byte package whose last segment was padded to 1808 bytes: segments
            // of 4096, 4096 and 1808 are read, and the last write is min(1808, 10000 - 8192) =
            // 1808 bytes; with more padding the minimum trims it.
            var segmentLength = stream.Length - stream.Position > _encryptedDataSegmentSize ? _encryptedDataSegmentSize : (ulong)(stream.Length - stream.Position);
            var bytesToWrite = (int)Math.Min(segmentLength, outputLength - processedBytes);
            var encryptedData = new byte[segmentLength];
            stream.Read(encryptedData, 0, encryptedData.Length);
            var initializationVector = GetInitializationVector(keyData, keyData.SaltValue, BitConverter.GetBytes(blockKey));

            var rawData = DecryptData(keyData, encryptedData, key, initializationVector);
            outputStream.Write(rawData, 0, bytesToWrite);

            blockKey++;
            // processedBytes counts whole segments, padding included, which only affects the final
            // minimum above.
            processedBytes += segmentLength;
        }
    }

    /// <summary>
    /// Configures the cipher from the options (BlockSize is stored in bytes, hence the
    /// multiplication by 8) and encrypts raw by reading it through a CryptoStream. Zero padding is
    /// used, so decryption keeps the padding and callers must trim it.
    /// </summary>
    private static byte[] EncryptData(IEncryptionOptions encryptionOptions, byte[] raw, byte[] key, byte[] iv)
    {
        if (encryptionOptions is null)
        {
            throw new ArgumentNullException(nameof(encryptionOptions));
        }

        if (raw is null)
        {
            throw new ArgumentNullException(nameof(raw));
        }

        if (key is null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        if (iv is null)
        {
            throw new ArgumentNullException(nameof(iv));
        }

        byte[] encrypted;
        using (var encryptionAlgo = EncryptionExtensions.GetEncryptionProvider(encryptionOptions.CipherAlgorithm))
        {
            encryptionAlgo.BlockSize = Convert.ToInt32(encryptionOptions.BlockSize) * 8;
            encryptionAlgo.KeySize = Convert.ToInt32(encryptionOptions.KeyBits);
            encryptionAlgo.Mode = EncryptionExtensions.GetCipherMode(encryptionOptions.CipherChaining);
            encryptionAlgo.Padding = PaddingMode.Zeros;

            using var encryptor = encryptionAlgo.CreateEncryptor(key, iv);
            using var msEncrypt = new MemoryStream(raw);
            using var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Read);
            using var srEncrypt = new MemoryStream();

            csEncrypt.CopyTo(srEncrypt);
            encrypted = srEncrypt.ToArray();
        }
        // Extends the result to the next multiple of BlockSize with the data padding value; e.g.
        // 20 bytes with a 16-byte block get 12 bytes added to make 32.
        var encryptedDataPaddingLength = encrypted.Length % encryptionOptions.BlockSize;
        if (encryptedDataPaddingLength != 0)
        {
            var paddingLength = encryptionOptions.BlockSize - encryptedDataPaddingLength;
            var paddedEncrypted = new byte[encrypted.Length + paddingLength];

            Buffer.BlockCopy(encrypted, 0, paddedEncrypted, 0, encrypted.Length);
            for (int i = encrypted.Length; i < paddedEncrypted.Length; i++)
            {
                paddedEncrypted[i] = _encryptedDataPaddingValue;
            }

            encrypted = paddedEncrypted;
        }

        return encrypted;
    }

    /// <summary>
    /// Mirrors EncryptData with the same cipher settings. Zero padding is not stripped, so the
    /// result has the ciphertext length; DecryptPackage trims by the stored length and
    /// ValidatePassword pads its own hash to match.
    /// </summary>
    private static byte[] DecryptData(IEncryptionOptions encryptionOptions, byte[] encrypted, byte[] key, byte[] iv)
    {
        if (encryptionOptions is null)
        {
            throw new ArgumentNullException(nameof(encryptionOptions));
        }

        if (encrypted is null)
        {
            throw new ArgumentNullException(nameof(encrypted));
        }

        if (key is null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        if (iv is null)
        {
            throw new ArgumentNullException(nameof(iv));
        }

        byte[] decrypted;
        using (var encryptionAlgo = EncryptionExtensions.GetEncryptionProvider(encryptionOptions.CipherAlgorithm))
        {
            encryptionAlgo.BlockSize = Convert.ToInt32(encryptionOptions.BlockSize) * 8;
            encryptionAlgo.KeySize = Convert.ToInt32(encryptionOptions.KeyBits);
            encryptionAlgo.Mode = EncryptionExtensions.GetCipherMode(encryptionOptions.CipherChaining);
            encryptionAlgo.Padding = PaddingMode.Zeros;

            using var decryptor = encryptionAlgo.CreateDecryptor(key, iv);
            using var msDecrypt = new MemoryStream(encrypted);
            using var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);

            decrypted = csDecrypt.ReadToEnd(1024);
        }

        return decrypted;
    }

    /// <summary>
    /// Wraps key under a key derived from the password stub and blockKey, using the options salt
    /// value itself as IV.
    /// </summary>
    private static byte[] EncryptEncryptionKey(IEncryptionOptions encryptionOptions, byte[] key, byte[] encryptionKeyStub, byte[] blockKey)
    {
        var fullKey = GetFullEncryptionKey(encryptionOptions, encryptionKeyStub, blockKey);
        return EncryptData(encryptionOptions, key, fullKey, encryptionOptions.SaltValue);
    }

    /// <summary>
    /// Inverse of EncryptEncryptionKey; the same blockKey and salt must be used as when wrapping.
    /// </summary>
    private static byte[] DecryptEncryptionKey(IEncryptionOptions encryptionOptions, byte[] encryptedKey, byte[] encryptionKeyStub, byte[] blockKey)
    {
        var fullKey = GetFullEncryptionKey(encryptionOptions, encryptionKeyStub, blockKey);
        return DecryptData(encryptionOptions, encryptedKey, fullKey, encryptionOptions.SaltValue);
    }

    /// <summary>
    /// Hashes salt followed by the UTF-16LE password, then hashes spinCount more times, each time
    /// prefixing the 4-byte iteration index to the previous hash. With spinCount 3 the hash runs
    /// four times; with 0 it runs once.
    /// </summary>
    private static byte[] GetEncryptionKeyStub(IEncryptionOptions encryptionOptions, string password, uint spinCount)
    {
        if (encryptionOptions is null)
        {
            throw new ArgumentNullException(nameof(encryptionOptions));
        }

        if (string.IsNullOrWhiteSpace(password))
        {
            throw new ArgumentNullException(nameof(password));
        }

        var encryptionKeyStub = ConcatenateByteArrays(encryptionOptions.SaltValue, Encoding.Unicode.GetBytes(password));
        using (var hashingAlgo = EncryptionExtensions.GetHashingProvider(encryptionOptions.HashAlgorithm))
        {
            encryptionKeyStub = hashingAlgo.ComputeHash(encryptionKeyStub);
            for (var itr = 0U; itr < spinCount; itr++)
            {
                encryptionKeyStub = hashingAlgo.ComputeHash(ConcatenateByteArrays(BitConverter.GetBytes(itr), encryptionKeyStub));
            }
        }


        return encryptionKeyStub;
    }

    /// <summary>
    /// Hashes the stub followed by blockKey and fits the hash to KeyBits / 8 bytes: a 64-byte hash
    /// for a 256-bit key keeps its first 32 bytes, while a 20-byte hash for a 32-byte key leaves
    /// the last 12 bytes at the key padding value.
    /// </summary>
    private static byte[] GetFullEncryptionKey(IEncryptionOptions encryptionOptions, byte[] encryptionKeyStub, byte[] blockKey)
    {
        if (encryptionOptions is null)
        {
            throw new ArgumentNullException(nameof(encryptionOptions));
        }

        if (encryptionKeyStub is null)
        {
            throw new ArgumentNullException(nameof(encryptionKeyStub));
        }

        if (blockKey is null)
        {
            throw new ArgumentNullException(nameof(blockKey));
        }

        var encryptionKey = new byte[encryptionOptions.KeyBits / 8];
        var buffer = ConcatenateByteArrays(encryptionKeyStub, blockKey);

        for (var i = 0; i < encryptionKey.Length; i++)
        {
            encryptionKey[i] = _encryptionKeyPaddingValue;
        }

        using (var hashingAlgo = EncryptionExtensions.GetHashingProvider(encryptionOptions.HashAlgorithm))
        {
            buffer = hashingAlgo.ComputeHash(buffer);
        }

        Buffer.BlockCopy(buffer, 0, encryptionKey, 0, Math.Min(encryptionKey.Length, buffer.Length));

        return encryptionKey;
    }

    /// <summary>
    /// Builds a BlockSize-byte IV: with a blockKey it uses the hash of salt plus blockKey, without
    /// one it uses the salt itself, then truncates to the block size or leaves the tail at the
    /// padding value. A 16-byte block taken from a 64-byte hash keeps its first 16 bytes.
    /// </summary>
    private static byte[] GetInitializationVector(IEncryptionOptions encryptionOptions, byte[] keySalt, byte[] blockKey)
    {
        if (encryptionOptions is null)
        {
            throw new ArgumentNullException(nameof(encryptionOptions));
        }

        if (keySalt is null)
        {
            throw new ArgumentNullException(nameof(keySalt));
        }

        var initializationVector = new byte[encryptionOptions.BlockSize];
        var buffer = keySalt;

        for (var i = 0; i < initializationVector.Length; i++)
        {
            initializationVector[i] = _encryptionKeyPaddingValue;
        }

        if (blockKey is not null)
        {
            buffer = ConcatenateByteArrays(keySalt, blockKey);
            using (var hashingAlgo = EncryptionExtensions.GetHashingProvider(encryptionOptions.HashAlgorithm))
            {
                buffer = hashingAlgo.ComputeHash(buffer);
            }
        }

        Buffer.BlockCopy(buffer, 0, initializationVector, 0, Math.Min(initializationVector.Length, buffer.Length));

        return initializationVector;
    }

    /// <summary>
    /// Decrypts the stored verifier input and hash with the password stub, hashes the input again
    /// and compares. The decrypted hash keeps its block padding, e.g. 32 bytes for a 20-byte hash,
    /// so the computed hash is zero-extended to that length first.
    /// </summary>
    private static bool ValidatePassword(XmlSchemas.CT_PasswordKeyEncryptor passwordKeyEncryptor, byte[] encryptionKeyStub)
    {
        if (passwordKeyEncryptor is null)
        {
            throw new ArgumentNullException(nameof(passwordKeyEncryptor));
        }

        if (encryptionKeyStub is null)
        {
            throw new ArgumentNullException(nameof(encryptionKeyStub));
        }

        var verifierHashInput = DecryptEncryptionKey(passwordKeyEncryptor, passwordKeyEncryptor.EncryptedVerifierHashInput, encryptionKeyStub, _verifierHashInputBlockKey);
        var verifierHashValue = DecryptEncryptionKey(passwordKeyEncryptor, passwordKeyEncryptor.EncryptedVerifierHashValue, encryptionKeyStub, _verifierHashValueBlockKey);
        byte[] calculatedHashValue;

        using (var hashingAlgo = EncryptionExtensions.GetHashingProvider(passwordKeyEncryptor.HashAlgorithm))
        {
            calculatedHashValue = hashingAlgo.ComputeHash(verifierHashInput);
        }

        if (calculatedHashValue.Length < verifierHashValue.Length)
        {
            var paddedLength = verifierHashValue.Length - calculatedHashValue.Length;
            calculatedHashValue = ConcatenateByteArrays(calculatedHashValue, Enumerable.Repeat((byte)0, paddedLength).ToArray());
        }

        return calculatedHashValue.SequenceEqual(verifierHashValue);
    }

    /// <summary>
    /// Creates a random 64-byte HMAC key, computes the HMAC of stream from its current position to
    /// its end, and stores both key and HMAC encrypted under the package key, each with its own IV
    /// from the key salt and a distinct block key.
    /// </summary>
    private static XmlSchemas.CT_DataIntegrity GenerateDataIntegrity(Stream stream, IEncryptionOptions encryptionOptions, byte[] keyValue)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (encryptionOptions is null)
        {
            throw new ArgumentNullException(nameof(encryptionOptions));
        }

        if (keyValue is null)
        {
            throw new ArgumentNullException(nameof(keyValue));
        }

        var dataIntegrity = new XmlSchemas.CT_DataIntegrity();
        var HmacKey = new byte[64];
        rng.GetBytes(HmacKey);

        var initializationVector = GetInitializationVector(encryptionOptions, encryptionOptions.SaltValue, _hmacKeyBlockKey);
        dataIntegrity.EncryptedHmacKey = EncryptData(encryptionOptions, HmacKey, keyValue, initializationVector);

        byte[] hmacKeyValue;
        using (var hmacAlgo = EncryptionExtensions.GetHmacProvider(encryptionOptions.HashAlgorithm))
        {
            hmacAlgo.Key = HmacKey;
            // The caller rewinds the stream first, so this covers the whole encrypted package
            // stream.
            hmacKeyValue = hmacAlgo.ComputeHash(stream);
        }

        initializationVector = GetInitializationVector(encryptionOptions, encryptionOptions.SaltValue, _hmacValueBlockKey);
        dataIntegrity.EncryptedHmacValue = EncryptData(encryptionOptions, hmacKeyValue, keyValue, initializationVector);

        return dataIntegrity;
    }

    /// <summary>
    /// Mirrors GenerateDataIntegrity: decrypts the stored HMAC key and value, recomputes the HMAC
    /// over dataStream from its current position, and compares after zero-extending the computed
    /// HMAC to the padded length of the decrypted value.
    /// </summary>
    private static bool ValidateDataIntegrity(Stream dataStream, XmlSchemas.CT_DataIntegrity dataIntegrity, IEncryptionOptions encryptionOptions, byte[] intermediateKey)
    {
        if (dataStream is null)
        {
            throw new ArgumentNullException(nameof(dataStream));
        }

        if (dataIntegrity is null)
        {
            throw new ArgumentNullException(nameof(dataIntegrity));
        }

        if (encryptionOptions is null)
        {
            throw new ArgumentNullException(nameof(encryptionOptions));
        }

        if (intermediateKey is null)
        {
            throw new ArgumentNullException(nameof(intermediateKey));
        }

        var initializationVector = GetInitializationVector(encryptionOptions, encryptionOptions.SaltValue, _hmacKeyBlockKey);
        var HmacKey = DecryptData(encryptionOptions, dataIntegrity.EncryptedHmacKey, intermediateKey, initializationVector);
        initializationVector = GetInitializationVector(encryptionOptions, encryptionOptions.SaltValue, _hmacValueBlockKey);
        var HmacValue = DecryptData(encryptionOptions, dataIntegrity.EncryptedHmacValue, intermediateKey, initializationVector);

        byte[] calculatedHmac;
        using (var hmacAlgo = EncryptionExtensions.GetHmacProvider(encryptionOptions.HashAlgorithm))
        {
            hmacAlgo.Key = HmacKey;
            calculatedHmac = hmacAlgo.ComputeHash(dataStream);
        }

        if (calculatedHmac.Length < HmacValue.Length)
        {
            var paddedLength = HmacValue.Length - calculatedHmac.Length;
            calculatedHmac = ConcatenateByteArrays(calculatedHmac, Enumerable.Repeat((byte)0, paddedLength).ToArray());
        }

        return calculatedHmac.SequenceEqual(HmacValue);
    }

    /// <summary>
    /// Neither array may be null; the result is left followed by right.
    /// </summary>
    private static byte[] ConcatenateByteArrays(byte[] left, byte[] right)
    {
        var result = new byte[left.Length + right.Length];
        Buffer.BlockCopy(left, 0, result, 0, left.Length);
        Buffer.BlockCopy(right, 0, result, left.Length, right.Length);
        return result;
    }

    /// <summary>
    /// Fills key and IV bytes that the hash output does not cover.
    /// </summary>
    private const byte _encryptionKeyPaddingValue = 0x36;
    /// <summary>
    /// Filler that EncryptData appends to reach a block multiple.
    /// </summary>
    private const byte _encryptedDataPaddingValue = 0x00;
    /// <summary>
    /// Plaintext segment size; each segment is encrypted on its own with an IV from its index, so
    /// changing this breaks reading files written with another size.
    /// </summary>
    private const uint _encryptedDataSegmentSize = 4096;

    /// <summary>
    /// Stream names that EncryptFile writes and DecryptFile opens; both sides must agree.
    /// </summary>
    private static readonly string _encryptionInfoStreamName = "EncryptionInfo";
    private static readonly string _encryptedPackageStreamName = "EncryptedPackage";

    /// <summary>
    /// Fixed block keys mixed into key and IV derivation; each one belongs to a single item, and
    /// wrapping and unwrapping that item must use the same one.
    /// </summary>
    private static readonly byte[] _verifierHashInputBlockKey = new byte[] { 0xFE, 0xA7, 0xD2, 0x76, 0x3B, 0x4B, 0x9E, 0x79 };
    private static readonly byte[] _verifierHashValueBlockKey = new byte[] { 0xD7, 0xAA, 0x0F, 0x6D, 0x30, 0x61, 0x34, 0x4E };
    private static readonly byte[] _keyValueBlockKey = new byte[] { 0x14, 0x6E, 0x0B, 0xE7, 0xAB, 0xAC, 0xD0, 0xD6 };
    private static readonly byte[] _hmacKeyBlockKey = new byte[] { 0x5F, 0xB2, 0xAD, 0x01, 0x0C, 0xB9, 0xE1, 0xF6 };
    private static readonly byte[] _hmacValueBlockKey = new byte[] { 0xA0, 0x67, 0x7F, 0x02, 0xB2, 0x2C, 0x84, 0x33 };

    /// <summary>
    /// One shared generator supplies every salt, package key, verifier input and HMAC key.
    /// </summary>
    private static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();
}
