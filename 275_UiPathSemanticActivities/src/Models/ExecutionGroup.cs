namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Rows of a source schema that are pasted together (they hold the same values for the target's plain fields),
/// with the group's position among the groups of one execution.
/// </summary>
internal class ExecutionGroup : IEquatable<ExecutionGroup>
{
    private readonly List<int> _rows;

    private ExecutionGroup(int index, IEnumerable<int> rows)
    {
        Index = index;
        _rows = rows.ToList();
    }

    public int Index { get; set; }

    public IReadOnlyList<int> Rows => _rows;

    public static ExecutionGroup FromRow(int index, int rowIndex) => new ExecutionGroup(index, new[] { rowIndex });

    /// <summary>One group, at index 0, with all the rows from 0 to rowCount - 1.</summary>
    public static ExecutionGroup FromAllRows(int rowCount) => new ExecutionGroup(0, Enumerable.Range(0, rowCount));

    public void AddRow(int rowIndex) => _rows.Add(rowIndex);

    public bool ContainsRow(int rowIndex) => _rows.Contains(rowIndex);

    public bool Equals(ExecutionGroup? other)
        => other is not null && Index == other.Index && _rows.SequenceEqual(other._rows);

    public override bool Equals(object? obj) => Equals(obj as ExecutionGroup);

    public override int GetHashCode() => _rows.Aggregate(Index, (hash, row) => unchecked(hash * 31 + row));
}

/// <summary>
/// The groups of one execution, in order; two lists are equal when their groups are equal one by one.
/// </summary>
internal class ExecutionGroups : IEquatable<ExecutionGroups>
{
    private readonly List<ExecutionGroup> _groups;

    public ExecutionGroups(ExecutionGroup[] groups)
    {
        _groups = groups.ToList();
    }

    public IReadOnlyList<ExecutionGroup> Groups => _groups;

    /// <summary>
    /// Takes the rows out of every group; a group left without rows goes, and the groups that stay are numbered
    /// again by their position.
    /// </summary>
    public void RemoveRows(IEnumerable<int> rows)
    {
        var removed = new HashSet<int>(rows ?? Enumerable.Empty<int>());
        var kept = _groups.Select(g => g.Rows.Where(r => !removed.Contains(r)).ToList()).Where(r => r.Count > 0).ToList();
        _groups.Clear();
        foreach (var groupRows in kept)
        {
            var group = ExecutionGroup.FromRow(_groups.Count, groupRows[0]);
            groupRows.Skip(1).ToList().ForEach(group.AddRow);
            _groups.Add(group);
        }
    }

    public int Count => Groups.Count;

    public ExecutionGroup this[int index] => Groups[index];

    public bool Equals(ExecutionGroups? other) => other is not null && Groups.SequenceEqual(other.Groups);

    public override bool Equals(object? obj) => Equals(obj as ExecutionGroups);

    public override int GetHashCode() => Groups.Aggregate(Count, (hash, group) => unchecked(hash * 31 + group.GetHashCode()));
}
