/*
 * Drives the create and edit panel for a workbook-file expression resource. When no resource is
 * given, the constructor substitutes a blank new one. It converts the definition entries to
 * strings, loads them into a WorkbookFileOptionsViewModel bound to a view, and wires validity
 * reporting through SetIsValid. ExecuteAction renames an existing resource when the entered name
 * differs and passes the service's validation. It then replaces the definition with the view
 * model's options, sets the name, and returns the updated resource.
 */
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Design.Business.ProjectResources.EditUi;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class WorkbookFileResourceEditAction : ResourceActionHandler
    {
        private readonly ExpressionResourceDefinition _resource;
        private readonly string _workflowId;
        private WorkbookFileOptionsViewModel _viewModel;
        private readonly object _uiControl;

        public WorkbookFileResourceEditAction(ExpressionResourceDefinition resource, string workflowId)
        {
            // With a null resource, GetNewResource supplies an empty definition and a null name
            // for the panel to start from.
            _resource = resource ?? GetNewResource();
            _workflowId = workflowId;

            _uiControl = GetUiControl(_resource.Definition);
        }

        //Used for testing environments
        public static bool UseGenericUiInstance { get; set; } = false;

        public override object UiControl => _uiControl;

        public override string IconBrushUri { get; set; }

        public override ResourceDefinition ExecuteAction()
        {
            if(_viewModel is null)
            {
                return null;
            }

            // A blank current name, as on a resource from GetNewResource, skips renaming, but the
            // entered name is still assigned below.
            if(!string.IsNullOrEmpty(_viewModel.NameForLater)
                && !string.IsNullOrWhiteSpace(_resource.Name)
                && _viewModel.NameForLater != _resource.Name)
            {
                var resourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(
                    ResourceActionServices.ExpressionResourceServiceName);
                //both validations should be synchronized
                if (resourceService != null
                    && string.IsNullOrEmpty(
                        resourceService.GetResourceNameValidationError(_workflowId, _viewModel.NameForLater)))
                {
                    //rename
                    resourceService.RenameResource(_workflowId, _resource.Name, _viewModel.NameForLater);
                }
            }

            // The definition and name are assigned on every call that reaches here, whether or not
            // RenameResource ran.
            _resource.Definition = _viewModel.GetOptions();
            _resource.Name = _viewModel.NameForLater;

            return _resource;
        }

        private ExpressionResourceDefinition GetNewResource()
        {
            return new ExpressionResourceDefinition
            {
                IsNewResource = true,
                Name = null,
                Definition = new Dictionary<string, object>()
            };
        }

        private object GetUiControl(Dictionary<string, object> tokens)
        {
            // Each value becomes its ToString text, a null value stays null, and a null dictionary
            // becomes an empty map.
            var properties = tokens?.ToDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value?.ToString()) ?? new();

            var instance = UseGenericUiInstance ? new FrameworkElement() : new WorkbookFileOptionsView();
            _viewModel = new WorkbookFileOptionsViewModel(_resource.Name, _workflowId, SetIsValid);
            _viewModel.LoadOptions(properties);
            instance.DataContext = _viewModel;
            return instance;
        }

        private void SetIsValid(bool isValid) => IsValid = isValid;
    }
}
