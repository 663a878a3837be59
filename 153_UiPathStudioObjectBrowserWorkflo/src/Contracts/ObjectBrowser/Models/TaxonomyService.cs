namespace UiPath.Studio.Plugin.Workflow.Contracts.ObjectBrowser.Models;

/// <summary>
/// The taxonomy types (button, input, ...) that the library's objects were seen with, the recently used ones
/// first.
/// </summary>
public interface ITaxonomyService
{
    void RegisterType(string type);

    /// <summary>Marks the type as the most recently used.</summary>
    void RegisterRecent(string type);

    /// <summary>The known types, the most recently used first.</summary>
    IReadOnlyList<string> GetTypes();
}

public class TaxonomyService : ITaxonomyService
{
    private readonly List<string> _types = new();
    private readonly object _lock = new();

    public void RegisterType(string type)
    {
        if (string.IsNullOrEmpty(type)) return;
        lock (_lock)
        {
            if (!_types.Contains(type)) _types.Add(type);
        }
    }

    public void RegisterRecent(string type)
    {
        if (string.IsNullOrEmpty(type)) return;
        lock (_lock)
        {
            _types.Remove(type);
            _types.Insert(0, type);
        }
    }

    public IReadOnlyList<string> GetTypes()
    {
        lock (_lock) return _types.ToList();
    }
}
