/*
 * Tag object for linked-property menu items, carrying context data, a variable name and the
 * assistant that the ordering service reads back.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class LinkPropertyItemTag
    {
        public Dictionary<string, object> Data { get; set; }
        public string VariableName { get; set; }
        public ExpressionAssistant Assistant { get; set; }
    }
}
