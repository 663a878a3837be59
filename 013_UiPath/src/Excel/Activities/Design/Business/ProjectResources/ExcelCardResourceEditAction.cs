/*
 * Builds the edit panel for an application-card resource and writes the panel's choices back into
 * the card's model item. The constructor reads the card's current settings into a string map and
 * loads it into a WorkbookOptionsViewModel bound to a view, keeping both; the view model reports
 * validity back through SetIsValid. ExecuteAction acts only if a view model exists and the
 * definition still holds an ExcelApplicationCard. It renames the argument when the entered name
 * passes the service's validation, then writes the path, auto-save, read-only and read-formatting
 * values onto the model properties. Every path through ExecuteAction returns the same resource
 * object.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows.Markup;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Business.ProjectResources.EditUi;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design.Utils;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class ExcelCardResourceEditAction : ResourceActionHandler
    {
        /// <summary>
        /// Starts as the resource name and can be filled from the card's argument name in
        /// GetUiControl; it is the old name compared against the edited name and passed to
        /// RenameResource.
        /// </summary>
        private string _resourceName;
        private readonly ActivityResourceDefinition _resource;
        private readonly string _workflowId;
        private WorkbookOptionsViewModel _viewModel;
        private readonly ExpressionResourceServiceBase _expressionResourceService;
        /// <summary>
        /// Created once in the constructor, so UiControl returns the same view on every access; it
        /// is null when the definition does not hold an application card.
        /// </summary>
        private readonly object _uiControl;

        public ExcelCardResourceEditAction(ActivityResourceDefinition resource, string workflowId)
        {
            _resourceName = resource.Name;
            _resource = resource;
            _workflowId = workflowId;
            _expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(
                ResourceActionServices.ExpressionResourceServiceName);
            _uiControl = GetUiControl(_resource.Definition);
        }

        //Used for testing environments
        public static bool UseGenericUiInstance { get; set; } = false;

        public override string IconBrushUri { get; set; }

        public override object UiControl => _uiControl;

        public override ResourceDefinition ExecuteAction()
        {
            // Without a view model, which happens when the definition was not a card at
            // construction, or when the item type is no longer a card, nothing is written and the
            // resource is returned unchanged.
            if (_viewModel == null || _resource.Definition?.ItemType != typeof(ExcelApplicationCard))
            {
                return _resource;
            }

            // Renaming a variable should not cause the workflow to no longer
            // rename the new argument nor the expressions that were referencing it
            if (!string.IsNullOrEmpty(_viewModel.NameForLater) && _viewModel.NameForLater != _resourceName)
            {
                var resourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(
                    ResourceActionServices.ExpressionResourceServiceName);
                // Both validations should be synchronized
                if (resourceService is not null && string.IsNullOrEmpty(resourceService.GetResourceNameValidationError(_workflowId, _viewModel.NameForLater)))
                {
                    // Walks Body, then Argument, then Name with null-conditional steps, so a card
                    // without an argument skips this direct write while RenameResource below still
                    // runs.
                    var nameProperty = _resource.Definition.Properties["Body"]?.Value?.Properties["Argument"]?.Value?.Properties["Name"];
                    if (nameProperty != null)
                    {
                        nameProperty.ComputedValue = _viewModel.NameForLater;
                    }

                    resourceService.RenameResource(_workflowId, _resourceName, _viewModel.NameForLater);
                }
            }

            // The path is written whether or not the name changed.
            string dynamicPath = _expressionResourceService.GenerateDynamicString(_viewModel.FilePath);

            // GenerateDynamicString converts the panel's path text, and the result is wrapped in a
            // new string InArgument; if the WorkbookPath property is absent, the null-conditional
            // skips the write.
            _resource.Definition.Properties["WorkbookPath"]?
                .SetValue(ArgumentHelper.CreateInArgument<string>(dynamicPath));

            _resource.Definition.Properties["AutoSave"]?.SetValue(_viewModel.AutoSave);

            _resource.Definition.Properties["ReadOnly"]?.SetValue(_viewModel.IsReadOnly);

            _resource.Definition.Properties["ReadFormatting"]?.SetValue(_viewModel.ReadFormatting.Value);

            return _resource;

        }

        private object GetUiControl(ModelItem activityModelItem)
        {
            if (activityModelItem?.GetCurrentValue() is ExcelApplicationCard activity)
            {
                // ??= keeps a name that came from the resource and falls back to the card's
                // argument name only when that name is null.
                _resourceName ??= activity.Body.Argument?.Name;

                Dictionary<string, string> options = new()
                {
                    ["AutoSave"] = activity.AutoSave.ToString(),
                    ["Path"] = activity.WorkbookPath.GetInArgumentValue() ?? activity.WorkbookPath.GetExpressionText<string>(),
                    ["ReadOnly"] = activity.ReadOnly.ToString(),
                    ["IsWorkspace"] = false.ToString(),
                    ["ReadFormatting"] = activity.ReadFormatting?.ToString()
                };

                var instance = UseGenericUiInstance ? new System.Windows.FrameworkElement() : new WorkbookOptionsView();
                _viewModel = new WorkbookOptionsViewModel(_resourceName, _workflowId, SetIsValid);
                _viewModel.LoadOptions(options);

                instance.DataContext = _viewModel;
                return instance;
            }
            return null;
        }

        private void SetIsValid(bool isValid) => IsValid = isValid;
    }
}
