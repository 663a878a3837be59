/*
 * Starts target indication asynchronously and reports whether a target is set.
 */
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

public interface IIndicateTargetHandler
{
    Task IndicateTarget();
    bool HasTarget();
}
