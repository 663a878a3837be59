/*
 * An injected action whose label, icon and task are set once by the constructor and cannot change
 * afterwards.
 */
using System.Threading.Tasks;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal class PowerPointInjectedAction : InjectedAction
    {
        public PowerPointInjectedAction(string label = "", string iconBrushUri = "", Task execute = null)
        {
            Label = label;
            IconBrushUri = iconBrushUri;
            Execute = execute;
        }

        public override string Label { get; }

        public override string IconBrushUri { get; }

        public override Task Execute { get; }
    }
}
