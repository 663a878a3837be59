using System.Collections.Generic;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// A common scenario found for the designer's selection; scenarios of one group are one
    /// result, whose children are the group's scenarios (none when the group has one).
    /// </summary>
    internal class ScenarioInstanceSearchResult : SearchResult
    {
        public ScenarioInstanceSearchResult(IScenarioInstance scenarioInstance, SearchResultId id, string name, string description, string[] tags,
            string locationId, ScenarioInstanceSearchResult[] children)
            : base(id, name, description, tags, locationId, scenarioInstance.Weight)
        {
            ScenarioInstance = scenarioInstance;
            Children = children;
        }

        public IScenarioInstance ScenarioInstance { get; }

        public IReadOnlyList<ScenarioInstanceSearchResult> Children { get; }
    }
}
