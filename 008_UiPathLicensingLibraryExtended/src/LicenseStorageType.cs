/*
 * Selects where license data is saved: per user, per machine, or temporary.
 */
namespace UiPath.Licensing.Library.Extended;

public enum LicenseStorageType
{
    User,
    Machine,
    Temporary
}
