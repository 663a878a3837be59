/*
 * Registers workflow design metadata, design APIs and analyzer configuration through three
 * overloads, each taking a different registrar interface.
 */
using System.Activities.Presentation.Metadata;
using UiPath.Studio.Activities.Api;

namespace UiPath.Activities.Api.Workflow.Interfaces;

public interface IWorkflowDesignApiRegistration
{
    void Register(IRegisterMetadata registerMetadata);
    void Register(IRegisterWorkflowDesignApi registerApi);
    void Register(IRegisterAnalyzerConfiguration registerAnalyzer);
}
