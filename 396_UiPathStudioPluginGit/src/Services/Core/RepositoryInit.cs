using System.Collections.Generic;
using LibGit2Sharp;
using LibGit2Sharp.Handlers;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    /// <summary>
    /// Creates, finds and checks repositories through LibGit2Sharp.
    /// </summary>
    public class RepositoryInit : IRepositoryInit
    {
        public string Clone(string sourceUrl, string workdirPath, CloneOptions options) => Repository.Clone(sourceUrl, workdirPath, options);

        /// <summary>
        /// The working directory of the repository that holds the directory (searching upwards),
        /// or null when none does or the repository is bare.
        /// </summary>
        public string GetWorkingDirectory(string directory)
        {
            var repositoryPath = Repository.Discover(directory);
            if (repositoryPath == null)
            {
                return null;
            }

            using (var repository = new Repository(repositoryPath))
            {
                return repository.Info.WorkingDirectory;
            }
        }

        public string Init(string path) => Repository.Init(path);

        public bool IsValid(string path) => Repository.IsValid(path);

        public IEnumerable<Reference> ListRemoteReferences(string url, CredentialsHandler credentialsProvider) => Repository.ListRemoteReferences(url, credentialsProvider);
    }
}
