/*
 * Thin wrapper over LibGit2Sharp configuration. It builds commit signatures from the repository
 * config, reads and writes typed values at a chosen level, and creates an empty .gitconfig in the
 * user profile folder when none exists. The folder lookup and the file creation go through the
 * injected environment and file system abstractions.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using System;
    using System.IO.Abstractions;

    using Contracts;
    using UiPath.Studio.Shared.Interfaces;

    using Interfaces.Core;

    using LibGit2Sharp;

    public class RepositoryConfig : IRepositoryConfig
    {
        private readonly IEnvironment _environment;
        private readonly IFileSystem _fileSystem;

        public RepositoryConfig(IFileSystem fileSystem, IEnvironment environment)
        {
            _fileSystem = fileSystem;
            _environment = environment;
        }

        public Signature BuildSignature(IRepository repository, DateTimeOffset date)
        {
            // Name and email come from the repository's configuration, and the given date is used
            // as the timestamp.
            return repository.Config.BuildSignature(date);
        }

        public void EnsureGlobalConfig()
        {
            var userfolder = _environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var configFile = _fileSystem.Path.Combine(userfolder, ".gitconfig");

            // An existing file is never touched; only a missing one is created, and it is created
            // empty.
            if (!_fileSystem.File.Exists(configFile))
            {
                _fileSystem.File.WriteAllText(configFile, string.Empty);
            }
        }

        public T GetConfigValue<T>(IRepository repository, string key, ConfigurationLevel level)
        {
            var value = repository.Config.Get<T>(key, level);
            // A key that is not set at that level yields default(T), for example null for string
            // or false for bool, so an unset key looks the same as a stored default.
            return value != null ? value.Value : default(T);
        }

        public void SetConfigValue<T>(IRepository repository, string key, T value, ConfigurationLevel level)
        {
            repository.Config.Set(key, value, level);
        }
    }
}
