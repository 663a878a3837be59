using System;
using System.IO;
using OpenMcdf;

namespace UiPath.Excel.OLE
{
    /// <summary>
    /// A storage (folder) of an OLE compound file. Disposing a storage releases only this handle;
    /// the file is written when its <see cref="OleFile"/> is disposed.
    /// </summary>
    internal class OleStorage : IDisposable
    {
        private readonly Storage _storage;

        internal OleStorage(Storage storage)
        {
            _storage = storage;
        }

        public OleStorage CreateStorage(string name) => new OleStorage(_storage.CreateStorage(name));

        public OleStream CreateStream(string name) => OleStream.Create(() => _storage.CreateStream(name));

        /// <summary>
        /// The access mode is the one the file was opened with; a missing storage throws
        /// FileNotFoundException.
        /// </summary>
        public OleStorage OpenStorage(string name, STGM access) => new OleStorage(Open(() => _storage.OpenStorage(name), name));

        public OleStream OpenStream(string name, STGM access) => OleStream.Open(Open(() => _storage.OpenStream(name), name), () => _storage.OpenStream(name));

        private static T Open<T>(Func<T> open, string name)
        {
            try
            {
                return open();
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new FileNotFoundException(ex.Message, name, ex);
            }
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// The root storage of an OLE compound file on disk.
    /// </summary>
    internal sealed class OleFile : OleStorage
    {
        private readonly RootStorage _root;

        internal OleFile(RootStorage root) : base(root)
        {
            _root = root;
        }

        public override void Dispose()
        {
            if (_root.CanCommit)
            {
                _root.Commit();
            }
            _root.Dispose();
        }
    }
}
