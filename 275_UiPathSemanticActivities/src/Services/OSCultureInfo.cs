/*
 * Snapshots the current and UI cultures of whichever thread first touches this type, through the
 * static constructor. Those cultures are then served unchanged through a single shared instance,
 * so later thread culture changes are not reflected.
 */
using System.Globalization;
using System.Threading;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

internal class OSCultureInfo : IOSCultureInfo
{
    private CultureInfo _currentCulture;
    private CultureInfo _currentUICulture;

    static OSCultureInfo()
    {
        var cultInfo = new OSCultureInfo();
        cultInfo.EnsureCultureInitialization();
        Instance = cultInfo;
    }

    CultureInfo IOSCultureInfo.CurrentCulture => _currentCulture;
    CultureInfo IOSCultureInfo.CurrentUICulture => _currentUICulture;

    public static IOSCultureInfo Instance { get; }
    /// <summary>
    /// The static properties route through the interface on Instance, which reads the explicitly
    /// implemented members above.
    /// </summary>
    public static CultureInfo CurrentCulture => Instance.CurrentCulture;
    public static CultureInfo CurrentUICulture => Instance.CurrentUICulture;

    private void EnsureCultureInitialization()
    {
        _currentCulture = Thread.CurrentThread.CurrentCulture;
        _currentUICulture = Thread.CurrentThread.CurrentUICulture;
    }
}
