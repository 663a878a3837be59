/*
 * What GetFocusedInputInfo returns: the focused input's type and its value.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Services.Js
{
    internal class WebInputInfo
    {
        public WebInputType Type { get; set; }

        public string Value { get; set; }
    }
}
