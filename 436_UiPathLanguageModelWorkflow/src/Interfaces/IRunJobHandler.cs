/*
 * Marker interface that lets the RunJob activity handler be registered and injected separately
 * from other activity model handlers.
 */
namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IRunJobHandler : IActivityModelHandler
{
}
