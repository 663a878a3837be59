using UiPath.Studio.Contracts;

namespace UiPath.PackageExplorer.Core.Models
{
    /// <summary>
    /// A package feed. Only a user-defined feed that is neither machine-wide nor governed can be
    /// edited.
    /// </summary>
    public sealed class Feed : IFeed
    {
        public Feed(string name, string source, bool isEnabled, bool isTemporary, bool isMachineWide, bool isGoverned,
            bool isUserDefined, ICredential credential)
        {
            Name = name;
            Source = source;
            IsEnabled = isEnabled;
            IsTemporary = isTemporary;
            IsMachineWide = isMachineWide;
            IsGoverned = isGoverned;
            IsUserDefined = isUserDefined;
            Credential = credential;
        }

        public string Name { get; }
        public string Source { get; }
        public bool IsEnabled { get; set; }
        public bool IsTemporary { get; }
        public bool IsMachineWide { get; }
        public bool IsGoverned { get; }
        public bool IsEditable => IsUserDefined && !IsMachineWide && !IsGoverned;
        public bool IsUserDefined { get; }
        public ICredential Credential { get; }
    }
}
