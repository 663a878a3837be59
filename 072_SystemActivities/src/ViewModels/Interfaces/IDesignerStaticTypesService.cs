using System.Activities.DesignViewModels;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IDesignerStaticTypesService
    {
        ValueTask UseTypeAsync(Type type);

        /// <remarks>
        /// May be renamed to <c>MorphToAsync</c> in a future breaking change.
        /// </remarks>
        ValueTask MorphTo(Func<Activity, Activity> createNewActivity, Action<bool> resultCallback)
        {
            resultCallback?.Invoke(false);
            return default;
        }
    }
}
