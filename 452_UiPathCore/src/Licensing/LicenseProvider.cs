/*
 * Routes licensing callers to one shared provider object and defines a plain struct for caching
 * license results. Instance returns the same provider on every call, so its initialization state
 * is shared by everyone who uses it.
 */
using UiPath.Core.Nalpeiron;

namespace UiPath.Core.Licensing
{
  /// <summary>
  /// This is a central point to request the license provider.
  /// For now it's set to Nalpeiron but this clas can serve as a base to swap equal implementations for the license
  /// </summary>
  internal class LicenseProvider
  {
    /// <summary>
    /// Get the license provider instance ( current implementation is from Nalpeiron)
    /// All calls for licensing should go through this property
    /// </summary>
    public static ILicenseProvider Instance
    {
      get
      {
        return NalpeironProvider.Licensing;
      }
    }
  }
  #region LicenseData struct
  /// <summary>
  /// Internal structure  used by Robot to cache license information.
  /// </summary>
  internal struct LicenseData
  {
    public LicenseStatus Status;
    public LicenseType   Type;
    public int           DaysLeft;
    public string        Email;
    public string        Code;
    public bool          Activated;
    public bool          InMaintenance;
    public string        DeviceId;
    public bool[]        Permissions;
    public ErrorCode     ErrorCode;
    /// <summary>
    /// Returns every field to its no-license state. Permissions becomes null rather than an empty
    /// array, so code reading it after Reset must handle null.
    /// </summary>
    public void Reset()
    {
      Status          = LicenseStatus.Undetermined;
      Type            = LicenseType.None;
      DaysLeft        = 0;
      Email           = string.Empty;
      Code            = string.Empty;
      Activated       = false;
      InMaintenance   = false;
      DeviceId        = string.Empty;
      Permissions     = null;
      this.ErrorCode  = ErrorCode.Ok;
    }
  }
  #endregion
}
