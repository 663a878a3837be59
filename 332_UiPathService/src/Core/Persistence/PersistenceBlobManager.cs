using System;
using System.IO;
using UiPath.Robot.Core;

namespace UiPath.Service.Core.Persistence
{
    /// <summary>
    /// The files where long-running workflows keep their persisted instances, one per instance id.
    /// </summary>
    public interface IPersistenceBlobManager
    {
        FileStream OpenPersistenceFile(Guid instanceId, bool create);

        void RemovePersistenceFile(Guid instanceId);
    }

    public class PersistenceBlobManager : IPersistenceBlobManager
    {
        private readonly string _folder;

        public PersistenceBlobManager() : this(Path.Combine(UiPath.Shared.Configuration.UserConfiguration.ProductFolderForRoamingUser, "Persistence"))
        {
        }

        public PersistenceBlobManager(string folder) => _folder = folder;

        public FileStream OpenPersistenceFile(Guid instanceId, bool create)
        {
            Directory.CreateDirectory(_folder);
            return new FileStream(GetPath(instanceId), create ? FileMode.Create : FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        public void RemovePersistenceFile(Guid instanceId) => File.Delete(GetPath(instanceId));

        private string GetPath(Guid instanceId) => Path.Combine(_folder, instanceId.ToString("N") + ".bin");
    }
}
