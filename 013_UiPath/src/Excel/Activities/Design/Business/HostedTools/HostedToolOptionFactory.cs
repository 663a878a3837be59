/*
 * Builds the custom-input autocomplete entry by wrapping a new UserInputViewModel in an
 * ExcelAutoCompleteOption, or returns null when that view model offers no input kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.HostedTools
{
    internal class HostedToolOptionFactory : IHostedToolOptionFactory
    {
        private readonly IExcelExpressionTranslator _translator;

        public HostedToolOptionFactory(IExcelExpressionTranslator translator)
        {
            _translator = translator;
        }

        public ExcelAutoCompleteOption CreateUserInputToolFor(Type targetType, Type autocompleteType, Dictionary<string, object> context)
        {
            var viewModel = new UserInputViewModel(targetType, autocompleteType, _translator, context);

            // The view model fills Options in its constructor and leaves it empty when no input
            // kind fits the types or the context lacks ModelPropertyKey, so callers must handle a
            // null result.
            if (viewModel.Options.Any())
            {
                return new ExcelAutoCompleteOption
                {
                    Label = UiPath_Excel_Activities_Design.ExcelAutoCompleteOption_CustomInput,
                    Tool = viewModel,
                    IconBrushUri = "uipath://UiPath.Excel.Activities.Design;Themes/Icons/ExcelApplicationCardIcon"
                };
            }

            return null;
        }
    }
}
