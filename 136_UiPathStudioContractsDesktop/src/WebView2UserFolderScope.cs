using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A browser user data folder that this process holds, through a named mutex, while the scope lives: a
    /// folder already held by another process is passed over for the next free one (WebView, WebView1, ...).
    /// </summary>
    public sealed class WebView2UserFolderScope : IDisposable
    {
        private readonly IMutex _mutex;

        private WebView2UserFolderScope(string folderPath, IMutex mutex)
        {
            FolderPath = folderPath;
            _mutex = mutex;
        }

        public string FolderPath { get; }

        public static WebView2UserFolderScope Create(IMutexFactory mutexFactory, string targetFolder, string folderName)
        {
            for (var index = 0; ; index++)
            {
                var folderPath = Path.Combine(targetFolder, index == 0 ? folderName : folderName + index);
                var createdNew = false;
                var mutex = mutexFactory.Create(false, GetMutexName(folderPath), ref createdNew);
                if (mutex.WaitOne(0))
                {
                    return new WebView2UserFolderScope(folderPath, mutex);
                }

                mutex.Dispose();
            }
        }

        public void Dispose() => _mutex.Dispose();

        /// <summary>A mutex name can't hold a path's separators: the folder is named by a hash of its full path.</summary>
        private static string GetMutexName(string folderPath)
        {
            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(folderPath).ToUpperInvariant()));
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
    }
}
