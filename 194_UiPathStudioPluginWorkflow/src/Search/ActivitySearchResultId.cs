/*
 * Identifiers for activity search results. They carry the type name, assembly-qualified name and
 * analytics label, and the business variant adds a class name used to match recommended
 * activities.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    [Serializable]
    public class ActivitySearchResultId : UiPath.Studio.Contracts.SearchResultId, IActivitySearchResultId
    {
        /// <summary>
        /// DataId returns the type name itself, so the two never differ.
        /// </summary>
        public string DataId => ActivityTypeName;
        
        public string ActivityTypeName { get; set; }
        public string ActivityAssemblyQualifiedName { get; set; }
        public string AnalyticsFriendlyName { get; set; }
    }

    [Serializable]
    internal sealed class BusinessActivitySearchResultId : ActivitySearchResultId
    {
        public string ClassName { get; set; }
    }
}
