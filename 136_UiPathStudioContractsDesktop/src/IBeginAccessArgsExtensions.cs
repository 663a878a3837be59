/*
 * Builds end-access arguments from begin-access arguments by copying only the path, so the other
 * fields keep their defaults.
 */
namespace UiPath.Studio.Contracts.Desktop
{
    public static class IBeginAccessArgsExtensions
    {
        public static EndAccessArgs ToEndAccessArgs(this IBeginAccessArgs args)
        {
            return new EndAccessArgs(args.Path);
        }
    }
}
