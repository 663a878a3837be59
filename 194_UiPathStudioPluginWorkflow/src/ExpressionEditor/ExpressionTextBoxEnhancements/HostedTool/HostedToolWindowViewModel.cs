/*
 * Connects a hosted expression tool to the dialog. Initialize passes the current tokenized
 * expression into the tool. OnConfirmed reads the tool's result dictionary and either shows an
 * error and keeps the dialog open, or sends the new expression text to the callback.
 */
using System;
using System.Collections.Generic;

using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.HostedTool
{
    internal class HostedToolWindowViewModel : BaseExpressionToolWindowViewModel
    {
        private readonly HostedExpressionTool _contractExpressionTool;
        private readonly Action<string, Type> _setExpressionCallback;

        public HostedToolWindowViewModel(HostedExpressionTool contractExpressionTool, Action<string, Type> setExpressionCallback)
        {
            _contractExpressionTool = contractExpressionTool ?? throw new ArgumentNullException(nameof(contractExpressionTool));
            _setExpressionCallback = setExpressionCallback ?? throw new ArgumentNullException(nameof(setExpressionCallback));
            EditorTitle = contractExpressionTool.Title ?? LocalizationResources.strings.Business_HostedTool_Title;
        }

        public void Initialize(UiPathExpression tokenizedExpression)
        {            
            var parameters = new Dictionary<string, object>();
            // When there is no expression, the tool still gets Initialize, but with an empty
            // dictionary.
            if (tokenizedExpression != null)
            {
                parameters.Add("TokenizedExpression", tokenizedExpression);
            }

            _contractExpressionTool.Initialize(parameters);
        }

        public override bool OnConfirmed()
        {
            // A null result, or a result with neither key, shows the generic invalid-response
            // message and returns false. ErrorMessage is checked before Expression, so a result
            // holding ErrorMessage x and Expression y shows x and fails.
            var result = _contractExpressionTool.GetResult();
            if (result == null)
            {
                this.ErrorMessage = LocalizationResources.strings.Business_HostedTool_InvalidResponse;
                return false;
            }

            if (result.ContainsKey("ErrorMessage"))
            {
                this.ErrorMessage = result["ErrorMessage"]?.ToString();
                return false;
            }

            if (result.ContainsKey("Expression"))
            {
                this.ErrorMessage = null;

                // The type argument is passed as null, and a null Expression value is passed on as
                // null text.
                _setExpressionCallback.Invoke(result["Expression"]?.ToString(), null);
                return true;

            }

            this.ErrorMessage = LocalizationResources.strings.Business_HostedTool_InvalidResponse;
            return false;
        }
    }
}
