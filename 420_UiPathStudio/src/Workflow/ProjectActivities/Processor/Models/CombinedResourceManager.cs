/*
 * Chains several ResourceManager sources and answers each lookup from the first source, in the
 * order they were added, that returns a non-null value. With no sources, or no match, every lookup
 * returns null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace UiPath.Studio.Workflow.ProjectActivities.Processor.Models;

public sealed class CombinedResourceManager : ResourceManager
{
    private readonly List<ResourceManager> _sources = [];
        
    public void AddSource(ResourceManager source)
    {
        _sources.Add(source);
    }

    public override string? GetString(string name, CultureInfo? culture)
    {
        foreach (var source in _sources)
        {
            var result = source.GetString(name, culture);
            // An empty string counts as a hit and stops the search.
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    public override object? GetObject(string name, CultureInfo? culture)
    {
        foreach (var source in _sources)
        {
            var result = source.GetObject(name, culture);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }
}
