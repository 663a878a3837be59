/*
 * Reports a test trigger's state change; the data argument may be omitted, in which case it
 * defaults to null.
 */
using System.Activities.DesignViewModels;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

public interface IDesignerTriggerNotificationService
{
    ValueTask TestTriggerStateChangedAsync(TriggerStateData data = default);
}
