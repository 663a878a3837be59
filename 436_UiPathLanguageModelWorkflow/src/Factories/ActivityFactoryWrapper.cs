/*
 * Creates activities through an inner factory. What happens on failure depends on the
 * AbortOnTypeError option: the exception is either rethrown, or its text is added to the
 * deserializer context's errors and null is returned.
 */
using System;
using System.Activities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Factories;

internal class ActivityFactoryWrapper : IActivityFactoryWrapper
{
    private readonly IActivityFactory _activityFactory;
    private readonly DeserializationOptions _deserializationOptions;

    public ActivityFactoryWrapper(IActivityFactory activityFactory, DeserializationOptions deserializationOptions)
    {
        _activityFactory = activityFactory;
        _deserializationOptions = deserializationOptions;
    }

    public Activity Create(Type activityType, string configurationData, string uiPathActivityTypeId, WorkflowDeserializerContext context)
    {
        try
        {
            return _activityFactory.Create(activityType, configurationData, uiPathActivityTypeId);
        }
        catch (Exception ex)
        {
            // If the option is off, the whole exception text goes into the shared error bag and
            // the caller gets null, so every caller must handle a null activity.
            if (_deserializationOptions.AbortOnTypeError)
            {
                throw;
            }

            context.Errors.Add(ex.ToString());
            return null;
        }
    }

    public Activity Create(Type activityType, WorkflowDeserializerContext context, ActivityModel model = null)
    {
        // Passes empty strings as the configuration data and the type id, and passes on the same
        // error handling.
        return Create(activityType, string.Empty, string.Empty, context);
    }
}
