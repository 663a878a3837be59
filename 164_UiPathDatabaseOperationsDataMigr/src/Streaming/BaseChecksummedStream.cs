/*
 * Base for read-only streams that hash the bytes they deliver. PerformPostReadActions feeds each
 * given range into a ChecksumBuilder, and Checksum exposes the hash only after EndReached is set.
 * Reset swaps in a fresh builder, so a restarted read is hashed from scratch.
 */
using System;
using System.Text;

namespace UiPath.DatabaseOperations.DataMigration.Streaming
{
  public abstract class BaseChecksummedStream : BaseReadonlyStream
  {
    private readonly string _hashAlgorithmName;
    private readonly Encoding _encoding;
    private ChecksumBuilder _builder;

    protected BaseChecksummedStream() : this(DefaultValues.Hashing.HashingAlgorithmName, DefaultValues.Encoding)
    {
    }

    protected BaseChecksummedStream(string hashAlgorithmName, Encoding encoding)
    {
      _hashAlgorithmName = hashAlgorithmName;
      _encoding = encoding;
      _builder = new ChecksumBuilder(hashAlgorithmName, encoding);
    }

    /// <summary>
    /// Throws until the stream is fully consumed. Reading it finalizes and closes the builder, so
    /// no further bytes can be appended after that.
    /// </summary>
    public string Checksum
    {
      get
      {
        CheckIfDisposed();

        if (!EndReached)
        {
          throw new InvalidOperationException("Checksum is not ready because the stream is not consumed");
        }

        return _builder.Checksum;
      }
    }

    /// <summary>
    /// The algorithm name and encoding are kept in fields so the builder can be rebuilt here with
    /// the same settings.
    /// </summary>
    internal override void Reset(byte[] consumedBytes)
    {
      _builder?.Dispose();
      _builder = new ChecksumBuilder(_hashAlgorithmName, _encoding);
      base.Reset(consumedBytes);
    }

    protected override void PerformPostReadActions(byte[] buffer, int offset, int count)
    {
      CheckIfDisposed();
      _builder.Append(buffer, offset, count);
    }

    protected override void Dispose(bool disposing)
    {
      if (Disposed)
      {
        return;
      }

      if (disposing)
      {
        _builder?.Dispose();
      }

      base.Dispose(disposing);
    }
  }
}
