/*
 * Gives object browser models a single readable and writable name.
 */
namespace UiPath.Studio.ObjectBrowser.Models
{
    public interface IObjectBase
    {

        string Name { get; set; }
    }
}
