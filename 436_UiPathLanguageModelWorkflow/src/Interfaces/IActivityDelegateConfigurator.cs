/*
 * SetActivityDelegate assigns a handler activity to a property given as PropertyInfo; the
 * asynchronous Try method builds one from an object model, given the property name.
 */
using System.Activities;
using System.Reflection;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IActivityDelegateConfigurator
{
    public void SetActivityDelegate(PropertyInfo targetProperty, Activity target, Activity handler, WorkflowGeneratorContext context);
    public Task TrySetNewActivityDelegateFromModelAsync(ObjectModel model, object target, string targetProperty, WorkflowGeneratorContext context);
}
