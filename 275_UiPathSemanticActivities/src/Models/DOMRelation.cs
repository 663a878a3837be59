/*
 * Links a target element to scored candidate anchors and returns them from highest to lowest
 * score.
 */
namespace UiPath.Semantic.Activities.Models;

internal record DOMRelation
{
    /// <summary>
    /// Parallel to _scores through AddAnchor: index i in one matches index i in the other.
    /// </summary>
    private readonly List<DOMRawUiNodeElement> _anchors = new();
    private readonly List<float> _scores = new();

    public DOMRawUiNodeElement Target { get; init; }

    public IReadOnlyCollection<DOMRawUiNodeElement> Anchors => _anchors;

    public void AddAnchor(DOMRawUiNodeElement anchor, float score)
    {
        _anchors.Add(anchor);
        _scores.Add(score);
    }

    public IEnumerable<DOMRawUiNodeElement> GetAnchorsByScore()
    {
        // Scores [0.2, 0.9, 0.5] give order 1, 2, 0; ties keep insertion order.
        int[] indices = Enumerable.Range(0, _scores.Count).OrderByDescending(i => _scores[i]).ToArray();
        for (int i = 0; i < indices.Length; i++)
        {
            yield return _anchors[indices[i]];
        }
    }
}
