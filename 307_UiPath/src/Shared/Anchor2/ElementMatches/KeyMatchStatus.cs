/*
 * Match states for a key: no matches, ok, duplicate or false match.
 */
namespace UiPath.Shared.Anchor2.ElementMatches
{
    internal enum KeyMatchStatus
    {
        NoMatches,
        Ok,
        Duplicate,
        FalseMatch
    }
}
