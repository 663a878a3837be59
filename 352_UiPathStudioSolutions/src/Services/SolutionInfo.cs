/*
 * Tags recent-document entries so they report the "Solution" document type.
 */
using UiPath.Studio.Contracts.Recents;

namespace UiPath.Studio.Solutions.Services {
    public sealed class SolutionInfo: IDocumentInfoTag {
        public const string SolutionDocumentType = "Solution";

        public string DocumentType => SolutionDocumentType;
    }
}
