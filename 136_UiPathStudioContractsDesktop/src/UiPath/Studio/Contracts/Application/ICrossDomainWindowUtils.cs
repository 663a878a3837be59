// The workflow domain's host registers an implementation (part 447) and the object browser's workflow service
// takes a factory of it (part 167); nothing in the sources calls a member.
namespace UiPath.Studio.Contracts.Application
{
    /// <summary>The windows of a domain beside the shell's, as the shell's domain sees them.</summary>
    public interface ICrossDomainWindowUtils
    {
    }
}
