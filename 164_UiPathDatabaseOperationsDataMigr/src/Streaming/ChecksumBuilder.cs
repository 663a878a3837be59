/*
 * Builds an incremental hash over chars and bytes and renders it as an uppercase hex string. Chars
 * are encoded with the configured encoding and passed to HashAlgorithm.TransformBlock. The first
 * read of Checksum runs TransformFinalBlock, caches the result and closes the builder, after which
 * Append throws. The static helpers hash a whole string in one call.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  public class ChecksumBuilder : IDisposable
  {
    private readonly HashAlgorithm _hashHandler;
    private readonly Encoding _encoding;

    private string _checksum;
    private bool _isDisposed;
    private bool _isClosed;

    public ChecksumBuilder() : this(DefaultValues.Hashing.HashingAlgorithmName, DefaultValues.Encoding)
    {
    }

    public ChecksumBuilder(string hashAlgorithmName, Encoding encoding)
    {
      // Throws NotSupportedException when DefaultValues.Hashing.Create yields null for the given
      // name.
      _hashHandler = DefaultValues.Hashing.Create(hashAlgorithmName)
        ?? throw new NotSupportedException("Hashing algorithm is not supported");
      _encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));

      _isDisposed = false;
      _isClosed = false;
    }

    /// <summary>
    /// A null string becomes a null array, which the overloads below reject with
    /// ArgumentNullException.
    /// </summary>
    public void Append(string block)
    {
      Append(block?.ToCharArray());
    }

    public void Append(char[] block, int offset = 0)
    {
      Append(block, offset, block?.Length ?? 0);
    }

    public void Append(char[] block, int offset, int count)
    {
      CheckIfDisposed();
      CheckIfClosed();

      if (block is null)
      {
        throw new ArgumentNullException(nameof(block));
      }

      if (offset < 0 || count < 0)
      {
        throw new ArgumentException("Offset and count must not contain a negative number");
      }

      // Rejects a range running past the end. For example, length 10 with offset 8 and count 3
      // throws, as does any offset beyond the length.
      if (block.Length - offset < count)
      {
        throw new ArgumentOutOfRangeException();
      }

      var bytes = _encoding.GetBytes(block, offset, count);
      Append(bytes);
    }

    public void Append(byte[] block, int offset = 0)
    {
      Append(block, offset, block?.Length ?? 0);
    }

    public void Append(byte[] block, int offset, int count)
    {
      CheckIfDisposed();
      CheckIfClosed();

      if (block is null)
      {
        throw new ArgumentNullException(nameof(block));
      }

      if (offset < 0 || count < 0)
      {
        throw new ArgumentException("Offset and count must not contain a negative number");
      }

      if (block.Length - offset < count)
      {
        throw new ArgumentOutOfRangeException();
      }

      // A null output buffer means the input is only hashed and not copied anywhere.
      _hashHandler.TransformBlock(block, offset, count, null, 0);
    }

    public string Checksum
    {
      get
      {
        CheckIfDisposed();
        // Computed once and cached, so repeated reads return the same string even though the hash
        // cannot be finalized twice.
        return _checksum ??= GetChecksum();
      }
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }

      _isDisposed = true;
      _hashHandler?.Dispose();
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Finalizes with an empty last block, then marks the builder closed.
    /// </summary>
    private string GetChecksum()
    {
      _hashHandler.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
      var toChecksum = ToChecksum(_hashHandler.Hash);
      _isClosed = true;
      return toChecksum;
    }

    private void CheckIfDisposed()
    {
      if (_isDisposed)
      {
        throw new ObjectDisposedException(nameof(ChecksumBuilder));
      }
    }

    private void CheckIfClosed()
    {
      if (_isClosed)
      {
        throw new InvalidOperationException("Final block was produced and no more blocks can be added.");
      }
    }

    public static string GenerateChecksum(string source)
    {
      return GenerateChecksum(source, DefaultValues.HashAlgorithm, DefaultValues.Encoding);
    }

    public static string GenerateChecksum(string source, HashAlgorithm hashAlgorithm, Encoding encoding)
    {
      // Null or empty input gives an empty string rather than the hash of zero bytes.
      if (string.IsNullOrEmpty(source))
      {
        return string.Empty;
      }

      return ToChecksum(hashAlgorithm.ComputeHash(encoding.GetBytes(source)));
    }

    /// <summary>
    /// Each byte is formatted with "X" and no padding: 0x0A gives "A" and 0xFF gives "FF", so the
    /// bytes {0x0A, 0xFF} produce "AFF".
    /// </summary>
    public static string ToChecksum(byte[] source)
    {
      return source.Aggregate(new StringBuilder(), (builder, next) => builder.Append(next.ToString("X", CultureInfo.InvariantCulture))).ToString();
    }
  }
}
