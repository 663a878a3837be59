/*
 * Backs the New and Edit actions for a workbook resource. It wraps an existing
 * ExpressionResourceDefinition, or a blank new one, in a workbook options view bound to a view
 * model. On ExecuteAction it writes the edited options and name back to the resource. The view
 * model reports validity through a callback that sets the handler's IsValid, and a name change is
 * first sent to the resolved resource service as a rename.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Design.Business.ProjectResources.EditUi;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources;

internal class ExcelBusinessResourceEditAction : ResourceActionHandler
{
    private readonly ExpressionResourceDefinition _resource;

    private readonly string _workflowId;

    private WorkbookOptionsViewModel _viewModel;

    private readonly object _uiControl;

    public ExcelBusinessResourceEditAction(ExpressionResourceDefinition resource, string workflowId)
    {
        // The resource must be assigned before GetUiControl runs, because it reads the resource's
        // Name and Definition and also creates _viewModel.
        _resource = resource ?? GetNewResource();
        _workflowId = workflowId;
        _uiControl = GetUiControl(_resource.Definition);
    }

    /// <summary>
    /// Static, so it switches every handler to a bare FrameworkElement instead of the options view.
    /// </summary>
    public static bool UseGenericUiInstance { get; set; }

    public override object UiControl => _uiControl;

    public override string IconBrushUri { get; set; }

    public override ResourceDefinition ExecuteAction()
    {
        if (_viewModel == null)
        {
            return null;
        }

        // Renames only when both the old and new names are set and differ and the service reports
        // no validation error. Definition and Name below are written back either way.
        if (!_viewModel.NameForLater.IsNullOrEmpty() && !string.IsNullOrWhiteSpace(_resource.Name) && _viewModel.NameForLater != _resource.Name)
        {
            ExpressionResourceServiceBase expressionResourceServiceBase = ResourceActionServices.Resolve<ExpressionResourceServiceBase>("ExpressionResourceServiceBase");
            if (expressionResourceServiceBase != null && expressionResourceServiceBase.GetResourceNameValidationError(_workflowId, _viewModel.NameForLater).IsNullOrEmpty())
            {
                expressionResourceServiceBase.RenameResource(_workflowId, _resource.Name, _viewModel.NameForLater);
            }
        }

        _resource.Definition = _viewModel.GetOptions();
        _resource.Name = _viewModel.NameForLater;
        return _resource;
    }

    private ExpressionResourceDefinition GetNewResource()
    {
        ExpressionResourceDefinition resourceDefinition = new ExpressionResourceDefinition
        {
            IsNewResource = true
        };
        // New resources start unnamed, with an empty option set.
        resourceDefinition.Name = null;
        resourceDefinition.Definition = new Dictionary<string, object>();
        return resourceDefinition;
    }

    private object GetUiControl(Dictionary<string, object> tokens)
    {
        // Option values are converted to strings for the view model; null values stay null, and a
        // null dictionary becomes an empty one.
        Dictionary<string, string> enumerable = tokens?.ToDictionary((KeyValuePair<string, object> kvp) => kvp.Key, (KeyValuePair<string, object> kvp) => kvp.Value?.ToString());
        Dictionary<string, string> options = enumerable ?? new Dictionary<string, string>();
        System.Windows.FrameworkElement obj = UseGenericUiInstance ? new System.Windows.FrameworkElement() : new WorkbookOptionsView();
        _viewModel = new WorkbookOptionsViewModel(_resource.Name, _workflowId, SetIsValid);
        _viewModel.LoadOptions(options);
        obj.DataContext = _viewModel;
        return obj;
    }

    private void SetIsValid(bool isValid)
    {
        base.IsValid = isValid;
    }
}
