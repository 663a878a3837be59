using UiPath.Activities.Contracts.CodeAnalysis;

using System;
using System.Windows.Documents;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    /// <summary>
    /// Rich preview variant: besides the plain Preview text it carries a FlowDocument so tooltips
    /// can show formatted output.
    /// </summary>
    public class RichExpressionPreview : ExpressionPreview
    {
        #region Properties

        public override String Preview { get; set; }
        public override string IconBrushUri { get; set; }

        /// <summary>
        /// RTF used for visual in ToolTips for preview evaluation
        /// </summary>
        public FlowDocument RichPreview { get; set; }
        #endregion

    }
}
