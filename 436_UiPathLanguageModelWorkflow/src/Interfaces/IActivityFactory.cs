/*
 * Creates an Activity of a given type from configuration data and a type id.
 */
using System.Activities;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IActivityFactory
{
    Activity Create(Type activityType, string configurationData, string uiPathActivityTypeId);
}
