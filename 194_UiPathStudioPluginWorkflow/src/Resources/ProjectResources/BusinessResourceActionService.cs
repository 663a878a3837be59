/*
 * Runs project-resource actions against a workflow's designer. ExecuteProjectResourceAction looks
 * up the designer, builds a resource definition and asks the factory for an action handler, which
 * runs inside a modal dialog when it has UI. For an expression-backed resource, the variable's
 * current default expression is first split into constructor arguments. The handler's output is
 * then rebuilt into an object-creation expression, which either replaces that variable's default
 * or becomes a new root variable. The delete methods remove a root variable or an activity from
 * the designer.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using Variable = System.Activities.Variable;

namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources
{
	internal class BusinessResourceActionService : IBusinessResourceActionService
	{
		private readonly IDesignerRepository _designerRepository;
		private readonly IExpressionTokenizer _expressionTokenizer;
		private readonly IProjectResourceFactoryServices _projectResourceFactoryServices;

		public BusinessResourceActionService(IDesignerRepository designerRepository, IExpressionTokenizer expressionTokenizer, IProjectResourceFactoryServices projectResourceFactoryServices)
		{
			_designerRepository = designerRepository;
			_expressionTokenizer = expressionTokenizer;
			_projectResourceFactoryServices = projectResourceFactoryServices;
		}

		public void ExecuteProjectResourceAction(string action, ProjectResourceActionFactory actionFactory, string workflowId, ModelItem resourceModelItem)
		{
			// Nothing happens when the workflow has no designer or that designer is not an
			// IDesignerOwner.
			if (!(_designerRepository.GetDesigner(workflowId) is IDesignerOwner designer))
			{
				return;
			}

			if (actionFactory is ProjectExpressionResourceActionFactory variableResourceActionFactory)
			{
				// An existing default expression is read only when the model item holds a
				// Variable; otherwise the argument map stays empty.
				var existingExpression = (resourceModelItem?.GetCurrentValue() as Variable)?.GetDefaultExpression();

				var existingExpressionConstructorArguments = new Dictionary<string, object>();
				if (existingExpression != null)
				{
					// Each token's StringRepresentation becomes the argument value, so the handler
					// receives the current constructor arguments as text.
					existingExpressionConstructorArguments = WorkspaceHelper.GetExpressionTokens(existingExpression, designer.GetActivityBuilder(), variableResourceActionFactory.ExpressionConstructorDefinition, _expressionTokenizer)
						.ToDictionary(kvp => kvp.Key, kvp => (object)((ExpressionToken)kvp.Value).StringRepresentation);
				}

				// With no model item the definition is null and no name is passed to the handler.
				var resourceDefinition = resourceModelItem == null ? null : new ExpressionResourceDefinition { Name = resourceModelItem?.TryGetVariableName(), Definition = existingExpressionConstructorArguments };

				var actionHandler = GetConfiguredActionHandler(actionFactory, action, workflowId, resourceDefinition);
				// A null handler means the factory had none for this action or the user cancelled
				// its dialog, and nothing is changed.
				if (actionHandler != null)
				{
					HandleVariableResourceActionExecution(variableResourceActionFactory, workflowId, resourceModelItem, actionHandler);
				}
			}
			else
			{
				// Other resources pass the model item itself, and the handler's return value is
				// ignored.
				var resourceDefinition = new ActivityResourceDefinition()
				{
					Definition = resourceModelItem
				};
				var actionHandler = GetConfiguredActionHandler(actionFactory, action, workflowId, resourceDefinition);
				actionHandler?.ExecuteAction();
			}

		}

		public void DeleteExpressionResource(string workflowId, ModelItem variableModelItem)
		{
			(_designerRepository.GetDesigner(workflowId) as IDesignerOwner).GetRootModelItem().GetVariableCollection()
				.Remove(variableModelItem);
		}

		public void DeleteActivityResource(string workflowId, ModelItem variableModelItem)
		{
			_designerRepository.GetDesigner(workflowId).RemoveActivity(variableModelItem);
		}

		private void HandleVariableResourceActionExecution(ProjectExpressionResourceActionFactory actionFactory, string workflowId, ModelItem variableModelItem, ResourceActionHandler actionHandler)
		{
			// Only an ExpressionResourceDefinition result is applied; any other return value,
			// including null, leaves the workflow unchanged.
			if (actionHandler.ExecuteAction() is ExpressionResourceDefinition output)
			{
				// Each map entry's Key is looked up in the output definition and its Value becomes
				// the argument name. For example, map {path→FileName} with definition {path:
				// "\"a.txt\""} yields (FileName, "\"a.txt\""). Arguments without a value are
				// dropped.
				var args = actionFactory.ExpressionConstructorDefinition.ConstructorArgumentsMap
					.Select(arg => new KeyValuePair<string, object>(arg.Value, ((ExpressionResourceDefinition)output).Definition.FirstOrDefault(r => r.Key == arg.Key).Value))
					.Where(kvp => kvp.Value != null)
					.ToArray();

				var newExpression = _expressionTokenizer.GetAsObjectCreationExpression(actionFactory.ExpressionConstructorDefinition.ConstructorName, args);
				// An existing variable is updated in place; a new one is created only when there
				// was none and the output sets IsNewResource.
				if (variableModelItem != null)
				{
					variableModelItem.SetDefaultExpression(newExpression);
				}
				else if (output.IsNewResource)
				{
					TryCreateExpressionResource(workflowId, output.Name, actionFactory.Type, newExpression);
				}
			}
		}

		private void TryCreateExpressionResource(string workflowId, string name, Type resourceType, string defaultExpression)
		{
			// Any non-null validation error, such as an empty or duplicate name, skips creation
			// without notice.
			if (((ExpressionResourceServiceBase)_projectResourceFactoryServices).GetResourceNameValidationError(workflowId, name) != null)
				return;

			// The variable is added to the designer looked up by workflowId.
			var designer = _designerRepository.GetDesigner(workflowId) as IDesignerOwner;
			var rootModelItem = designer.GetRootModelItem();
			
			var newVariable = Variable.Create(name, resourceType, VariableModifiers.None);
			var newResourceModelItem = rootModelItem.AddVariable(newVariable);
			// When AddVariable returns null, no default expression is set.
			if (newResourceModelItem == null)
				return;
			
			newResourceModelItem.SetDefaultExpression(defaultExpression);
		}

		private ResourceActionHandler GetConfiguredActionHandler(ProjectResourceActionFactory actionFactory, string action, string workflowId, ResourceDefinition resourceDefinition)
		{
			var actionHandler = actionFactory.CreateActionHandler(action, workflowId, resourceDefinition);
			if (actionHandler != null)
			{
				// Handlers without UI run directly. Otherwise only an OK result (true) returns the
				// handler, and both false and null count as cancel.
				if (actionHandler.UiControl == null || ShowDialog(actionHandler) == true)
				{
					return actionHandler;
				}
			}

			return null;
		}

		private bool? ShowDialog(ResourceActionHandler actionHandler)
		{
			var dialog = new ProjectResourceActionDialog();
			// The OK button starts with the handler's current validity and then follows
			// IsValidChanged while the dialog is open.
			dialog.OkButton.IsEnabled = actionHandler.IsValid;

			void OnActionHandlerOnIsValidChanged(object sender, IsValidChangedEventArgs args)
			{
				dialog.OkButton.IsEnabled = args.IsValid;
			}

			actionHandler.IsValidChanged += OnActionHandlerOnIsValidChanged;

			dialog.SetMainWindowAsOwner();
			dialog.ActionUi.Content = actionHandler.UiControl;
			var res = dialog.ShowDialog();

			// The handler is unsubscribed after the modal dialog closes, so it no longer
			// references the closed dialog through the event.
			actionHandler.IsValidChanged -= OnActionHandlerOnIsValidChanged;

			return res;
		}
	}
}
