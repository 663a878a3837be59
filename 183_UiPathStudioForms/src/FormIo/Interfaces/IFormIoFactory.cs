using UiPath.Studio.Contracts;

namespace UiPath.Studio.Forms.FormIo.Interfaces;

/// <summary>
/// Creates form documents; the forms designer implements it.
/// </summary>
public interface IFormIoFactory
{
    /// <summary>The kind of file the form documents are saved as.</summary>
    PersistenceOptions GetOpenOptions();
}
