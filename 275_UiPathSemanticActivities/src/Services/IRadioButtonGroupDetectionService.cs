/*
 * Finds radio button groups with their labels starting from one radio node and a set of driver
 * areas; cancellable.
 */
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal interface IRadioButtonGroupDetectionService
    {
        Task<RadioButtonGroupInfo> FindRadioGroupsWithLabel(IUiNodeX radioNode, Rectangle[] driverAreas, CancellationToken token);
    }
}
