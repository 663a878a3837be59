using UiPath.MobileAutomation.Models.Actions;

namespace UiPath.MobileAutomation.Models.RecordedActions
{
    /// <summary>
    /// An action that the recorder captured on the device.
    /// </summary>
    public class RecordedActionModel
    {
    }

    /// <summary>
    /// A recorded action on an element, with the element's target.
    /// </summary>
    public class RecordedActionWithTargetModel<T> : RecordedActionModel where T : TargetModel
    {
        public T TargetModel { get; set; }
    }
}
