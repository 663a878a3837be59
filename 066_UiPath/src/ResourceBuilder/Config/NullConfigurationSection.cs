/*
 * An empty configuration section. Key, Path and the indexer always read null, indexer writes are
 * discarded, and GetSection returns this same instance, so nested lookups such as "a:b:c" stay
 * empty.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;

namespace UiPath.ResourceBuilder.Config;

[ExcludeFromCodeCoverage]
public class NullConfigurationSection : IConfigurationSection
{
    public static readonly IConfigurationSection Instance = new NullConfigurationSection();

    public string? Key => null;
    public string? Path => null;
    /// <summary>
    /// Unlike the indexer, Value keeps whatever is assigned to it. Because Instance is shared, an
    /// assigned value is seen by every holder of the instance.
    /// </summary>
    public string? Value { get; set; }
    public string? this[string key]
    {
        get => null;
        set { }
    }

    public IEnumerable<IConfigurationSection> GetChildren() => Array.Empty<IConfigurationSection>();
    public IConfigurationSection GetSection(string key) => Instance;
    public IChangeToken? GetReloadToken() => NullChangeToken.Singleton;
}
