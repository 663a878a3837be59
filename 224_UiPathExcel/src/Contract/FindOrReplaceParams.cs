namespace UiPath.Excel.Contract;

/// <summary>
/// What a find or replace looks for, where, and what it puts in its place.
/// </summary>
public class FindOrReplaceParams
{
    public string Sheet { get; set; }
    public string RangeAddress { get; set; }
    public object ValueToFind { get; set; }
    public object ReplaceWith { get; set; }
    public LookInOptions LookIn { get; set; }
    public bool MatchCase { get; set; }
    public bool MatchEntireCellContent { get; set; }
}
