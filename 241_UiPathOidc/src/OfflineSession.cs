namespace UiPath.Oidc;

/// <summary>
/// A session in the form that the offline session store persists and loads again.
/// </summary>
internal sealed class OfflineSession
{
}
