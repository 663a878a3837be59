/*
 * Immutable injected action whose label, icon URI and task are fixed at construction. Every
 * parameter is optional, so an action built without a task returns null from Execute.
 */
using System.Threading.Tasks;

using UiPath.Activities.Contracts.Services;

namespace UiPath.Word.Activities.Design.Services
{
    internal class WordInjectedAction : InjectedAction
    {
        private readonly string _label;
        private readonly Task _execute;
        private readonly string _iconBrushUri;

        public WordInjectedAction(string label = "", string iconBrushUri = "", Task execute = null)
        {
            _label = label;
            _iconBrushUri = iconBrushUri;
            _execute = execute;
        }

        public override string Label => _label;

        public override string IconBrushUri => _iconBrushUri;

        public override Task Execute => _execute;
    }
}
