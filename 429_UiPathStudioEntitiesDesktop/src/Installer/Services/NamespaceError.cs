/*
 * Outcomes of namespace validation: success, empty input, or a malformed identifier.
 */
namespace UiPath.Studio.Entities.Desktop.Installer.Services;

public enum NamespaceError
{
    Valid,
    Empty,
    InvalidIdentifier,
}
