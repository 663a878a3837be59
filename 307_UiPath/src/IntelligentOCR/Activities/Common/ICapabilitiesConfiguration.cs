/*
 * Manages capabilities keyed by persistence id: they can be added asynchronously from a designer
 * model item, checked for, or removed.
 */
using System.Threading.Tasks;
using System.Activities.Presentation.Model;

namespace UiPath.IntelligentOCR.Activities.Common
{
    internal interface ICapabilitiesConfiguration
    {
        void RemoveCapabilities(string persistenceId);

        Task AddCapabilities(string persistenceId, ModelItem modelItem);

        bool ContainsCapabilities(string persistenceId);
    }
}
