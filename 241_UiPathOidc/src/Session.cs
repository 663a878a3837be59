namespace UiPath.Oidc;

/// <summary>
/// A signed-in session, as a transaction's handlers see and replace it.
/// </summary>
internal sealed class Session
{
}
