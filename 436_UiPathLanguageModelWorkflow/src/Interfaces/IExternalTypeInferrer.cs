/*
 * Declares the asynchronous lookups that resolve an activity's generic type from its name and
 * properties, and the input and output types of a job from a process name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.TypeInferrence;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IExternalTypeInferrer
{
    Task<Type> TryResolveActivityType(string genericActivityTypeStr, IDictionary<string, ParameterModel> props, WorkflowDeserializerContext context);

    Task<JitUtils.JobTypes?> TryResolveJobTypes(string processName, WorkflowDeserializerContext context);
}
