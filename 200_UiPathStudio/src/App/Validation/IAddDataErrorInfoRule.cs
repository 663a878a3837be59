using System.Collections.Generic;

namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A model that takes validation rules: each rule runs when one of its trigger properties changes,
    /// and its errors are shown on the error properties (the triggers when none are given); a warning
    /// rule's messages leave the model valid, and a rule executed immediately runs when it is added.
    /// </summary>
    public interface IAddDataErrorInfoRule
    {
        void AddRule(IValidationRule rule, IList<string> triggers, IList<string> errorProperties = null, bool isWarning = false, bool executeImmediately = false);
    }
}
