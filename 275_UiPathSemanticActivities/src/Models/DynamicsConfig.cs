namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Holds the dropdown confirm button selector; its default is the static selector from the
/// property's doc comment, not a template string.
/// </summary>
internal class DynamicsConfig
{
    /// <summary>
    /// Element to be clicked before iterating through the dropoown and choosing a value; can either be absent, static or a template-string:
    ///
    /// - static value <c>&lt;webctrl tag='button' data-dyn-controlname='OkButton' /&gt;</c>
    ///   can constitute of:
    ///   - tag or html element type
    ///   - type or other generic element attributes
    ///   - xpath expression
    ///   - extended Web selector
    ///   - anchored selectors
    /// - template-string <c>'&lt;webctrl tag='button' data-dyn-controlname='{{couponCode}}_MainButton' /&gt;'</c>
    ///   all the features from above can be used plus interpolation of input variables declared on the activity
    /// </summary>
    public string DropdownConfirmButtonSelector { get; set; } = "<webctrl tag='button' data-dyn-controlname='OkButton' />";
}
