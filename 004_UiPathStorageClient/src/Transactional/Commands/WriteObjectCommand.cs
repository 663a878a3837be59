/*
 * Writes a stream to a storage location as one step of a transaction, using the stream and
 * location set through the fluent With methods. Commit and rollback are no-ops, so a written
 * object is kept even after the transaction rolls back.
 */
using System.IO;
using System.Threading.Tasks;

namespace UiPath.Storage.Client.Transactional.Commands
{
    public class WriteObjectCommand : TransactionCommand
    {
        private const string WriteObjectCommandAsString = "WriteObject";

        /// <summary>
        /// Only a reference is held here; it is handed on when ExecuteAsync runs, so the caller
        /// must keep the stream open and positioned until then.
        /// </summary>
        private Stream _sourceStream;
        private StorageLocation _storageLocation;

        public WriteObjectCommand(IStorageClient storageClient) : base(storageClient)
        {
            Type = WriteObjectCommandAsString;
        }

        public WriteObjectCommand WithSourceStream(Stream stream)
        {
            _sourceStream = stream;
            return this;
        }

        public WriteObjectCommand WithStorageLocation(StorageLocation storageLocation)
        {
            _storageLocation = storageLocation;
            return this;
        }

        public override Task CommitAsync() => Task.CompletedTask;

        public override Task RollbackAsync() => Task.CompletedTask;

        public override Task ExecuteAsync() =>
            StorageClient.SafeWriteObjectAsync(_storageLocation, _sourceStream, CancellationToken);

        public override string ToString() => $"{Type} " +
                                             $"[location = {_storageLocation}]";
    }
}
