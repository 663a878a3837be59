/*
 * Declares requests for selector and event matching, multi-element scraping, batch attribute reads
 * and application-window listing. RunMatching extends BaseRemoteRequest, and every other request
 * here extends BaseRemoteElementRequest. The node tables and option objects are typed loosely in
 * C# and get their C++ types from TypeMapping.
 */
using System.Collections.Generic;
using UiPath.CodeGenerator;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using UiPath.Code.Shared.InteropDefines;

namespace UiPath.Code.Shared.RemoteRequests;

// Remote: RunMatching
[CppConstructorValue("RequestId", RemoteDriverRequest.RunMatching)]
internal class RemoteRunMatchingRequest
    : BaseRemoteRequest
{
    /// <summary>
    /// Keys are unsigned ids and values are typed object in C#. In C++ the table becomes a std::map
    /// from unsigned int to NodeInfoPtr.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "std::map<unsigned int, NodeInfoPtr>")]
    public Dictionary<uint, object> NodesToId { get; set; } = new();

    [TypeMapping(GenLanguage.Cpp, "EventMatchingOptions")]
    public object EventMatchingOptions { get; set; } = new();
}

// Remote: MatchTopTags
[CppConstructorValue("RequestId", RemoteDriverRequest.MatchTopTags)]
internal class RemoteMatchTopTagsRequest
    : BaseRemoteElementRequest
{
    public string Selector { get; set; } = string.Empty;
    public SelectorStrategy SelectorStrategy { get; set; }
}

// Remote: MatchSelectors
[CppConstructorValue("RequestId", RemoteDriverRequest.MatchSelectors)]
internal class RemoteMatchSelectorsRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// This uses the same id-to-node table mapping as RunMatching, but here it is attached to an
    /// element.
    /// </summary>
    [TypeMapping(GenLanguage.Cpp, "std::map<unsigned int, NodeInfoPtr>")]
    public Dictionary<uint, object> NodesToId { get; set; } = new();
}

// Remote: ScrapeMultipleElements
[CppConstructorValue("RequestId", RemoteDriverRequest.ScrapeMultipleElements)]
internal class RemoteScrapeMultipleElementsRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// RemoteIds picks the elements to scrape, and one shared ScrapeOptions applies to all of them.
    /// </summary>
    public List<uint> RemoteIds { get; set; } = new();
    public ScrapeOptions ScrapeOptions { get; set; } = new();
}

// Remote: GetAttributeForElements
[CppConstructorValue("RequestId", RemoteDriverRequest.GetAttributeForElements)]
internal class RemoteGetAttributeForElementsRequest
    : BaseRemoteElementRequest
{
    /// <summary>
    /// A single AttributeName is read from every id in RemoteIds.
    /// </summary>
    public List<uint> RemoteIds { get; set; } = new();
    public string AttributeName { get; set; } = string.Empty;
}

// Remote: GetApplicationWindows
[CppConstructorValue("RequestId", RemoteDriverRequest.GetApplicationWindows)]
internal class RemoteGetApplicationWindowsRequest
    : BaseRemoteElementRequest
{
    [TypeMapping(GenLanguage.Cpp, "AppWindowsFilter")]
    public object AppWindowsFilter { get; set; } = new();
}
