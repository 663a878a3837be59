/*
 * Holds the identity, display name and original-file folder of one template as read-only fields
 * that are set once in the constructor.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    internal class TemplateInfo
    {
        public readonly string FormName;
        public readonly string FormId;
        public readonly bool HasOriginalFiles;
        public readonly string FolderForOriginalFiles;
        public readonly string WarningText;

        public TemplateInfo(string formId, string formName, bool hasOriginalFiles, string folderForOriginalFiles, string warningText)
        {
            // formId and formName go through Check.NotEmpty and the folder through Check.NotNull,
            // while warningText is stored without a check, so it may be null or empty.
            Check.NotEmpty(formId, nameof(formId));
            Check.NotEmpty(formName, nameof(formName));
            Check.NotNull(folderForOriginalFiles, nameof(folderForOriginalFiles));

            FormName = formName;
            FormId = formId;
            HasOriginalFiles = hasOriginalFiles;
            FolderForOriginalFiles = folderForOriginalFiles;
            WarningText = warningText;
        }
    }
}
