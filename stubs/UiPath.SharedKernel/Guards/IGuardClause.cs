// Stand-in for the shared-kernel library's guard clause: the type that guard extension
// methods (such as the notification tenant/publisher/topic checks) hang on.
namespace UiPath.SharedKernel.Guards
{
    public interface IGuardClause
    {
    }
}
