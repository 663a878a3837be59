/*
 * Pairs an item path, fixed at construction, with a revision and an optional description, both of
 * which stay settable afterwards.
 */
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public class RevisionInfo : IRevisionInfo
    {
        public RevisionInfo(string path, Revision revision)
        {
            Path = path;
            Revision = revision;
        }

        public string Description { get; set; }

        public string Path { get; }

        public Revision Revision { get; set; }
    }
}
