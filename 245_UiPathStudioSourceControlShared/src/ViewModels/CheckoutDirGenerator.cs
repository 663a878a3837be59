/*
 * Proposes a local checkout folder from a base directory and a repository address, and lets a path
 * the user types override the proposal. SetInitialDirectory must be called first: until the base
 * is non-empty, Update does nothing and returns false. Once the user sets a path, Update stops
 * regenerating it, and Disable pins the current proposal in the same way.
 */
using System;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class CheckoutDirGenerator : ICheckoutDirGenerator
    {
        public CheckoutDirGenerator(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public string CheckOutDir
        {
            // A null user value, including one set back to null, falls back to the generated path.
            get => _userCheckoutDir ?? GeneratedCheckoutDir;
            set => _userCheckoutDir = value;
        }

        private string _initialDirectory = string.Empty;
        /// <summary>
        /// A hook applied to every generated path; by default it returns the path unchanged.
        /// </summary>
        public Func<string, string> Filter { get; set; } = result => result;

        public string GeneratedCheckoutDir { get; private set; } = string.Empty;

        private readonly IFileSystem _fileSystem;

        private string _userCheckoutDir;

        public void Disable() => CheckOutDir = GeneratedCheckoutDir;

        public void SetInitialDirectory(string initialDirectory)
        {
            _initialDirectory = initialDirectory;
            // Resets the proposal to the bare base directory until a repository address produces a
            // name.
            GeneratedCheckoutDir = _initialDirectory;
        }

        public bool Update(string repositoryUri)
        {
            try
            {
                if (_userCheckoutDir == null && !string.IsNullOrEmpty(_initialDirectory))
                {
                    var separators = new[] {'/', System.IO.Path.DirectorySeparatorChar};
                    var uri = repositoryUri?.Trim(separators);
                    string lastKey = null;
                    // When both separators occur past index 0, the later separator in the array
                    // sets lastKey.
                    foreach (var separator in separators)
                    {
                        var lastIndex = uri?.LastIndexOf(separator);
                        if (lastIndex > 0)
                        {
                            lastKey = uri.Substring(lastIndex.Value);
                        }
                    }
                    lastKey = lastKey ?? uri;

                    if (lastKey != null)
                    {
                        var repoName = Uri.UnescapeDataString(lastKey).Trim(separators);
                        // Cuts at the first dot, not the last, so "my.repo.git" becomes "my".
                        int dotIndex = repoName.IndexOf('.');
                        if (dotIndex >= 0)
                        {
                            repoName = repoName.Substring(0, dotIndex);
                        }
                        GeneratedCheckoutDir = Filter(_fileSystem.Path.Combine(_initialDirectory, repoName));
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e);
            }

            return false;
        }
    }
}
