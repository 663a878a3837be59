// Stand-in for the Subversion client library's status of a working-copy item: only the values that
// part 338 maps.
namespace SharpSvn
{
    public enum SvnStatus
    {
        None,
        NotVersioned,
        Normal,
        Added,
        Missing,
        Deleted,
        Replaced,
        Modified,
        Conflicted,
        Ignored
    }
}
