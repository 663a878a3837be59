using Newtonsoft.Json;
using UiPath.Semantic.Activities.Collection;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Container for storing <see cref="TypedBag"/> along the unique key (<see cref="Key"/>) and <see cref="Type"/>.
/// </summary>
/// <remarks>
/// As the cache prevents re-computing the same anchors, there's a need to uniquely identify the cached anchors.
/// Two levels of caching are implemented:
///  - Field level cache - the whole computation result for a variable is cached (the internal cache always takes precedence)
///  - Element blend cache - each blend element of an activity is cached as well
/// The key is indicate specific - thus each element is stored with its key (see <c>Field_{BlendIndex}</c>) and its basic type definition.
/// This should cover the cases where activities are duplicated.
/// </remarks>
internal class ExecutionCacheEntry
{
    private TypedBagContainer _typedBagContainer;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionCacheEntry"/> class.
    /// </summary>
    public ExecutionCacheEntry(string key, UIElementType type)
    {
        // Key and Type are fixed once built; the container's Add replaces entries by Key alone,
        // while GetEntry also matches Type.
        Key = key;
        Type = type;
    }

    /// <summary>
    /// Gets the unique key of the entry.
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// Gets the type of the indicated element.
    /// </summary>
    public UIElementType Type { get; }

    /// <summary>
    /// Gets or sets the bag stored behind the given key.
    /// </summary>
    [JsonConverter(typeof(JsonTypedBagConverter), JsonTypedBagConverterTypeHandling.OnlyDecorated)]
    [JsonProperty("Data")]
    public TypedBagContainer TypedBag
    {
        // Created on first read, so TypedBag never returns null; assigning null leaves a fresh
        // empty bag for the next read. Serialized as Data.
        get => _typedBagContainer ??= new TypedBagContainer();
        set => _typedBagContainer = value;
    }

    /// <summary>
    /// Debugging load stored with the cache.
    /// </summary>
    public IEnumerable<string> Trace { get; set; }
}
