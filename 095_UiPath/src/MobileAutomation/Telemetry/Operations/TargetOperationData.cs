using System.Linq;
using UiPath.MobileAutomation.Contracts.Target;

namespace UiPath.MobileAutomation.Telemetry.Operations
{
    /// <summary>
    /// An operation on a target element, which also records how the target is described.
    /// </summary>
    public class TargetOperationData<TData> : OperationData<TData>
    {
        public TargetOperationData(string name) : base(name)
        {
        }

        /// <summary>
        /// Records whether the target has a fuzzy selector, how many anchors it has and whether it comes
        /// from the object library; without a target, nothing is added.
        /// </summary>
        public TargetOperationData<TData> WithTargetInfo(ITarget target)
        {
            if (target != null)
            {
                Properties["HasFuzzySelector"] = (!string.IsNullOrEmpty(target.FuzzySelector)).ToString();
                Properties["AnchorsCount"] = (target.Anchors?.Count() ?? 0).ToString();
                Properties["FromObjectLibrary"] = (!string.IsNullOrEmpty(target.Reference)).ToString();
            }

            return this;
        }
    }
}
