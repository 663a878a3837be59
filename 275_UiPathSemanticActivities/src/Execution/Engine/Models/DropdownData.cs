using System.Drawing;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Execution.Engine.Models;

/// <summary>
/// How the options of an opened dropdown were read: from the page's scripts, or from a screenshot by vision.
/// </summary>
internal enum DropdownExecutionType
{
    None,
    WebBased,
    VisionBased
}

/// <summary>
/// What the dropdown steps of one execution hand on to each other: the options read, how they were read, and
/// the option node to click.
/// </summary>
internal class DropdownData
{
    public DropdownExecutionType ExecutionType { get; set; }

    /// <summary>
    /// The id of the web detection run that tagged the options in the page (web based only).
    /// </summary>
    public string RunId { get; set; }

    /// <summary>
    /// The texts of the options, in the order they were read.
    /// </summary>
    public string[] Items { get; set; }

    /// <summary>
    /// The words that vision read, one per item, with their areas inside the options area (vision based only).
    /// </summary>
    public IWordInfo[] WordsInfo { get; set; }

    /// <summary>
    /// Where the options area is on the screen (vision based only).
    /// </summary>
    public Rectangle OptionsAreaOnScreen { get; set; }

    /// <summary>
    /// The option node to click, once it is found.
    /// </summary>
    public IUiNodeX ItemNode { get; set; }
}
