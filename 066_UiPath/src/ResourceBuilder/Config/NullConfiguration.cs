/*
 * An IConfiguration with no content. Every key reads null, writes are discarded, there are no
 * children, every section lookup returns the shared empty section, and the reload token never
 * fires.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;

namespace UiPath.ResourceBuilder.Config;

[ExcludeFromCodeCoverage]
public class NullConfiguration : IConfiguration
{
    public static readonly IConfiguration Instance = new NullConfiguration();

    public string? this[string key]
    {
        get => null;
        set { }
    }

    public IEnumerable<IConfigurationSection> GetChildren() => Array.Empty<IConfigurationSection>();
    public IChangeToken? GetReloadToken() => NullChangeToken.Singleton;
    public IConfigurationSection GetSection(string key) => NullConfigurationSection.Instance;
}
