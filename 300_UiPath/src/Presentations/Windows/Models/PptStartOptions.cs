/*
 * Holds options for starting PowerPoint; Visible is false unless a caller sets it.
 */
namespace UiPath.Presentations.Windows.Models;

public class PptStartOptions
{
    public bool Visible { get; set; } = false;
}
