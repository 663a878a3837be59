using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>A template by its id, and whether users pick it themselves (else the studio uses it on its own).</summary>
    public sealed class TemplateReference : IEquatable<TemplateReference>
    {
        public TemplateReference(string templateId, bool isUserSelectable)
        {
            TemplateId = templateId;
            IsUserSelectable = isUserSelectable;
        }

        public string TemplateId { get; }

        public bool IsUserSelectable { get; }

        public bool Equals(TemplateReference other) =>
            other != null && string.Equals(TemplateId, other.TemplateId, StringComparison.OrdinalIgnoreCase) && IsUserSelectable == other.IsUserSelectable;

        public override bool Equals(object obj) => Equals(obj as TemplateReference);

        public override int GetHashCode() => (TemplateId?.ToUpperInvariant().GetHashCode() ?? 0) * 2 + (IsUserSelectable ? 1 : 0);
    }

    /// <summary>Where a user's template was found: installed with a template package.</summary>
    public enum TemplateSource
    {
        Installed
    }

    /// <summary>Finds the user's templates in folders.</summary>
    public interface ITemplateFolderScan
    {
        /// <summary>Loads the template in the folder, found there from the source given.</summary>
        bool TryLoadUserTemplate(string folderPath, TemplateSource source, out TemplateReference templateReference);

        bool TryLoadUserTemplate(string folderPath, out TemplateReference templateReference);

        /// <summary>Whether the folder holds a template of this kind.</summary>
        bool ContainsTemplate(string folder);
    }
}
