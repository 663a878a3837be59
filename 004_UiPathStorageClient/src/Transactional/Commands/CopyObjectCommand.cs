/*
 * Copies an object between two storage locations as one step of a transaction. Both locations are
 * set through the fluent With methods before the transaction runs ExecuteAsync. Commit and
 * rollback do nothing, so a copy that has run stays in place even when the transaction is rolled
 * back.
 */
using System.Threading.Tasks;

namespace UiPath.Storage.Client.Transactional.Commands
{
    public class CopyObjectCommand : TransactionCommand
    {
        private const string CopyObjectCommandAsString = "CopyObject";

        private StorageLocation _oldLocation;
        private StorageLocation _newLocation;

        public CopyObjectCommand(IStorageClient storageClient) : base(storageClient)
        {
            Type = CopyObjectCommandAsString;
        }

        public CopyObjectCommand WithOldLocation(StorageLocation oldLocation)
        {
            _oldLocation = oldLocation;
            return this;
        }

        public CopyObjectCommand WithNewLocation(StorageLocation newLocation)
        {
            _newLocation = newLocation;
            return this;
        }

        public override Task CommitAsync() => Task.CompletedTask;

        public override Task RollbackAsync() => Task.CompletedTask;

        /// <summary>
        /// Both locations must already be set; they are passed on without checks.
        /// </summary>
        public override Task ExecuteAsync() =>
            StorageClient.SafeCopyObjectAsync(_oldLocation, _newLocation, CancellationToken);

        public override string ToString() => $"{Type} [oldLocation = {_oldLocation }" +
                                             $" , newLocation = {_newLocation}]";
    }
}
