/*
 * Creates activities through an activity factory and decides, from the deserialization options,
 * whether a creation failure is rethrown or recorded in the generator context's error list with
 * null returned instead. The overload that takes an activity model may first ask the UI automation
 * configurator whether the model is an invalid sequence and, if so, returns an application-card
 * activity built from the model's name and thought. Otherwise it delegates to the first overload
 * with empty configuration data and type id.
 */
using System;
using System.Activities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow
{
    internal class ActivityFactoryWrapper : IActivityFactoryWrapper
    {
        private readonly IActivityFactory _activityFactory;
        private readonly DeserializationOptions _deserializationOptions;
        private readonly IUIAActivityConfigurator _uiaActivityConfigurator;

        public ActivityFactoryWrapper(IActivityFactory activityFactory, IUIAActivityConfigurator uiaActivityConfigurator, DeserializationOptions deserializationOptions)
        {
            _activityFactory = activityFactory;
            _uiaActivityConfigurator = uiaActivityConfigurator;
            _deserializationOptions = deserializationOptions;
        }

        public Activity Create(Type activityType, string configurationData, string uiPathActivityTypeId, WorkflowGeneratorContext context)
        {
            try
            {
                return this._activityFactory.Create(activityType, configurationData, uiPathActivityTypeId);
            }
            catch (Exception ex)
            {
                // With AbortOnTypeError off, the exception text goes to context.Errors and null is
                // returned, so callers must expect a null activity.
                if (this._deserializationOptions.AbortOnTypeError)
                    throw;
                context.Errors.Add(ex.ToString());
                return null;
            }
        }

        public Activity Create(Type activityType, WorkflowGeneratorContext context, ActivityModel? model = null)
        {
            if (_deserializationOptions.ReplaceInvalidSequences && _uiaActivityConfigurator.IsInvalidSequence(model, context))
            {
                // The "(invalid activity)" marker is cut from the thought and trailing whitespace
                // trimmed, so "Click (invalid activity) " becomes "Click" for the card.
                return _uiaActivityConfigurator.CreateNApplicationCardActivity(model.DisplayName, model.Thought.Replace("(invalid activity)", "").TrimEnd());
            }

            return Create(activityType, "", "", context);
        }

    }
}
