namespace UiPath.Studio.SourceControl.Contracts.Models
{
    /// <summary>
    /// A revision of the repository: a provider's own id (a commit hash, a changeset number), or
    /// one of the two named revisions, Head (the latest of the repository) and Local (the working
    /// copy), which carry no value and are told apart by reference.
    /// </summary>
    public sealed class Revision
    {
        public static readonly Revision Head = new Revision(null);

        public static readonly Revision Local = new Revision(null);

        private Revision(string value)
        {
            Value = value;
        }

        public string Value { get; }

        /// <summary>
        /// False for a revision without an id, such as the parent of a first commit.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(Value);

        public static Revision FromString(string value) => new Revision(value);
    }
}
