/*
 * Deletes an object in a way that can be undone. ExecuteAsync first copies the object to a backup
 * with a fresh GUID key in the same bucket and content prefix, and only then deletes the original.
 * Commit deletes the backup. Rollback copies the backup back to the original location and then
 * deletes it.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Storage.Client.Transactional.Commands
{
    public class DeleteObjectCommand : TransactionCommand
    {
        private const string DeleteObjectCommandAsString = "DeleteObject";

        private StorageLocation _storageLocation;
        /// <summary>
        /// Stays null until ExecuteAsync has built it, which is how commit and rollback tell
        /// whether a backup exists.
        /// </summary>
        private StorageLocation _backupLocation;

        public DeleteObjectCommand(IStorageClient storageClient) : base(storageClient)
        {
            Type = DeleteObjectCommandAsString;
        }

        public DeleteObjectCommand WithStorageLocation(StorageLocation storageLocation)
        {
            _storageLocation = storageLocation;
            return this;
        }

        public override Task CommitAsync()
        {
            return _backupLocation != null
                ? StorageClient.DeleteObjectAsync(_backupLocation, CancellationToken)
                : Task.CompletedTask;
        }

        /// <summary>
        /// The copy back must finish before the backup is deleted, or the only remaining copy of
        /// the object would be lost.
        /// </summary>
        public override async Task RollbackAsync()
        {
            if (_backupLocation != null)
            {
                await StorageClient.CopyObjectAsync(_backupLocation, _storageLocation, CancellationToken).ConfigureAwait(false);
                await StorageClient.DeleteObjectAsync(_backupLocation).ConfigureAwait(false);
            }
        }

        public override async Task ExecuteAsync()
        {
            // Copy the object to a backup object
            var backUpKey = Guid.NewGuid().ToString();
            _backupLocation = new StorageLocation
            {
                Bucket = _storageLocation.Bucket,
                ContentPrefix = _storageLocation.ContentPrefix,
                Key = backUpKey,
            };

            // Copy the original object into the backup.
            await StorageClient.CopyObjectAsync(_storageLocation, _backupLocation, CancellationToken).ConfigureAwait(false);

            // Delete the original object.
            await StorageClient.DeleteObjectAsync(_storageLocation, CancellationToken).ConfigureAwait(false);
        }

        public override string ToString() => $"{Type} [location = {_storageLocation}]";
    }
}
